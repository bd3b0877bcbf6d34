// Stand-in for the Jotunn library (it can't be had here): the library's own plugin, its game hook and its logger.
using System;
using BepInEx;
using HarmonyLib;
using Jotunn.Managers;
using UnityEngine;

namespace Jotunn
{
    [BepInPlugin(ModGuid, ModName, Version)]
    public class Main : BaseUnityPlugin
    {
        public const string ModGuid = "com.jotunn.jotunn";
        public const string ModName = "Jotunn";
        public const string Version = "2.20.0";

        private Harmony harmony;

        private void Awake()
        {
            harmony = new Harmony(ModGuid);
            harmony.PatchAll(typeof(Main).Assembly);
        }

        private void OnDestroy() => harmony?.UnpatchAll(harmony.Id);

        // When the game's ObjectDB awakes: vanilla prefabs are there, then everything added through the
        // managers is registered, then the mods hear that the items are registered.
        [HarmonyPatch(typeof(ObjectDB), nameof(ObjectDB.Awake))]
        private static class ObjectDB_Awake
        {
            private static void Postfix(ObjectDB __instance)
            {
                PrefabManager.RaiseVanillaPrefabsAvailable();
                ItemManager.Instance.RegisterItems(__instance);
                PieceManager.Instance.RegisterPieces();
                ItemManager.Instance.RegisterRecipes(__instance);
                ItemManager.RaiseItemsRegistered();
            }
        }
    }

    public static class Logger
    {
        public static void LogInfo(object data) => Debug.Log(data);
        public static void LogWarning(object data) => Debug.LogWarning(data);
        public static void LogError(object data) => Debug.LogError(data);
    }
}

/// <summary>Tags a config entry for the settings screen and for server sync.</summary>
public class ConfigurationManagerAttributes
{
    public bool IsAdminOnly;
}
