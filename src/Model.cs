/*
 * Holds the common state of a 3D game entity: a unique id, side, health, size, targeting and grid
 * links, and a tint written to its material. Assigning GameObject runs SetupMaterial, which caches
 * the material TintColor writes to, so the object must be assigned before the tint changes.
 * Selection weight follows the targeting type, and fight participation follows the attacker count;
 * both are virtual so subclasses can change them.
 */
using System.Collections.Generic;
using Engine;
using UnityEngine;


public class Model : Entity3D
{
	/// <summary>
	/// Shared by all models: each constructor takes the current value and increments it, so the
	/// first model gets 1 and the next gets 2. NextUniqueID lets callers move the counter.
	/// </summary>
	private static int ms_nNextUniqueID = 1;
	public static int NextUniqueID
	{
		get { return ms_nNextUniqueID; }
		set { ms_nNextUniqueID = value; }
	}
	public int UniqueID { get; private set; }
	
	private Material m_material;
	private ESide m_eSide;
	private Color m_tintColor = Color.white;
	private bool m_bCollisionEnabled = true;


	public Model() : base()
	{
		UniqueID = ms_nNextUniqueID++;
	}

	public override GameObject GameObject 
	{
		get { return base.GameObject;  }
		set 
		{ 
			base.GameObject = value;
			SetupMaterial();
		}
	}
	/// <summary>
	/// If both renderers exist, the MeshRenderer on the root wins, because it is checked second and
	/// overwrites the skinned material found in children.
	/// </summary>
	public void SetupMaterial()
	{
		if (GameObject == null)
			return;

		SkinnedMeshRenderer skinnedMeshRenderer = GameObject.GetComponentInChildren<SkinnedMeshRenderer>();
		if (skinnedMeshRenderer != null)
			m_material = skinnedMeshRenderer.material;

		MeshRenderer meshRenderer = GameObject.GetComponent<MeshRenderer>();
		if (meshRenderer != null)
			m_material = meshRenderer.material;
	}

	public Color TintColor
	{
		get
		{
			return m_tintColor;
		}
		set 
		{
			// Writes only on a real change, setting both the main colour and the _TintColor shader
			// property.
			if (Global.Helper.ColoursAreDifferent(m_tintColor, value))
			{
				m_tintColor = value;
				m_material.color = value;
				m_material.SetColor( "_TintColor", value );
			}
		}
	}
	
	public LinkedListNode<TargetingManager.VisualTarget> VisualTargetingNode { get; set; }
	public LinkedListNode<Model> EffectiveTargetingNode { get; set; }
	public bool EffectiveTargeted { get { return EffectiveTargetingNode != null; } }
	/// <summary>
	/// What sort of target is this? E.g. basic etc.)
	/// </summary>
	public ETargetType EffectiveTargetType { get; set; }
	public ETargetType VisualTargetType { get; set; }


	/// <summary>
	/// The below 2 are virtual, since they may change depending on the state of the model, e.g. levelobjs manning a tower 
	/// </summary>
	public virtual bool IsParticipatingInFight { get { return WarriorsAttackingCount > 0; } }

	public virtual FixedPoint TargetSelectionWeight
	{
		get
		{
			switch (EffectiveTargetType)
			{
				case ETargetType.Regular:
					return Global.Consts.Battle.Targeting.RegularTargetSelectionWeight;
				case ETargetType.Auto:
					return Global.Consts.Battle.Targeting.AutoTargetSelectionWeight;
				default:
					return 0;
			}
		}
	}
	public bool CollisionEnabled
	{
		get { return m_bCollisionEnabled; }
		set { m_bCollisionEnabled = value; }
	}
	public FixedPoint Radius { get; set; }
	public ESide Side 
	{
		get { return m_eSide; }
		set { m_eSide = value; }
	}

	/// <summary>
	/// A health of exactly zero counts as dead.
	/// </summary>
	public bool IsAlive { get { return HealthNow > 0; } }
	public bool IsDead { get { return HealthNow <= 0; } }

	public FixedPoint HealthNow { get; set; }
	public FixedPoint HealthMax { get; set; }
	public FixedPoint Height { get; set; }
	public FixedPoint DamageMult { get; set; }
	/// <summary>
	/// Cached for efficiency - representing stats bounding radius
	/// </summary>
	public BoundingShape BoundingShape { get; set; }
	public LinkedListNode<Model> SelectableNode { get; set; }
	public int WarriorsAttackingCount { get; set; }
	public bool HasNoAttackers { get { return WarriorsAttackingCount == 0; } }

	public SpaceGrid<Model>.ModelInGridData InGridData { get; set; }
}
