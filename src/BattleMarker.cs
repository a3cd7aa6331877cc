/*
 * Builds and animates one campaign map marker for a numbered battle. The constructor picks the
 * side's mission lists and creates a stack of sprites: a locked marker for the Order tutorial, a
 * marker ringed by star sprites for a completed battle, or swords, glows and optional skulls for
 * an open one. Every extra sprite is locked to the main marker sprite, which also becomes a button
 * appended to the shared RelatedButtons. UpdatePos places that button's sprite for scroll and
 * zoom. Update either runs the GlowingCombatMarker animation or applies dimming colour and zoom to
 * the whole locked group.
 */
using UnityEngine;
using System.Collections.Generic;


public class BattleMarker
{
	protected Game m_game = null;
	
    protected FastTexture m_texStarEmpty = null;
    protected FastTexture m_texStarFull = null;
	protected FastTexture m_texSpriteLock = null;

    protected List<Sprite2D> m_spriteStars = null;
    /// <summary>
    /// Holds every sprite locked to the main marker; Update walks its List to recolour and rescale
    /// them.
    /// </summary>
    protected LockedEntitiesManager m_lockedEntitiesManager = new LockedEntitiesManager();

    protected RelatedButtons m_battleButtons = null;
    /// <summary>
    /// Created only for a battle that is neither completed nor the Order tutorial, which is exactly
    /// the case in which Update calls it.
    /// </summary>
    protected GlowingCombatMarker m_glowingCombatMarker = null;

    protected bool m_bOrderTutorial = false;


    /// <summary>
    /// UpdatePos and Update read this marker's button as m_battleButtons.List[m_nBattleNum], so the
    /// button list must hold each marker's button at the position equal to its battle number.
    /// </summary>
    protected int m_nBattleNum = 0;
    protected bool m_bCompleted = false;
    public bool Completed { get { return m_bCompleted; } set { m_bCompleted = value; } }

    /// <summary>
    /// Unscaled map position; UpdatePos multiplies it by the zoom before adding the scroll offset.
    /// </summary>
    protected FixedVector2 m_vDefaultPos;
    /// <summary>
    /// Order star offsets around the marker centre, one per star index, scaled by
    /// Stage.FixNoStretch when placed; with five entries, Global.Consts.Campaign.MaxStars must not
    /// exceed five.
    /// </summary>
    protected FixedVector2[] m_vStarOffsetsOrder = new FixedVector2[] 
    {
        new FixedVector2(-30, 15),
        new FixedVector2(-17, 27),
        new FixedVector2(0,   32),
        new FixedVector2(17, 27),
        new FixedVector2(30,  15),
    };
    /// <summary>
    /// Chaos version of the same arc, narrower and shifted slightly to the right.
    /// </summary>
    protected FixedVector2[] m_vStarOffsetsChaos = new FixedVector2[] 
    {
        new FixedVector2(-20, 11),
        new FixedVector2(-11, 20),
        new FixedVector2(2,   24),
        new FixedVector2(15, 20),
        new FixedVector2(24,  11),
    };
    
