/*
 * Builds the eight Mistlands sets: Eitrweave and Carapace, one per bonus, in bonus-array order
 * within each line. Each builder sets a line trait and then lets TypeBuffs.Apply add the bonus
 * values.
 */
using System.Collections.Generic;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Managers;

namespace JotunnModStub;

internal static class Mistlands
{
    public const string IconFolder = "Mistlands";
    /// <summary>
    /// Same contents and order as the Ashlands array. It is kept as a separate copy, so changing
    /// one does not change the other.
    /// </summary>
    private static readonly string[] Bonuses = { "Vitality", "Armored", "Magic", "Stamina" };

    public static List<ArmorSet> GetSets()
    {
        var result = new List<ArmorSet>();
        foreach (var bonus in Bonuses) result.Add(Eitrweave(bonus));
        foreach (var bonus in Bonuses) result.Add(Carapace(bonus));
        return result;
    }

    private static ArmorSet Eitrweave(string bonus)
    {
        // The Eitrweave trait is an EitrRegen of 25, the highest base value in these builders. For
        // the Magic set, TypeBuffs.ApplyToAll adds to it.
        var set = new ArmorSet
        {
            Id = "Eitrweave_" + bonus,
            Bonus = bonus,
            VanillaHelmet = "HelmetMage",
            VanillaChest = "ArmorMageChest",
            VanillaLegs = "ArmorMageLegs",
            IconFolder = IconFolder,
            IconPrefix = "Eitrweave",
            EffectName = "Valbedex_SetEffect_Eitrweave_" + bonus,
            EitrRegen = 25f,
        };
        TypeBuffs.Apply(set);
        return set;
    }

    private static ArmorSet Carapace(string bonus)
    {
        // The Carapace trait is a pierce resistance type.
        var set = new ArmorSet
        {
            Id = "Carapace_" + bonus,
            Bonus = bonus,
            VanillaHelmet = "HelmetCarapace",
            VanillaChest = "ArmorCarapaceChest",
            VanillaLegs = "ArmorCarapaceLegs",
            IconFolder = IconFolder,
            IconPrefix = "Carapace",
            EffectName = "Valbedex_SetEffect_Carapace_" + bonus,
            ResistType = HitData.DamageType.Pierce,
        };
        TypeBuffs.Apply(set);
        return set;
    }
}
