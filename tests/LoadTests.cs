// Jobs 1, 2, 7 and 15: the plugin as BepInEx loads it, its settings file, live setting changes and the console command.
using System.Diagnostics;
using System.IO;
using System.Linq;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using Example;
using HarmonyLib;
using Jotunn.Managers;
using JotunnModStub;
using UnityEngine;
using Xunit;

namespace GarmeRo.Tests
{
    public class LoadTests : WorldTest
    {
        /// <summary>
        /// The plugin's identifier serves as the chainloader key, the settings file name and the
        /// key under which server values are sent.
        /// </summary>
        private const string Guid = "valbedex.valheim.armorsets";

        [Fact]
        public void Plugin_loads_after_jotunn_with_sets_capes_patches_and_command()
        {
            // Reading World.Config makes the world build the plugin before the chainloader is
            // inspected.
            _ = World.Config;
            // Only Jotunn and this plugin are loaded, with Jotunn first.
            Assert.Equal(new[] { "com.jotunn.jotunn", Guid }, Chainloader.PluginInfos.Keys.ToArray());
            // 56 sets and 18 capes give 56 × 3 + 18 = 186 items.
            Assert.Equal(56, Plugin.Sets.Count);
            Assert.Equal(18, Plugin.Capes.Count);
            Assert.Contains("valbedex_unlock", Terminal.commands.Keys);
            // The Harmony patch on CraftingStation.GetLevel is owned by this plugin's identifier.
            Assert.Contains(Guid, Harmony.GetPatchInfo(AccessTools.Method(typeof(CraftingStation), nameof(CraftingStation.GetLevel))).Owners);
            Assert.Equal("Leatherworker's bench", Localization.instance.Localize("$valbedex_table"));
        }

        [Fact]
        public void Settings_file_holds_every_section_and_marks_synced_entries_admin_only()
        {
            string text = File.ReadAllText(Path.Combine(World.ConfigFolder, Guid + ".cfg"));
            foreach (string section in new[] { "[0. Workbench]", "[0. Workbench upgrades]", "[2. Troll - Vitality]", "[E. Flametal - Stamina]", "[F. Cape - Wolf Mage]" })
                Assert.Contains(section, text);
            // The workbench upgrade entry for each biome lists its resources in the same
            // "name:amount" form as recipes.
            Assert.Contains("7. Ashlands = FlametalNew:10, AskHide:10", text);
            Assert.Equal(25f, World.Setting<float>("2. Troll - Vitality", "Bonus").Value);
            // Only mage capes get a Max eitr entry, so a warrior cape has none.
            Assert.True(World.Config.ContainsKey(new ConfigDefinition("F. Cape - Wolf Mage", "Max eitr")));
            Assert.False(World.Config.ContainsKey(new ConfigDefinition("F. Cape - Wolf Warrior", "Max eitr")));

            // The three personal entries must not be admin-only, and every other entry must be. A
            // new entry without the tag fails this check.
            string[] personal = { "Next biome key", "Previous biome key", "Brightness" };
            foreach (var (definition, entry) in World.Config)
            {
                bool adminOnly = entry.Description.Tags.OfType<ConfigurationManagerAttributes>().Any(a => a.IsAdminOnly);
                Assert.Equal(!personal.Contains(definition.Key), adminOnly);
            }
            Renderer stage = World.Prefab("piece_valbedex_leatherbench").GetComponent<WearNTear>().m_new.GetComponentInChildren<Renderer>(true);
            // A brightness of 5 is clamped to 1. At 1 the stage shows the vanilla colour
            // unchanged, and after the block it returns to the 0.6 darkening.
            using (World.Set("0. Workbench", "Brightness", 5f))
            {
                Assert.Equal(1f, World.Setting<float>("0. Workbench", "Brightness").Value);
                Assert.Equal(new Color(0.9f, 0.8f, 0.7f), stage.sharedMaterial.GetColor("_Color"));
            }
            Assert.Equal(new Color(0.9f * 0.6f, 0.8f * 0.6f, 0.7f * 0.6f), stage.sharedMaterial.GetColor("_Color"));
        }

        [Fact]
        public void A_value_edited_in_the_file_is_used_at_the_next_start()
        {
            string folder = Path.Combine(World.ConfigFolder, "next-start");
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, Guid + ".cfg");
            // Replace does nothing when the text does not match, so both search strings must equal
            // the written defaults exactly. One extras list is changed to an unknown resource, and
            // brightness is set out of range.
            File.WriteAllText(file, File.ReadAllText(Path.Combine(World.ConfigFolder, Guid + ".cfg"))
                .Replace("Extra resources = TrollHide:2, RoundLog:15, Resin:10", "Extra resources = Bogus:3")
                .Replace("Brightness = 0.6", "Brightness = 5"));

