/*
 * Combines several screen areas into one: a point is inside when any area in the list contains it,
 * so an empty list contains nothing.
 */
using System.Collections.Generic;

public class MultiScreenArea : ScreenArea
{
    protected List<ScreenArea> m_list = new List<ScreenArea>();

    public MultiScreenArea()
    {

    }

    public List<ScreenArea> List
    {
        get
        {
            return m_list;
        }
    }

    public override bool IsWithinArea(int nPosX, int nPosY)
    {
        foreach (ScreenArea area in List)
        {
            if (area.IsWithinArea(nPosX, nPosY))
                return true;
        }
        return false;
    }
}
