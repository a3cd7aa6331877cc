/*
 * Keeps one SpellGlow per warrior that has an active spell and turns the glows into particles of a
 * scene particle system. Spells call AddGlow and RemoveGlow, which keep a per-warrior count so
 * that several spells on one warrior share a single glow. Update advances every glow and then
 * rewrites the whole particle set, two particles per warrior. The particle system is looked up
 * once in the constructor, and when it is absent AddGlow and Update do nothing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SpellGlowManager {
    
    //---------------------------

    protected class SpellGlowData
    {
        protected SpellGlow m_spellGlow;
        /// <summary>
        /// Starts at 1 because an entry is created by the first AddGlow for its warrior.
        /// </summary>
        protected int m_nSpellsCount = 1;

        public SpellGlowData(SpellGlow spellGlow)
        {
            m_spellGlow = spellGlow;
        }

        public int SpellsCount { get { return m_nSpellsCount; } set { m_nSpellsCount = value; } }
        public SpellGlow SpellGlow { get { return m_spellGlow; } set { m_spellGlow = value; } }
    }
    
    //---------------------------

    protected Battle                    m_battle;
    protected Dictionary<WarriorModel, SpellGlowData> m_allSpellGlowsDictionary = new Dictionary<WarriorModel, SpellGlowData>();
    protected ParticleSystem            m_glowParticleSystem;
    //---------------------------

    public SpellGlowManager(Battle battle)
    {        
        m_battle = battle;
                
        var go = GameObject.Find("SpellGlowParticles");
        m_glowParticleSystem = go.GetComponent<ParticleSystem>();

        var cameraGo = m_battle.World.ActiveCamera.GameObject;
        go.transform.position = cameraGo.transform.position + cameraGo.transform.forward*5f;
        // Parenting to the camera after placing the object five units along its forward axis keeps
        // the particle system at that offset as the camera moves.
        go.transform.parent = cameraGo.transform;
    }

    public Battle Battle { get { return m_battle; } }
           
    public bool NotReady()
    {
        return m_glowParticleSystem == null;
        
    }
    
    public void AddGlow(WarriorModel warrior, FixedPoint fDuration)
    {
        if(NotReady())
        {
            return;
        }
        
        if(m_allSpellGlowsDictionary.ContainsKey(warrior))
        {
            // A further spell on the same warrior raises the count and restarts the existing glow
            // with the new duration, instead of adding a second glow.
            m_allSpellGlowsDictionary[warrior].SpellsCount++;
            m_allSpellGlowsDictionary[warrior].SpellGlow.ReInit(fDuration);
        } else
        {
            var spellGlow = new SpellGlow();
            spellGlow.Init(warrior, fDuration);
            var spellGlowData = new SpellGlowData(spellGlow);
            m_allSpellGlowsDictionary.Add(warrior, spellGlowData);
        }
        
    }
    
    public void RemoveGlow(WarriorModel warrior)
    {
        // The indexer throws KeyNotFoundException for a warrior with no entry; the entry is
        // dropped only when the count falls to zero.
        var spellGlowData = m_allSpellGlowsDictionary[warrior];

        spellGlowData.SpellsCount--;

        if(spellGlowData.SpellsCount == 0)
        {
            m_allSpellGlowsDictionary.Remove(warrior);            
        }
    }

    
    protected void SetupParticle(ref ParticleSystem.Particle particle, 
                                 bool bOrder,
                                 FixedVector3 vPosition, 
                                 FixedPoint fAlpha, FixedPoint fScale, FixedPoint fRotate)
    {
        // The 2D position's y becomes the 3D z, and the height is the constant PosZ.
        particle.position = new FixedVector3(vPosition.x, 
                                             Global.Consts.Battle.Spells.Glow.PosZ, 
                                             vPosition.y).ToVector3();

        particle.lifetime = 1;

        var colour = bOrder ? Global.Consts.Battle.Spells.Glow.OrderColour
                       : Global.Consts.Battle.Spells.Glow.ChaosColour;
        // An alpha of 0.5 gives 127 after truncation; the byte cast keeps only the low eight bits.
        var alpha = (byte)(Int32)(255*fAlpha);
        particle.color = new Color32(colour.r,colour.g, colour.b, alpha);

        particle.size = fScale.ToFloat();
        particle.rotation = fRotate.ToFloat();
    }

        
    public void Update(FixedPoint fDeltaTime)
    {
        if(NotReady())
        {
            return;
        }


        foreach(var spellGlowData in m_allSpellGlowsDictionary.Values)
        {            
            spellGlowData.SpellGlow.Update(fDeltaTime);
        }

        // Two particles per glow, one per layer. SetParticles then replaces the system's particles
        // with exactly this set, so glows removed since the last call vanish.
        var numCores = m_allSpellGlowsDictionary.Count*2;
        var particles = new ParticleSystem.Particle[numCores];        

        int i = 0;
                
        foreach(var pair in m_allSpellGlowsDictionary)
        {
            var spell = pair.Value.SpellGlow;
            var warrior = pair.Key;
            var bOrder = warrior.Side == ESide.Order; 
            
            SetupParticle(ref particles[i], bOrder,
                          warrior.Position, spell.Alpha1, spell.Scale1, spell.Rotate1);
            i++;
            SetupParticle(ref particles[i], bOrder,
                          warrior.Position, spell.Alpha2, spell.Scale2, spell.Rotate2);
            i++;
        }


        m_glowParticleSystem.SetParticles(particles, numCores);
    }
 
}
