/*
 * Reads sprite rectangles for one atlas texture from a text asset by stripping punctuation and
 * splitting on quotes, then fills FastTexture instances with atlas UVs and sizes. The constructor
 * extracts the atlas pixel size and scale once. SetupFastTexture then searches the same word array
 * for each texture name and reads its fields at fixed offsets from the match.
 */
using System;
using System.Globalization;
using UnityEngine;

// load of Unity serialized atlas JSON was creating unnecessary overhead
public class AtlasManager
{
    #region members

    protected string[] m_strWords;
    protected Texture2D m_texAtlas;

    protected int m_nAtlasSerializedHeight;
    protected int m_nAtlasSerializedWidth;
    protected float m_fAtlasScale = 1f;

    #endregion

    #region constructor

    public AtlasManager(Texture2D atlas, TextAsset data)
    {
        m_texAtlas = atlas;

        // serialize data
        string strData = (null != data) ? data.text : string.Empty;

        // Logs and asks the application to quit when either asset is missing; strData is already
        // empty for a missing data asset.
        if (null == atlas || null == data)
        {
            Debug.LogError("Atlas (texture or data) is missing.");
            Application.Quit();
        }

        // remove everything except values and keys seperated by '"'
        strData = strData.Replace("\r", string.Empty);
        strData = strData.Replace("\n", string.Empty);
        strData = strData.Replace("\t", string.Empty);
        strData = strData.Replace("{", string.Empty);
        strData = strData.Replace("}", string.Empty);
        strData = strData.Replace(":", string.Empty);
        strData = strData.Replace(",", string.Empty);
        strData = strData.Replace(" ", string.Empty);

        // split values and keys into separate words
        m_strWords = strData.Split('"');
        // Scanning from the end and stopping at the last w key means only keys after it are read.
        // Later matches overwrite earlier ones, so h and scale come from the occurrences nearest
        // after that w.
        for (int i = m_strWords.Length - 1; i >= 0; i--)
        {
            if (m_strWords[i] == "scale")
            {
                float fScale;
                if (float.TryParse(m_strWords[i + 2], NumberStyles.Float, CultureInfo.InvariantCulture, out fScale))
                {
                    m_fAtlasScale = fScale;
                }
            }
            else if (m_strWords[i] == "h")
            {
                m_nAtlasSerializedHeight = int.Parse(m_strWords[i + 1]);
            }
            else if (m_strWords[i] == "w")
            {
                m_nAtlasSerializedWidth = int.Parse(m_strWords[i + 1]);
                break;
            }
        }
    }

    #endregion

    #region methods

    protected static int ms_nTextureUniqueID = 1;

    public void SetupFastTexture(FastTexture texture, bool bDualTexture, float fSizeMult)
    {
        for (int i = 0; i < m_strWords.Length; i++)
        {
            if (string.Equals(m_strWords[i], texture.Name))
            {

                // From the matched name, pixel x, y, width and height sit at i + 5, 7, 9 and 11,
                // and RealWidth and RealHeight at i + 23 and 25. Example: on a 1024 by 1024 atlas,
                // x 256, y 0, w 128, h 64 give left 0.25, top 1, width 0.125, height 0.0625, so
                // UVRect becomes (0.25, 0.9375, 0.125, 0.0625) with y flipped to count from the
                // bottom.
                float fUVLeft = Convert.ToSingle(m_strWords[i + 5]) / m_nAtlasSerializedWidth;
                float fUVTop = 1 - (Convert.ToSingle(m_strWords[i + 7]) / m_nAtlasSerializedHeight);
                float fUVWidth = Convert.ToSingle(m_strWords[i + 9]) / m_nAtlasSerializedWidth;
                float fUVHeight = Convert.ToSingle(m_strWords[i + 11]) / m_nAtlasSerializedHeight;

                texture.MainTextureUniqueID = m_texAtlas.GetNativeTextureID();
                texture.InAtlas = true;
                texture.Texture = m_texAtlas;
                texture.UVRect = new Rect(fUVLeft, fUVTop - fUVHeight, fUVWidth, fUVHeight);
                texture.RealWidth = int.Parse(m_strWords[i + 23]);
                texture.RealHeight = int.Parse(m_strWords[i + 25]);
                // Dividing by the atlas scale undoes it: a RealWidth of 64 with fSizeMult 1 and
                // scale 0.5 gives Width 128.
                texture.Width = Mathf.RoundToInt(texture.RealWidth * fSizeMult / m_fAtlasScale);
                texture.Height = Mathf.RoundToInt(texture.RealHeight * fSizeMult / m_fAtlasScale);
                texture.Shader = bDualTexture ? EShader.AlphaShift : EShader.Default;
                return;
            }
        }

        // Only reached when no word matches the name; the texture's fields are left as they were.
        Debug.LogError("Texture '" + texture.Name + "' was not found in '" + Application.loadedLevelName + "' scene.");
    }

    #endregion
}
