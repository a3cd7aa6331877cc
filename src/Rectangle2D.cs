/*
 * A plain 2D entity created with NativeTextureID set to int.MaxValue.
 */
using UnityEngine;


public class Rectangle2D : Entity2D
{

    public Rectangle2D() : base()
    {
        NativeTextureID = int.MaxValue;
    }
}
