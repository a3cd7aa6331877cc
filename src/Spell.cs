/*
 * Tracks one timed spell cast on a single warrior. The constructor looks up the spell's duration,
 * Update advances a phase toward that duration, and Expired reports when the phase is full.
 * ApplyInitialEffect sets the warrior's flags, stats and targeting for the spell type and then
 * starts a glow for the duration. AfterExpireEffect undoes those changes and removes the glow.
 * Several spells of one type can overlap on a warrior, so the expire path clears a flag only once
 * the warrior's spell manager reports no remaining effect of that type.
 */
using System;

[System.Reflection.Obfuscation(ApplyToMembers = false)]
public class Spell
{
    private readonly SpellGlowManager m_spellGlowManager;
    private readonly WarriorSoul m_warriorSoul;

    /// <summary>
    /// Set once in the constructor and used twice: as the phase limit in Update and as the glow
    /// length in ApplyInitialEffect.
    /// </summary>
    private readonly FixedPoint m_fDuration;
    /// <summary>
    /// Each spell owns its own phase, so overlapping casts of the same type expire independently.
    /// </summary>
    private readonly Phase m_phase = new Phase();

    public Spell(SpellGlowManager spellGlowManager, WarriorSoul warriorSoul, ESpell eSpell)
    {
        m_spellGlowManager = spellGlowManager;
        m_warriorSoul = warriorSoul;

        m_fDuration = warriorSoul.Battle.ItemManager.GetSpellDuration(eSpell);

        Type = eSpell;
    }

    public ESpell Type { get; protected set; }

    /// <summary>
    /// Adds one to ShadowWarriors progress when at least 30 Chaos warriors are both not visible and
    /// carrying a positive Invisibility effect. For example, with 40 Chaos warriors of which 32 are
    /// hidden but only 29 have the effect, nothing is added.
    /// </summary>
    public void CheckShadowWarriorsAchievement()
    {
        const int nMinInvisibleWarriors = 30;

        Game game = m_warriorSoul.Battle.Game;

        Achievement achievement = game.SharedState.Achievements.Find(EChaosAchievementType.ShadowWarriors);
        // Once the achievement is completed there is nothing left to count.
        if (achievement.IsCompleted())
            return;

        var allDarkWarriors = game.World.Warriors.List(ESide.Chaos);
        if (allDarkWarriors.Count >= nMinInvisibleWarriors)
        {
            int nWarriorsWithVisibilityOff = 0;
            foreach (WarriorModel dw in allDarkWarriors)
            {
                if (!dw.Visible)
                    ++nWarriorsWithVisibilityOff;
            }
            // Stops before the second pass over the list when too few warriors are hidden.
            if (nWarriorsWithVisibilityOff < nMinInvisibleWarriors)
                return;

            int nWarriorsWithInvisibilityBuff = 0;
            foreach (WarriorModel dw in allDarkWarriors)
            {
                if (dw.Soul.SpellsManager.GetSpellsEffect(ESpell.Invisibility) > MathFixed.Zero)
                    ++nWarriorsWithInvisibilityBuff;
            }

            if (nWarriorsWithInvisibilityBuff >= nMinInvisibleWarriors)
                achievement.Progress += 1;
        }
    }

