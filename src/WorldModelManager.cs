/*
 * Keeps one ModelPool per prefab, keyed by the hash of the prefab's name; InitPool must run before
 * Create or Destroy uses that key.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldModelManager
{
    // parents
    protected World m_world;
    protected Dictionary<int, ModelPool> m_allPools = new Dictionary<int, ModelPool>();

    public WorldModelManager(World world)
    {
        m_world = world;
    }

    public void InitPool(GameObject prfbObj, int nEstimatedMax)
    {
        ModelPool pool = new ModelPool(m_world, prfbObj, nEstimatedMax);
        int key = prfbObj.name.GetHashCode();
        m_allPools.Add(key, pool);
    }

    public Model Create(GameObject prfbObj)
    {
        int key = prfbObj.name.GetHashCode();
        return m_allPools[key].Request();
    }

    public void Destroy(Model model)
    {
        // The instance's GameObject name must hash the same as its prefab's name, or the pool
        // lookup throws.
        int key = model.GameObject.name.GetHashCode();
        m_allPools[key].Release(model);
    }

    public void AllocateMax()
    {
        foreach (var pool in m_allPools.Values)
        {
            pool.AllocateMax();
        }
    }
}
