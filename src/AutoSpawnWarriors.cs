/*
 * Holds editor-set settings for spawning one warrior type. In the scene view it draws a spawn icon
 * only for the Order or Chaos side, plus a line that marks the spawn width.
 */
using UnityEngine;

public class AutoSpawnWarriors : MonoBehaviour
{
	public EWarrior m_Warrior = EWarrior.Unknown;
	public float m_SpawnWidth = 1.0f;
	public float m_DelayBeforeSpawning = 0.5f;
	public float m_SpawnFrequency = 1.0f;
	public float m_SpawnDuration = 0.0f;

	public int m_Level = 1;

	public float m_ScaleMult = 1.0f;
	public float m_HealthMult = 1.0f;
	public float m_DamageMult = 1.0f;
	public float m_HealAtHome = Global.Consts.Battle.Warriors.AllWarriorsHealHP;
	public bool m_ForceAttack = true;

	public Texture2D m_CustomSkinTexture;
	public Material m_customMaterial;

	void OnDrawGizmos()
	{
		ESide side = ItemDataManager.GetWarriorSide(m_Warrior);
		switch(side)
		{
			case ESide.Order:
				Gizmos.DrawIcon(transform.position, "OrderSpawnIcon.png");
				break;
			case ESide.Chaos:
				Gizmos.DrawIcon(transform.position, "ChaosSpawnIcon.png");
				break;
		}

		// The line runs along the local Z axis, centred on the object; a width of 1.0 gives
		// endpoints at local z = 0.5 and -0.5.
		Vector3 p1 = transform.TransformPoint(0,0,m_SpawnWidth/2.0f);
		Vector3 p2 = transform.TransformPoint(0,0,-m_SpawnWidth/2.0f);
		Gizmos.DrawLine(p1,p2);
	}
}
