/*
 * Acts as the central registry for a scene: it holds the managers, the list of selectable models,
 * and a two-level sorted index of 2D entities that sets drawing order. AddEntity2DForRendering
 * files an entity and stores its list node. RemEntity2DFromRendering uses that node to unlink the
 * entity and prunes buckets that become empty. AllRenderableEntities2D walks depth ascending, then
 * texture ID ascending, then insertion order. An entity's Depth and NativeTextureID must stay
 * unchanged while it is registered, because removal looks it up by them.
 */
using System.Collections.Generic;

public class World
{
	/// <summary>
	/// The outer key is depth, the inner key is native texture ID, and each bucket is a list in
	/// insertion order. Empty buckets are removed, so iteration never visits them.
	/// </summary>
	private readonly SortedDictionary<int, SortedDictionary<int, LinkedList<Entity2D>>> m_allSortedEntitiesForRendering;

	public LinkedList<Model> AllSelectables { get; private set; }

	public God God { get; set; }
	public SmartCamera ActiveCamera { get; set; }
	public DeadWarriorSoulsManager DeadWarriorSoulsManager { get; set; }
	public SpellGlowManager SpellGlowManager { get; set; }

	public WorldRectangle2DManager Rectangles { get; set; }
	public WorldSprite2DManager Sprites { get; set; }
	public WorldTextManager Texts { get; set; }
	public FlyingResourcesTexts FlyingResourcesTexts { get; set; }
	public WorldModelManager Models { get; set; }
    public WorldWarriorsManager Warriors { get; set; }
	public WorldLevelObjManager LevelObjs { get; set; }

	public World()
	{
		m_allSortedEntitiesForRendering = new SortedDictionary<int, SortedDictionary<int, LinkedList<Entity2D>>>();
		AllSelectables = new LinkedList<Model>();
	}

	public void AddEntity2DForRendering( Entity2D entity )
	{
		SortedDictionary<int, LinkedList<Entity2D>> allCurrentDepthEntities;
		if (m_allSortedEntitiesForRendering.ContainsKey(entity.Depth)) {
			allCurrentDepthEntities = m_allSortedEntitiesForRendering[entity.Depth];
		} else {
			allCurrentDepthEntities = new SortedDictionary<int, LinkedList<Entity2D>>();
			m_allSortedEntitiesForRendering.Add(entity.Depth, allCurrentDepthEntities);
		}

		LinkedList<Entity2D> allCurrentTextureEntities;
		if (allCurrentDepthEntities.ContainsKey(entity.NativeTextureID)) {
			allCurrentTextureEntities = allCurrentDepthEntities[entity.NativeTextureID];
		} else {
			allCurrentTextureEntities = new LinkedList<Entity2D>();
			allCurrentDepthEntities.Add(entity.NativeTextureID, allCurrentTextureEntities);
		}

		// Storing the node lets removal unlink the entity in constant time without searching the
		// list.
		entity.RenderingNode = allCurrentTextureEntities.AddLast( entity );
	}

	public void RemEntity2DFromRendering( Entity2D entity )
	{
		SortedDictionary<int, LinkedList<Entity2D>> allCurrentDepthEntities = m_allSortedEntitiesForRendering[entity.Depth];
		LinkedList<Entity2D> allCurrentTextureEntities = allCurrentDepthEntities[entity.NativeTextureID];
		allCurrentTextureEntities.Remove( entity.RenderingNode );
		// Prunes the texture bucket, then the depth bucket if that emptied too; removing the only
		// entity at depth 3 drops depth 3 entirely.
		if (allCurrentTextureEntities.Count == 0) {
			allCurrentDepthEntities.Remove(entity.NativeTextureID);
			if (allCurrentDepthEntities.Count == 0) {
				m_allSortedEntitiesForRendering.Remove(entity.Depth);
			}
		}
		entity.RenderingNode = null;
	}

	/// <summary>
	/// Yields lazily, so adding or removing entities while a caller enumerates makes
	/// SortedDictionary throw InvalidOperationException.
	/// </summary>
	public IEnumerable<Entity2D> AllRenderableEntities2D()
	{
		foreach ( var allEntitiesInLayer in m_allSortedEntitiesForRendering.Values ) {
			foreach ( var allSameTextureEntities in allEntitiesInLayer.Values ) {
				foreach ( var entity in allSameTextureEntities ) {
					yield return entity;
				}
			}
		}
	}

	/// <summary>
	/// Scans living models linearly and compares squared distances, which order the same as real
	/// distances without a square root. It returns null when no model is alive, and the first of
	/// equally near models wins because only a strictly smaller distance replaces it.
	/// </summary>
	public T FindNearestModel<T>( FixedVector2 vPosition, LinkedList<T> models ) where T : Model
	{
		FixedPoint fDistMin = FixedPoint.MaxValue;
		T nearestModel = null;

		foreach ( T model in models ) {
			if ( !model.IsAlive ) {
				continue;
			}

			FixedPoint fSquareDist = (((FixedVector2)model.Position) - vPosition).SqrMagnitude();
			if ( fSquareDist < fDistMin ) {
				fDistMin = fSquareDist;
				nearestModel = model;
			}
		}

		return nearestModel;
	}
}
