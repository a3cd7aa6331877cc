using System;
using UnityEngine;

// this tool is there to save time on main texture swapping using normal Unity system
// idea - single texture atlas with all game textures - it will save tons of fps
[Serializable]
public class FastTexture
{
    #region members

    public string Name;
    // if this texture is not found directly it is probably in atlas
    // let atlas instance outside this class know about this texture (it is being used)
    public Atlas Atlas;

    protected bool m_bInAtlas = false;
    protected Texture2D m_texture;   // texture (can be null if we are using atlas)
    protected Rect m_uvRect;         // UVs of the texture inside of atlas
    protected int m_nWidth;
    protected int m_nHeight;
    protected int m_nRealWidth;
    protected int m_nRealHeight;
    protected EShader m_eShader;
    protected int m_nMainTextureUniqueID = -1;

    #endregion

    #region constructor

    /// <summary>
    /// Wraps a standalone texture: UVs cover the whole image and Width/Height start as the real
    /// size times fSizeMult.
    /// </summary>
    public FastTexture( Texture2D texture, float fSizeMult = 1f )
    {
        // The native ID is what the renderer compares to decide when a new batch must start, so it
        // must match the texture actually drawn.
        m_nMainTextureUniqueID = texture.GetNativeTextureID();

        m_bInAtlas = false;
        m_texture = texture;

        m_uvRect = new Rect(0f, 0f, 1f, 1f);

        Name = texture.name;
        m_nRealWidth = texture.width;
        m_nRealHeight = texture.height;
        SetSizeMult(fSizeMult);
        m_eShader = EShader.Default;
    }

    #endregion

    #region accessors

    public int MainTextureUniqueID
    {
        get { return m_nMainTextureUniqueID; }
        set { m_nMainTextureUniqueID = value; }
    }

    public bool InAtlas
    {
        get { return m_bInAtlas; }
        set { m_bInAtlas = value; }
    }

    public Texture2D Texture
    {
        get { return m_texture; }
        set { m_texture = value; }
    }

    public Rect UVRect
    {
        get { return m_uvRect; }
        set { m_uvRect = value; }
    }

    public int Width
    {
        get { return m_nWidth; }
        set { m_nWidth = value; }
    }

    public int Height
    {
        get { return m_nHeight; }
        set { m_nHeight = value; }
    }

    public int RealWidth
    {
        get { return m_nRealWidth; }
        set { m_nRealWidth = value; }
    }

    public int RealHeight
    {
        get { return m_nRealHeight; }
        set { m_nRealHeight = value; }
    }

    public EShader Shader
    {
        get { return m_eShader; }
        set { m_eShader = value; }
    }

    #endregion

    #region methods

    /// <summary>
    /// Only resolves through the atlas while no texture is assigned; a texture already set,
    /// directly or by an earlier call, is left as it is.
    /// </summary>
    public void Setup(float fSizeMult = 1f)
    {
        // setup
        if (null == m_texture && null != Atlas)
        {
            Atlas.SetupFastTexture(this, fSizeMult);
        }
    }

    /// <summary>
    /// Entries with a texture are skipped, so calling this again on the same array does no extra
    /// lookups.
    /// </summary>
    public static void SetupFastTextures(FastTexture[] fastTextures, float fSizeMult = 1f)
    {
        foreach (var fastTexture in fastTextures)
        {
            if (null == fastTexture.Texture)
            {
                fastTexture.Setup(fSizeMult);
            }
        }
    }

    /// <summary>
    /// Real size stays untouched; for example 64x32 with 1.5 gives 96x48. Values are rounded to
    /// whole pixels.
    /// </summary>
    public void SetSizeMult(float fSizeMult)
    {
        m_nWidth = Mathf.RoundToInt(m_nRealWidth * fSizeMult);
        m_nHeight = Mathf.RoundToInt(m_nRealHeight * fSizeMult);
    }

    #endregion
}
