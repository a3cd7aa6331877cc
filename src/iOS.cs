/// <summary>
/// Reports whether the device is an iPad; IsiPad always returns false.
/// </summary>
public class iOS
{
    public static bool IsiPad()
    {
        return false;
    }
}
