/*
 * Builds the eight Black Forest armor sets: Troll and Bronze, one for each of the four bonuses.
 * Neither builder calls TypeBuffs.Apply, so these sets get no HealthRegen, skill or StaminaRegen
 * values. They also set no line-specific trait.
 */
using System.Collections.Generic;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Managers;

namespace JotunnModStub;

internal static class BlackForest
{
    public const string IconFolder = "BlackForest";

    public static List<ArmorSet> GetSets()
    {
        // Sets are grouped by line, all four Troll sets first. The bonus strings are written out
        // here rather than read from a shared array.
        return new List<ArmorSet>
        {
            Troll("Vitality"), Troll("Armored"), Troll("Magic"), Troll("Stamina"),
            Bronze("Vitality"), Bronze("Armored"), Bronze("Magic"), Bronze("Stamina"),
        };
    }

    private static ArmorSet Troll(string bonus)
    {
        // Id and EffectName join line and bonus, e.g. "Troll_Vitality" and
        // "Valbedex_SetEffect_Troll_Vitality".
        return new ArmorSet
        {
            Id = "Troll_" + bonus,
            Bonus = bonus,
            VanillaHelmet = "HelmetTrollLeather",
            VanillaChest = "ArmorTrollLeatherChest",
            VanillaLegs = "ArmorTrollLeatherLegs",
            IconFolder = IconFolder,
            IconPrefix = "Troll",
            EffectName = "Valbedex_SetEffect_Troll_" + bonus,
        };
    }

    private static ArmorSet Bronze(string bonus)
    {
        // The naming follows the Troll pattern, e.g. "Bronze_Armored" and
        // "Valbedex_SetEffect_Bronze_Armored".
        return new ArmorSet
        {
            Id = "Bronze_" + bonus,
            Bonus = bonus,
            VanillaHelmet = "HelmetBronze",
            VanillaChest = "ArmorBronzeChest",
            VanillaLegs = "ArmorBronzeLegs",
            IconFolder = IconFolder,
            IconPrefix = "Bronze",
            EffectName = "Valbedex_SetEffect_Bronze_" + bonus,
        };
    }
}
