// Jobs 3, 4, 5, 6, 16 and 17: the bench, set pieces, capes and their recipes as they reach the game.
using System.Linq;
using Jotunn.Managers;
using JotunnModStub;
using TalveBex;
using UnityEngine;
using Xunit;

namespace GarmeRo.Tests
{
    public class ContentTests : WorldTest
    {
        /// <summary>
        /// Resolves the prefab through World.Prefab and returns the shared data of its ItemDrop,
        /// which holds the name, set data, armor, icons and effects. A prefab without an ItemDrop
        /// makes the call throw.
        /// </summary>
        private static ItemDrop.ItemData.SharedData Shared(string prefab) => World.Prefab(prefab).GetComponent<ItemDrop>().m_itemData.m_shared;

        /// <summary>
        /// Finds the first recipe whose result prefab has this name and prints each requirement as
        /// "name amount/amountPerLevel", joined in recipe order. A whole requirement list can then
        /// be compared as one string: TrollHide needing 2 to craft and 3 per upgrade level prints
        /// as "TrollHide 2/3". With no matching recipe, Find returns null and the call throws.
        /// </summary>
        private static string Rows(string prefab) => string.Join(", ", ObjectDB.instance.m_recipes.Find(r => r.m_item.name == prefab)
            .m_resources.Select(q => $"{q.m_resItem.name} {q.m_amount}/{q.m_amountPerLevel}"));

        /// <summary>
        /// Takes the first Renderer under a wear stage, inactive ones included because of the true
        /// argument. It reads _Color from the shared material, so the result is the tint on the
        /// shared asset and not a per-instance copy.
        /// </summary>
        private static Color ColorOf(GameObject stage) => stage.GetComponentInChildren<Renderer>(true).sharedMaterial.GetColor("_Color");

        [Fact]
        public void Bench_is_a_darkened_workbench_clone_on_the_hammer_with_its_own_model()
        {
            GameObject bench = PrefabManager.Instance.GetPrefab("piece_valbedex_leatherbench");
            // Membership in the Hammer's piece table is what lets the player build the bench.
            Assert.Contains(bench, PieceManager.Instance.GetPieceTable("Hammer").m_pieces);
            Piece piece = bench.GetComponent<Piece>();
            // The piece and its crafting station use the same localization token, so the build
            // menu and the crafting panel show one name.
            Assert.Equal((Piece.PieceCategory.Crafting, "$valbedex_table"), (piece.m_category, piece.m_name));
            // Assert.Single checks that there is exactly one requirement and hands it back for the
            // next check.
            Piece.Requirement wood = Assert.Single(piece.m_resources);
            Assert.Equal(("Wood", 10), (wood.m_resItem.name, wood.m_amount));
            CraftingStation station = bench.GetComponent<CraftingStation>();
            // By default the bench needs a roof but no fire. The server-sync case in LoadTests
            // turns the fire flag on and back off.
            Assert.Equal(("$valbedex_table", true, false), (station.m_name, station.m_craftRequireRoof, station.m_craftRequireFire));

            WearNTear wear = bench.GetComponent<WearNTear>();
            // The vanilla workbench is checked against its known colour first. The 0.6 darkening
            // below is measured from that base, and a clone that tinted the vanilla prefab's
            // shared material would fail at this step.
            Color vanilla = ColorOf(World.Prefab("piece_workbench").GetComponent<WearNTear>().m_new);
            Assert.Equal(new Color(0.9f, 0.8f, 0.7f), vanilla);
            // Darkening multiplies each RGB channel by 0.6. Red 0.9 becomes 0.54 and blue 0.7
            // becomes 0.42, while alpha keeps Color's default of 1.
            Assert.Equal(new Color(0.9f * 0.6f, 0.8f * 0.6f, 0.7f * 0.6f), ColorOf(wear.m_new));
            // All three wear stages still exist for WearNTear, but their renderers are disabled,
            // so the vanilla mesh never shows.
            Assert.All(new[] { wear.m_new, wear.m_worn, wear.m_broken }, stage => Assert.False(stage.GetComponentInChildren<Renderer>(true).enabled));

            // Transform.Find returns null when no child has this name, and the next line would
            // then throw.
            Transform model = bench.transform.Find("valbedex_bench_model");
            Renderer[] parts = model.GetComponentsInChildren<Renderer>(true);
            // The bench's own model has three renderers, all using the same diffuse texture with
            // an untinted white colour. The brightness setting therefore changes only the hidden
            // vanilla stages.
            Assert.Equal(3, parts.Length);
            Assert.All(parts, r => Assert.Equal("valbedex_bench_diffuse", r.sharedMaterial.GetTexture("_MainTex").name));
            Assert.All(parts, r => Assert.Equal(Color.white, r.sharedMaterial.GetColor("_Color")));
        }

