/*
 * Builds the four Meadows sets, one per bonus, all on the vanilla leather helmet, chest and legs.
 * These sets set no IconFolder or IconPrefix.
 */
using System.Collections.Generic;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Managers;

namespace JotunnModStub;

internal static class Meadows
{
    /// <summary>
    /// These three names are shared by all four sets.
    /// </summary>
    private const string Helmet = "HelmetLeather";
    private const string Chest = "ArmorLeatherChest";
    private const string Legs = "ArmorLeatherLegs";

    public static List<ArmorSet> GetSets()
    {
        return new List<ArmorSet>
        {
            Make("Vitality"),
            Make("Armored"),
            Make("Magic"),
            Make("Stamina"),
        };
    }

    /// <summary>
    /// Id is the bonus alone, e.g. "Vitality", and EffectName is "Valbedex_SetEffect_Vitality"; no
    /// TypeBuffs.Apply call here.
    /// </summary>
    private static ArmorSet Make(string bonus)
    {
        return new ArmorSet
        {
            Id = bonus,
            Bonus = bonus,
            VanillaHelmet = Helmet,
            VanillaChest = Chest,
            VanillaLegs = Legs,
            EffectName = "Valbedex_SetEffect_" + bonus,
        };
    }
}
