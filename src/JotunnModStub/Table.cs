/*
 * Registers a bench piece cloned from the vanilla workbench and lets its settings be re-applied
 * later. Add runs first: it fixes StationName from config or a translation key, builds the build
 * cost from the parsed recipe, sets the roof and fire rules, gives the prefab private copies of
 * its materials (filling darkMaterials), passes the main copy to BenchModel and attaches
 * TableVisuals. Apply and ApplyBrightness read that state later, re-reading config and pushing
 * brightness, build cost and roof/fire flags onto the registered prefab and onto placed stations
 * whose m_name equals StationName.
 */
using BepInEx.Configuration;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Managers;
using TalveBex;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace JotunnModStub
{
    // Верстак скорняка: ставится молотком на вкладке Crafting; его можно прокачивать (Upgrade)
    internal static class Table
    {
        public const string PrefabName = "piece_valbedex_leatherbench";
        /// <summary>
        /// Null until Add runs; Apply matches placed benches against it, so it must not change
        /// between the two calls.
        /// </summary>
        public static string StationName { get; private set; }

        // копии материалов верстака и их исходный цвет: яркость можно менять на ходу,
        // не трогая общие материалы других построек
        private static readonly Dictionary<Material, Color> darkMaterials = new Dictionary<Material, Color>();
        /// <summary>
        /// Cached shader property id, used both to test for and to set the tint colour.
        /// </summary>
        private static readonly int ColorId = Shader.PropertyToID("_Color");

        public static void Add()
        {
            // A missing or whitespace-only value trims to null or empty and falls back to the
            // translation key.
            string tableName = ModConfig.TableName.Value?.Trim();
            // по умолчанию название — ключ перевода, а не готовый текст
            StationName = string.IsNullOrEmpty(tableName) ? "$valbedex_table" : tableName;

            PieceConfig config = new PieceConfig
            {
                Name = StationName,
                Description = "$valbedex_table_desc",
                PieceTable = "Hammer",
                Category = "Crafting",
            };
            // Each parsed pair becomes one build requirement; an empty recipe adds none.
            foreach (KeyValuePair<string, int> requirement in ValbedexUtils.ParseRecipe(ModConfig.TableRecipe.Value))
                config.AddRequirement(requirement.Key, requirement.Value, true);

            // Cloning "piece_workbench" brings its CraftingStation and its shared materials into
            // the new prefab.
            CustomPiece piece = new CustomPiece(PrefabName, "piece_workbench", config);

            CraftingStation station = piece.PiecePrefab.GetComponent<CraftingStation>();
            if (station != null)
            {
                // Apply finds placed benches by this name.
                station.m_name = StationName;
                station.m_craftRequireRoof = ModConfig.RequireRoof.Value;
                station.m_craftRequireFire = ModConfig.RequireFire.Value;
                station.m_showBasicRecipies = false;
            }
            else
            {
                Jotunn.Logger.LogError("На верстаке нет компонента CraftingStation");
            }

            // Must run before BenchModel.Apply, because MainMaterial searches darkMaterials, which
            // CopyMaterials fills; called earlier, it would return null.
            CopyMaterials(piece.PiecePrefab);
            BenchModel.Apply(piece.PiecePrefab, MainMaterial());
            // по мере улучшения показываем на верстаке выложенные материалы
            piece.PiecePrefab.AddComponent<TableVisuals>();

            PieceManager.Instance.AddPiece(piece);
        }

        // префаб делит материалы с обычным верстаком: если затемнять сами общие материалы, потемнеют все верстаки.
        // Делаем свои копии с запоминанием исходного цвета.
        private static void CopyMaterials(GameObject prefab)
        {
            // Maps each shared original to a single copy, so a material used by several renderers
            // or slots is copied once and gets one brightness entry.
            Dictionary<Material, Material> variants = new Dictionary<Material, Material>();

            foreach (Renderer renderer in prefab.GetComponentsInChildren<Renderer>(true))
            {
                // Other renderer types keep the shared materials and are never dimmed.
                if (!(renderer is MeshRenderer) && !(renderer is SkinnedMeshRenderer)) continue;

                // sharedMaterials returns an array, so the edited array has to be assigned back
                // below for the swap to take effect.
                Material[] materials = renderer.sharedMaterials;
                for (int i = 0; i < materials.Length; i++)
                {
                    Material original = materials[i];
                    if (original == null) continue;

                    if (!variants.TryGetValue(original, out Material variant))
                    {
                        variant = new Material(original);
                        variant.name = original.name + " (valbedex)";
                        variants[original] = variant;

                        // Copies without _Color are still used but are not recorded, so
                        // ApplyBrightness skips them and MainMaterial cannot return them.
                        bool canDarken = variant.HasProperty(ColorId);
                        if (canDarken) darkMaterials[variant] = variant.GetColor(ColorId);

                        Jotunn.Logger.LogInfo($"Материал верстака: {original.name}, шейдер {original.shader.name}, " +
                            (canDarken ? $"_Color = {variant.GetColor(ColorId)}" : "нет _Color — не затемняю"));
                    }

                    materials[i] = variant;
                }

                renderer.sharedMaterials = materials;
            }

            // Sets the prefab to the configured brightness right away.
            ApplyBrightness();
        }

        // основной материал верстака ищем по имени, а не по индексу
        private static Material MainMaterial()
        {
            // The copy's name is the original name plus " (valbedex)", so the prefix still
            // matches; returns null if no recorded material matches.
            foreach (Material material in darkMaterials.Keys)
                if (material.name.StartsWith("Workbench_mat")) return material;
            return null;
        }

        private static void ApplyBrightness()
        {
            // The factor scales the stored original colour, not the current one, so repeated calls
            // don't compound: 0.5 applied twice still gives half the original RGB. Alpha is kept,
            // and factors above 1 brighten.
            float factor = ModConfig.TableBrightness.Value;
            foreach (KeyValuePair<Material, Color> entry in darkMaterials)
            {
                Color c = entry.Value;
                entry.Key.SetColor(ColorId, new Color(c.r * factor, c.g * factor, c.b * factor, c.a));
            }
        }

        // переносим новые настройки в игровой верстак и во все уже поставленные таким же в мире
        public static void Apply()
        {
            // Apply does nothing before ObjectDB exists.
            if (ObjectDB.instance == null) return;
            ApplyBrightness();

            GameObject prefab = PrefabManager.Instance.GetPrefab(PrefabName);
            if (prefab == null)
            {
                Jotunn.Logger.LogWarning($"Не нашёл префаб верстака {PrefabName}");
                return;
            }

            List<Piece.Requirement> requirements = new List<Piece.Requirement>();
            Recipes.AddItems(requirements, ValbedexUtils.ParseRecipe(ModConfig.TableRecipe.Value), 1);
            Piece piece = prefab.GetComponent<Piece>();
            // If the recipe is empty or none of its items resolve, the piece keeps its previous
            // build cost.
            if (piece != null && requirements.Count > 0)
                piece.m_resources = requirements.ToArray();

            // Updating the prefab covers benches placed later; the loop below covers benches
            // already in the world.
            ApplyStation(prefab.GetComponent<CraftingStation>());
            foreach (CraftingStation station in CraftingStation.m_allStations)
                if (station != null && station.m_name == StationName) ApplyStation(station);
        }

        private static void ApplyStation(CraftingStation station)
        {
            // Guards against a prefab without a CraftingStation.
            if (station == null) return;
            station.m_craftRequireRoof = ModConfig.RequireRoof.Value;
            station.m_craftRequireFire = ModConfig.RequireFire.Value;
        }
    }
}
