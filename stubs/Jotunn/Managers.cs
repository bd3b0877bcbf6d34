// Stand-in for the Jotunn library (it can't be had here): the managers that register custom content into the game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using Jotunn.Configs;
using Jotunn.Entities;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Jotunn.Managers
{
    public class PrefabManager
    {
        public static PrefabManager Instance { get; } = new PrefabManager();
        public static event Action OnVanillaPrefabsAvailable;

        private readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        private GameObject container;

        /// <summary>
        /// Jotunn raises this event on its own once the game's prefabs have loaded; in this stub it
        /// fires only when this method is called.
        /// </summary>
        internal static void RaiseVanillaPrefabsAvailable() => OnVanillaPrefabsAvailable?.Invoke();

        // Clones live under an inactive container, so they stay prefabs.
        public GameObject CreateClonedPrefab(string name, string baseName)
        {
            GameObject basePrefab = GetPrefab(baseName);
            if (basePrefab == null) { Logger.LogError("No prefab " + baseName + " to clone " + name + " from"); return null; }
            if (container == null)
            {
                container = new GameObject("JotunnPrefabs");
                container.SetActive(false);
            }
            GameObject clone = Object.Instantiate(basePrefab, container.transform);
            clone.name = name;
            prefabs[name] = clone;
            return clone;
        }

        // Custom prefabs first, then the game's scene prefabs and items.
        public GameObject GetPrefab(string name)
        {
            if (name == null) return null;
            if (prefabs.TryGetValue(name, out GameObject prefab)) return prefab;
            GameObject found = ZNetScene.instance != null ? ZNetScene.instance.GetPrefab(name) : null;
            if (found == null && ObjectDB.instance != null) found = ObjectDB.instance.GetItemPrefab(name);
            return found;
        }

        internal static ItemDrop GetItem(string name)
        {
            GameObject go = ObjectDB.instance != null ? ObjectDB.instance.GetItemPrefab(name) : null;
            return go != null ? go.GetComponent<ItemDrop>() : null;
        }

        internal static Piece.Requirement[] Resolve(IEnumerable<RequirementConfig> configs, string owner)
        {
            var list = new List<Piece.Requirement>();
            foreach (RequirementConfig config in configs)
            {
                ItemDrop item = GetItem(config.Item);
                if (item == null) { Logger.LogWarning("Unknown requirement " + config.Item + " of " + owner); continue; }
                list.Add(new Piece.Requirement { m_resItem = item, m_amount = config.Amount, m_amountPerLevel = config.AmountPerLevel, m_recover = config.Recover });
            }
            return list.ToArray();
        }
    }

    public class ItemManager
    {
        public static ItemManager Instance { get; } = new ItemManager();
        public static event Action OnItemsRegistered;

        private readonly List<CustomItem> items = new List<CustomItem>();
        private readonly List<CustomRecipe> recipes = new List<CustomRecipe>();
        private readonly List<CustomStatusEffect> effects = new List<CustomStatusEffect>();

        /// <summary>
        /// As with the prefab event, Jotunn raises this itself when the game registers items; here
        /// it fires only through this call.
        /// </summary>
        internal static void RaiseItemsRegistered() => OnItemsRegistered?.Invoke();

        // False when the clone failed or its name is taken by another custom or vanilla item.
        public bool AddItem(CustomItem customItem)
        {
            if (customItem.ItemPrefab == null || customItem.ItemDrop == null) return false;
            string name = customItem.ItemPrefab.name;
            if (items.Exists(i => i.ItemPrefab.name == name) || PrefabManager.GetItem(name) != null)
            {
                Logger.LogWarning("Item " + name + " already exists");
                return false;
            }
            items.Add(customItem);
            return true;
        }

        public bool AddRecipe(CustomRecipe customRecipe)
        {
            if (recipes.Exists(r => r.Recipe.name == customRecipe.Recipe.name)) return false;
            recipes.Add(customRecipe);
            return true;
        }

        public bool AddStatusEffect(CustomStatusEffect customStatusEffect)
        {
            if (effects.Exists(e => e.StatusEffect.name == customStatusEffect.StatusEffect.name)) return false;
            effects.Add(customStatusEffect);
            return true;
        }

        internal void RegisterItems(ObjectDB db)
        {
            foreach (CustomItem item in items)
            {
                if (!db.m_items.Contains(item.ItemPrefab)) db.m_items.Add(item.ItemPrefab);
                if (ZNetScene.instance != null && !ZNetScene.instance.m_prefabs.Contains(item.ItemPrefab)) ZNetScene.instance.m_prefabs.Add(item.ItemPrefab);
            }
            foreach (CustomStatusEffect effect in effects)
                if (!db.m_StatusEffects.Contains(effect.StatusEffect)) db.m_StatusEffects.Add(effect.StatusEffect);
        }

        // Item, crafting station (by the station's prefab name) and requirements are resolved by name.
        internal void RegisterRecipes(ObjectDB db)
        {
            foreach (CustomRecipe custom in recipes)
            {
                RecipeConfig config = custom.Config;
                Recipe recipe = custom.Recipe;
                recipe.m_item = PrefabManager.GetItem(config.Item);
                if (recipe.m_item == null) { Logger.LogWarning("Recipe " + recipe.name + ": unknown item " + config.Item); continue; }
                GameObject station = PrefabManager.Instance.GetPrefab(config.CraftingStation);
                recipe.m_craftingStation = station != null ? station.GetComponent<CraftingStation>() : null;
                recipe.m_minStationLevel = config.MinStationLevel;
                recipe.m_amount = config.Amount;
                recipe.m_enabled = config.Enabled;
                recipe.m_resources = PrefabManager.Resolve(config.Requirements, recipe.name);
                if (!db.m_recipes.Contains(recipe)) db.m_recipes.Add(recipe);
            }
        }
    }

    public class PieceManager
    {
        public static PieceManager Instance { get; } = new PieceManager();

        private readonly List<CustomPiece> pieces = new List<CustomPiece>();

        public bool AddPiece(CustomPiece customPiece)
        {
            if (customPiece.PiecePrefab == null || pieces.Exists(p => p.PiecePrefab.name == customPiece.PiecePrefab.name)) return false;
            pieces.Add(customPiece);
            return true;
        }

        // Requirements resolved by name, the prefab into the scene, and onto the named piece table.
        internal void RegisterPieces()
        {
            foreach (CustomPiece custom in pieces)
            {
                custom.Piece.m_resources = PrefabManager.Resolve(custom.Config.Requirements, custom.PiecePrefab.name);
                if (ZNetScene.instance != null && !ZNetScene.instance.m_prefabs.Contains(custom.PiecePrefab)) ZNetScene.instance.m_prefabs.Add(custom.PiecePrefab);
                PieceTable table = GetPieceTable(custom.Config.PieceTable);
                if (table == null) { Logger.LogWarning("No piece table " + custom.Config.PieceTable); continue; }
                if (!table.m_pieces.Contains(custom.PiecePrefab)) table.m_pieces.Add(custom.PiecePrefab);
            }
        }

        // A tool's name ("Hammer") stands for the piece table it builds with.
        public PieceTable GetPieceTable(string name)
        {
            ItemDrop tool = PrefabManager.GetItem(name);
            if (tool != null && tool.m_itemData.m_shared.m_buildPieces != null) return tool.m_itemData.m_shared.m_buildPieces;
            GameObject table = PrefabManager.Instance.GetPrefab(name);
            return table != null ? table.GetComponent<PieceTable>() : null;
        }
    }

    public class CommandManager
    {
        public static CommandManager Instance { get; } = new CommandManager();

        // The command joins the game console; it gets the typed words after its name.
        public void AddConsoleCommand(ConsoleCommand cmd) =>
            new Terminal.ConsoleCommand(cmd.Name, cmd.Help, args => cmd.Run(args.Args.Skip(1).ToArray()), cmd.IsCheat);
    }

    public class LocalizationManager
    {
        public static LocalizationManager Instance { get; } = new LocalizationManager();
        private readonly CustomLocalization localization = new CustomLocalization();

        public CustomLocalization GetLocalization() => localization;
    }

    public class CustomLocalization
    {
        // A flat JSON object of key (without $) to text, handed to the game's localization for that language.
        public void AddJsonFile(string language, string fileContent)
        {
            foreach (KeyValuePair<string, string> word in JsonSerializer.Deserialize<Dictionary<string, string>>(fileContent))
                Localization.instance.AddWord(language, word.Key, word.Value);
        }
    }

    public class ConfigurationSynchronizationEventArgs : EventArgs
    {
        public bool InitialSynchronization { get; set; }
        public HashSet<string> UpdatedPluginGUIDs { get; set; }
    }

    public class SynchronizationManager
    {
        public static SynchronizationManager Instance { get; } = new SynchronizationManager();
        public static event EventHandler<ConfigurationSynchronizationEventArgs> OnConfigurationSynchronized;

        // Stand-in for the server's message: admin-only entries of every plugin's config take the sent
        // values (not saved to the local file); other entries stay. Then OnConfigurationSynchronized is raised.
        public void ReceiveConfiguration(IEnumerable<(string PluginGuid, string Section, string Key, string Value)> values, bool initial = false)
        {
            var updated = new HashSet<string>();
            foreach (var value in values)
            {
                if (!Chainloader.PluginInfos.TryGetValue(value.PluginGuid, out var info)) continue;
                ConfigFile config = info.Instance.Config;
                if (!config.ContainsKey(new ConfigDefinition(value.Section, value.Key))) continue;
                ConfigEntryBase entry = config[value.Section, value.Key];
                if (!entry.Description.Tags.OfType<ConfigurationManagerAttributes>().Any(a => a.IsAdminOnly)) continue;
                bool save = config.SaveOnConfigSet;
                config.SaveOnConfigSet = false;
                entry.SetSerializedValue(value.Value);
                config.SaveOnConfigSet = save;
                updated.Add(value.PluginGuid);
            }
            OnConfigurationSynchronized?.Invoke(this, new ConfigurationSynchronizationEventArgs { InitialSynchronization = initial, UpdatedPluginGUIDs = updated });
        }
    }
}
