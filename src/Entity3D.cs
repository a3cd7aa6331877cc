/*
 * Wraps a Unity GameObject and its transform for an object placed in fixed-point game coordinates.
 * The constructor creates a placeholder object. Assigning GameObject destroys the previous object
 * and caches the new transform, so Position and the scale and rotation setters need a non-null
 * object. Game y and z are swapped when written to Unity's local position, and Rotation turns
 * about Unity's y axis.
 */
using UnityEngine;

public abstract class Entity3D : Entity
{
    protected GameObject      m_gameObject = null;
    protected Transform       m_transform;
    protected FixedVector3    m_vPosition       = FixedVector3.zero;
    protected FixedPoint      m_fRotation;

    #region Properties

    public Entity3D ()
    {
        m_gameObject = new GameObject();
        m_gameObject.name = "Dummy Entity3D() gameObject";
        m_transform = m_gameObject.transform;
    }

    public virtual GameObject GameObject
    {
        get
        {
            return m_gameObject;
        }

        set
        {
            if (m_gameObject)
            {
                // Unity destroys the old object later in the frame, not at once.
                Object.Destroy(m_gameObject);
            }

            m_gameObject = value;
            m_transform  = (m_gameObject) ? m_gameObject.transform : null;
        }
    }

    public FixedVector3 Position
    {
        get
        {
            return m_vPosition;
        }

        set
        {
            m_vPosition                  = value;
            // The game's y and z are exchanged here, so game z becomes Unity's vertical axis.
            m_transform.localPosition = new Vector3(
                value.x.ToFloat(),
                value.z.ToFloat(),
                value.y.ToFloat());
        }
    }

    public FixedPoint Scale
    {
        get
        {
            var currentScale = m_transform.localScale;
            // Average of the three local scale axes; ScaleUp reads and writes only z, ScaleSides
            // only x and y.
            return (currentScale.x + m_transform.localScale.y + m_transform.localScale.z)/3;
        }

        set
        {
            float v = value.ToFloat();
            m_transform.localScale = new Vector3(v,v,v);
        }
    }

    public FixedPoint ScaleUp
    {
        get
        {
            return m_transform.localScale.z;
        }
        set
        {
            m_transform.localScale = new Vector3(m_transform.localScale.x, m_transform.localScale.y, value.ToFloat());
        }
    }

    public FixedPoint ScaleSides
    {
        get
        {
            var currentScale = m_transform.localScale;
            return (currentScale.x + m_transform.localScale.y)/2;
        }

        set
        {
            float v = value.ToFloat();
            m_transform.localScale = new Vector3(v, v, m_transform.localScale.z);
        }
    }

    public FixedPoint Rotation
    {
        get
        {
            return m_fRotation;
        }

        set
        {
            // Compared against the cached value, so setting the same value does not undo a
            // rotation applied to the transform elsewhere.
            if (m_fRotation != value)
            {
                var localRotation = m_transform.localRotation;
                var eulerAngles = localRotation.eulerAngles;
                localRotation.eulerAngles = new Vector3(eulerAngles.x, value.ToFloat(), eulerAngles.z);
                m_transform.localRotation = localRotation;

                m_fRotation = value;
            }
        }
    }
    #endregion
}
