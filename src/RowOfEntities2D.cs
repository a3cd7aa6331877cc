/*
 * Lays out 2D entities side by side in one row centred on CenterPos, in insertion order. Size is
 * derived from each entity's scaled width and height plus spacing. Only setting CenterPos or
 * calling UpdateSpritePositions moves entities, so after Add, Remove or a Spacing change the
 * layout must be refreshed by hand. Depth and Alpha just forward to every member.
 */
using System.Collections.Generic;

public class RowOfEntities2D
{
    private FixedVector2 m_vCenterPos;
    private LinkedList<Entity2D> m_allEntities2D = new LinkedList<Entity2D>();
    private FixedPoint m_fSpacing = (FixedPoint)0f;

    public RowOfEntities2D()
    { }

    public LinkedList<Entity2D> AllEntities2D
    {
        get { return m_allEntities2D; }
    }

    public void Add(Entity2D entity)
    {
        m_allEntities2D.AddLast(entity);
    }

    public void Remove(Entity2D entity)
    {
        m_allEntities2D.Remove(entity);
    }

    public FixedPoint Spacing
    {
        get { return m_fSpacing; }
        set { m_fSpacing = value;  }
    }

    public FixedPoint Width
    {
        get
        {
            FixedPoint fWidth = (FixedPoint)0f;
            if(m_allEntities2D.Count > 0)
            {
                foreach(Entity2D entity in m_allEntities2D)
                {
                    fWidth += entity.Width * entity.Scale;
                }
                // Spacing falls only between neighbours: three items 10 wide with spacing 2 give
                // 34; an empty row is 0.
                fWidth += ((FixedPoint)m_allEntities2D.Count - (FixedPoint)1f) * Spacing;
            }

            return fWidth;
        }
    }

    public FixedPoint Height
    {
        get
        {
            FixedPoint fHeight = (FixedPoint)0f;

            foreach(Entity2D entity in m_allEntities2D)
            {
                var entityHeight = entity.Height * entity.Scale;
                fHeight = entityHeight > fHeight ? entityHeight : fHeight;
            }

            return fHeight;
        }
    }

    public int Depth
    {
        set
        {
            foreach(Entity2D entity in m_allEntities2D)
            {
                entity.Depth = value;
            }
        }
    }

    public FixedPoint Alpha
    {
        set
        {
            foreach(Entity2D entity in m_allEntities2D)
            {
                entity.Alpha = value;
            }
        }
    }

    public virtual FixedVector2 CenterPos
    {
        get { return m_vCenterPos; }
        set
        {
            m_vCenterPos = value;
            UpdateSpritePositions();
        }
    }

    public void UpdateSpritePositions()
    {
        // Walks right from the left edge, stepping half an entity to its centre, then the other
        // half plus spacing; e.g. centre 0, widths 10 and 20, spacing 2: edge −16, centres −11 and
        // 6.
        FixedVector2 vLeftFirstPos = m_vCenterPos - new FixedVector2(Width / 2, 0);

        foreach(Entity2D entity in m_allEntities2D)
        {
            FixedPoint fHalfWidth = entity.Width * entity.Scale * (FixedPoint)0.5f;
            vLeftFirstPos += new FixedVector2(fHalfWidth, 0);

            entity.CenterPos = vLeftFirstPos;
            vLeftFirstPos += new FixedVector2(fHalfWidth + Spacing, 0);
        }
    }
}
