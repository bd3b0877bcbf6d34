// The stand-in host booted once for all tests (the mod's state is static, as in one game session).
using System;
using System.IO;
using System.Linq;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GarmeRo.Tests
{
    internal static class World
    {
        public static readonly string ConfigFolder = Path.Combine(Path.GetTempPath(), "garmero-tests-" + Guid.NewGuid().ToString("N"));

        static World() => Host.Start(ConfigFolder);

        // Boots the host on first use.
        public static void Boot() { }

        public static ConfigFile Config => Chainloader.PluginInfos["valbedex.valheim.armorsets"].Instance.Config;

        public static ConfigEntry<T> Setting<T>(string section, string key) => (ConfigEntry<T>)Config[section, key];

        // Sets a value as a settings screen does and lets the next frame apply it; the old value comes back on dispose.
        public static IDisposable Set<T>(string section, string key, T value)
        {
            ConfigEntry<T> entry = Setting<T>(section, key);
            T old = entry.Value;
            entry.Value = value;
            FrameRunner.Step();
            return new Undo(() => { entry.Value = old; FrameRunner.Step(); });
        }

        public static GameObject Prefab(string name) => ObjectDB.instance.GetItemPrefab(name) ?? ZNetScene.instance.GetPrefab(name);

        // A fresh local player (empty inventory, no effects) carrying the given items.
        public static Player NewPlayer(params (string Item, int Amount)[] items)
        {
            if (InventoryGui.instance != null) InventoryGui.instance.Hide();
            if (Player.m_localPlayer != null) UnityEngine.Object.Destroy(Player.m_localPlayer.gameObject);
            Player player = Game.SpawnPlayer();
            foreach (var (item, amount) in items) player.GetInventory().AddItem(Prefab(item), amount);
            return player;
        }

        // The player builds the leatherworker's bench (paying Wood 10), sets its level and uses it.
        public static CraftingStation UseNewBench(Player player, int level = 1)
        {
            player.GetInventory().AddItem(Prefab("Wood"), 10);
            Piece piece = player.PlacePiece(Prefab("piece_valbedex_leatherbench").GetComponent<Piece>(), new Vector3(3f, 0f, 2f));
            CraftingStation station = piece.GetComponent<CraftingStation>();
            if (level > 1) station.m_nview.GetZDO().Set("valbedex_level", level);
            Assert.True(station.Interact(player));
            FrameRunner.Step();
            return station;
        }

        public static int Count(Player player, string item) =>
            player.GetInventory().CountItems(Prefab(item).GetComponent<ItemDrop>().m_itemData.m_shared.m_name);

        public static string[] Names(System.Collections.Generic.IEnumerable<Recipe> recipes) => recipes.Select(r => r.m_item.name).ToArray();

        private sealed class Undo : IDisposable
        {
            private readonly Action undo;
            public Undo(Action undo) => this.undo = undo;
            public void Dispose() => undo();
        }
    }

    // Every test class starts from the booted host.
    public abstract class WorldTest
    {
        protected WorldTest() => World.Boot();
    }
}
