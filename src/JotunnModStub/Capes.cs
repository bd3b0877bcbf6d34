/*
 * Defines eighteen capes, each a line and role on a vanilla cape with per-biome stats taken from a
 * Tier. Make copies the tier's damage and extra values into every cape. Only Mage capes receive
 * the tier's eitr values.
 */
using System.Collections.Generic;

namespace JotunnModStub;

internal static class Capes
{
    /// <summary>
    /// The constructor arguments are damage, extra, maxEitr and itemEitr. For example, Mountains
    /// gives damage 8, extra 10, max eitr 15 and item eitr 0.04.
    /// </summary>
    private static readonly Tier Meadows = new(3f, 5f, 5f, 0.02f);
    private static readonly Tier BlackForest = new(5f, 8f, 10f, 0.02f);
    private static readonly Tier Mountains = new(8f, 10f, 15f, 0.04f);
    private static readonly Tier Plains = new(10f, 12f, 20f, 0.06f);
    private static readonly Tier Mistlands = new(12f, 15f, 25f, 0.06f);
    private static readonly Tier Ashlands = new(15f, 20f, 30f, 0.08f);

    /// <summary>
    /// A value struct whose four numbers are copied field by field into each Cape; the Cape holds
    /// no reference to the tier.
    /// </summary>
    private struct Tier
    {
        public float Damage;
        public float Extra;
        public float MaxEitr;
        public float ItemEitr;

        public Tier(float damage, float extra, float maxEitr, float itemEitr)
        {
            Damage = damage;
            Extra = extra;
            MaxEitr = maxEitr;
            ItemEitr = itemEitr;
        }
    }

    public static List<Cape> GetCapes()
    {
        return new List<Cape>
        {
            Make("DeerHide", "Warrior", "CapeDeerHide", "", Meadows, "LeatherScraps:5, Flint:5", false),
            Make("DeerHide", "Hunter", "CapeDeerHide", "", Meadows, "LeatherScraps:5, Feathers:5", false),
            Make("DeerHide", "Mage", "CapeDeerHide", "", Meadows, "LeatherScraps:5, Resin:10", false),

            Make("TrollHide", "Warrior", "CapeTrollHide", "BlackForest", BlackForest, "TrollHide:2, Bronze:2", false),
            Make("TrollHide", "Hunter", "CapeTrollHide", "BlackForest", BlackForest, "TrollHide:2, Feathers:10", false),
            Make("TrollHide", "Mage", "CapeTrollHide", "BlackForest", BlackForest, "TrollHide:2, GreydwarfEye:10", false),

            Make("Wolf", "Warrior", "CapeWolf", "Mountains", Mountains, "WolfPelt:2, Silver:2", false),
            Make("Wolf", "Hunter", "CapeWolf", "Mountains", Mountains, "WolfPelt:2, WolfFang:5", false),
            Make("Wolf", "Mage", "CapeWolf", "Mountains", Mountains, "WolfPelt:2, Crystal:3", false),

            Make("Lox", "Warrior", "CapeLox", "Plains", Plains, "LoxPelt:2, BlackMetal:2", false),
            Make("Lox", "Hunter", "CapeLox", "Plains", Plains, "LoxPelt:2, Needle:5", false),
            Make("Linen", "Mage", "CapeLinen", "Plains", Plains, "LinenThread:10, Tar:3", false),

            Make("Feather", "Warrior", "CapeFeather", "Mistlands", Mistlands, "Carapace:3, Iron:3", false),
            Make("Feather", "Hunter", "CapeFeather", "Mistlands", Mistlands, "ScaleHide:2, Mandible:1", false),
            Make("Feather", "Mage", "CapeFeather", "Mistlands", Mistlands, "Eitr:5, Sap:5", false),
            Make("Ash", "Warrior", "CapeAsh", "Ashlands", Ashlands, "FlametalNew:2, CharredBone:5", true),
            Make("Ash", "Mage", "CapeAsh", "Ashlands", Ashlands, "Eitr:5, MoltenCore:1", true),

            Make("Asksvin", "Hunter", "CapeAsksvin", "Ashlands", Ashlands, "AskHide:2, CelestialFeather:2", false),
        };
    }

    private static Cape Make(string line, string role, string vanilla, string folder, Tier tier,
        string resources, bool fire = false)
    {
        // The role check is an exact, case-sensitive string match; any other role gets zero eitr.
        var mage = role == "Mage";
        return new Cape
        {
            Line = line,
            Role = role,
            Vanilla = vanilla,
            IconFolder = folder,
            Damage = tier.Damage,
            Extra = tier.Extra,
            MaxEitr = mage ? tier.MaxEitr : 0f,
            ItemEitrRegen = mage ? tier.ItemEitr : 0f,
            ExtraResources = resources,
            FireInsteadOfFrost = fire,
        };
    }
}
