/*
 * Builds the eight Swamp sets, Iron and Root, one per bonus. TypeBuffs.Apply adds the bonus values
 * after each set's line trait is filled in.
 */
using System.Collections.Generic;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Managers;

namespace JotunnModStub;

internal static class Swamp
{
    public const string IconFolder = "Swamp";

    public static List<ArmorSet> GetSets()
    {
        return new List<ArmorSet>
        {
            Iron("Vitality"), Iron("Armored"), Iron("Magic"), Iron("Stamina"),
            Root("Vitality"), Root("Armored"), Root("Magic"), Root("Stamina"),
        };
    }

    private static ArmorSet Iron(string bonus)
    {
        // Iron is the one builder here with two traits: CarryWeight 50 and a poison resistance
        // type.
        var set = new ArmorSet
        {
            Id = "Iron_" + bonus,
            Bonus = bonus,
            VanillaHelmet = "HelmetIron",
            VanillaChest = "ArmorIronChest",
            VanillaLegs = "ArmorIronLegs",
            IconFolder = IconFolder,
            IconPrefix = "Iron",
            EffectName = "Valbedex_SetEffect_Iron_" + bonus,
            CarryWeight = 50f,
            ResistType = HitData.DamageType.Poison,
        };
        TypeBuffs.Apply(set);
        return set;
    }

    private static ArmorSet Root(string bonus)
    {
        // The Root trait is SneakStamina -25, the largest stamina reduction among these builders.
        var set = new ArmorSet
        {
            Id = "Root_" + bonus,
            Bonus = bonus,
            VanillaHelmet = "HelmetRoot",
            VanillaChest = "ArmorRootChest",
            VanillaLegs = "ArmorRootLegs",
            IconFolder = IconFolder,
            IconPrefix = "Root",
            EffectName = "Valbedex_SetEffect_Root_" + bonus,
            SneakStamina = -25f,
        };
        TypeBuffs.Apply(set);
        return set;
    }
}
