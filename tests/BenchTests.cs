// Jobs 8, 9 and 11: upgrading the bench, its level rules, and the materials it shows.
using System.Collections.Generic;
using System.Linq;
using JotunnModStub;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GarmeRo.Tests
{
    public class BenchTests : WorldTest
    {
        private static void ClickUpgrade() => BiomeFilter_Buttons.UpgradeButton.GetComponent<Button>().onClick.Invoke();

        /// <summary>
        /// The newest HUD message, since MessageHud appends each one at the end of its list.
        /// </summary>
        private static string LastMessage => MessageHud.instance.m_messages.Last();

        [Fact]
        public void Upgrade_button_shows_the_cost_takes_it_and_raises_the_level()
        {
            // Ten Thistle meets the Black Forest cost, but 15 FineWood falls 5 short of the 20
            // needed. The tooltip should therefore show the first line white and the second red.
            Player player = World.NewPlayer(("Thistle", 10), ("FineWood", 15));
            // A fresh bench starts at level 1, so the next upgrade shown is Black Forest.
            CraftingStation bench = World.UseNewBench(player);
            Assert.True(BiomeFilter_Buttons.UpgradeButton.activeSelf);
            // The label has two lines: the word Upgrade, then an arrow and the next biome's name.
            Assert.Equal("Upgrade\n→ Black Forest", BiomeFilter_Buttons.UpgradeButton.GetComponentInChildren<TMP_Text>().text);
            UITooltip tooltip = BiomeFilter_Buttons.UpgradeButton.GetComponent<UITooltip>();
            Assert.Equal("Bench upgrade: Black Forest", tooltip.m_topic);
            // Each cost line is coloured by whether the player carries enough, followed by the
            // amount the player has.
            Assert.Equal("<color=white>Thistle 10</color> (you have 10)\n<color=red>Fine wood 20</color> (you have 15)", tooltip.m_text);

            // This click fails on the FineWood shortfall. The level stays 1, nothing is taken, and
            // the message begins with the full cost list.
            ClickUpgrade();
            Assert.Equal(1, bench.GetLevel());
            Assert.Equal((10, 15), (World.Count(player, "Thistle"), World.Count(player, "FineWood")));
            Assert.StartsWith("Not enough resources:\n<color=white>Thistle 10</color>", LastMessage);

            // This brings FineWood to exactly 20, so the second click can pay the whole cost.
            player.GetInventory().AddItem(World.Prefab("FineWood"), 5);
            ClickUpgrade();
            Assert.Equal(2, bench.GetLevel());
            // The new level is stored in the bench's ZDO under valbedex_level, not only kept in
            // memory.
            Assert.Equal(2, bench.m_nview.GetZDO().GetInt("valbedex_level"));
            // Both stacks are used up exactly: 10 − 10 and 20 − 20.
            Assert.Equal((0, 0), (World.Count(player, "Thistle"), World.Count(player, "FineWood")));
            Assert.Equal("Bench upgraded: Black Forest", LastMessage);
        }

        [Fact]
        public void Upgrade_cost_settings_and_the_no_cost_cheat_decide_what_is_paid()
        {
            Player player = World.NewPlayer();
            CraftingStation bench = World.UseNewBench(player);
            // The player carries nothing. A cost naming an item that does not exist blocks the
            // upgrade rather than being skipped.
            using (World.Set("0. Workbench upgrades", "2. Black Forest", "Bogus:1"))
            {
                ClickUpgrade();
                Assert.Equal(1, bench.GetLevel());
            }
            // An empty cost string makes the Black Forest step free, so the empty inventory is
            // enough.
            using (World.Set("0. Workbench upgrades", "2. Black Forest", ""))
            {
                ClickUpgrade();
                Assert.Equal(2, bench.GetLevel());
            }
            // With the no-cost cheat on, the level-3 step goes through with an empty inventory and
            // no cost setting.
            player.SetNoPlacementCost(true);
            ClickUpgrade();
            Assert.Equal(3, bench.GetLevel());

            // Writing 7 straight into the ZDO sets the bench to its top level. One frame later the
            // upgrade button is hidden.
            bench.m_nview.GetZDO().Set("valbedex_level", 7);
            FrameRunner.Step();
            Assert.False(BiomeFilter_Buttons.UpgradeButton.activeSelf);
            // Even a forced click leaves the level at 7, so no upgrade goes past the top.
            ClickUpgrade();
            Assert.Equal(7, bench.GetLevel());
        }

        [Fact]
        public void Bench_level_comes_from_its_zdo_and_its_recipes_need_only_their_minimum()
        {
            Player player = World.NewPlayer(("Wood", 10));
            // The second argument starts the bench at level 3.
            CraftingStation bench = World.UseNewBench(player, 3);
            Assert.Equal(3, bench.GetLevel());
            // The ZDO value 9 is read back as 7, so the stored level is capped at 7 when read.
            bench.m_nview.GetZDO().Set("valbedex_level", 9);
            Assert.Equal(7, bench.GetLevel());
            // A newly placed workbench has no stored level and reads as 1. The player's 10 Wood
            // pays its cost.
            Piece workbench = player.PlacePiece(World.Prefab("piece_workbench").GetComponent<Piece>(), Vector3.zero);
            Assert.Equal(1, workbench.GetComponent<CraftingStation>().GetLevel());

            Recipe ours = ObjectDB.instance.m_recipes.Find(r => r.m_item.name == "Valbedex_Helmet_Troll_Vitality");
            Recipe vanilla = ObjectDB.instance.m_recipes.Find(r => r.m_item.name == "HelmetTrollLeather");
            // At quality 3 the mod's helmet recipe still needs only station level 2, while the
            // vanilla troll helmet needs level 4.
            Assert.Equal((2, 4), (ours.GetRequiredStationLevel(3), vanilla.GetRequiredStationLevel(3)));
            // Even at quality 4 this mod recipe asks only for level 1.
            Assert.Equal(1, ObjectDB.instance.m_recipes.Find(r => r.m_item.name == "Valbedex_Legs_Stamina").GetRequiredStationLevel(4));
        }

        [Fact]
        public void Mod_items_are_repairable_at_the_bench_once_it_reaches_the_recipes_minimum()
        {
            // The first three items are two mod helmets and a vanilla one, checked in this order
            // below. The Wood pays for the second bench.
            Player player = World.NewPlayer(("Valbedex_Helmet_Iron_Vitality", 1), ("Valbedex_Helmet_Vitality", 1), ("HelmetLeather", 1), ("Wood", 10));
            var items = player.GetInventory().m_inventory;
            // Every item is set to quality 3, so vanilla repair needs a station of level 3 or
            // more.
            items.ForEach(i => i.m_quality = 3);
            CraftingStation bench = World.UseNewBench(player, 2);
            InventoryGui gui = InventoryGui.instance;
            // At bench level 2 the iron helmet cannot be repaired, but the plain mod helmet can.
            // The vanilla helmet cannot, since 2 is below its quality 3.
            Assert.False(gui.CanRepair(items[0]));
            Assert.True(gui.CanRepair(items[1]));
            Assert.False(gui.CanRepair(items[2]));
            // Raising the stored level to 3 is enough for the iron helmet.
            bench.m_nview.GetZDO().Set("valbedex_level", 3);
            Assert.True(gui.CanRepair(items[0]));

            // A new level-1 workbench becomes the current station, and the plain mod helmet is no
            // longer repairable there.
            Piece workbench = player.PlacePiece(World.Prefab("piece_workbench").GetComponent<Piece>(), Vector3.zero);
            player.SetCraftingStation(workbench.GetComponent<CraftingStation>());
            Assert.False(gui.CanRepair(items[1]));
        }

        [Fact]
        public void Removing_an_upgraded_bench_drops_its_upgrade_costs_in_stacks()
        {
            Player player = World.NewPlayer();
            CraftingStation bench = World.UseNewBench(player, 3);
            // Drops that exist before the removal are noted, so only the new ones are compared.
            var before = new HashSet<ItemDrop>(ItemDrop.s_instances);
            // The Swamp step's cost is changed only for the removal, so what drops follows the
            // setting in force at that moment.
            using (World.Set("0. Workbench upgrades", "3. Swamp", "ElderBark:20, Iron:70"))
                player.RemovePiece(bench.GetComponent<Piece>());
            // A destroyed Unity object compares equal to null, which shows the bench is gone.
            Assert.True(bench == null);
            var drops = ItemDrop.s_instances.Where(d => !before.Contains(d)).Select(d => Utils.GetPrefabName(d.gameObject) + " " + d.m_itemData.m_stack);
            // The drops in order are the workbench's own Wood 10, the Black Forest cost (Thistle
            // 10, FineWood 20) and then the Swamp cost. The Iron 70 comes out as stacks of 30, 30
            // and 10.
            Assert.Equal(new[] { "Wood 10", "Thistle 10", "FineWood 20", "ElderBark 20", "Iron 30", "Iron 30", "Iron 10" }, drops);
        }

        [Fact]
        public void Bench_shows_the_materials_of_every_level_reached()
        {
            Player player = World.NewPlayer();
            CraftingStation bench = World.UseNewBench(player);
            // Steps a bit over a second of game time so the bench refreshes its display.
            FrameRunner.Step(1.1f);
            Transform shown = bench.transform.Find("valbedex_upgrade_items");
            Assert.Equal(0, shown.childCount);

            // Jumping to level 6 should show the materials of every step up to it.
            bench.m_nview.GetZDO().Set("valbedex_level", 6);
            FrameRunner.Step(1.1f);
            // The old holder was destroyed and rebuilt, so the old reference now reads as null and
            // must be looked up again.
            Assert.True(shown == null);
            shown = bench.transform.Find("valbedex_upgrade_items");
            var names = shown.Cast<Transform>().Select(t => Utils.GetPrefabName(t.gameObject)).GroupBy(n => n).Select(g => g.Key + " " + g.Count());
            // Models are counted by prefab name in the order they were added, for example six
            // thistles and eight Iron.
            Assert.Equal(new[] { "Pickable_Thistle 6", "Iron 8", "TrophyWolf 1", "BlackMetal 8", "Eitr 2" }, names);
            // Exactly one light exists among all shown models, inactive ones included.
            Assert.Single(shown.GetComponentsInChildren<Light>(true));
            // Every shown renderer takes the bench's layer.
            Assert.All(shown.GetComponentsInChildren<MeshRenderer>(true), r => Assert.Equal(bench.gameObject.layer, r.gameObject.layer));

            bench.m_nview.GetZDO().Set("valbedex_level", 2);
            FrameRunner.Step(1.1f);
            // Going back to level 2 leaves six children, as many as the thistles shown at level 6.
            Assert.Equal(6, bench.transform.Find("valbedex_upgrade_items").childCount);
        }
    }
}
