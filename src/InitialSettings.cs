/*
 * Holds editor-set starting values for a battle: time of day, each side's resources and unit
 * counts, the battle type and a survival time.
 */
using UnityEngine;

public class InitialSettings : MonoBehaviour
{
    public EDayTime StartingTime = EDayTime.Morning;

	public int m_nOrderFood = 600;
	public int m_nFaith = 777;

	public int m_nChaosFood = 500;
	public int m_nBlood = 666;

	public int m_nKnights = 4;
	public int m_nOrcs = 4;

	public int m_nMercenaries;
	public int m_nPaladins;
	public int m_nGoblins;
	public int m_nMutants;

	public EBattleType m_eBattleType;
	public float m_fTimeToSurvive;
}
