/*
 * Wraps one TextPool; Destroy clears the text's ScreenArea before returning the text to the pool.
 */
using UnityEngine;

public class WorldTextManager
{
    private readonly TextPool m_entitiesPool;

    public WorldTextManager(World world, int nEstimatedMax)
    {
        m_entitiesPool = new TextPool(world, nEstimatedMax);
    }

    public Text Create()
    {
        return m_entitiesPool.Request();
    }

    public void Destroy(Text text)
    {
        text.ScreenArea = null;
        m_entitiesPool.Release(text);
    }

    public void AllocateMax()
    {
        m_entitiesPool.AllocateMax();
    }
}
