/*
 * Declares the mod's config entries and binds them all in Bind, which has to run once after the
 * set and cape lists are filled and before anything reads an entry. Entries bound through Server
 * carry the IsAdminOnly attribute. The keys and brightness use plain Bind and are described as
 * personal. BindSet and BindCape store the per-item entries on the ArmorSet and Cape objects
 * themselves. Each set and cape gets its own section, named from a prefix plus its line, bonus or
 * role.
 */
using BepInEx.Configuration;
using UnityEngine;

namespace JotunnModStub
{
    internal static class ModConfig
    {
        /// <summary>
        /// Every field here stays null until Bind runs.
        /// </summary>
        public static ConfigEntry<string> TableName;
        public static ConfigEntry<string> TableRecipe;
        public static ConfigEntry<bool> RequireRoof;
        public static ConfigEntry<bool> RequireFire;
        public static ConfigEntry<KeyCode> NextBiomeKey;
        public static ConfigEntry<KeyCode> PrevBiomeKey;
        public static ConfigEntry<float> TableBrightness;
        public static ConfigEntry<bool> CraftFromVanilla;

        // Цена каждого уровня верстака (индекс 2..7). Уровень 1 = Луга, бесплатно.
        public static readonly ConfigEntry<string>[] UpgradeCost = new ConfigEntry<string>[8];

        /// <summary>
        /// Kept so Server can bind without the file being passed in; Bind sets it before any Server
        /// call.
        /// </summary>
        private static ConfigFile file;

