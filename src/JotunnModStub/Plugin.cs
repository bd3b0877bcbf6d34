/*
 * Entry point for the BepInEx plugin. Awake builds the shared Sets and Capes lists, binds the
 * config, loads translations, applies Harmony patches and registers a console command. Game
 * content is added once, when vanilla prefabs become available. ApplyConfig runs when items are
 * registered and again on the next Update after any synced or local setting change.
 */
using System.Collections.Generic;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Managers;
using Jotunn.Utils;

namespace JotunnModStub;

[BepInPlugin(PluginGUID, PluginName, PluginVersion)]
[BepInDependency(Jotunn.Main.ModGuid, BepInDependency.DependencyFlags.HardDependency)]
[NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.Minor)]
[SynchronizationMode(AdminOnlyStrictness.Always)]
internal class Plugin : BaseUnityPlugin
{
    public const string PluginGUID = "valbedex.valheim.armorsets";
    public const string PluginName = "GarmeRo";
    public const string PluginVersion = "1.5.0";

    /// <summary>
    /// Static lists filled in Awake and shared with other classes.
    /// </summary>
    public static readonly List<ArmorSet> Sets = new();
    public static readonly List<Cape> Capes = new();

    private Harmony harmony;
    private bool configDirty;

    private void Awake()
    {
        Sets.AddRange(Meadows.GetSets());
        Sets.AddRange(BlackForest.GetSets());
        Sets.AddRange(Swamp.GetSets());
        Sets.AddRange(Mountains.GetSets());
        Sets.AddRange(Plains.GetSets());
        Sets.AddRange(Mistlands.GetSets());
        Sets.AddRange(Ashlands.GetSets());

        // This has to follow all GetSets calls, because the sets' own TypeBuffs.Apply has already
        // run and ApplyToAll adds to or overwrites those values.
        foreach (var set in Sets) TypeBuffs.ApplyToAll(set);

        Capes.AddRange(JotunnModStub.Capes.GetCapes());

        ModConfig.Bind(Config);
        TalveBex.Translations.Load();

        harmony = new Harmony(PluginGUID);
        harmony.PatchAll();

        CommandManager.Instance.AddConsoleCommand(new UnlockCommand());

        PrefabManager.OnVanillaPrefabsAvailable += AddContent;
        ItemManager.OnItemsRegistered += ApplyConfig;

        // Both handlers only set the flag. Several changes before the next frame lead to a single
        // ApplyConfig in Update.
        SynchronizationManager.OnConfigurationSynchronized += (sender, args) => { configDirty = true; };
        Config.SettingChanged += (sender, args) => { configDirty = true; };
    }

    private void Update()
    {
        if (!configDirty) return;
        // The flag is cleared before ApplyConfig runs. If ObjectDB is still missing, that change
        // is not retried until another change or OnItemsRegistered.
        configDirty = false;
        ApplyConfig();
    }

    private static void ApplyConfig()
    {
        // Returns without work until ObjectDB.instance exists.
        if (ObjectDB.instance == null) return;

        Recipes.Apply();
        Table.Apply();
        Armor.RefreshEffects();
        CapeItems.RefreshEffects();
    }

    private void OnDestroy()
    {
        // The null-conditional covers the case where Awake stopped before harmony was assigned.
        harmony?.UnpatchAll(harmony.Id);
    }

    private void AddContent()
    {
        Table.Add();
        Armor.AddAll();
        CapeItems.AddAll();

        // Unsubscribing after the first call keeps the table, armor and capes from being added a
        // second time.
        PrefabManager.OnVanillaPrefabsAvailable -= AddContent;
    }
}
