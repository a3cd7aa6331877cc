/// <summary>
/// Base for regions that test whether an integer screen point lies inside them.
/// </summary>
public abstract class ScreenArea
{
    public abstract bool IsWithinArea(int nPosX, int nPosY);
}
