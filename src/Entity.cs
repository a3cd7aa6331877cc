/*
 * Base of every world object. World can be assigned once; any later assignment throws, even one
 * repeating the same world.
 */
using UnityEngine;

public abstract class Entity
{
    private World m_world;

    public Entity()
    {
    }

    public World World
    {
        get { return m_world; }
        set
        {
            if (m_world == null) 
            {
                m_world = value;
            } 
            else 
            {
                throw new System.Exception("World variable of entity should be set only once and by the world.");
            }
        }
    }
}