        public static void Bind(ConfigFile config)
        {
            file = config;
            // An empty name leaves the workbench with its name in the game language.
            TableName = Server("0. Workbench", "Name", "",
                "Custom workbench name. Empty = name in the game language. Applied after restart.");
            // Recipes and costs are all strings in the "Item:Amount, Item:Amount" form, parsed by
            // the code that reads them.
            TableRecipe = Server("0. Workbench", "Recipe", "Wood:10",
                "What the workbench is built from. Format: Item:Amount, comma separated.");
            RequireRoof = Server("0. Workbench", "Require roof", true, "Workbench needs a roof to work.");
            RequireFire = Server("0. Workbench", "Require fire", false, "Workbench needs a fire nearby to work.");
            CraftFromVanilla = Server("0. Workbench", "Craft from vanilla item", true,
                "Set items are made from the vanilla item plus extra resources (vanilla resources are then needed only for quality upgrades). Off = vanilla resources plus extra resources.");
            // The default keys match the arrow glyphs that BiomeFilter.KeyLabel produces.
            NextBiomeKey = config.Bind("0. Workbench", "Next biome key", KeyCode.RightArrow,
                "Key at the workbench: show items of the next biome. Personal, not synced.");
            PrevBiomeKey = config.Bind("0. Workbench", "Previous biome key", KeyCode.LeftArrow,
                "Key at the workbench: show items of the previous biome. Personal, not synced.");
            // The AcceptableValueRange makes BepInEx keep the value within 0.1..1.
            TableBrightness = config.Bind("0. Workbench", "Brightness", 0.6f,
                new ConfigDescription("Workbench color: 1 = like the vanilla workbench, less = darker. Personal, not synced.",
                    new AcceptableValueRange<float>(0.1f, 1f)));

            // The array index equals the level being opened: index n is paid to go from level n-1
            // to n. Indices 0 and 1 stay null because Meadows needs no upgrade.
            UpgradeCost[2] = Server("0. Workbench upgrades", "2. Black Forest", "Thistle:10, FineWood:20",
                "Cost of the workbench upgrade that opens this biome. Format: Item:Amount, comma separated. Empty = free.");
            UpgradeCost[3] = Server("0. Workbench upgrades", "3. Swamp", "ElderBark:20, Iron:10",
                "Cost of the workbench upgrade that opens this biome. Format: Item:Amount, comma separated. Empty = free.");
            UpgradeCost[4] = Server("0. Workbench upgrades", "4. Mountains", "WolfPelt:10, Obsidian:20",
                "Cost of the workbench upgrade that opens this biome. Format: Item:Amount, comma separated. Empty = free.");
            UpgradeCost[5] = Server("0. Workbench upgrades", "5. Plains", "LinenThread:20, BlackMetal:10",
                "Cost of the workbench upgrade that opens this biome. Format: Item:Amount, comma separated. Empty = free.");
            UpgradeCost[6] = Server("0. Workbench upgrades", "6. Mistlands", "Carapace:20, Eitr:10",
                "Cost of the workbench upgrade that opens this biome. Format: Item:Amount, comma separated. Empty = free.");
            UpgradeCost[7] = Server("0. Workbench upgrades", "7. Ashlands", "FlametalNew:10, AskHide:10",
                "Cost of the workbench upgrade that opens this biome. Format: Item:Amount, comma separated. Empty = free.");

            // Arguments are the set Id, the section prefix, the default bonus, the default extra
            // bonus and the default extra resources. The Id has to match a set in the list, or
            // BindSet only logs an error.
            BindSet("Vitality", "1. Meadows", 15f, 0f, "BoneFragments:8, LeatherScraps:6");
            BindSet("Armored", "1. Meadows", 3f, 0f, "Flint:8, LeatherScraps:6");
            BindSet("Magic", "1. Meadows", 10f, 0f, "Feathers:10, Wood:10");
            BindSet("Stamina", "1. Meadows", 15f, 0f, "Resin:10, Wood:10");

            BindSet("Troll_Vitality", "2. Troll", 25f, 5f, "TrollHide:2, RoundLog:15, Resin:10");
            BindSet("Troll_Armored", "2. Troll", 5f, 0f, "TrollHide:5, FineWood:10");
            BindSet("Troll_Magic", "2. Troll", 25f, 0f, "TrollHide:2, GreydwarfEye:20, Resin:10");
            // A negative extra bonus on a Stamina set means less drain while running: -10 is 10
            // percent less.
            BindSet("Troll_Stamina", "2. Troll", 25f, -10f, "TrollHide:2, Thistle:10, FineWood:10");

            BindSet("Bronze_Vitality", "3. Bronze", 35f, 0f, "Bronze:2, Copper:5, RoundLog:15");
            // On a non-Stamina set the extra bonus is a movement speed change, so -5 here means 5
            // percent slower.
            BindSet("Bronze_Armored", "3. Bronze", 8f, -5f, "Bronze:6, Coal:10");
            BindSet("Bronze_Magic", "3. Bronze", 20f, 0f, "Bronze:2, SurtlingCore:5, Coal:10");
            BindSet("Bronze_Stamina", "3. Bronze", 25f, 0f, "Bronze:2, Tin:5, RoundLog:15");

            BindSet("Iron_Vitality", "4. Iron", 45f, 0f, "Iron:2, Bloodbag:5, Entrails:5");
            BindSet("Iron_Armored", "4. Iron", 10f, 0f, "Iron:6, Chain:2");
            BindSet("Iron_Magic", "4. Iron", 30f, 0f, "Iron:2, Guck:10, Ooze:5");
            BindSet("Iron_Stamina", "4. Iron", 35f, 0f, "Iron:2, ElderBark:10, WitheredBone:5");

            BindSet("Wolf_Vitality", "5. Wolf", 55f, 0f, "Silver:2, WolfPelt:5");
            BindSet("Wolf_Armored", "5. Wolf", 12f, 0f, "Silver:6, Obsidian:10");
            BindSet("Wolf_Magic", "5. Wolf", 40f, 0f, "Silver:2, Crystal:5, FreezeGland:5");
            BindSet("Wolf_Stamina", "5. Wolf", 45f, 0f, "Silver:2, WolfFang:10");

            BindSet("Fenris_Vitality", "6. Fenris", 50f, 10f, "WolfPelt:4, LeatherScraps:10");
            BindSet("Fenris_Armored", "6. Fenris", 8f, 0f, "WolfPelt:3, Obsidian:10");
            BindSet("Fenris_Magic", "6. Fenris", 50f, 0f, "WolfPelt:2, Crystal:5, FreezeGland:3");
            BindSet("Fenris_Stamina", "6. Fenris", 50f, -15f, "WolfPelt:2, WolfFang:10, Feathers:10");

            BindSet("Padded_Vitality", "7. Padded", 70f, 0f, "BlackMetal:2, LoxPelt:3");
            BindSet("Padded_Armored", "7. Padded", 15f, 0f, "BlackMetal:6, LinenThread:10");
            BindSet("Padded_Magic", "7. Padded", 50f, 0f, "BlackMetal:2, Tar:5");
            BindSet("Padded_Stamina", "7. Padded", 55f, 0f, "BlackMetal:2, Needle:10");

            BindSet("Root_Vitality", "8. Root", 40f, 0f, "Root:4, Bloodbag:5");
            BindSet("Root_Armored", "8. Root", 8f, 0f, "Root:6, ElderBark:10");
            BindSet("Root_Magic", "8. Root", 30f, 0f, "Root:4, Guck:10");
            BindSet("Root_Stamina", "8. Root", 40f, 0f, "Root:4, WitheredBone:5");

            BindSet("Rotbone_Vitality", "9. Rotbone", 60f, 0f, "BjornHide:3, Cloudberry:10");
            BindSet("Rotbone_Armored", "9. Rotbone", 12f, 0f, "BjornHide:4, BlackMetal:5");
            BindSet("Rotbone_Magic", "9. Rotbone", 45f, 0f, "BjornHide:2, GoblinTotem:2");
            BindSet("Rotbone_Stamina", "9. Rotbone", 55f, 0f, "BjornHide:2, Needle:10");

            BindSet("Eitrweave_Vitality", "A. Eitr-weave", 80f, 0f, "LinenThread:5, MushroomJotunPuffs:5");
            BindSet("Eitrweave_Armored", "A. Eitr-weave", 18f, 0f, "ScaleHide:4, Iron:5");
            BindSet("Eitrweave_Magic", "A. Eitr-weave", 70f, 0f, "Eitr:5, Sap:5");
            BindSet("Eitrweave_Stamina", "A. Eitr-weave", 65f, 0f, "ScaleHide:3, Feathers:10");

            BindSet("Carapace_Vitality", "B. Carapace", 85f, 0f, "Carapace:3, GiantBloodSack:3");
            BindSet("Carapace_Armored", "B. Carapace", 20f, 0f, "Carapace:6, BlackMarble:10");
            BindSet("Carapace_Magic", "B. Carapace", 60f, 0f, "Carapace:3, Eitr:5");
            BindSet("Carapace_Stamina", "B. Carapace", 65f, 0f, "Carapace:3, Mandible:2");

            BindSet("Ask_Vitality", "C. Ask", 95f, 0f, "AskHide:2, Vineberry:10");
            BindSet("Ask_Armored", "C. Ask", 22f, 0f, "AskHide:3, FlametalNew:3");
            BindSet("Ask_Magic", "C. Ask", 75f, 0f, "AskHide:2, Eitr:5");
            BindSet("Ask_Stamina", "C. Ask", 85f, 0f, "AskHide:2, CelestialFeather:3");

            BindSet("Embla_Vitality", "D. Embla", 90f, 0f, "LinenThread:5, Vineberry:10");
            BindSet("Embla_Armored", "D. Embla", 20f, 0f, "AskHide:3, Grausten:10");
            BindSet("Embla_Magic", "D. Embla", 90f, 0f, "Eitr:10, MoltenCore:1");
            BindSet("Embla_Stamina", "D. Embla", 75f, 0f, "AskHide:2, CelestialFeather:3");

            BindSet("Flametal_Vitality", "E. Flametal", 110f, 0f, "FlametalNew:2, Vineberry:10");
            BindSet("Flametal_Armored", "E. Flametal", 25f, 0f, "FlametalNew:6, CharredBone:10");
            BindSet("Flametal_Magic", "E. Flametal", 80f, 0f, "FlametalNew:2, MoltenCore:1");
            BindSet("Flametal_Stamina", "E. Flametal", 85f, 0f, "FlametalNew:2, Grausten:10");

            // Capes are bound after all sets, each under its own "F. Cape" section.
            foreach (Cape cape in Plugin.Capes)
                BindCape(cape);
        }

