/*
 * Harmony patches that change repair, required station level and item counting for this mod's
 * content. The repair postfix turns a vanilla refusal into an allowance when the local player
 * stands at a station recognised by StationLevel.IsOurs and its level meets the recipe's minimum.
 * The quality postfix makes recipes at those stations require their own minimum level. The two
 * Inventory prefixes take over counting and removing for names in Recipes.VanillaArmorNames. They
 * skip equipped pieces and remove the lowest quality first.
 */
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace JotunnModStub;

[HarmonyPatch(typeof(InventoryGui), nameof(InventoryGui.CanRepair))]
internal static class StationLevel_Repair
{
    private static void Postfix(ItemDrop.ItemData item, ref bool __result)
    {
        // Acts only when vanilla refused and the item can be repaired, so a vanilla allowance is
        // never revoked.
        if (__result || item == null || !item.m_shared.m_canBeReparied) return;

        var player = Player.m_localPlayer;
        var current = player != null ? player.GetCurrentCraftingStation() : null;
        if (!StationLevel.IsOurs(current)) return;

        var recipe = ObjectDB.instance != null ? ObjectDB.instance.GetRecipe(item) : null;
        if (recipe == null || !StationLevel.IsOurs(recipe.m_craftingStation)) return;

        // For example, station level 2 against a recipe minimum of 3 leaves the result false,
        // while level 3 sets it true.
        if (StationLevel.Get(current) >= recipe.m_minStationLevel) __result = true;
    }
}

[HarmonyPatch(typeof(Recipe), nameof(Recipe.GetRequiredStationLevel))]
internal static class StationLevel_Quality
{
    private static void Postfix(Recipe __instance, ref int __result)
    {
        // The vanilla result is replaced outright with the recipe's minimum, at least 1. A minimum
        // of 0 becomes 1 and a minimum of 3 stays 3.
        if (StationLevel.IsOurs(__instance.m_craftingStation))
            __result = Mathf.Max(1, __instance.m_minStationLevel);
    }
}

internal static class VanillaArmor
{
    /// <summary>
    /// A quality below zero matches any quality. With matchWorldLevel set, pieces below the current
    /// world level do not count. Equipped pieces never match.
    /// </summary>
    public static bool Fits(ItemDrop.ItemData item, string name, int quality, bool matchWorldLevel)
    {
        if (item.m_shared.m_name != name) return false;
        if (item.m_equipped) return false;
        if (quality >= 0 && item.m_quality != quality) return false;
        if (matchWorldLevel && item.m_worldLevel < Game.m_worldLevel) return false;
        return true;
    }
}

[HarmonyPatch(typeof(Inventory), nameof(Inventory.CountItems), typeof(string), typeof(int), typeof(bool))]
internal static class VanillaArmor_Count
{
    private static bool Prefix(Inventory __instance, string name, int quality, bool matchWorldLevel, ref int __result)
    {
        // Returning true lets vanilla run for all other names; returning false after setting the
        // result skips vanilla.
        if (name == null || !Recipes.VanillaArmorNames.Contains(name)) return true;

        var count = 0;
        foreach (var item in __instance.m_inventory)
            if (VanillaArmor.Fits(item, name, quality, matchWorldLevel)) count += item.m_stack;

        __result = count;
        return false;
    }
}

[HarmonyPatch(typeof(Inventory), nameof(Inventory.RemoveItem), typeof(string), typeof(int), typeof(int), typeof(bool))]
internal static class VanillaArmor_Remove
{
    private static bool Prefix(Inventory __instance, string name, int amount, int itemQuality, bool worldLevelBased)
    {
        if (name == null || !Recipes.VanillaArmorNames.Contains(name)) return true;

        var matching = new List<ItemDrop.ItemData>();
        foreach (var item in __instance.m_inventory)
            if (VanillaArmor.Fits(item, name, itemQuality, worldLevelBased)) matching.Add(item);

        // Sorting ascending means lower quality is consumed first. With quality 1 and 3 pieces and
        // an amount of 1, the quality 1 piece is taken.
        matching.Sort((a, b) => a.m_quality.CompareTo(b.m_quality));

        foreach (var item in matching)
        {
            if (amount <= 0) break;
            var take = Mathf.Min(item.m_stack, amount);
            item.m_stack -= take;
            amount -= take;
            // Empty stacks are removed from m_inventory while the loop walks the separate matching
            // list.
            if (item.m_stack <= 0) __instance.m_inventory.Remove(item);
        }

        // Changed is called even when nothing matched or nothing was removed.
        __instance.Changed(false, false);
        return false;
    }
}
