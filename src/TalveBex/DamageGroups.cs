/*
 * Keeps damage bonuses for each effect by attack group outside the status effects, keyed by the
 * effect's name hash, and applies them through a Harmony postfix on SE_Stats.ModifyAttack. Because
 * the key is the name hash, every effect instance with the same name shares one bonus table.
 * GroupSkills decides which weapon skills a group covers, and Multiplier sums the percents of
 * every group that contains the attack's skill.
 */
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;

namespace TalveBex
{
    // На какие проценты увеличивает урон источник (эффект) — по группам атак.
    internal static class DamageGroups
    {
        // источник (по хэшу его имени) → { группа: проценты }.
        private static readonly Dictionary<int, Dictionary<DamageGroup, float>> Bonuses =
            new Dictionary<int, Dictionary<DamageGroup, float>>();

        public static void Set(StatusEffect effect, DamageGroup group, float percent)
        {
            int key = effect.NameHash();
            if (!Bonuses.TryGetValue(key, out var byGroup)) Bonuses[key] = byGroup = new Dictionary<DamageGroup, float>();
            // A percent of 0 removes the group; the inner dictionary stays even when it becomes
            // empty.
            if (percent == 0) byGroup.Remove(group);
            else byGroup[group] = percent;
        }

        /// <summary>
        /// Returns the live inner dictionary when present, or an empty array for an unknown effect.
        /// </summary>
        public static IEnumerable<KeyValuePair<DamageGroup, float>> Get(StatusEffect effect) =>
            Bonuses.TryGetValue(effect.NameHash(), out var byGroup)
                ? byGroup
                : new KeyValuePair<DamageGroup, float>[0];

        // В какую группу входит каждый навык атаки.
        private static readonly Dictionary<DamageGroup, HashSet<Skills.SkillType>> GroupSkills =
            new Dictionary<DamageGroup, HashSet<Skills.SkillType>>
        {
            [DamageGroup.Melee] = new HashSet<Skills.SkillType>
            { Skills.SkillType.Swords, Skills.SkillType.Knives, Skills.SkillType.Axes,
              Skills.SkillType.Clubs, Skills.SkillType.Polearms, Skills.SkillType.Spears,
              Skills.SkillType.Unarmed },
            [DamageGroup.Ranged] = new HashSet<Skills.SkillType>
            { Skills.SkillType.Bows, Skills.SkillType.Crossbows },
            [DamageGroup.Magic] = new HashSet<Skills.SkillType>
            { Skills.SkillType.ElementalMagic, Skills.SkillType.BloodMagic },
        };

        // сколько умножить урон атаки, у которой такой навык
        public static float Multiplier(StatusEffect effect, Skills.SkillType skill)
        {
            if (!Bonuses.TryGetValue(effect.NameHash(), out var byGroup)) return 1f;

            float percent = 0f;
            // Example: a table with Melee 15 gives 1.15 for Swords and 1.0 for Bows. A skill
            // outside every group adds nothing.
            foreach (var item in byGroup)
                if (GroupSkills[item.Key].Contains(skill)) percent += item.Value;

            return 1f + percent / 100f;
        }
    }

    // Умножает урон атаки на проценты группы, в которую входит её навык
    [HarmonyPatch(typeof(SE_Stats), nameof(SE_Stats.ModifyAttack))]
    internal static class DamageGroups_ModifyAttack
    {
        private static void Postfix(SE_Stats __instance, Skills.SkillType skill, ref HitData hitData)
        {
            float multiplier = DamageGroups.Multiplier(__instance, skill);
            // A multiplier of exactly 1 skips the call; otherwise every damage type of the hit is
            // scaled.
            if (multiplier != 1f) hitData.m_damage.Modify(multiplier);
        }
    }
}
