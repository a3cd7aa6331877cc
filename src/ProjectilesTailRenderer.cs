/*
 * Draws additive tail ribbons behind flying projectiles, keeping one dynamic mesh and material per
 * projectile type, textured by enum index from the constructor's array. Each Render call rebuilds
 * the mesh of every type that has projectiles. Each projectile's ballistic path is sampled
 * backwards from its current point and widened sideways into a camera-facing strip of quads with
 * fading vertex colors. The mesh is then drawn at once with Graphics.DrawMeshNow.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ProjectilesTailRenderer
{
    protected class TailRenderer
    {
        public Mesh     m_mesh;
        public Material m_material;

        public TailRenderer(Texture2D texture)
        {
            m_mesh = new Mesh();
            m_mesh.MarkDynamic();

            m_material = new Material(Shader.Find("Mobile/Particles/Additive"));
            m_material.mainTexture = texture;
            m_material.color = Color.white;
        }
    }

    protected Dictionary<EProjectile, TailRenderer> m_renderersDict = new Dictionary<EProjectile, TailRenderer>();

    public ProjectilesTailRenderer(Texture2D[] texProjectileTails)
    {
        foreach (EProjectile eProjectile in Enum.GetValues(typeof(EProjectile)))
        {
            int     nProjectileIndex = (int)eProjectile;
            Texture2D texture = null;
            // Types past the end of the array get a null texture instead of failing, so the array
            // may be shorter than the enum.
            if (nProjectileIndex < texProjectileTails.Length)
            {
                texture = texProjectileTails[nProjectileIndex];
            }

            TailRenderer    renderer = new TailRenderer(texture);

            m_renderersDict.Add(eProjectile, renderer);
        }
    }

    public void Render(ProjectilesManager projectilesManager, FixedVector3 vCameraPos, FixedPoint fBrightness)
    {
        FixedPoint  fMinBrightness = Global.Consts.Battle.Particles.ProjectilesTail.BrightnessMin;
        // Remaps brightness from 0..1 onto BrightnessMin..1; e.g. min 0.3 and brightness 0.5 give
        // 0.3 + 0.7 × 0.5 = 0.65.
        FixedPoint  fBrightnessModified = fMinBrightness + (1 - fMinBrightness) * fBrightness;

        foreach (EProjectile eProjectile in Enum.GetValues(typeof(EProjectile)))
        {
            var     projectilesList = projectilesManager.ProjectilesDict[eProjectile];
            int     nCount = projectilesList.Count;
            if (nCount == 0)
                continue;

            TailRenderer    renderer = m_renderersDict[eProjectile];

            Vector3[]   vertices = null;
            Vector2[]   uvs = null;
            int[]       triangles = null;
            Color[]     colors = null;

            // The indexing below assumes Vertices equals 2 × PathPositions, TrianglePoints equals
            // 6 × Quads and Quads is at most PathPositions − 1; the six-entry alpha table also
            // caps PathPositions at 6.
            vertices = new Vector3[nCount * Global.Consts.Battle.Particles.ProjectilesTail.Vertices];
            uvs = new Vector2[nCount * Global.Consts.Battle.Particles.ProjectilesTail.Vertices];
            triangles = new int[nCount * Global.Consts.Battle.Particles.ProjectilesTail.TrianglePoints];
            colors = new Color[nCount * Global.Consts.Battle.Particles.ProjectilesTail.Vertices];

            int nProjectileIndex = 0;
            int nVertexIndex = 0;
            int nUVIndex = 1;
            int nTriangleIndex = 0;

            foreach(Projectile projectile in projectilesList)
            {
                // The side direction is perpendicular to both the horizontal heading and the view
                // ray, so the strip widens across the screen; like the positions below, it is then
                // swapped from Z-up into Unity's Y-up order.
                FixedVector3    vTrailNormal = FixedVector3.Cross(projectile.Balistics.HorizontalVector, projectile.Balistics.Position - vCameraPos).normalized;
                vTrailNormal = new FixedVector3(vTrailNormal.x, vTrailNormal.z, vTrailNormal.y);

                FixedPoint  fTimeRatioBase = projectile.Balistics.Time / projectile.Balistics.ProjectileFlyTime;

                for(int nPos = 0; nPos < Global.Consts.Battle.Particles.ProjectilesTail.PathPositions; ++nPos)
                {
                    FixedPoint  fTimeRatio = fTimeRatioBase;

                    // Point 0 sits TailStartDist behind the projectile and point n sits
                    // TailSecondDist + (n−1) × TailNextQuadsLen behind; distance becomes a
                    // flight-time ratio via / speed / fly time. E.g. second 1, quad length 2,
                    // speed 10, fly time 4: point 2 is 3 units back, 0.075 earlier.
                    if (nPos == 0)
                    {
                        fTimeRatio -= Global.Consts.Battle.Particles.ProjectilesTail.TailStartDist / projectile.Balistics.HorizontalSpeed / projectile.Balistics.ProjectileFlyTime;
                    }
                    else
                    {
                        fTimeRatio -= (Global.Consts.Battle.Particles.ProjectilesTail.TailSecondDist +
                                       (Global.Consts.Battle.Particles.ProjectilesTail.TailNextQuadsLen * (FixedPoint)(nPos - 1)) ) /
                                        projectile.Balistics.HorizontalSpeed / projectile.Balistics.ProjectileFlyTime;
                    }
                    fTimeRatio = MathFixed.Clamp01(fTimeRatio);

                    FixedVector3    vPos = projectile.Balistics.GetPositionAtValue(fTimeRatio);
                    vPos = new FixedVector3(vPos.x, vPos.z, vPos.y);

                    // Half-width grows linearly from 0.1 at point 0 to 0.1 + 0.8 × (P−1)/P at the
                    // last; with P = 6 that is about 0.77.
                    FixedPoint      fTrailWidth = (FixedPoint)(0.1f + 0.8f * nPos / Global.Consts.Battle.Particles.ProjectilesTail.PathPositions);

                    vertices[nVertexIndex] = (vPos + vTrailNormal * fTrailWidth).ToVector3();
                    vertices[nUVIndex] = (vPos - vTrailNormal * fTrailWidth).ToVector3();

                    // Fading out front of trail alpha
                    FixedPoint      fAlpha = new FixedPoint[]{(FixedPoint)0.0f, (FixedPoint)1.0f, (FixedPoint)0.9f, (FixedPoint)0.5f, (FixedPoint)0.2f, (FixedPoint)0.0f}[nPos];
                    // Fading out when getting close to hit
                    FixedPoint      fHitTimeAlpha = (FixedPoint)1.0f - (MathFixed.Max(projectile.Balistics.Time, projectile.Balistics.ProjectileFlyTime) - projectile.Balistics.ProjectileFlyTime) / (projectile.Balistics.TotalTime - projectile.Balistics.ProjectileFlyTime);
                    // The hit fade is 1 until Time reaches ProjectileFlyTime, then falls linearly
                    // to 0 at TotalTime; e.g. fly 4, total 5, time 4.5 gives 0.5. RGB is MaxAlpha
                    // and alpha is table × hit fade; the brightness multiply then scales all four
                    // channels.
                    Color           color = new Color(Global.Consts.Battle.Particles.ProjectilesTail.MaxAlpha.ToFloat(), Global.Consts.Battle.Particles.ProjectilesTail.MaxAlpha.ToFloat(), Global.Consts.Battle.Particles.ProjectilesTail.MaxAlpha.ToFloat(), (fAlpha * fHitTimeAlpha).ToFloat());
                    color *= fBrightnessModified.ToFloat();
                    colors[nVertexIndex] = color;
                    colors[nUVIndex] = color;

                    // U is the horizontal distance flown at the sampled point, so the texture
                    // stays attached to the path rather than sliding with the projectile; V spans
                    // 0 to 1 across the strip.
                    float   fUCoord = ((fTimeRatio * projectile.Balistics.ProjectileFlyTime) * projectile.Balistics.HorizontalSpeed).ToFloat();
                    uvs[nVertexIndex] = new Vector2(fUCoord, 0.0f);
                    uvs[nUVIndex] = new Vector2(fUCoord, 1.0f);

                    nVertexIndex += 2;
                    nUVIndex += 2;
                }

                // Quad n joins points n and n+1 with triangles (0,1,2) and (2,1,3) counted from
                // base vertex nProjectileIndex × Vertices + 2n.
                for(int nQuad = 0; nQuad < Global.Consts.Battle.Particles.ProjectilesTail.Quads; ++nQuad)
                {
                    int nVertexBase = nProjectileIndex * Global.Consts.Battle.Particles.ProjectilesTail.Vertices + nQuad * 2;
                    triangles[nTriangleIndex++] = nVertexBase;
                    triangles[nTriangleIndex++] = nVertexBase + 1;
                    triangles[nTriangleIndex++] = nVertexBase + 2;
                    triangles[nTriangleIndex++] = nVertexBase + 2;
                    triangles[nTriangleIndex++] = nVertexBase + 1;
                    triangles[nTriangleIndex++] = nVertexBase + 3;
                }

                ++nProjectileIndex;
            }


            // Clearing first stops the new vertex array from being checked against last frame's
            // triangle indices when the count shrinks.
            renderer.m_mesh.Clear();
            renderer.m_mesh.vertices = vertices;
            renderer.m_mesh.uv = uvs;
            renderer.m_mesh.colors = colors;
            renderer.m_mesh.triangles = triangles;

            // Vertices are already in world space, so the mesh is drawn at the origin without
            // rotation.
            if(renderer.m_material.SetPass(0))
            {
                Graphics.DrawMeshNow(renderer.m_mesh, Vector3.zero, Quaternion.identity);
            }
        }
    }
}