        [Fact]
        public void Set_pieces_carry_names_set_data_and_the_lines_effects()
        {
            // The count is 56 sets times 3 pieces plus 18 capes: 168 + 18 = 186. That equals the
            // number of recipes the unlock command reports in LoadTests, one per item.
            Assert.Equal(186, ObjectDB.instance.m_items.Count(i => i.name.StartsWith("Valbedex_")));
            var shared = Shared("Valbedex_Helmet_Troll_Vitality");
            // Names are built from localization tokens joined by ": " and are resolved only when
            // localized.
            Assert.Equal("$valbedex_troll_helmet: $valbedex_type_vitality", shared.m_name);
            Assert.Equal("$valbedex_part_of_set $valbedex_type_vitality.", shared.m_description);
            // The set name ties helmet, chest and legs together, and a size of 3 means the effect
            // needs all three pieces worn. PlayTests shows that two pieces add nothing.
            Assert.Equal(("Valbedex_Set_Troll_Vitality", 3), (shared.m_setName, shared.m_setSize));
            Assert.Equal(6f, shared.m_armor);
            // The cast throws if the set effect is not an SE_Stats.
            var troll = (SE_Stats)shared.m_setStatusEffect;
            // Tooltip lines are written from the bonus values. Health shows as a flat "+25", and
            // the 0.05 speed modifier shows as "+5%".
            Assert.Equal("+25 $valbedex_bonus_health\n+5% $valbedex_bonus_speed", troll.m_tooltip);
            Assert.Equal(0.05f, troll.m_speedModifier, 3);
            // ObjectDB returns, by name hash, the very instance held on the item. A runtime lookup
            // therefore reaches the same object that live setting changes rewrite.
            Assert.Same(troll, ObjectDB.instance.GetStatusEffect(troll.NameHash()));

            var iron = (SE_Stats)Shared("Valbedex_Chest_Iron_Armored").m_setStatusEffect;
            // The Armored line adds armor and carry weight and raises the Blocking skill.
            Assert.Equal((10f, 50f, Skills.SkillType.Blocking), (iron.m_addArmor, iron.m_addMaxCarryWeight, iron.m_skillLevel));
            Assert.Contains(iron.m_mods, m => m.m_type == HitData.DamageType.Poison && m.m_modifier == HitData.DamageModifier.Resistant);
            var stamina = (SE_Stats)Shared("Valbedex_Legs_Fenris_Stamina").m_setStatusEffect;
            // The Stamina line leaves speed alone, cuts run stamina drain by 15% and multiplies
            // stamina regen by 1.25.
            Assert.Equal((0f, -0.15f, 1.25f), (stamina.m_speedModifier, stamina.m_runStaminaDrainModifier, stamina.m_staminaRegenMultiplier));

            // Magic sets: the line's eitr regen plus 5 per biome level, and items at least at their biome's regen.
            Assert.Equal(1f + (20f + 5f * 7) / 100f, ((SE_Stats)Shared("Valbedex_Helmet_Embla_Magic").m_setStatusEffect).m_eitrRegenMultiplier, 3);
            // The set multiplier above works out as 1 + (20 + 35) / 100 = 1.55. Per-item eitr
            // regen then rises with the piece's line here: 0.02, 0.06 and 0.2.
            Assert.Equal(0.02f, Shared("Valbedex_Helmet_Magic").m_eitrRegenModifier, 3);
            Assert.Equal(0.06f, Shared("Valbedex_Chest_Padded_Magic").m_eitrRegenModifier, 3);
            Assert.Equal(0.2f, Shared("Valbedex_Legs_Eitrweave_Magic").m_eitrRegenModifier, 3);
            // The vanilla leather helmet stays at zero, so the regen is written only on the
            // plugin's own items.
            Assert.Equal(0f, Shared("HelmetLeather").m_eitrRegenModifier);
        }

