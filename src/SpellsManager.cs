/*
 * Keeps the active spells of one WarriorSoul and a per-type count of them, so effect strength
 * comes from the counts rather than from scanning the list. Add raises the count, and every
 * removal path (expiry in Update, EndSpell, EndAllSpells) lowers it before calling
 * AfterExpireEffect. Update also turns an active Heal into whole-tick health gains.
 */
using System.Collections.Generic;

public class SpellsManager
{
    private readonly WarriorSoul m_warriorSoul;
    private FixedPoint m_fTimeSinceLastAppliedEffect;
    private readonly Dictionary<ESpell, int> m_spellsCount = new Dictionary<ESpell, int>();
    private List<Spell> m_spells = new List<Spell>();

    public SpellsManager(WarriorSoul warriorSoul)
    {
        m_warriorSoul = warriorSoul;

        InitSpellEffects();
    }

    protected void InitSpellEffects()
    {
        // Keys start at 1, so ESpell value 0 gets no entry and indexing the dictionary with it
        // throws KeyNotFoundException.
        for (int i = 1; i < (int)ESpell.MAX; ++i)
            m_spellsCount.Add((ESpell)i, 0);
    }

    public void Add(Spell spell)
    {
        m_spells.Add(spell);
        ++m_spellsCount[spell.Type];
        spell.ApplyInitialEffect();
    }

    public FixedPoint GetSpellsEffect(ESpell eSpell)
    {
        int nCount = m_spellsCount[eSpell];

        if (nCount <= 0)
            return MathFixed.Zero;

        FixedPoint fBaseEffect = m_warriorSoul.Battle.ItemManager.GetSpellBaseEffect(eSpell);
        // With a zero base effect the spell count is used instead; two active Heal spells give an
        // effect of 2.
        if (fBaseEffect == MathFixed.Zero)
            fBaseEffect = nCount;

        return fBaseEffect;
    }

    public void Update(FixedPoint fDeltaTime)
    {
        if (m_spells.Count == 0)
            return;

        // The predicate advances every spell and runs expiry bookkeeping on the ones it removes.
        m_spells.RemoveAll((Spell spell) =>
        {
            spell.Update(fDeltaTime);
            bool bExpired = spell.Expired();
            if (bExpired)
            {
                --m_spellsCount[spell.Type];
                spell.AfterExpireEffect();
            }

            return bExpired;
        });

        // Heal per tick is effect times ApplyEffectDelay times HealthMax.
        FixedPoint fHealAmount = (GetSpellsEffect(ESpell.Heal) * Global.Consts.Battle.Spells.ApplyEffectDelay) * m_warriorSoul.Model.HealthMax;
        if (fHealAmount > MathFixed.Zero && m_warriorSoul.Model.IsAlive)
        {
            m_fTimeSinceLastAppliedEffect += fDeltaTime;
            // With 0.25 accumulated and a delay of 0.1, this gives 2 ticks and 0.05 carries over.
            var nHealTicks = MathFixed.FloorToInt(m_fTimeSinceLastAppliedEffect / Global.Consts.Battle.Spells.ApplyEffectDelay);
            m_fTimeSinceLastAppliedEffect -= Global.Consts.Battle.Spells.ApplyEffectDelay * nHealTicks;
            m_warriorSoul.Model.HealthNow = MathFixed.Min(m_warriorSoul.Model.HealthMax, m_warriorSoul.Model.HealthNow + fHealAmount * nHealTicks);
        }
    }

    public void EndAllSpells()
    {
        // The list is swapped first, so AfterExpireEffect can call Add without changing the list
        // being iterated.
        var spells = m_spells;
        m_spells = new List<Spell>();

        foreach (var spell in spells)
        {
            --m_spellsCount[spell.Type];
            spell.AfterExpireEffect();
        }
    }

    public void EndSpell(ESpell eSpell)
    {
        var spells = m_spells;
        m_spells = new List<Spell>();

        foreach (var spell in spells)
        {
            if (spell.Type == eSpell)
            {
                --m_spellsCount[spell.Type];
                spell.AfterExpireEffect();
            }
            else
            {
                m_spells.Add(spell);
            }
        }
    }
}
