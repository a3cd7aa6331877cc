/*
 * Stage subclass that adds nothing; every behaviour comes from Stage.
 */
using UnityEngine;

public class FontTuner : Stage
{
	public FontTuner()
	{

	}
}