        private static void BindCape(Cape cape)
        {
            // Example: a Line of "Troll" and a Role of "Mage" give the section "F. Cape - Troll
            // Mage".
            string group = "F. Cape - " + cape.Line + " " + cape.Role;
            string extraHint;
            // Any role other than Warrior or Hunter, Mage included, gets the eitr regeneration
            // description.
            switch (cape.Role)
            {
                case "Warrior": extraHint = "Less stagger taken, in percent."; break;
                case "Hunter":  extraHint = "Sneak skill bonus, in skill levels."; break;
                default:        extraHint = "Eitr regeneration, in percent."; break;
            }

            // Defaults come from the values already on the cape, so each cape keeps its own
            // numbers.
            cape.CfgDamage = Server(group, "Damage bonus", cape.Damage,
                "Damage bonus for the cape's weapon group (melee / ranged / magic), in percent.");
            cape.CfgExtra = Server(group, "Extra bonus", cape.Extra, extraHint);
            // For other roles this method leaves CfgMaxEitr untouched, and FoodValuePatch skips a
            // cape whose entry is null.
            if (cape.Role == "Mage")
                cape.CfgMaxEitr = Server(group, "Max eitr", cape.MaxEitr, "Max eitr given by the cape.");
            cape.CfgResources = Server(group, "Extra resources", cape.ExtraResources,
                "Added to the vanilla cape. Format: Item:Amount, comma separated. Empty = add nothing.");
            // Defaults to empty, which keeps the vanilla recipe.
            cape.CfgRecipe = Server(group, "Recipe", "",
                "Own recipe instead of the vanilla one. Format: Item:Amount, comma separated.");
        }

