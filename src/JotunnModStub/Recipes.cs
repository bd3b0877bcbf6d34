/*
 * Works in two phases. Add registers a placeholder recipe with Jotunn (one Wood, at the custom
 * bench and the given station level) and records an Entry. Apply later rewrites each placeholder's
 * requirements, once ObjectDB holds the game's items and recipes. The requirements come either
 * from the 'custom' config string alone, or from a copy of the vanilla item's recipe plus the
 * 'extra' string; equal resources are then merged. Apply builds every list from scratch, so
 * running it again does not stack amounts, and it also collects the display names of the vanilla
 * items into VanillaArmorNames.
 */
using System.Collections.Generic;
using BepInEx.Configuration;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Managers;
using Jotunn.Utils;
using UnityEngine;

namespace JotunnModStub
{
    internal static class Recipes
    {
        private class Entry
        {
            public ConfigEntry<string> Extra;
            public string Prefab;
            public string Vanilla;
            public ConfigEntry<string> Custom;
        }

        private static readonly List<Entry> Entries = new List<Entry>();

        // имена ванильных вещей, по которым сделаны свои
        public static readonly HashSet<string> VanillaArmorNames = new HashSet<string>();

        public static void Add(ArmorSet set, string prefabName, string vanillaPrefab, ConfigEntry<string> custom)
        {
            Add(StationLevel.ForSet(set), set.CfgExtra, prefabName, vanillaPrefab, custom);
        }

        // level — уровень станции, extra — своё в добавку (пусто = ничего)
        public static void Add(int level, ConfigEntry<string> extra, string prefabName, string vanillaPrefab, ConfigEntry<string> custom)
        {
            var recipe = new RecipeConfig();
            recipe.Name = "Recipe_" + prefabName;
            recipe.Item = prefabName;
            recipe.CraftingStation = Table.PrefabName;
            recipe.MinStationLevel = level;
            // The Wood line only keeps the recipe valid until Apply replaces it.
            recipe.AddRequirement("Wood", 1);

            // Each Add appends one Entry and one recipe; entries are never removed.
            Entries.Add(new Entry { Extra = extra, Prefab = prefabName, Vanilla = vanillaPrefab, Custom = custom });
            ItemManager.Instance.AddRecipe(new CustomRecipe(recipe));
        }

        // Вызывать, когда ObjectDB уже заполнен.
        public static void Apply()
        {
            if (ObjectDB.instance == null || ObjectDB.instance.m_recipes == null) return;

            int done = 0;

            foreach (Entry entry in Entries)
            {
                Recipe recipe = Find(entry.Prefab);
                if (recipe == null) { Jotunn.Logger.LogWarning("Не нашёл свой рецепт для " + entry.Prefab); continue; }

                GameObject vanillaObj = ObjectDB.instance.GetItemPrefab(entry.Vanilla);
                ItemDrop vanilla = vanillaObj != null ? vanillaObj.GetComponent<ItemDrop>() : null;
                if (vanilla != null)
                    VanillaArmorNames.Add(vanilla.m_itemData.m_shared.m_name);

                var list = new List<Piece.Requirement>();

                // 'custom' (если заполнено) — замещает ванильный рецепт полностью
                var ingredients = TalveBex.ValbedexUtils.ParseRecipe(entry.Custom.Value);
                if (ingredients.Count > 0)
                {
                    // Custom ingredients use the default of 1 per upgrade level.
                    AddItems(list, ingredients);
                }
                else
                {
                    Recipe vanillaRecipe = Find(entry.Vanilla);
                    if (vanillaRecipe == null || vanillaRecipe.m_resources == null)
                    {
                        Jotunn.Logger.LogWarning("Не нашёл ванильный рецепт " + entry.Vanilla);
                        // The placeholder recipe stays unchanged for this item.
                        continue;
                    }
                    else
                    {
                        if (ModConfig.CraftFromVanilla.Value)
                        {
                            // ванильная вещь сама идёт в рецепт, её ресурсы остаются только на улучшение
                            list.Add(new Piece.Requirement { m_resItem = vanillaRecipe.m_item, m_amount = 1, m_amountPerLevel = 0 });
                            foreach (Piece.Requirement req in vanillaRecipe.m_resources)
                            {
                                // The copy matters because the next line and Merge change amounts
                                // in place, which would otherwise alter the vanilla recipe's own
                                // requirement objects.
                                Piece.Requirement copy = Copy(req);
                                // Non-upgrader resources drop their initial amount to 0 but keep
                                // their per-level amount, so they are still charged on upgrades.
                                if (!copy.m_upgraderResource) copy.m_amount = 0;
                                list.Add(copy);
                            }
                        }
                        else
                        {
                            foreach (Piece.Requirement req in vanillaRecipe.m_resources) list.Add(Copy(req));
                        }

                        // 'extra' добавляется к ванильному рецепту
                        AddItems(list, TalveBex.ValbedexUtils.ParseRecipe(entry.Extra.Value), 0);
                    }
                }

                // This happens, for example, when none of the names in 'custom' resolve: the
                // parsed list was non-empty, but AddItems skipped every entry.
                if (list.Count == 0) { Jotunn.Logger.LogWarning("Пустой рецепт для " + entry.Prefab + " — оставляю прежний"); continue; }

                // Example: vanilla Wood 10 with 2 per level, plus extra Wood 5 with 0 per level,
                // becomes one Wood line of 15 with 2 per level.
                recipe.m_resources = Merge(list).ToArray();
                done++;
            }

            Jotunn.Logger.LogInfo("Рецепты брони обновлены: " + done + " из " + Entries.Count);
        }

