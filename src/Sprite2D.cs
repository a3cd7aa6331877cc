/// <summary>
/// A 2D entity that draws one texture, passes that texture's native ID to the entity, and can size
/// itself from the texture's pixel size, optionally scaled by the stage factors.
/// </summary>
public class Sprite2D : Entity2D
{
    private FastTexture m_texture;
    
    //---------------------------

    public Sprite2D()
    {
    }

    public FastTexture Texture
    {
        get 
        {
            return m_texture;
        } 
        
        set
        {
            if(m_texture != value)
            {
                m_texture = value;

                if (m_texture == null) { 
                    NativeTextureID = 0;
                } else
                {
                    NativeTextureID = m_texture.MainTextureUniqueID;
                }
            }
        }
    }
    
    public void ResizeToTexture()
    {
        Width = m_texture.Width;
        Height = m_texture.Height;
    }
    
    public void ResizeToTextureFix()
    {
        Width = m_texture.Width * Stage.FixX;
        Height = m_texture.Height * Stage.FixY;
    }
    
    public void ResizeToTextureFixNoStretch()
    {
        // Using the smaller factor keeps the aspect ratio: a 100 by 50 texture with factors 2 and
        // 1.5 becomes 150 by 75.
        FixedPoint fixS = MathFixed.Min(Stage.FixX, Stage.FixY);
        
        Width = m_texture.Width * fixS;
        Height = m_texture.Height * fixS;
    }   
}