        private static ConfigEntry<T> Server<T>(string section, string key, T value, string description)
        {
            // Jotunn treats entries marked IsAdminOnly as synced from the server and changeable
            // only by admins.
            return file.Bind(section, key, value, new ConfigDescription(description, null, new ConfigurationManagerAttributes { IsAdminOnly = true }));
        }

        private static void BindSet(string setId, string line, float bonus, float speed, string extraDefault)
        {
            // Looks the set up by Id. When none matches, the error is logged and none of the set's
            // Cfg fields are assigned.
            ArmorSet set = Plugin.Sets.Find(s => s.Id == setId);
            if (set == null)
            {
                Jotunn.Logger.LogError("Нет комплекта " + setId + " — настройки не привязаны");
                return;
            }
            // The section uses the set's Bonus, not the Id suffix; for example "3. Bronze" and a
            // Bonus of "Armored" give "3. Bronze - Armored".
            string group = line + " - " + set.Bonus;
            set.CfgBonus = Server(group, "Bonus", bonus, BonusHint(set.Bonus));
            // The same key means drain change for Stamina sets and speed change for all others, so
            // only the description differs.
            set.CfgSpeed = Server(group, "Extra bonus", speed, set.Bonus == "Stamina"
                ? "Change of stamina drain while running, in percent. Negative = less drain."
                : "Change of movement speed, in percent. 0 = no change.");
            set.CfgExtra = Server(group, "Extra resources", extraDefault,
                "Added to the vanilla recipe of each item. Format: Item:Amount, comma separated. Empty = add nothing.");
            // An empty per-item recipe keeps the vanilla recipe plus the extra resources.
            set.CfgHelmet = Server(group, "Helmet recipe", "",
                "Own recipe instead of the vanilla one. Format: Item:Amount, comma separated. Empty = vanilla recipe plus extra resources.");
            set.CfgChest = Server(group, "Chest recipe", "",
                "Own recipe instead of the vanilla one. Format: Item:Amount, comma separated. Empty = vanilla recipe plus extra resources.");
            set.CfgLegs = Server(group, "Legs recipe", "",
                "Own recipe instead of the vanilla one. Format: Item:Amount, comma separated. Empty = vanilla recipe plus extra resources.");
        }

        private static string BonusHint(string bonus)
        {
            // An unknown bonus name gets an empty description.
            switch (bonus)
            {
                case "Vitality": return "Max health given by the full set.";
                case "Armored": return "Armor given by the full set.";
                case "Magic": return "Max eitr given by the full set.";
                case "Stamina": return "Max stamina given by the full set.";
                default: return "";
            }
        }
    }
}