        [Fact]
        public void Capes_get_their_role_effect_and_ash_capes_resist_fire()
        {
            var wolf = (SE_Stats)Shared("Valbedex_Cape_Wolf_Mage").m_equipStatusEffect;
            Assert.Equal("$valbedex_cape_wolf: $valbedex_role_mage", Shared("Valbedex_Cape_Wolf_Mage").m_name);
            Assert.Equal("+8% $valbedex_bonus_dmg_magic\n+15 $valbedex_bonus_eitr", wolf.m_tooltip);
            // DamageGroups.Multiplier maps a skill to the effect's damage group. Elemental magic
            // gets the mage cape's +8% as 1.08, while swords fall outside the group and stay at 1.
            Assert.Equal(1.08f, DamageGroups.Multiplier(wolf, Skills.SkillType.ElementalMagic), 3);
            Assert.Equal(1f, DamageGroups.Multiplier(wolf, Skills.SkillType.Swords));
            // The cape raises eitr in two places: a 1.10 regen multiplier on its equip effect and
            // a separate 0.04 regen modifier on the item itself.
            Assert.Equal(1.10f, wolf.m_eitrRegenMultiplier, 3);
            Assert.Equal(0.04f, Shared("Valbedex_Cape_Wolf_Mage").m_eitrRegenModifier, 3);

            Assert.Equal(-0.20f, ((SE_Stats)Shared("Valbedex_Cape_Ash_Warrior").m_equipStatusEffect).m_staggerModifier, 3);
            // The set's ash cape carries a single fire modifier, while vanilla CapeAsh keeps its
            // frost one. Changing the copy's modifier list leaves the vanilla item's shared data
            // as it was.
            Assert.Equal(HitData.DamageType.Fire, Assert.Single(Shared("Valbedex_Cape_Ash_Mage").m_damageModifiers).m_type);
            Assert.Equal(HitData.DamageType.Frost, Assert.Single(Shared("CapeAsh").m_damageModifiers).m_type);
            var hunter = (SE_Stats)Shared("Valbedex_Cape_Asksvin_Hunter").m_equipStatusEffect;
            // The hunter cape raises Sneak by a flat 20.
            Assert.Equal((Skills.SkillType.Sneak, 20f), (hunter.m_skillLevel, hunter.m_skillLevelModifier));

            // A vanilla SE_Stats effect is copied: its tooltip comes first and the vanilla effect keeps its own.
            var feather = (SE_Stats)Shared("Valbedex_Cape_Feather_Warrior").m_equipStatusEffect;
            // The copy is renamed after its cape. Its tooltip is the vanilla slow-fall line
            // followed by the cape's own line, and the fall-speed cap of 5 comes with it.
            Assert.Equal(("Valbedex_CapeEffect_Feather_Warrior", "$se_slowfall_tooltip\n+12% $valbedex_bonus_dmg_melee", 5f),
                (feather.name, feather.m_tooltip, feather.m_maxMaxFallSpeed));
            // Vanilla CapeFeather still points at SlowFall with its original tooltip, so the copy
            // never wrote back into the effect it came from.
            Assert.Equal(("SlowFall", "$se_slowfall_tooltip"), (Shared("CapeFeather").m_equipStatusEffect.name, Shared("CapeFeather").m_equipStatusEffect.m_tooltip));
        }

        [Fact]
        public void Set_piece_recipe_is_the_vanilla_piece_plus_extras_at_the_bench()
        {
            Recipe recipe = ObjectDB.instance.m_recipes.Find(r => r.m_item.name == "Valbedex_Helmet_Troll_Vitality");
            // Set pieces are made at the leather bench, and this one needs station level 2.
            Assert.Equal(("$valbedex_table", 2), (recipe.m_craftingStation.m_name, recipe.m_minStationLevel));
            // The vanilla helmet comes first with 1/0, so it is taken once and never on upgrade.
            // The extras follow, and TrollHide also costs 3 per upgrade level.
            Assert.Equal("HelmetTrollLeather 1/0, TrollHide 2/3, RoundLog 15/0, Resin 10/0", Rows("Valbedex_Helmet_Troll_Vitality"));
            // Silver 0/2 costs nothing at first craft and 2 on each upgrade level.
            Assert.Equal("CapeWolf 1/0, WolfPelt 2/4, Silver 0/2, Crystal 3/0", Rows("Valbedex_Cape_Wolf_Mage"));
            // Minimum station levels differ by piece: 1, 1, 4 and 7 for these four.
            Assert.Equal(new[] { 1, 1, 4, 7 }, new[] { "Valbedex_Legs_Magic", "Valbedex_Cape_DeerHide_Hunter", "Valbedex_Cape_Wolf_Warrior", "Valbedex_Chest_Ask_Stamina" }
                .Select(p => ObjectDB.instance.m_recipes.Find(r => r.m_item.name == p).m_minStationLevel));
        }