    /// <summary>
    /// texBattleMarkerPics is read at fixed indices 1 to 11 and 13, so it needs at least 14
    /// entries; extra sprites are stacked from nDepth up to nDepth + 5.
    /// </summary>
    public BattleMarker(World world, Game game, 
        RelatedButtons battleButtons, AudioClip sndMenuClick,
        int nBattleNum, FastTexture[] texBattleMarkerPics, 
        FixedVector2 vDefaultPos, bool bCompleted, int nDepth)
    {
        m_game = game;
        m_nBattleNum = nBattleNum;
        m_bCompleted = bCompleted;
        m_battleButtons = battleButtons;
        m_vDefaultPos = vDefaultPos;

        var spriteBattleMarker = world.Sprites.Create();
        spriteBattleMarker.Depth = nDepth;
        spriteBattleMarker.CenterPos = vDefaultPos;

        bool bSpecialMission;
        List<MapMissions> missions;

        bSpecialMission = false;
        m_bOrderTutorial = false;

        // Order battle n reads mission list entry n - 1, while Chaos battle n reads entry n. Order
        // battle 0 would map to -1, but it takes the tutorial branch, which never reads the
        // mission lists.
        int missionListIndex = nBattleNum;

        if(game.SharedState.Side == ESide.Order)
        {
            missions = game.SharedState.OrderMissionLists;
            // Order special battles are 0, 5, 10 and so on; battle 0 is also the tutorial, whose
            // branch ignores the special flag.
            bSpecialMission = (nBattleNum % 5) == 0;

            m_bOrderTutorial = (nBattleNum == 0);
            missionListIndex--;
        }
        else
        {
            missions = game.SharedState.ChaosMissionLists;
            // Chaos special battles are 4, 9, 14 and so on, so on both sides the battle reading
            // list entry 4, 9, 14 is the special one.
            bSpecialMission = (nBattleNum % 5) == 4;
        }

        // Tutorial marker: texture 1 with texture 13 one depth above at the same centre, and no
        // stars, glow or special overlay.
        if (m_bOrderTutorial)
        {
            spriteBattleMarker.Texture = texBattleMarkerPics[1];
            spriteBattleMarker.ResizeToTextureFixNoStretch();

            var spriteBattleMarkerLocked = world.Sprites.Create();
            spriteBattleMarkerLocked.Texture = texBattleMarkerPics[13];
            spriteBattleMarkerLocked.ResizeToTextureFixNoStretch();
            spriteBattleMarkerLocked.Depth = nDepth + 1;
            

            spriteBattleMarkerLocked.CenterPos = vDefaultPos + new FixedVector2(0 * Stage.FixNoStretch,  0 * Stage.FixNoStretch);
            m_lockedEntitiesManager.Lock(spriteBattleMarkerLocked, spriteBattleMarker);
            m_lockedEntitiesManager.Lock(spriteBattleMarkerLocked, spriteBattleMarker);
        }
        else
        {
            if (bCompleted)
            {
                m_spriteStars = new List<Sprite2D>();
                m_texStarEmpty = texBattleMarkerPics[3];
                m_texStarFull = texBattleMarkerPics[4];

                //if all stars are full 
                bool bAllStarsFull = true;
                {
                    // One star per mission; AllMissionsList in the chosen entry must hold at least
                    // MaxStars missions.
                    for (int i = 0; i < Global.Consts.Campaign.MaxStars; ++i)
                    {
                        var spriteStar = world.Sprites.Create();
                        if (missions[missionListIndex].AllMissionsList[i].Completed)
                        {
                            spriteStar.Texture = m_texStarFull;
                        }
                        else
                        {
                            spriteStar.Texture = m_texStarEmpty;
                            bAllStarsFull = false;
                        }

                        spriteStar.ResizeToTextureFixNoStretch();

                        // Odd-indexed stars sit one depth above the even-indexed stars beside
                        // them.
                        bool bEven = i % 2 == 0;
                        spriteStar.Depth = bEven ? nDepth + 1 : nDepth + 2;

                        FixedVector2 vOffset = (game.SharedState.Side != ESide.Order) ? m_vStarOffsetsChaos[i] : m_vStarOffsetsOrder[i];

                        // For Order star 2 the offset (0, 32) becomes (0, 32 * FixNoStretch) from
                        // the default position.
                        spriteStar.CenterPos = vDefaultPos + new FixedVector2(vOffset.x * Stage.FixNoStretch, vOffset.y * Stage.FixNoStretch);
                        m_spriteStars.Add(spriteStar);
                    }
                }

                // Texture 2 only when every star is full; a single incomplete mission keeps
                // texture 1.
                spriteBattleMarker.Texture = texBattleMarkerPics[bAllStarsFull ? 2 : 1];
                spriteBattleMarker.ResizeToTextureFixNoStretch();

                // Each star is locked to the main marker, so Update tints and rescales it together
                // with the marker.
                for (int i = 0; i < Global.Consts.Campaign.MaxStars; ++i)
                {
                    m_lockedEntitiesManager.Lock(m_spriteStars[i], spriteBattleMarker);
                }


                // A completed special battle gets an extra overlay at offset (0, -31) scaled by
                // FixNoStretch.
                if (bSpecialMission)
                {
                    var spriteMarkerCombat = world.Sprites.Create();
                    spriteMarkerCombat.Texture = texBattleMarkerPics[11];
                    spriteMarkerCombat.ResizeToTextureFixNoStretch();
                    spriteMarkerCombat.Depth = nDepth + 1;

                    spriteMarkerCombat.CenterPos = vDefaultPos + new FixedVector2(0, -31) * Stage.FixNoStretch;

                    m_lockedEntitiesManager.Lock(spriteMarkerCombat, spriteBattleMarker);
                }
            }
            else
            {
                // Open battle: the main marker (texture 7) and texture 8 form the swords pair,
                // drawn over two glow sprites at nDepth and nDepth + 1.
                spriteBattleMarker.Texture = texBattleMarkerPics[7];
                spriteBattleMarker.ResizeToTextureFixNoStretch();
                spriteBattleMarker.Depth = nDepth + 2;

                var spriteBattleMarker2 = world.Sprites.Create();
                spriteBattleMarker2.Texture = texBattleMarkerPics[8];
                spriteBattleMarker2.ResizeToTextureFixNoStretch();
                spriteBattleMarker2.Depth = nDepth + 3;

                spriteBattleMarker2.CenterPos = vDefaultPos;


                var spriteGlowMarkerCombat1 = world.Sprites.Create();             
                spriteGlowMarkerCombat1.Texture = texBattleMarkerPics[5];
                spriteGlowMarkerCombat1.ResizeToTextureFixNoStretch();
                spriteGlowMarkerCombat1.Depth = nDepth + 0;
                spriteGlowMarkerCombat1.CenterPos = vDefaultPos;


                var spriteGlowMarkerCombat2 = world.Sprites.Create();
                spriteGlowMarkerCombat2.Texture = texBattleMarkerPics[6];
                spriteGlowMarkerCombat2.ResizeToTextureFixNoStretch();
                spriteGlowMarkerCombat2.Depth = nDepth + 1;
                spriteGlowMarkerCombat2.CenterPos = vDefaultPos;


                // These stay null for ordinary battles; GlowingCombatMarker.Update checks m_skull1
                // and then uses both skulls.
                Sprite2D spriteMarkerSkull1 = null;
                Sprite2D spriteMarkerSkull2 = null;

                if (bSpecialMission)
                {
                    spriteMarkerSkull1 = world.Sprites.Create();
                    spriteMarkerSkull1.Texture = texBattleMarkerPics[9];
                    spriteMarkerSkull1.ResizeToTextureFixNoStretch();
                    spriteMarkerSkull1.Depth = nDepth + 4;

                    spriteMarkerSkull1.CenterPos = vDefaultPos;

                    spriteMarkerSkull2 = world.Sprites.Create();
                    spriteMarkerSkull2.Texture = texBattleMarkerPics[10];
                    spriteMarkerSkull2.ResizeToTextureFixNoStretch();
                    spriteMarkerSkull2.Depth = nDepth + 5;

                    spriteMarkerSkull2.CenterPos = vDefaultPos;

                    m_lockedEntitiesManager.Lock(spriteMarkerSkull1, spriteBattleMarker);
                    m_lockedEntitiesManager.Lock(spriteMarkerSkull2, spriteBattleMarker);
                   

                }

                m_lockedEntitiesManager.Lock(spriteBattleMarker2, spriteBattleMarker);
                m_lockedEntitiesManager.Lock(spriteGlowMarkerCombat1, spriteBattleMarker);
                m_lockedEntitiesManager.Lock(spriteGlowMarkerCombat2, spriteBattleMarker);


                // The main marker is passed as the first swords sprite, so the animation also
                // drives the button sprite's alpha and scale.
                m_glowingCombatMarker = new GlowingCombatMarker(spriteGlowMarkerCombat1, spriteGlowMarkerCombat2, spriteBattleMarker, spriteBattleMarker2, spriteMarkerSkull1, spriteMarkerSkull2);
            }
        }
        

        // The main marker sprite is the button's entity, which is why UpdatePos and Update reach
        // it through m_battleButtons.
        Button buttonBattle = ButtonFactory.CreateMainMenuButton(spriteBattleMarker);
        buttonBattle.FloatValue = nBattleNum;
        buttonBattle.ClickSound = sndMenuClick;

        m_battleButtons.Add(buttonBattle);
    }

