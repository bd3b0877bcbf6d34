/*
 * Builds the twelve Ashlands armor sets, one per bonus for each of the Ask, Embla and Flametal
 * lines, each tied to a vanilla helmet, chest and legs. Each builder fills in identity, icon data
 * and one line-specific trait, then TypeBuffs.Apply adds the values for the set's bonus.
 */
using System.Collections.Generic;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Managers;

namespace JotunnModStub;

internal static class Ashlands
{
    public const string IconFolder = "Ashlands";
    /// <summary>
    /// The order of these strings sets the order of the sets in the result. A string with no
    /// matching case in TypeBuffs.Apply gets no bonus values.
    /// </summary>
    private static readonly string[] Bonuses = { "Vitality", "Armored", "Magic", "Stamina" };

    public static List<ArmorSet> GetSets()
    {
        var result = new List<ArmorSet>();
        // The result is grouped by line, not by bonus: four Ask sets, then four Embla, then four
        // Flametal.
        foreach (var bonus in Bonuses) result.Add(Ask(bonus));
        foreach (var bonus in Bonuses) result.Add(Embla(bonus));
        foreach (var bonus in Bonuses) result.Add(Flametal(bonus));
        return result;
    }

    /// <summary>
    /// Id and EffectName join line and bonus, e.g. "Ask_Magic" and "Valbedex_SetEffect_Ask_Magic".
    /// </summary>
    private static ArmorSet Ask(string bonus)
    {
        var set = new ArmorSet
        {
            Id = "Ask_" + bonus,
            Bonus = bonus,
            VanillaHelmet = "HelmetAshlandsMediumHood",
            VanillaChest = "ArmorAshlandsMediumChest",
            VanillaLegs = "ArmorAshlandsMediumlegs",
            IconFolder = IconFolder,
            IconPrefix = "Ask",
            EffectName = "Valbedex_SetEffect_Ask_" + bonus,
            DodgeStamina = -20f,
            RunStamina = -15f,
        };
        // Apply switches on set.Bonus, so it has to run after the initializer has set Bonus.
        TypeBuffs.Apply(set);
        return set;
    }

    private static ArmorSet Embla(string bonus)
    {
        // The Embla trait is an EitrRegen of 20. For the Magic set, TypeBuffs.ApplyToAll later
        // adds to this value instead of replacing it.
        var set = new ArmorSet
        {
            Id = "Embla_" + bonus,
            Bonus = bonus,
            VanillaHelmet = "HelmetMage_Ashlands",
            VanillaChest = "ArmorMageChest_Ashlands",
            VanillaLegs = "ArmorMageLegs_Ashlands",
            IconFolder = IconFolder,
            IconPrefix = "Embla",
            EffectName = "Valbedex_SetEffect_Embla_" + bonus,
            EitrRegen = 20f,
        };
        TypeBuffs.Apply(set);
        return set;
    }

    private static ArmorSet Flametal(string bonus)
    {
        // The Flametal trait is a fire resistance type rather than a stamina or regen number.
        var set = new ArmorSet
        {
            Id = "Flametal_" + bonus,
            Bonus = bonus,
            VanillaHelmet = "HelmetFlametal",
            VanillaChest = "ArmorFlametalChest",
            VanillaLegs = "ArmorFlametalLegs",
            IconFolder = IconFolder,
            IconPrefix = "Flametal",
            EffectName = "Valbedex_SetEffect_Flametal_" + bonus,
            ResistType = HitData.DamageType.Fire,
        };
        TypeBuffs.Apply(set);
        return set;
    }
}
