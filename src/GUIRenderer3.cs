using System.Collections.Generic;
using UnityEngine;

public class GUICam : UnityEngine.MonoBehaviour
{
    public Material alphaShiftMaterial;

    public void Start()
    {
        camera.cullingMask &= ~(1 << 9);   // exclude layer 9
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer)
        {
            transform.position = new Vector3(Stage.ScreenWidth / 2 + 0.5f, Stage.ScreenHeight / 2 - 0.5f, -1f);
        }
        else
        {
            transform.position = new Vector3((float)(Stage.ScreenWidth / 2), (float)(Stage.ScreenHeight / 2), -1f);
        }

        camera.orthographicSize = (float)(Stage.ScreenHeight / 2);
    }

    public void OnPostRender()
    {
        var go = GameObject.Find("Game");
        var gameComponent = go.GetComponent<Game>();
        gameComponent.OnGUIRender();
    }
}

public class GUIRenderer
{
    #region nested classes

    protected class Quad
    {
        public Vector3 m_vertex1;
        public Vector3 m_vertex2;
        public Vector3 m_vertex3;
        public Vector3 m_vertex4;

        public FixedPoint m_uMin;
        public FixedPoint m_uMax;

        public FixedPoint m_vMin;
        public FixedPoint m_vMax;

        public Color m_colour;
    }

    #endregion

    #region members

    protected List<Mesh> m_allMeshes = new List<Mesh>();
    protected int m_nNextMesh = 0;

    // info for fastest entities renderer
    protected Quad[] m_allBatchedQuads = new Quad[100];

    protected Material m_simpleBlendMaterial;
    protected Material m_alphaShiftMaterial;
    protected Material m_renderMaterial;

    protected int m_nQuadsToRender = 0;

    // screen
    protected FixedPoint m_fScreenWidth;
    protected FixedPoint m_fScreenHeight;

    // dummy texture
    protected FastTexture m_texWhite;

    #endregion

    #region methods

    // nice batching save thousands of Unity3D calls in same frame
    protected static bool ms_bPrintInfo = true;
    protected Quad GetNextQuadForSetup()
    {
#if UNITY_EDITOR
        // find out how many quads are being needed
        if ( ms_bPrintInfo && ( m_allBatchedQuads.Length == m_nQuadsToRender) )
        {
            Debug.LogError("Error GUIRenderer too low m_allBatchedQuads.Length: " + m_allBatchedQuads.Length);
        }
#endif

        // sometimes ( Menu with lot of low poly Spheres and other simple entities ) we need more than 100 :) ( was performance breaker )
        if (m_allBatchedQuads.Length == m_nQuadsToRender)
        {
            var allNewBatchedQuads = new Quad[m_allBatchedQuads.Length + 20];

            for (int i = 0; i < m_allBatchedQuads.Length; i++)
            {
                allNewBatchedQuads[i] = m_allBatchedQuads[i];
            }
            for (int i = m_allBatchedQuads.Length; i < allNewBatchedQuads.Length; i++)
            {
                allNewBatchedQuads[i] = new Quad();
            }

            m_allBatchedQuads = allNewBatchedQuads;
        }

        var batchQuad = m_allBatchedQuads[m_nQuadsToRender];

        return batchQuad;
    }