        private static Piece.Requirement Copy(Piece.Requirement req)
        {
            return new Piece.Requirement
            {
                m_resItem = req.m_resItem,
                m_amount = req.m_amount,
                m_extraAmountOnlyOneIngredient = req.m_extraAmountOnlyOneIngredient,
                m_amountPerLevel = req.m_amountPerLevel,
                m_upgraderResource = req.m_upgraderResource,
                m_recover = req.m_recover
            };
        }

        // Одинаковые ресурсы складываются в одну строку рецепта
        private static List<Piece.Requirement> Merge(List<Piece.Requirement> list)
        {
            var merged = new List<Piece.Requirement>();
            foreach (Piece.Requirement req in list)
            {
                // Entries match on the same item and the same upgrader flag. The first match keeps
                // its other fields and absorbs the amounts of later ones. The list holds objects
                // built in Apply, so summing into them changes no vanilla data.
                Piece.Requirement existing = merged.Find(r => r.m_resItem == req.m_resItem
                    && r.m_upgraderResource == req.m_upgraderResource);
                if (existing == null) { merged.Add(req); continue; }

                existing.m_amount += req.m_amount;
                existing.m_amountPerLevel += req.m_amountPerLevel;
            }
            return merged;
        }

        // items: { "PrefabName": count }. По умолчанию — m_amountPerLevel = 1.
        public static void AddItems(List<Piece.Requirement> list, Dictionary<string, int> items, int perLevel = 1)
        {
            foreach (var item in items)
            {
                GameObject go = ObjectDB.instance.GetItemPrefab(item.Key);
                ItemDrop drop = go != null ? go.GetComponent<ItemDrop>() : null;
                // An unknown prefab name is skipped with a warning rather than aborting the
                // recipe.
                if (drop == null) { Jotunn.Logger.LogWarning("Не нашёл ресурс " + item.Key + " — проверь написание в настройках"); continue; }

                list.Add(new Piece.Requirement { m_resItem = drop, m_amount = item.Value, m_amountPerLevel = perLevel, m_recover = true });
            }
        }

        private static Recipe Find(string itemPrefabName)
        {
            // A linear scan that returns the first recipe whose item GameObject has this name,
            // skipping recipes without an item. It needs ObjectDB.instance, which Apply checks
            // before any call.
            foreach (Recipe r in ObjectDB.instance.m_recipes)
            {
                if (r == null || r.m_item == null) continue;
                if (r.m_item.gameObject.name == itemPrefabName) return r;
            }
            return null;
        }
    }
}
