/*
 * Builds the eight Mountains sets, Wolf and Fenris, one per bonus. Each has a single stamina
 * trait, and TypeBuffs.Apply adds the bonus values afterwards.
 */
using System.Collections.Generic;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Managers;

namespace JotunnModStub;

internal static class Mountains
{
    public const string IconFolder = "Mountains";

    public static List<ArmorSet> GetSets()
    {
        return new List<ArmorSet>
        {
            Wolf("Vitality"), Wolf("Armored"), Wolf("Magic"), Wolf("Stamina"),
            Fenris("Vitality"), Fenris("Armored"), Fenris("Magic"), Fenris("Stamina"),
        };
    }

    private static ArmorSet Wolf(string bonus)
    {
        // The Wolf line uses HelmetDrake as its helmet and has RunStamina -15 as its trait.
        var set = new ArmorSet
        {
            Id = "Wolf_" + bonus,
            Bonus = bonus,
            VanillaHelmet = "HelmetDrake",
            VanillaChest = "ArmorWolfChest",
            VanillaLegs = "ArmorWolfLegs",
            IconFolder = IconFolder,
            IconPrefix = "Wolf",
            EffectName = "Valbedex_SetEffect_Wolf_" + bonus,
            RunStamina = -15f,
        };
        TypeBuffs.Apply(set);
        return set;
    }

    private static ArmorSet Fenris(string bonus)
    {
        // The Fenris trait is JumpStamina -20. The prefab names use the vanilla spelling
        // "Fenring".
        var set = new ArmorSet
        {
            Id = "Fenris_" + bonus,
            Bonus = bonus,
            VanillaHelmet = "HelmetFenring",
            VanillaChest = "ArmorFenringChest",
            VanillaLegs = "ArmorFenringLegs",
            IconFolder = IconFolder,
            IconPrefix = "Fenris",
            EffectName = "Valbedex_SetEffect_Fenris_" + bonus,
            JumpStamina = -20f,
        };
        TypeBuffs.Apply(set);
        return set;
    }
}
