/*
 * Picks the atlas texture and layout data that match the current game locale, and hands
 * FastTexture setup to an AtlasManager built on first use. SetupFastTexture builds the manager on
 * its first call and reuses it afterwards. The locale in effect at that first call therefore
 * decides the atlas for the life of this component.
 */
using UnityEngine;

public class Atlas : UnityEngine.MonoBehaviour
{
    #region member variables

    public Texture2D m_texAtlas;
    public TextAsset m_texData;

    public Texture2D m_texAtlasLT;
    public TextAsset m_texDataLT;

    public Texture2D m_texAtlasRU;
    public TextAsset m_texDataRU;

    public Texture2D m_texAtlasFR;
    public TextAsset m_texDataFR;

    public Texture2D m_texAtlasDE;
    public TextAsset m_texDataDE;

    public Texture2D m_texAtlasIT;
    public TextAsset m_texDataIT;

    public Texture2D m_texAtlasES;
    public TextAsset m_texDataES;

    /// <summary>
    /// Passed to the manager for each texture: true gives the AlphaShift shader, false the Default
    /// one.
    /// </summary>
    public bool m_bDualTexture = true;

    protected AtlasManager m_manager;
    #endregion

    #region methods

    protected void SetupManagerForLocate(Texture2D atlas, TextAsset data)
    {
        // Builds only when no manager exists yet and both assets for the locale are assigned. A
        // locale with a missing texture or data asset falls through to the default pair.
        if (null == m_manager && null != atlas && null != data)
        {
            m_manager = new AtlasManager(atlas, data);
        }
    }

    protected void SetupManager()
    {
        if (null == m_manager)
        {
            switch (Global.Helper.GetCurrentGameLocale())
            {
                case EGameLocale.LT:
                    SetupManagerForLocate(m_texAtlasLT, m_texDataLT);
                    break;
                case EGameLocale.RU:
                    SetupManagerForLocate(m_texAtlasRU, m_texDataRU);
                    break;
                case EGameLocale.FR:
                    SetupManagerForLocate(m_texAtlasFR, m_texDataFR);
                    break;
                case EGameLocale.DE:
                    SetupManagerForLocate(m_texAtlasDE, m_texDataDE);
                    break;
                case EGameLocale.IT:
                    SetupManagerForLocate(m_texAtlasIT, m_texDataIT);
                    break;
                case EGameLocale.ES:
                    SetupManagerForLocate(m_texAtlasES, m_texDataES);
                    break;
            }

            // Reached for any locale without a case above, or whose pair was incomplete, so the
            // default pair is used.
            if (null == m_manager)
            {
                m_manager = new AtlasManager(m_texAtlas, m_texData);
            }
        }
    }

    public void SetupFastTexture(FastTexture fastTexture, float fSizeMult)
    {
        SetupManager();

        m_manager.SetupFastTexture(fastTexture, m_bDualTexture, fSizeMult);
    }

    #endregion
}
