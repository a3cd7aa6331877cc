/// <summary>
/// Circular pixel region, optionally cut to the half with Y or X at or beyond the centre; setting
/// both flags keeps one quarter.
/// </summary>
public class ScreenAreaCircle : ScreenArea
{
    protected FixedPoint m_fX;
    protected FixedPoint m_fY;
    protected FixedPoint m_fRadius;

    protected bool m_bUseOnlyBottom;
    protected bool m_bUseOnlyRight;

    public ScreenAreaCircle(FixedPoint fX, FixedPoint fY, FixedPoint fRadius)
    {
        m_fX = fX;
        m_fY = fY;
        m_fRadius = fRadius;
    }

    public FixedPoint   X
    {
        get { return m_fX; }
        set { m_fX = value;  }
    }

    public FixedPoint   Y
    {
        get { return m_fY; }
        set { m_fY = value;  }
    }

    public FixedPoint   Radius
    {
        get { return m_fRadius; }
        set { m_fRadius = value;  }
    }

    public bool UseOnlyBottom
    {
        get { return m_bUseOnlyBottom; }
        set { m_bUseOnlyBottom = value;  }
    }

    public bool UseOnlyRight
    {
        get { return m_bUseOnlyRight; }
        set { m_bUseOnlyRight = value; }
    }

    public override bool IsWithinArea(int nPosX, int nPosY)
    {
        // The centre is converted with ToInt and the squared offset compared with the squared
        // radius, so the rim is inside: centre (10,10), radius 5, point (13,14) gives 9 + 16 = 25,
        // inside.
        int nCircleCenterX = m_fX.ToInt();
        int nCircleCenterY = m_fY.ToInt();

        float   fDiff = (nPosX - nCircleCenterX) * (nPosX - nCircleCenterX) +
                        (nPosY - nCircleCenterY) * (nPosY - nCircleCenterY);

        bool    circleBound = fDiff <= (m_fRadius * m_fRadius).ToFloat();
        // A point on the centre row or column passes the half tests.
        bool    bottomBound = !UseOnlyBottom || (nPosY >= nCircleCenterY);
        bool    rightBound = !UseOnlyRight || (nPosX >= nCircleCenterX);

        bool    bRes = circleBound && bottomBound && rightBound;

        return bRes;
    }
}
