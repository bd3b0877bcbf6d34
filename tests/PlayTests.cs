// Jobs 10, 12, 13 and 14: the crafting panel's biome filter, set and cape bonuses in play, crafting from vanilla pieces.
using System.Linq;
using Example;
using JotunnModStub;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GarmeRo.Tests
{
    public class PlayTests : WorldTest
    {
        /// <summary>
        /// Every check here reads the game's single inventory panel.
        /// </summary>
        private static InventoryGui Gui => InventoryGui.instance;

        /// <summary>
        /// Returns the text of the first TMP_Text under a button.
        /// </summary>
        private static string Label(GameObject button) => button.GetComponentInChildren<TMP_Text>().text;

        /// <summary>
        /// Presses the key and steps one frame so the filter's key handling runs before the next
        /// check.
        /// </summary>
        private static void Press(KeyCode key)
        {
            ZInput.PressKey(key);
            FrameRunner.Step();
        }

        private static ItemDrop.ItemData Equip(Player player, string prefab)
        {
            // Adds one item of the prefab and requires the equip to succeed.
            ItemDrop.ItemData item = player.GetInventory().AddItem(World.Prefab(prefab), 1);
            Assert.True(player.EquipItem(item));
            return item;
        }

        [Fact]
        public void Craft_tab_at_the_bench_lists_recipes_up_to_its_level_and_of_the_chosen_biome()
        {
            Player player = World.NewPlayer(("Valbedex_Helmet_Wolf_Vitality", 1), ("Valbedex_Helmet_Vitality", 1), ("Wood", 10));
            Terminal.m_cheat = true;
            Host.Type("valbedex_unlock");
            // Index 0 of the filter means all biomes.
            BiomeFilter.Current = 0;
            World.UseNewBench(player, 3);
            Gui.OnTabCraftPressed();
            FrameRunner.Step();
            // A level-3 bench lists 66 recipes at all biomes, every one needing level 3 or less.
            Assert.Equal(66, Gui.m_availableRecipes.Count);
            Assert.All(Gui.m_availableRecipes, r => Assert.True(r.m_minStationLevel <= 3));
            Assert.Equal("Leatherworker's bench — All biomes", Gui.m_craftingStationName.text);

            // Next moves from all biomes to Meadows, which lists 15 recipes.
            BiomeFilter_Buttons.Next.GetComponent<Button>().onClick.Invoke();
            FrameRunner.Step();
            Assert.Equal(15, Gui.m_availableRecipes.Count);
            Assert.All(World.Names(Gui.m_availableRecipes), n => Assert.Matches("^Valbedex_(Helmet|Chest|Legs)_(Vitality|Armored|Magic|Stamina)$|^Valbedex_Cape_DeerHide_", n));
            Assert.Equal("Leatherworker's bench — Meadows", Gui.m_craftingStationName.text);
            // The buttons are labelled with the neighbouring choices on either side.
            Assert.Equal(("← All biomes", "Black Forest →"), (Label(BiomeFilter_Buttons.Prev), Label(BiomeFilter_Buttons.Next)));

            // The right arrow moves one step, to Black Forest with 27 recipes.
            Press(KeyCode.RightArrow);
            Assert.Equal(27, Gui.m_availableRecipes.Count);
            Press(KeyCode.RightArrow);
            Press(KeyCode.RightArrow);
            // Two more presses wrap around to index 0. A level-3 bench cycles through indices 0 to
            // 3 only.
            Assert.Equal((0, 66), (BiomeFilter.Current, Gui.m_availableRecipes.Count));
            Press(KeyCode.LeftArrow);
            // The left arrow from 0 wraps back to index 3, which lists 24 recipes.
            Assert.Equal((3, 24), (BiomeFilter.Current, Gui.m_availableRecipes.Count));

            // The upgrade tab keeps only the level cut.
            Gui.OnTabUpgradePressed();
            // Only the vitality helmet is offered for upgrade; the wolf helmet's recipe needs a
            // level above 3.
            Assert.Equal(new[] { "Valbedex_Helmet_Vitality" }, World.Names(Gui.m_availableRecipes));
            Gui.OnTabCraftPressed();

            // A bench that has not opened the chosen biome falls back to all biomes.
            World.UseNewBench(player, 1);
            // A level-1 bench has not opened index 3, so the filter resets to 0 and lists 15
            // recipes.
            Assert.Equal((0, 15), (BiomeFilter.Current, Gui.m_availableRecipes.Count));

            // Another station is not filtered and shows no biome buttons.
            BiomeFilter.Current = 1;
            // The drake helmet recipe is made known so the vanilla workbench has one recipe to
            // show.
            player.m_knownRecipes.Add("$item_helmetdrake");
            Piece workbench = player.PlacePiece(World.Prefab("piece_workbench").GetComponent<Piece>(), Vector3.zero);
            Assert.True(workbench.GetComponent<CraftingStation>().Interact(player));
            FrameRunner.Step();
            Assert.Equal(new[] { "HelmetDrake" }, World.Names(Gui.m_availableRecipes));
            // Neither biome button nor the upgrade button is active at a vanilla station, and the
            // station name carries no biome suffix.
            Assert.False(BiomeFilter_Buttons.Next.activeSelf || BiomeFilter_Buttons.UpgradeButton.activeSelf);
            Assert.Equal("Workbench", Gui.m_craftingStationName.text);
        }

        [Fact]
        public void A_full_set_adds_its_bonus_and_a_mage_cape_its_max_eitr()
        {
            Player player = World.NewPlayer();
            Equip(player, "Valbedex_Helmet_Troll_Vitality");
            Equip(player, "Valbedex_Chest_Troll_Vitality");
            // Two pieces leave health at the base of 25.
            Assert.Equal(25f, player.GetMaxHealth());
            ItemDrop.ItemData legs = Equip(player, "Valbedex_Legs_Troll_Vitality");
            // The third piece completes the set and adds 25, for 50. Removing it drops the bonus
            // again.
            Assert.Equal(50f, player.GetMaxHealth());
            player.UnequipItem(legs);
            Assert.Equal(25f, player.GetMaxHealth());

            foreach (string part in new[] { "Helmet", "Chest", "Legs" }) Equip(player, "Valbedex_" + part + "_Troll_Stamina");
            // The Troll Stamina set replaces the vitality set, taking stamina from 50 to 75 while
            // health returns to 25.
            Assert.Equal((25f, 75f, 0f), (player.GetMaxHealth(), player.GetMaxStamina(), player.GetMaxEitr()));
            foreach (string part in new[] { "Helmet", "Chest", "Legs" }) Equip(player, "Valbedex_" + part + "_Troll_Magic");
            Equip(player, "Valbedex_Cape_DeerHide_Mage");
            // The Magic set gives 25 eitr and the DeerHide mage cape adds 5. Stamina falls back to
            // the base of 50.
            Assert.Equal((50f, 25f + 5f), (player.GetMaxStamina(), player.GetMaxEitr()));
            foreach (string part in new[] { "Helmet", "Chest", "Legs" }) Equip(player, "Valbedex_" + part + "_Troll_Armored");
            // With the Armored set, eitr comes from the cape alone. Armor is 6 per piece times 3,
            // plus 1 from the cape, plus 5 from the set.
            Assert.Equal((5f, 6f * 3 + 1f + 5f), (player.GetMaxEitr(), player.GetBodyArmor()));
        }

        [Fact]
        public void A_warrior_cape_raises_melee_hits_and_a_hunter_cape_bow_hits()
        {
            Player player = World.NewPlayer(("SwordIron", 1), ("Bow", 1));
            ItemDrop.ItemData sword = player.GetInventory().m_inventory[0], bow = player.GetInventory().m_inventory[1];
            Equip(player, "Valbedex_Cape_DeerHide_Warrior");
            // The DeerHide warrior cape raises melee by 3%, so the sword hits for 49 × 1.03. The
            // bow is unchanged at 22.
            Assert.Equal(49f * 1.03f, player.Attack(sword).m_damage.m_slash, 3);
            Assert.Equal(22f, player.Attack(bow).m_damage.m_pierce, 3);
            // The hunter cape takes the cape slot, which raises the bow to 22 × 1.08 and returns
            // the sword to 49.
            Equip(player, "Valbedex_Cape_Wolf_Hunter");
            Assert.Equal(22f * 1.08f, player.Attack(bow).m_damage.m_pierce, 3);
            Assert.Equal(49f, player.Attack(sword).m_damage.m_slash, 3);
        }

        [Fact]
        public void Crafting_a_set_piece_takes_the_lowest_quality_unworn_vanilla_piece()
        {
            Player player = World.NewPlayer(("HelmetTrollLeather", 1), ("HelmetTrollLeather", 1), ("HelmetTrollLeather", 1), ("RoundLog", 15), ("Resin", 10), ("TrollHide", 2));
            // The helmets get qualities 3 and 2, and the third, which keeps its quality, is worn.
            // Crafting should take the unworn helmet of lowest quality, which is the second one.
            var helmets = player.GetInventory().m_inventory.Take(3).ToArray();
            (helmets[0].m_quality, helmets[1].m_quality) = (3, 2);
            player.EquipItem(helmets[2]);
            World.UseNewBench(player, 2);
            Gui.OnTabCraftPressed();
            Gui.SetRecipe(ObjectDB.instance.m_recipes.Find(r => r.m_item.name == "Valbedex_Helmet_Troll_Vitality"));
            Gui.OnCraftPressed();
            Assert.Equal(1, World.Count(player, "Valbedex_Helmet_Troll_Vitality"));
            Assert.Equal(new[] { helmets[0], helmets[2] }, player.GetInventory().m_inventory.Where(i => i.m_shared.m_name == "$item_helmettrollleather"));
            // All the extras are used up because the player holds exactly the required amounts.
            Assert.Equal((0, 0, 0), (World.Count(player, "RoundLog"), World.Count(player, "Resin"), World.Count(player, "TrollHide")));
        }

        [Fact]
        public void A_worn_vanilla_piece_is_neither_counted_nor_taken()
        {
            Player player = World.NewPlayer(("HelmetTrollLeather", 1), ("RoundLog", 15), ("Resin", 10), ("TrollHide", 2));
            ItemDrop.ItemData worn = player.GetInventory().m_inventory[0];
            player.EquipItem(worn);
            World.UseNewBench(player, 2);
            // The worn helmet is not counted, so the recipe lacks its vanilla piece.
            Assert.Equal(0, World.Count(player, "HelmetTrollLeather"));
            Gui.OnTabCraftPressed();
            Gui.SetRecipe(ObjectDB.instance.m_recipes.Find(r => r.m_item.name == "Valbedex_Helmet_Troll_Vitality"));
            Gui.OnCraftPressed();
            // The craft does nothing: no set helmet is made, the worn one stays equipped and the
            // extras are kept.
            Assert.Equal(0, World.Count(player, "Valbedex_Helmet_Troll_Vitality"));
            Assert.Contains(worn, player.GetInventory().m_inventory);
            Assert.True(worn.m_equipped);
            Assert.Equal(15, World.Count(player, "RoundLog"));
        }
    }
}