    /// <summary>
    /// Default (400, 200) at zoom 0.5 with offset (-100, 0) puts the button entity at (100, 100).
    /// Only that entity is placed directly; the locked-entity manager is updated afterwards so it
    /// works from the new position.
    /// </summary>
    public void UpdatePos(FixedVector2 vOffset, FixedPoint fZoom)
    {
        m_battleButtons.List[m_nBattleNum].Entity.CenterPos = m_vDefaultPos * fZoom + vOffset;
        m_lockedEntitiesManager.Update();
    }

    /// <summary>
    /// Open battles leave colour and scale to GlowingCombatMarker. Completed and tutorial markers
    /// instead get the dimming colour, and their button entity and each locked sprite have Scale
    /// multiplied by fZoom, before the manager updates.
    /// </summary>
    public void Update(FixedPoint fDeltaTime, FixedPoint fZoom, Color dimmingColour)
    {
        if ((!m_bCompleted) && (!m_bOrderTutorial))
        {
            m_glowingCombatMarker.Update(fDeltaTime, fZoom, dimmingColour);
        }
        else
        {
            m_battleButtons.List[m_nBattleNum].Entity.Colour = dimmingColour;
            m_battleButtons.List[m_nBattleNum].Entity.Scale *= fZoom;

            var EnumLockedSprite = m_lockedEntitiesManager.List.GetEnumerator();

            while (EnumLockedSprite.MoveNext())
            {
                var spriteCurrent = EnumLockedSprite.Current;
                spriteCurrent.SlaveEntity.Colour = dimmingColour;
                spriteCurrent.SlaveEntity.Scale *= fZoom;
            }

            m_lockedEntitiesManager.Update();
        }
    }

