/*
 * Stores the level of the mod's workbench in the station's ZDO, reads it back clamped to 1..7, and
 * makes CraftingStation.GetLevel report that value so the game's recipe level checks use it. When
 * the station piece drops its resources, the refund patch also drops the cost of every upgrade
 * from level 2 up to the stored level, split into stacks.
 */
using HarmonyLib;
using UnityEngine;

namespace JotunnModStub
{
    // Уровень верстака мода хранится в ZDO: 1 — Луга (без улучшений), 2-7 — следующие биомы.
    internal static class StationLevel
    {
        public const string ZdoKey = "valbedex_level";
        public const int MaxLevel = 7;

        public static bool IsOurs(CraftingStation station)
            => station != null && station.m_name == Table.StationName;

        public static int Get(CraftingStation station)
        {
            ZNetView nview = station.m_nview;
            // A missing or invalid view or a missing key means level 1. Stored values are clamped,
            // so 9 reads as 7 and 0 as 1. The station itself must not be null.
            return nview == null || !nview.IsValid() ? 1 : Mathf.Clamp(nview.GetZDO().GetInt(ZdoKey, 1), 1, MaxLevel);
        }

        public static int ForSet(ArmorSet set) => ForFolder(set.IconFolder);

        /// <summary>
        /// Uses the same folder order as BiomeFilter's Folders array, so a folder's level equals
        /// its index there.
        /// </summary>
        public static int ForFolder(string folder)
        {
            switch (folder)
            {
                case "BlackForest": return 2;
                case "Swamp": return 3;
                case "Mountains": return 4;
                case "Plains": return 5;
                case "Mistlands": return 6;
                case "Ashlands": return 7;
                default: return 1; // корневая папка без подпапки — Луга
            }
        }
    }

    // Уровень верстака мода берётся из его ZDO.
    [HarmonyPatch(typeof(CraftingStation), nameof(CraftingStation.GetLevel))]
    internal static class StationLevel_Get
    {
        private static void Postfix(CraftingStation __instance, ref int __result)
        {
            // Other stations keep the game's own result.
            if (StationLevel.IsOurs(__instance))
                __result = StationLevel.Get(__instance);
        }
    }

    // При разборе верстака возвращаются и ресурсы, потраченные на его улучшения.
    [HarmonyPatch(typeof(Piece), nameof(Piece.DropResources))]
    internal static class StationLevel_Refund
    {
        private static void Postfix(Piece __instance)
        {
            CraftingStation station = __instance.GetComponent<CraftingStation>();
            if (!StationLevel.IsOurs(station))
                return;
            int level = StationLevel.Get(station);
            if (level <= 1)
                return;

            Vector3 position = __instance.transform.position + Vector3.up * __instance.m_returnResourceHeightOffset;
            // Example: a level-4 station gives back the costs for levels 2, 3 and 4.
            for (int next = 2; next <= level; next++)
            {
                foreach (Piece.Requirement requirement in Upgrade.Cost(next))
                    Drop(requirement.m_resItem, requirement.m_amount, position);
            }
            Jotunn.Logger.LogInfo($"Возвращены ресурсы за улучшения верстака: уровень {level}");
        }

        // Выбрасывает предмет стаками не больше максимального размера.
        private static void Drop(ItemDrop item, int amount, Vector3 position)
        {
            // The lower bound of 1 keeps the loop finite if the max stack size is 0. Example: 25
            // items with a max stack of 20 drop as 20 and then 5.
            int stack = Mathf.Max(1, item.m_itemData.m_shared.m_maxStackSize);
            while (amount > 0)
            {
                int take = Mathf.Min(amount, stack);
                amount -= take;
                ItemDrop drop = Object.Instantiate(item.gameObject, position, Quaternion.identity).GetComponent<ItemDrop>();
                drop.SetStack(take);
                ItemDrop.OnCreateNew(drop, false);
            }
        }
    }
}