            // example.dll runs as a separate process with the edited folder as its argument.
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            start.ArgumentList.Add(Path.Combine(System.AppContext.BaseDirectory, "example.dll"));
            start.ArgumentList.Add(folder);
            using Process process = Process.Start(start);
            // Standard input is closed at once, so the child sees the end of input and does not
            // wait.
            process.StandardInput.Close();
            // Standard output is read asynchronously while standard error is read to the end.
            // Neither pipe can fill up and stall the child before it exits.
            var output = process.StandardOutput.ReadToEndAsync();
            string log = process.StandardError.ReadToEnd();
            process.WaitForExit();
            Assert.Equal(0, process.ExitCode);
            // The start log must name the unknown resource Bogus.
            Assert.Contains("Не нашёл ресурс Bogus", log);
            // The out-of-range brightness is clamped and written back to the file as 1.
            Assert.Contains("Brightness = 1", File.ReadAllText(file));
        }

        [Fact]
        public void A_setting_changed_while_playing_reaches_the_worn_set_at_the_next_frame()
        {
            Player player = World.NewPlayer(("Valbedex_Helmet_Vitality", 1), ("Valbedex_Chest_Vitality", 1), ("Valbedex_Legs_Vitality", 1));
            foreach (ItemDrop.ItemData item in player.GetInventory().m_inventory.ToArray()) player.EquipItem(item);
            // Base health of 25 plus the Meadows Vitality bonus of 15 gives 40.
            Assert.Equal(25f + 15f, player.GetMaxHealth());

            ConfigEntry<float> bonus = World.Setting<float>("1. Meadows - Vitality", "Bonus");
            bonus.Value = 40f;
            SE_Stats active = (SE_Stats)player.GetSEMan().GetStatusEffects().Single();
            // Right after the change, the worn effect still shows the old value; it is applied on
            // the next frame.
            Assert.StartsWith("+15 ", active.m_tooltip);
            FrameRunner.Step();
            try
            {
                Assert.StartsWith("+40 ", active.m_tooltip);
                // The worn effect and the set's own effect both show +40, since they are one
                // instance. Max health becomes 25 + 40 = 65.
                Assert.StartsWith("+40 ", Plugin.Sets.Find(s => s.Id == "Vitality").Effect.m_tooltip);
                Assert.Equal(25f + 40f, player.GetMaxHealth());
            }
            finally
            {
                // The bonus is put back and a frame is stepped, so later cases see 15 again.
                bonus.Value = 15f;
                FrameRunner.Step();
            }
        }

        [Fact]
        public void Server_values_reach_admin_only_entries_and_placed_benches()
        {
            Player player = World.NewPlayer();
            CraftingStation bench = World.UseNewBench(player);
            Send(("0. Workbench", "Require fire", "true"), ("0. Workbench", "Brightness", "0.2"), ("0. Workbench", "Recipe", "Stone:4"));
            try
            {
                Assert.True(bench.m_craftRequireFire);
                // Brightness is a personal entry, so the server's 0.2 is ignored and the local 0.6
                // stays.
                Assert.Equal(0.6f, World.Setting<float>("0. Workbench", "Brightness").Value);
                // Requirements are mapped to a record so they compare by value.
                Requirement single = Assert.Single(World.Prefab("piece_valbedex_leatherbench").GetComponent<Piece>().m_resources.Select(r => new Requirement(r.m_resItem.name, r.m_amount)));
                Assert.Equal(new Requirement("Stone", 4), single);
            }
            finally
            {
                // The workbench entries go back to their defaults even when an assert fails. The
                // bench already placed follows them, as the check after the block shows.
                Send(("0. Workbench", "Require fire", "false"), ("0. Workbench", "Recipe", "Wood:10"));
            }
            Assert.False(bench.m_craftRequireFire);
        }

        private record Requirement(string Item, int Amount);

        /// <summary>
        /// Sends each section, key and value under the plugin's identifier through Jotunn's
        /// synchronization, then steps one frame so the values take effect.
        /// </summary>
        private static void Send(params (string Section, string Key, string Value)[] values)
        {
            SynchronizationManager.Instance.ReceiveConfiguration(values.Select(v => (Guid, v.Section, v.Key, v.Value)));
            FrameRunner.Step();
        }

        [Fact]
        public void Unlock_command_is_a_cheat_that_counts_newly_known_recipes()
        {
            World.NewPlayer();
            // Cheats are switched off first so the refusal message can be checked.
            Terminal.m_cheat = false;
            Assert.Equal(new[] { "Cheats are not enabled: type devcommands first" }, Host.Type("valbedex_unlock"));
            Host.Type("devcommands");
            Assert.Equal(new[] { "valbedex_unlock: recipes unlocked: 186" }, Host.Type("valbedex_unlock"));
            // The first unlock reports all 186 recipes. A second call reports 0, because only
            // recipes not yet known are counted.
            Assert.Equal(new[] { "valbedex_unlock: recipes unlocked: 0" }, Host.Type("valbedex_unlock"));

            Object.Destroy(Player.m_localPlayer.gameObject);
            // Without a local player the command reports this message, and a new player is created
            // so later cases have one.
            Assert.Equal(new[] { "valbedex_unlock: no player or ObjectDB" }, Host.Type("valbedex_unlock"));
            World.NewPlayer();
        }
    }
}