    //***********************************************************************************
    //GlowingCombatMarker
    //***********************************************************************************

    public class GlowingCombatMarker
    {
        /// <summary>
        /// The glow pair runs on one phase and the swords pair on another; the skulls are optional
        /// and copy the swords.
        /// </summary>
        public Sprite2D m_glow1;
        public Sprite2D m_glow2;
        
        public Sprite2D m_swords1;
        public Sprite2D m_swords2;

        public Sprite2D m_skull1;
        public Sprite2D m_skull2;
        
        public Phase m_glowPhase = new Phase();
        public Phase m_swordsPhase = new Phase();

        public GlowingCombatMarker(Sprite2D glow1, Sprite2D glow2, Sprite2D swords1, Sprite2D swords2, Sprite2D skull1, Sprite2D skull2)
        {
            m_glow1 = glow1;
            m_glow2 = glow2;
            
           
            m_swords1 = swords1;
            m_swords2 = swords2;

            m_skull1 = skull1;
            m_skull2 = skull2;
        }

        public void Update(FixedPoint fDeltaTime, FixedPoint fZoom, Color dimmingColour)
        {
            m_glowPhase.IncrementCycled(fDeltaTime, 1.5f);
            m_swordsPhase.IncrementCycled(fDeltaTime, 2.7f);
            

            m_glow1.Colour = dimmingColour;
            m_glow2.Colour = dimmingColour;

            m_swords1.Colour = dimmingColour;
            m_swords2.Colour = dimmingColour;


            // Glow alpha runs from 0.25 to 0.5 as a squared sine. Glow2 is half a cycle ahead, and
            // sin²(π(p + 0.5)) equals cos²(πp), so the two alphas always add up to 0.75. At p = 0,
            // glow1 is 0.25 and glow2 is 0.5.
            m_glow1.Alpha = 0.25f + MathFixed.Pow(MathFixed.Sin(m_glowPhase.Value * MathFixed.PI), 2) * 0.25f;
            m_glow2.Alpha = 0.25f + MathFixed.Pow(MathFixed.Sin((m_glowPhase.Value + 0.5f) * MathFixed.PI), 2) * 0.25f;

            // The two glows counter-rotate by 0.3 per unit of delta time.
            m_glow1.Rotation += fDeltaTime * .3f;
            m_glow2.Rotation -= fDeltaTime * .3f;

            // Scale adds 4 * 0.3 * alpha² to zoom: 0.075 at alpha 0.25 and 0.3 at alpha 0.5.
            m_glow1.Scale = fZoom + 4 * m_glow1.Alpha * m_glow1.Alpha * 0.3f;
            m_glow2.Scale = fZoom + 4 * m_glow2.Alpha * m_glow2.Alpha * 0.3f;


            m_swords1.Alpha = 1;
            // A twentieth power of a sine with a 2π cycle per phase unit. It stays near zero most
            // of the time and nears 1 only where the sine is close to ±1, which gives two short
            // flashes per phase unit.
            m_swords2.Alpha = MathFixed.Pow(MathFixed.Sin((m_swordsPhase.Value + 0.3f) * MathFixed.PI * 2), 20);

            // The swords scale builds on its own previous value and grows by up to 5 percent at
            // full flash; swords2 copies it so the pair stays aligned.
            m_swords1.Scale = m_swords1.Scale * fZoom * (1 + m_swords2.Alpha * 0.05f);
            m_swords2.Scale = m_swords1.Scale;


            // The skulls are created together, so checking one covers both; they mirror the
            // swords' alpha and scale.
            if(m_skull1 != null)
            {
                m_skull1.Colour = dimmingColour;
                m_skull2.Colour = dimmingColour;

                m_skull1.Alpha = m_swords1.Alpha;
                m_skull1.Scale = m_swords1.Scale;
                m_skull2.Alpha = m_swords2.Alpha;
                m_skull2.Scale = m_swords2.Scale;
            }
            
        }
    }
}