    public void Start()
    {
        m_fScreenWidth = (FixedPoint)(Stage.ScreenWidth);
        m_fScreenHeight = (FixedPoint)(Stage.ScreenHeight);

        // pre-create quads
        for (int i = 0; i < m_allBatchedQuads.Length; i++)
        {
            m_allBatchedQuads[i] = new Quad();
        }

        // create supporting dummy texture
        Texture2D m_texDummy = new Texture2D(4, 4, TextureFormat.ARGB32, false);
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                m_texDummy.SetPixel(j, i, Color.white);
            }
        }
        m_texDummy.Apply(false);
        m_texWhite = new FastTexture(m_texDummy);

        // fastest entities renderer texturing materials
        m_simpleBlendMaterial = new Material(Shader.Find("Custom/SimpleBlend"));
        m_alphaShiftMaterial = new Material(Shader.Find("Custom/AlphaShift"));
    }

    protected void RenderAllBatchedQuads()
    {
        if (0 == m_nQuadsToRender)
        {
            return;
        }

        GL.PushMatrix();
        m_renderMaterial.SetPass(0);
        GL.LoadPixelMatrix(0, Stage.ScreenWidth - 1, 0, Stage.ScreenHeight - 1);
        GL.Begin(GL.QUADS);

        for (int i = 0; i < m_nQuadsToRender; i++)
        {
            var batchQuad = m_allBatchedQuads[i];
            GL.Color(batchQuad.m_colour);
            GL.TexCoord2(batchQuad.m_uMin.ToFloat(), batchQuad.m_vMax.ToFloat());
            GL.Vertex(batchQuad.m_vertex3);
            GL.Color(batchQuad.m_colour);
            GL.TexCoord2(batchQuad.m_uMax.ToFloat(), batchQuad.m_vMax.ToFloat());
            GL.Vertex(batchQuad.m_vertex4);
            GL.Color(batchQuad.m_colour);
            GL.TexCoord2(batchQuad.m_uMax.ToFloat(), batchQuad.m_vMin.ToFloat());
            GL.Vertex(batchQuad.m_vertex2);
            GL.Color(batchQuad.m_colour);
            GL.TexCoord2(batchQuad.m_uMin.ToFloat(), batchQuad.m_vMin.ToFloat());
            GL.Vertex(batchQuad.m_vertex1);
        }

        GL.End();
        GL.PopMatrix();

        m_nQuadsToRender = 0;
    }

    protected void AddQuad(FastTexture texture, Quad quad)
    {
        // check if it is atlassed and fix the UVs
        if (texture.InAtlas)
        {
            Rect uv = texture.UVRect;

            quad.m_uMin = (FixedPoint)uv.xMin + quad.m_uMin * (FixedPoint)uv.width;
            quad.m_vMin = (FixedPoint)uv.yMin + quad.m_vMin * (FixedPoint)uv.height;
            quad.m_uMax = (FixedPoint)uv.xMin + quad.m_uMax * (FixedPoint)uv.width;
            quad.m_vMax = (FixedPoint)uv.yMin + quad.m_vMax * (FixedPoint)uv.height;
        }

        m_nQuadsToRender++;
    }

    protected void PrepareRenderMaterial(Entity2D entity)
    {
        var texture = m_texWhite;

        var en = (entity as Sprite2D);
        if (null != en)
        {
            texture = en.Texture;
        }
        var text = (entity as Text);
        if (null != text)
        {
            texture = text.Font.Texture;
        }

        switch (texture.Shader)
        {
            case EShader.AlphaShift:
                m_alphaShiftMaterial.SetTexture("_MainTex", texture.Texture);
                m_renderMaterial = m_alphaShiftMaterial;
                break;
            case EShader.Default:
            default:
                m_simpleBlendMaterial.SetTexture("_MainTex", texture.Texture);
                m_renderMaterial = m_simpleBlendMaterial;
                break;
        }
    }

    public void Render(World world)
    {
        if (null != world.ActiveCamera && null != world.ActiveCamera.Soul && world.ActiveCamera.Soul.CameraFPSMode)
        {
            // none of these GUI elements are rendered in FPS mode
            return;
        }

        m_nNextMesh = 0;
        int nNextTextureUniqueID = -1;
        foreach (var entity in world.AllRenderableEntities2D())
        {
            if ( nNextTextureUniqueID != entity.NativeTextureID)
            {
                RenderAllBatchedQuads();

                PrepareRenderMaterial (entity);

                nNextTextureUniqueID = entity.NativeTextureID;
            }

            var sp = (entity as Sprite2D);
            if (null != sp)
            {
                Quad quad = GetNextQuadForSetup();

                // matrix
                var matrix = sp.GetMatrixObjectToView();

                // calculate half width and half height
                float fHalfWidth = sp.Width.ToFloat() * 0.5f;
                float fHalfHeight = sp.Height.ToFloat() * 0.5f;

                quad.m_vertex1 = matrix.MultiplyPoint(new Vector3(-fHalfWidth, -fHalfHeight, 0f));
                quad.m_vertex2 = matrix.MultiplyPoint(new Vector3(fHalfWidth, -fHalfHeight, 0f));
                quad.m_vertex3 = matrix.MultiplyPoint(new Vector3(-fHalfWidth, fHalfHeight, 0f));
                quad.m_vertex4 = matrix.MultiplyPoint(new Vector3(fHalfWidth, fHalfHeight, 0f));

                quad.m_colour = sp.Colour;
                quad.m_uMin = (FixedPoint)0;
                quad.m_vMin = (FixedPoint)0;
                quad.m_uMax = (FixedPoint)1;
                quad.m_vMax = (FixedPoint)1;

                // add new quad to be batched later on
                AddQuad(sp.Texture, quad);
                continue;
            }

            var text = (entity as Text);
            if (null != text && text.Value.Length > 0)
            {
                AngelFont font = text.Font;
                FastTexture fastTexture = font.Texture;

                float fInvTextureWidth = 1f / (fastTexture.RealWidth);
                float fInvTextureHeight = 1f / (fastTexture.RealHeight);

                var strText = text.Value;

                float fFullWidth = text.Width.ToFloat();
                float fFullHeight = text.Height.ToFloat();

                float fX = -(fFullWidth * 0.5f);
                float fY = -(fFullHeight * 0.5f);

                AngelFont.LineInfo info = font.ProcessSingleLineInfo(strText, 1f);

                // width and height of one line
                float fWidthMult = fFullWidth / info.LineWidth;
                float fHeightMult = fFullHeight / info.LineHeight;

                float fLocalX = fX;
                float fLocalY = fY;

                var matrix = text.GetMatrixObjectToView();

                for (int i = 0; i < strText.Length; i++)
                {
                    char chrText = strText[i];

                    if (strText[i] == '\n' || strText[i] == '\r' || strText[i] == '\t') {
                        // skip new lines or tabs
                        chrText = ' ';
                    }
                    
                    if (chrText < font.Chars.Length)
                    {
                        AngelFont.Character chrMyFont = font.Chars[chrText];

                        float fAdjustedXOffset = chrMyFont.XOffset * fWidthMult;
                        float fAdjustedYOffset = chrMyFont.YOffset * fHeightMult;
                        float fAdjustedXAdvance = chrMyFont.XAdvance * fWidthMult;

                        float fAdjustedWidth = chrMyFont.Width * fWidthMult;
                        float fAdjustedHeight = chrMyFont.Height * fHeightMult;

                        Quad quad = GetNextQuadForSetup();
                        quad.m_vertex1 = matrix.MultiplyPoint(new Vector3(fLocalX + fAdjustedXOffset, -(fLocalY + fAdjustedYOffset), 0));
                        quad.m_vertex2 = matrix.MultiplyPoint(new Vector3(fLocalX + fAdjustedXOffset + fAdjustedWidth, -(fLocalY + fAdjustedYOffset), 0));
                        quad.m_vertex3 = matrix.MultiplyPoint(new Vector3(fLocalX + fAdjustedXOffset, -(fLocalY + fAdjustedYOffset + fAdjustedHeight), 0));
                        quad.m_vertex4 = matrix.MultiplyPoint(new Vector3(fLocalX + fAdjustedXOffset + fAdjustedWidth, -(fLocalY + fAdjustedYOffset + fAdjustedHeight), 0));

                        if (Texts.IsGoldOrDiamondSpecialCharacter(chrText)) {
                            quad.m_colour = new Color(1f, 1f, 1f, text.Colour.a);
                        } else {
                            quad.m_colour = text.Colour;
                        }

                        quad.m_uMin = (FixedPoint) (chrMyFont.X * fInvTextureWidth);
                        quad.m_vMin = (FixedPoint) (chrMyFont.Y * fInvTextureHeight);
                        quad.m_uMax = (FixedPoint) ((chrMyFont.X + chrMyFont.Width) * fInvTextureWidth);
                        quad.m_vMax = (FixedPoint) ((chrMyFont.Y - chrMyFont.Height) * fInvTextureHeight);

                        AddQuad(fastTexture, quad);

                        // shift internal X
                        fLocalX += fAdjustedXAdvance;
                    }
                }

                continue;
            }

            var rect = (entity as Rectangle2D);
            if (null != rect)
            {
                Quad quad = GetNextQuadForSetup();

                // matrix
                var matrix = rect.GetMatrixObjectToView();

                // calculate half width and half height
                float fHalfWidth = rect.Width.ToFloat() * 0.5f;
                float fHalfHeight = rect.Height.ToFloat() * 0.5f;

                quad.m_vertex1 = matrix.MultiplyPoint(new Vector3(-fHalfWidth, -fHalfHeight, 0f));
                quad.m_vertex2 = matrix.MultiplyPoint(new Vector3(fHalfWidth, -fHalfHeight, 0f));
                quad.m_vertex3 = matrix.MultiplyPoint(new Vector3(-fHalfWidth, fHalfHeight, 0f));
                quad.m_vertex4 = matrix.MultiplyPoint(new Vector3(fHalfWidth, fHalfHeight, 0f));

                quad.m_colour = new Color(rect.Colour.r, rect.Colour.g, rect.Colour.b, rect.Alpha.ToFloat());

                FixedPoint shiftU = (FixedPoint) (1f / m_texWhite.RealWidth);
                FixedPoint shiftV = (FixedPoint) (1f / m_texWhite.RealHeight);
                quad.m_uMin = (FixedPoint)0 + shiftU;
                quad.m_vMin = (FixedPoint)0 + shiftV;
                quad.m_uMax = (FixedPoint)1 - shiftU;
                quad.m_vMax = (FixedPoint)1 - shiftV;

                // add new quad to be batched later on
                AddQuad(m_texWhite, quad);
                continue;
            }
        }

        RenderAllBatchedQuads();
    }

    #endregion
}
