/*
 * Builds the eight Plains sets, Padded and Rotbone, one per bonus. Each gets one stamina trait
 * before TypeBuffs.Apply adds the bonus values.
 */
using System.Collections.Generic;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Managers;

namespace JotunnModStub;

internal static class Plains
{
    public const string IconFolder = "Plains";

    public static List<ArmorSet> GetSets()
    {
        return new List<ArmorSet>
        {
            Padded("Vitality"), Padded("Armored"), Padded("Magic"), Padded("Stamina"),
            Rotbone("Vitality"), Rotbone("Armored"), Rotbone("Magic"), Rotbone("Stamina"),
        };
    }

    private static ArmorSet Padded(string bonus)
    {
        // The Padded trait is BlockStamina -15. TypeBuffs.ApplyToAll leaves it unchanged for every
        // bonus.
        var set = new ArmorSet
        {
            Id = "Padded_" + bonus,
            Bonus = bonus,
            VanillaHelmet = "HelmetPadded",
            VanillaChest = "ArmorPaddedCuirass",
            VanillaLegs = "ArmorPaddedGreaves",
            IconFolder = IconFolder,
            IconPrefix = "Padded",
            EffectName = "Valbedex_SetEffect_Padded_" + bonus,
            BlockStamina = -15f,
        };
        TypeBuffs.Apply(set);
        return set;
    }

    private static ArmorSet Rotbone(string bonus)
    {
        // The Rotbone trait is AttackStamina -15. TypeBuffs.ApplyToAll resets AttackStamina to 0
        // for Magic sets, so Rotbone_Magic ends with 0 here.
        var set = new ArmorSet
        {
            Id = "Rotbone_" + bonus,
            Bonus = bonus,
            VanillaHelmet = "HelmetBerserkerUndead",
            VanillaChest = "ArmorBerserkerUndeadChest",
            VanillaLegs = "ArmorBerserkerUndeadLegs",
            IconFolder = IconFolder,
            IconPrefix = "Rotbone",
            EffectName = "Valbedex_SetEffect_Rotbone_" + bonus,
            AttackStamina = -15f,
        };
        TypeBuffs.Apply(set);
        return set;
    }
}