        [Fact]
        public void Recipe_rules_follow_the_settings()
        {
            // Each setting holds only inside its using block; the brightness check in LoadTests
            // shows the value returning afterwards. Without the vanilla item, the helmet row
            // disappears and TrollHide rises from 2 to 7, while its per-level 3 is unchanged.
            using (World.Set("0. Workbench", "Craft from vanilla item", false))
                Assert.Equal("TrollHide 7/3, RoundLog 15/0, Resin 10/0", Rows("Valbedex_Helmet_Troll_Vitality"));
            // An own recipe replaces the vanilla one; an unknown name is dropped and a repeat keeps its last amount.
            using (World.Set("2. Troll - Vitality", "Helmet recipe", "Iron:3, Bogus:2, Wood:1, Wood:4"))
                Assert.Equal("Iron 3/1, Wood 4/1", Rows("Valbedex_Helmet_Troll_Vitality"));
            // A recipe of unknown names only leaves the recipe as it was.
            using (World.Set("2. Troll - Vitality", "Helmet recipe", "Bogus:2"))
                Assert.Equal("HelmetTrollLeather 1/0, TrollHide 2/3, RoundLog 15/0, Resin 10/0", Rows("Valbedex_Helmet_Troll_Vitality"));
            // An empty extras list leaves only the vanilla helmet. The TrollHide row stays with 0
            // to craft and 3 per level, so the upgrade cost does not depend on the extras.
            using (World.Set("2. Troll - Vitality", "Extra resources", ""))
                Assert.Equal("HelmetTrollLeather 1/0, TrollHide 0/3", Rows("Valbedex_Helmet_Troll_Vitality"));
        }

        [Fact]
        public void Every_item_name_localizes_in_each_language()
        {
            Assert.Equal("Troll hide helmet: Vitality", Localization.instance.Localize(Shared("Valbedex_Helmet_Troll_Vitality").m_name));
            // The finally block puts English back even when an assert fails, since other cases
            // compare English strings.
            try
            {
                foreach (string language in new[] { "Russian", "German", "English" })
                {
                    Localization.instance.SetLanguage(language);
                    foreach (GameObject item in ObjectDB.instance.m_items.Where(i => i.name.StartsWith("Valbedex_")))
                    {
                        var shared = item.GetComponent<ItemDrop>().m_itemData.m_shared;
                        // Name and description are joined before localizing, so one check catches
                        // an unresolved token in either.
                        Assert.DoesNotContain("$", Localization.instance.Localize(shared.m_name + shared.m_description));
                    }
                }
                // Russian is set last so one exact translation can be compared after the loop has
                // covered every item.
                Localization.instance.SetLanguage("Russian");
                Assert.Equal("Шлем из шкуры тролля: Живучесть", Localization.instance.Localize(Shared("Valbedex_Helmet_Troll_Vitality").m_name));
            }
            finally
            {
                Localization.instance.SetLanguage("English");
            }
        }

        [Fact]
        public void Every_item_has_its_icon_from_the_embedded_placeholders()
        {
            // Assert.Single requires exactly one icon per item, and NotNull rejects an empty slot.
            foreach (GameObject item in ObjectDB.instance.m_items.Where(i => i.name.StartsWith("Valbedex_")))
                Assert.NotNull(Assert.Single(item.GetComponent<ItemDrop>().m_itemData.m_shared.m_icons));
            // Both icon helpers are written with their full namespaces because two classes share
            // the name Icons. The cape's icon is a 32 by 32 sprite.
            Sprite cape = JotunnModStub.Icons.Get("Mountains/Cape_Wolf_Mage");
            Assert.Equal((32, 32), (cape.texture.width, cape.texture.height));
            // Assert.Same proves the item holds the exact sprite the helper returns.
            Assert.Same(Shared("Valbedex_Cape_Wolf_Mage").m_icons[0], cape);
            Assert.NotNull(TalveBex.Icons.Get("Vitality_Helmet"));
        }
    }
}
