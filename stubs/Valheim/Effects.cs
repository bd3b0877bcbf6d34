// Stand-in for the game Valheim (it can't be had here): skills, hits, status effects and their manager.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Skills : MonoBehaviour
{
    public enum SkillType
    {
        None = 0, Swords = 1, Knives = 2, Clubs = 3, Polearms = 4, Spears = 5, Blocking = 6, Axes = 7, Bows = 8,
        ElementalMagic = 9, BloodMagic = 10, Unarmed = 11, Pickaxes = 12, WoodCutting = 13, Crossbows = 14,
        Jump = 100, Sneak = 101, Run = 102, Swim = 103, Fishing = 104, Ride = 110, All = 999,
    }
}

public class HitData
{
    [Flags]
    public enum DamageType
    {
        Blunt = 1, Slash = 2, Pierce = 4, Chop = 8, Pickaxe = 16, Fire = 32, Frost = 64, Lightning = 128,
        Poison = 256, Spirit = 512,
    }

    public enum DamageModifier { Normal, Resistant, Weak, Immune, Ignore, VeryResistant, VeryWeak, SlightlyResistant, SlightlyWeak }

    [Serializable]
    public struct DamageModPair
    {
        public DamageType m_type;
        public DamageModifier m_modifier;
    }

    [Serializable]
    public struct DamageTypes
    {
        public float m_damage, m_blunt, m_slash, m_pierce, m_chop, m_pickaxe, m_fire, m_frost, m_lightning, m_poison, m_spirit;

        public void Modify(float multiplier)
        {
            m_damage *= multiplier; m_blunt *= multiplier; m_slash *= multiplier; m_pierce *= multiplier;
            m_chop *= multiplier; m_pickaxe *= multiplier; m_fire *= multiplier; m_frost *= multiplier;
            m_lightning *= multiplier; m_poison *= multiplier; m_spirit *= multiplier;
        }
    }

    public DamageTypes m_damage;
    public Skills.SkillType m_skill;
}

public class StatusEffect : ScriptableObject
{
    public string m_name = "";
    public string m_tooltip = "";
    public Sprite m_icon;

    // The game's stable string hash of the asset name.
    public int NameHash() => name.GetStableHashCode();

    // Active copies keep the asset's name, so they share its name hash.
    public StatusEffect Clone() => (StatusEffect)MemberwiseClone();
}

public class SE_Stats : StatusEffect
{
    public float m_healthRegenMultiplier = 1f;
    public float m_staminaRegenMultiplier = 1f;
    public float m_eitrRegenMultiplier = 1f;
    public float m_addMaxCarryWeight;
    public float m_addArmor;
    public float m_speedModifier;
    public float m_runStaminaDrainModifier;
    public float m_jumpStaminaUseModifier;
    public float m_blockStaminaUseModifier;
    public float m_sneakStaminaUseModifier;
    public float m_attackStaminaUseModifier;
    public float m_dodgeStaminaUseModifier;
    public float m_staggerModifier;
    public Skills.SkillType m_skillLevel;
    public float m_skillLevelModifier;
    public Skills.SkillType m_skillLevel2;
    public float m_skillLevelModifier2;
    public Skills.SkillType m_modifyAttackSkill;
    public float m_damageModifier = 1f;
    public List<HitData.DamageModPair> m_mods = new List<HitData.DamageModPair>();
    public float m_maxMaxFallSpeed;

    // Attacks of the effect's skill (or of every skill for All) deal m_damageModifier times the damage.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void ModifyAttack(Skills.SkillType skill, ref HitData hitData)
    {
        if (skill == m_modifyAttackSkill || m_modifyAttackSkill == Skills.SkillType.All)
            hitData.m_damage.Modify(m_damageModifier);
    }
}

public class SEMan
{
    private readonly List<StatusEffect> m_statusEffects = new List<StatusEffect>();

    public List<StatusEffect> GetStatusEffects() => m_statusEffects;

    public bool HaveStatusEffect(int nameHash) => m_statusEffects.Exists(se => se.NameHash() == nameHash);

    // Adds a copy of the effect once; a second add of the same name keeps the first copy.
    public StatusEffect AddStatusEffect(StatusEffect statusEffect)
    {
        StatusEffect active = m_statusEffects.Find(se => se.NameHash() == statusEffect.NameHash());
        if (active != null) return active;
        active = statusEffect.Clone();
        m_statusEffects.Add(active);
        return active;
    }

    public bool RemoveStatusEffect(int nameHash) => m_statusEffects.RemoveAll(se => se.NameHash() == nameHash) > 0;

    public void ModifyAttack(Skills.SkillType skill, ref HitData hitData)
    {
        foreach (StatusEffect se in m_statusEffects)
            if (se is SE_Stats stats) stats.ModifyAttack(skill, ref hitData);
    }
}

public static class StringExtensionMethods
{
    // Deterministic across runs, unlike string.GetHashCode (FNV-1a over the UTF-16 units).
    public static int GetStableHashCode(this string str)
    {
        unchecked
        {
            uint hash = 2166136261;
            // This FNV-1a gives other values than the game's own GetStableHashCode, so a name hash
            // from this stub won't match one taken from the game.
            foreach (char c in str) hash = (hash ^ c) * 16777619;
            return (int)hash;
        }
    }
}