    /// <summary>
    /// Runs once when the spell starts. Each case changes the warrior, and then every spell type,
    /// including types with no case, gets a glow lasting the spell's duration.
    /// </summary>
    public void ApplyInitialEffect()
    {
        switch (Type)
        {
            case ESpell.Sprint:
                m_warriorSoul.Model.Sprinting = true;
                m_warriorSoul.UpdateRunSpeed();
                m_warriorSoul.Battle.God.ResetWarriorAnimationSpeeds(m_warriorSoul.Model);
                break;

            case ESpell.Heal:
                // Healing clears the accumulated poison, so run speed and animation speeds are
                // recomputed from the cleared state.
                m_warriorSoul.PoisonDamage = 0;
                m_warriorSoul.UpdateRunSpeed();
                m_warriorSoul.Battle.God.ResetWarriorAnimationSpeeds(m_warriorSoul.Model);
                m_warriorSoul.Battle.Game.SharedState.Achievements.Find(EOrderAchievementType.Healer).Progress += 1;
                break;

            case ESpell.Might:
                m_warriorSoul.UpdateLevelStats();
                break;

            case ESpell.StoneSkin:
                m_warriorSoul.UpdateLevelStats();
                m_warriorSoul.Model.TexStoneSkin = m_spellGlowManager.Battle.m_texStoneSkin;
                m_warriorSoul.Model.StoneSkin = true;
                // Only Mutant warriors count toward StoneGolem.
                if (m_warriorSoul.Model.Warrior == EWarrior.Mutant)
                    m_warriorSoul.Game.SharedState.Achievements.Find(EChaosAchievementType.StoneGolem).Progress += 1;
                break;

            case ESpell.Berserker:
                {
                    m_warriorSoul.UpdateLevelStats();

                    // The warrior is sent at a random enemy building. AfterExpireEffect later
                    // decides whether ForceAttack stays on.
                    m_warriorSoul.ForceAttack = true;
                    m_warriorSoul.TryToAttackRandomEnemyBuildingAndReturnHomeLater();
                    m_warriorSoul.Model.Berserker = true;
                    break;
                }
            case ESpell.Invisibility:
                // Visibility is dropped before existing targeting is cleared. The achievement
                // check runs last, so this warrior already counts as hidden.
                m_warriorSoul.Model.Visible = false;
                m_warriorSoul.Battle.MakeSureNoOneTargetsWarrior(m_warriorSoul.Model);

                CheckShadowWarriorsAchievement();
                break;
        }

        m_spellGlowManager.AddGlow(m_warriorSoul.Model, m_fDuration);
    }

    /// <summary>
    /// Runs after the spell has expired. Heal has no case here, so it only loses its glow. Stats
    /// are recomputed first so they reflect the spells still active.
    /// </summary>
    public void AfterExpireEffect()
    {
        switch (Type)
        {
            case ESpell.Sprint:
                m_warriorSoul.UpdateRunSpeed();
                m_warriorSoul.Battle.God.ResetWarriorAnimationSpeeds(m_warriorSoul.Model);

                if (m_warriorSoul.SpellsManager.GetSpellsEffect(ESpell.Sprint) == 0)
                    m_warriorSoul.Model.Sprinting = false;

                break;

            case ESpell.Might:
                m_warriorSoul.UpdateLevelStats();
                break;

            case ESpell.StoneSkin:
                m_warriorSoul.UpdateLevelStats();

                if (m_warriorSoul.SpellsManager.GetSpellsEffect(ESpell.StoneSkin) == 0)
                    m_warriorSoul.Model.StoneSkin = false;
                
                break;

            case ESpell.Berserker:
                m_warriorSoul.UpdateLevelStats();

                if (m_warriorSoul.SpellsManager.GetSpellsEffect(ESpell.Berserker) == 0)
                {
                    // A warrior with no home keeps force-attacking. Otherwise it goes after a
                    // random enemy building and returns home later.
                    m_warriorSoul.ForceAttack = m_warriorSoul.Home == null;
                    if (!m_warriorSoul.ForceAttack)
                        m_warriorSoul.TryToAttackRandomEnemyBuildingAndReturnHomeLater();
                    m_warriorSoul.Model.Berserker = false;
                }
                break;

            case ESpell.Invisibility:
                if (m_warriorSoul.SpellsManager.GetSpellsEffect(ESpell.Invisibility) == 0)
                    m_warriorSoul.Model.Visible = true;
                break;
        }

        m_spellGlowManager.RemoveGlow(m_warriorSoul.Model);
    }

    /// <summary>
    /// True once repeated Update calls have brought the phase to its maximum.
    /// </summary>
    public bool Expired()
    {
        return m_phase.IsAtMax();
    }

    /// <summary>
    /// Advances the phase by fDeltaTime, measured against the spell's duration.
    /// </summary>
    public void Update(FixedPoint fDeltaTime)
    {
        m_phase.Increment(fDeltaTime, m_fDuration);
    }
}
