/*
 * Narrows the recipe list of the mod's own workbench to the armor and capes of one biome, and lets
 * the player step through biomes with two cloned buttons or two configured keys. BiomeFilter keeps
 * the selected index in a static field that every patch here shares. Step, EnsureOpen and Matches
 * check that index against the station level from StationLevel, so biomes above the level are
 * skipped. On each InventoryGui.Update the key patch shows or hides the buttons, reads the keys
 * and asks for UpdateCraftingPanel on a change; the recipe-list prefix and the title postfix then
 * apply the selection. FoodValuePatch adds full-set and cape bonuses to the player's total health,
 * stamina and eitr.
 */
using HarmonyLib;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace JotunnModStub
{
    internal static class BiomeFilter
    {
        /// <summary>
        /// Static, so the choice survives closing the panel and moving between stations. In this
        /// file only Next, Prev and EnsureOpen write it. Any value outside 0..7 would make the
        /// Names and Folders lookups throw.
        /// </summary>
        public static int Current; // индекс из Names (0 = все биомы)

        // Подпапки иконок комплектов по биомам; индекс совпадает с уровнем верстака.
        private static readonly string[] Folders =
        {
            null, "",
            "BlackForest", "Swamp", "Mountains", "Plains", "Mistlands", "Ashlands",
        };
        /// <summary>
        /// Kept in the same order as Folders and as the StationLevel levels. Index 0 is the
        /// all-biomes view, and index n from 1 to 7 is the biome that workbench level n opens,
        /// which is why NameForLevel can index this array directly by level.
        /// </summary>
        private static readonly string[] Names =
        {
            "$valbedex_biome_all", "$valbedex_biome_meadows", "$valbedex_biome_blackforest", "$valbedex_biome_swamp",
            "$valbedex_biome_mountains", "$valbedex_biome_plains", "$valbedex_biome_mistlands", "$valbedex_biome_ashlands",
        };

        // Префаб комплекта или плаща -> папка (""/"BlackForest"/...). Строится при первом использовании.
        private static System.Collections.Generic.Dictionary<string, string> folderByPrefab;

        // Фильтр действует только в верстаке этого мода.
        public static bool IsOurStation()
        {
            // With no local player there is no current station, so the filter counts as off.
            Player player = Player.m_localPlayer;
            if (player == null)
                return false;
            CraftingStation station = player.GetCurrentCraftingStation();
            // Same test as StationLevel.IsOurs: the station is recognised by its m_name alone.
            return station != null && station.m_name == Table.StationName;
        }

        /// <summary>
        /// Prev and Next names go through Step, so they skip locked biomes and always name the
        /// entry a button press or key will actually select.
        /// </summary>
        public static string CurrentName => TalveBex.Translations.Get(Names[Current]);
        public static string PrevName => TalveBex.Translations.Get(Names[Step(-1)]);
        public static string NextName => TalveBex.Translations.Get(Names[Step(1)]);

        // Уровень текущего верстака у игрока (1-7); у чужого верстака — все биомы.
        private static int Level()
        {
            // A missing local player is treated the same as a missing station.
            CraftingStation station = Player.m_localPlayer != null ? Player.m_localPlayer.GetCurrentCraftingStation() : null;
            // Any station that is not the mod's, including none, counts as the top level 7, so
            // every biome is open there.
            return StationLevel.IsOurs(station) ? StationLevel.Get(station) : StationLevel.MaxLevel;
        }

        // Биом открыт, если не дальше уровня, до которого верстак доведён.
        private static bool IsOpen(int index, int level) => index == 0 || index <= level;

        // Следующий доступный индекс в сторону dir (0 всегда доступен).
        private static int Step(int dir)
        {
            // Walks one index at a time in direction dir, wrapping around, until it reaches an
            // open index. Index 0 is always open, so the loop ends within one lap. Example: level
            // 3 and Current 3, Step(1) tries 4, 5, 6 and 7 (all above 3) and stops at 0; Step(-1)
            // from 0 tries 7, 6, 5 and 4 and stops at 3.
            int level = Level();
            // Names.Length is added before the modulo because C# % keeps the sign, so stepping
            // back from 0 would otherwise give -1 instead of 7.
            int i = Current;
            do
                i = (i + dir + Names.Length) % Names.Length;
            while (!IsOpen(i, level));
            return i;
        }

        // Выбранный биом недоступен — возвращаемся к виду «все биомы».
        public static void EnsureOpen()
        {
            // Current outlives any one station, so a biome picked at a higher-level station can be
            // locked at this one. Falling back to 0 shows everything instead of a biome the level
            // does not allow.
            if (!IsOpen(Current, Level()))
                Current = 0;
        }

        /// <summary>
        /// Level n reads Names[n] with no range check. UpdateLabels passes only the level after the
        /// current one, and only while it is below MaxLevel, so the value stays within 2..7.
        /// </summary>
        public static string NameForLevel(int level) => TalveBex.Translations.Get(Names[level]);

        /// <summary>
        /// Only stores the new index; the button and key handlers rebuild the panel afterwards.
        /// </summary>
        public static void Next() => Current = Step(1);
        public static void Prev() => Current = Step(-1);

        public static bool Matches(Recipe recipe)
        {
            // The all-biomes view keeps every recipe, including items that belong to no set or
            // cape.
            if (Current == 0)
                return true;
            if (recipe == null || recipe.m_item == null)
                return false;
            // Built once on the first filtered call and cached. Sets or capes added later are not
            // picked up.
            if (folderByPrefab == null)
                BuildMap();
            // Items that are not set pieces or capes never match a selected biome. Example: with
            // Current 2 only items mapped to "BlackForest" pass. Meadows items are stored as "",
            // which equals Folders[1]. The null in Folders[0] is never compared, because Current 0
            // returns earlier.
            return folderByPrefab.TryGetValue(recipe.m_item.gameObject.name, out string folder) && folder == Folders[Current];
        }

        private static void BuildMap()
        {
            folderByPrefab = new System.Collections.Generic.Dictionary<string, string>();
            foreach (ArmorSet set in Plugin.Sets)
            {
                // A null IconFolder is stored as "", the Meadows folder, matching the default case
                // of StationLevel.ForFolder.
                string folder = set.IconFolder ?? "";
                folderByPrefab[set.HelmetPrefab] = folder;
                folderByPrefab[set.ChestPrefab] = folder;
                folderByPrefab[set.LegsPrefab] = folder;
            }
            // Capes are written after sets, so a prefab used by both keeps the cape's folder.
            foreach (Cape cape in Plugin.Capes)
                folderByPrefab[cape.Prefab] = cape.IconFolder ?? "";
        }

        // Человекочитаемое имя клавиши для текста (остальные — как есть).
        public static string KeyLabel(KeyCode key)
        {
            // Arrow keys become glyphs for on-screen text; every other key shows its enum name.
            if (key == KeyCode.RightArrow)
                return "→";
            if (key == KeyCode.LeftArrow)
                return "←";
            return key.ToString();
        }
    }

    // Фильтр списка рецептов на верстаке мода: рецепты выше уровня верстака убираются,
    // на вкладке крафта остаются только рецепты выбранного биома.
    [HarmonyPatch(typeof(InventoryGui), nameof(InventoryGui.UpdateRecipeList))]
    internal static class BiomeFilter_RecipeList
    {
        /// <summary>
        /// Entries removed here get no row in the list the game builds from it.
        /// </summary>
        private static void Prefix(InventoryGui __instance, System.Collections.Generic.List<Recipe> recipes)
        {
            // Passing this check also means Player.m_localPlayer is not null for the next lines.
            if (!BiomeFilter.IsOurStation())
                return;

            // Рецепты, требующие уровня верстака выше текущего, убираем на обеих вкладках.
            int level = Player.m_localPlayer.GetCurrentCraftingStation().GetLevel(true);
            // GetLevel goes through StationLevel_Get, so this is the stored level from 1 to 7.
            // Example: a recipe with m_minStationLevel 4 is dropped at a level-3 station. Null
            // entries are kept.
            recipes.RemoveAll(r => r != null && r.m_minStationLevel > level);

            // The biome filter applies only to the craft tab; the upgrade tab still lists every
            // unlocked recipe.
            if (__instance.InCraftTab())
            {
                // Resetting before Matches keeps a locked selection from hiding every recipe.
                BiomeFilter.EnsureOpen();
                recipes.RemoveAll(recipe => !BiomeFilter.Matches(recipe));
            }
        }
    }

    // Подпись выбранного биома в заголовке верстака.
    [HarmonyPatch(typeof(InventoryGui), nameof(InventoryGui.UpdateRecipe))]
    internal static class BiomeFilter_Title
    {
        /// <summary>
        /// Appends the biome to whatever the title holds at this point. Example: the station name
        /// followed by " — " and the translated Swamp name.
        /// </summary>
        private static void Postfix(InventoryGui __instance)
        {
            // Outside the mod's station or the craft tab, the title and the labels are left as
            // they are.
            if (!BiomeFilter.IsOurStation() || !__instance.InCraftTab())
                return;
            BiomeFilter.EnsureOpen();
            TMP_Text title = __instance.m_craftingStationName;
            title.text = title.text + " — " + BiomeFilter.CurrentName;
            // Заодно обновляются подписи кнопок.
            BiomeFilter_Buttons.UpdateLabels();
        }
    }

    // Кнопки выбора биома рядом с вкладками и кнопка улучшения верстака.
    // Копии m_tabCraft без событий и без локализации; видны только на вкладке крафта.
    [HarmonyPatch(typeof(InventoryGui), nameof(InventoryGui.Awake))]
    internal static class BiomeFilter_Buttons
    {
        /// <summary>
        /// Width of each biome button. Next's 142 offset is Gap plus this width plus 4.
        /// </summary>
        private const float Width = 130f;
        private const float UpgradeWidth = 120f;
        private const float UpgradeHeight = 48f;
        /// <summary>
        /// Used both as Prev's distance from the tab's right edge and as the lift of the upgrade
        /// button above the repair button.
        /// </summary>
        private const float Gap = 8f;

        /// <summary>
        /// Null until the Awake postfix has run; Show and UpdateLabels check for that.
        /// </summary>
        public static GameObject Prev;
        public static GameObject Next;
        public static GameObject UpgradeButton;
        /// <summary>
        /// Cached once so UpdateLabels does not search the hierarchy on every refresh.
        /// </summary>
        private static TMP_Text prevText;
        private static TMP_Text nextText;
        private static TMP_Text upgradeText;
        private static UITooltip upgradeTooltip;

        private static void Postfix(InventoryGui __instance)
        {
            // Prev and Next are children of the upgrade tab and anchored to its right edge, so
            // they follow the tab wherever the layout puts it.
            RectTransform parent = (RectTransform)__instance.m_tabUpgrade.transform;
            InventoryGui gui = __instance;
            // gui is captured so each click changes the biome and rebuilds the panel right away,
            // without waiting for a key check.
            Prev = MakeButton(gui, parent, "ValbedexBiomePrev", () => { BiomeFilter.Prev(); gui.UpdateCraftingPanel(true); });
            PlaceInTabRow(Prev, Gap);
            Next = MakeButton(gui, parent, "ValbedexBiomeNext", () => { BiomeFilter.Next(); gui.UpdateCraftingPanel(true); });
            // Prev spans 8..138 units to the right of the tab's edge, and Next starts at 142,
            // leaving 4 units between them.
            PlaceInTabRow(Next, 142f);

            // Над кнопкой ремонта (m_repairButton), по её правому краю.
            UpgradeButton = MakeButton(gui, (RectTransform)gui.m_repairButton.transform, "ValbedexUpgrade", () =>
            {
                Player player = Player.m_localPlayer;
                CraftingStation station = player != null ? player.GetCurrentCraftingStation() : null;
                // The click does nothing unless the player stands at the mod's station; TryUpgrade
                // then gets a non-null station.
                if (!StationLevel.IsOurs(station))
                    return;
                Upgrade.TryUpgrade(player, station);
                gui.UpdateCraftingPanel(true);
            });
            RectTransform rect = (RectTransform)UpgradeButton.transform;
            // Anchored to the repair button's top-right corner with a bottom-right pivot, so the
            // 120x48 button sits Gap units above it, right edges aligned.
            rect.anchorMin = new Vector2(1f, 1f);
            rect.anchorMax = new Vector2(1f, 1f);
            rect.pivot = new Vector2(1f, 0f);
            rect.sizeDelta = new Vector2(UpgradeWidth, UpgradeHeight);
            rect.anchoredPosition = new Vector2(0f, Gap);
            // The true argument is needed because MakeButton leaves the buttons inactive.
            prevText = Prev.GetComponentInChildren<TMP_Text>(true);
            nextText = Next.GetComponentInChildren<TMP_Text>(true);
            upgradeText = UpgradeButton.GetComponentInChildren<TMP_Text>(true);
            // Only the upgrade button gets a tooltip; it carries the upgrade cost.
            upgradeTooltip = AddTooltip(gui, UpgradeButton);
        }

        // Если у кнопки нет шаблона подсказки, он берётся у другой подсказки панели.
        private static UITooltip AddTooltip(InventoryGui gui, GameObject go)
        {
            // The clone of the craft tab may already carry a tooltip component, which is reused.
            UITooltip tooltip = go.GetComponent<UITooltip>();
            if (tooltip == null)
                tooltip = go.AddComponent<UITooltip>();
            // Takes the first template found on any other tooltip under the inventory GUI,
            // inactive ones included.
            if (tooltip.m_tooltipPrefab == null)
            {
                foreach (UITooltip other in gui.GetComponentsInChildren<UITooltip>(true))
                {
                    if (other != tooltip && other.m_tooltipPrefab != null)
                    {
                        tooltip.m_tooltipPrefab = other.m_tooltipPrefab;
                        break;
                    }
                }
            }
            // Without a template the tooltip stays empty; the warning says the cost will then
            // appear only in a message.
            if (tooltip.m_tooltipPrefab == null)
                Jotunn.Logger.LogWarning("Не нашёл шаблон подсказки — цена улучшения будет только в сообщении");
            return tooltip;
        }

        // По подписи видно, куда переключишься / что откроешь.
        public static void UpdateLabels()
        {
            // Each label names the biome its button would select, for example "← " plus the
            // Meadows name.
            if (prevText != null)
                prevText.text = "← " + BiomeFilter.PrevName;
            if (nextText != null)
                nextText.text = BiomeFilter.NextName + " →";

            Player player = Player.m_localPlayer;
            CraftingStation station = player != null ? player.GetCurrentCraftingStation() : null;
            // At max level or away from the mod's station the upgrade label and tooltip keep their
            // last text; SetVisible hides that button in those cases anyway.
            if (!StationLevel.IsOurs(station) || StationLevel.Get(station) >= StationLevel.MaxLevel)
                return;
            // Example: a level-3 station shows the Mountains name, because NameForLevel(4) reads
            // Names[4].
            int next = StationLevel.Get(station) + 1;
            string name = BiomeFilter.NameForLevel(next);
            if (upgradeText != null)
                upgradeText.text = TalveBex.Translations.Get("$valbedex_upgrade") + "\n→ " + name;
            if (upgradeTooltip != null)
            {
                upgradeTooltip.m_topic = TalveBex.Translations.Get("$valbedex_upgrade_title") + ": " + name;
                // The tooltip text is rebuilt on every refresh, so it tracks the target level.
                upgradeTooltip.m_text = Upgrade.CostText(player, next);
            }
        }

        private static void PlaceInTabRow(GameObject go, float offset)
        {
            RectTransform rect = (RectTransform)go.transform;
            // Anchored to the parent's right edge and stretched over its full height, with a left
            // pivot, so offset is the distance to the right of the tab and the height equals the
            // tab's.
            rect.anchorMin = new Vector2(1f, 0f);
            rect.anchorMax = new Vector2(1f, 1f);
            rect.pivot = new Vector2(0f, 0.5f);
            rect.sizeDelta = new Vector2(Width, 0f);
            rect.anchoredPosition = new Vector2(offset, 0f);
        }

        private static GameObject MakeButton(InventoryGui gui, RectTransform parent, string name, UnityAction onClick)
        {
            // Cloning the craft tab gives the buttons the same look as the real tabs.
            GameObject go = Object.Instantiate(gui.m_tabCraft.gameObject, parent);
            go.name = name;
            // The gamepad components and their hint objects are removed from the clone.
            // DestroyImmediate makes them gone before the next search runs.
            foreach (UIGamePad pad in go.GetComponentsInChildren<UIGamePad>(true))
            {
                if (pad.m_hint != null)
                    Object.DestroyImmediate(pad.m_hint);
                Object.DestroyImmediate(pad);
            }
            foreach (MonoBehaviour behaviour in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                // Matched by type name string, so the localization component is removed without a
                // compile-time reference to its type; the label then shows only text set in code.
                if (behaviour.GetType().Name == "Localize")
                    Object.DestroyImmediate(behaviour);
            }
            // Длинные подписи ужимаются: автоподбор шрифта не крупнее исходного размера.
            TMP_Text label = go.GetComponentInChildren<TMP_Text>(true);
            if (label != null)
            {
                // Auto-sizing ranges from 10 up to the font size copied from the tab, so long
                // biome names shrink and short ones never grow.
                label.fontSizeMax = label.fontSize;
                label.fontSizeMin = 10f;
                label.enableAutoSizing = true;
            }
            // Reset in case instantiating under a new parent changed the scale.
            go.transform.localScale = Vector3.one;
            Button button = go.GetComponent<Button>();
            // A fresh event drops any listeners copied from the craft tab, so a click runs only
            // onClick.
            button.onClick = new Button.ButtonClickedEvent();
            // Forced on regardless of the state copied from the tab.
            button.interactable = true;
            button.onClick.AddListener(onClick);
            // Показ — только из Update, на вкладке крафта.
            go.SetActive(false);
            return go;
        }

        /// <summary>
        /// Called every frame from the Update postfix.
        /// </summary>
        public static void SetVisible(bool visible)
        {
            Show(Prev, visible);
            Show(Next, visible);
            // Кнопка улучшения видна, пока верстак не на последнем уровне.
            bool upgrade = false;
            if (visible)
            {
                // Reached only when visible is true, and the caller passes true only at the mod's
                // station, so the player and the station are not null here.
                CraftingStation station = Player.m_localPlayer.GetCurrentCraftingStation();
                upgrade = StationLevel.Get(station) < StationLevel.MaxLevel;
            }
            Show(UpgradeButton, upgrade);
        }

        private static void Show(GameObject go, bool visible)
        {
            // Toggles only on a change, avoiding a SetActive call every frame.
            if (go != null && go.activeSelf != visible)
                go.SetActive(visible);
        }
    }

    // Клавиши при открытом крафте на верстаке мода переключают биом; здесь же
    // показываются и прячутся кнопки.
    [HarmonyPatch(typeof(InventoryGui), nameof(InventoryGui.Update))]
    internal static class BiomeFilter_Keys
    {
        private static void Postfix(InventoryGui __instance)
        {
            // Runs after every InventoryGui.Update. The buttons are hidden whenever the panel is
            // closed, another station is used or another tab is open.
            bool show = InventoryGui.IsVisible() && BiomeFilter.IsOurStation() && __instance.InCraftTab();
            BiomeFilter_Buttons.SetVisible(show);
            if (!show)
                return;
            // Пока открыт диалог разделения стака, клавиши не обрабатываются.
            if (__instance.m_splitDialog.IsActive)
                return;

            // The panel is rebuilt at most once per frame, and only when the biome changed.
            bool changed = false;
            // The next key is checked first, so pressing both keys in one frame moves forward
            // only.
            if (ZInput.GetKeyDown(ModConfig.NextBiomeKey.Value, true))
            {
                BiomeFilter.Next();
                changed = true;
            }
            else if (ZInput.GetKeyDown(ModConfig.PrevBiomeKey.Value, true))
            {
                BiomeFilter.Prev();
                changed = true;
            }
            if (changed)
                __instance.UpdateCraftingPanel(true);
        }
    }

    // Бонусы полного комплекта и плаща к здоровью, выносливости и эйтру.
    [HarmonyPatch(typeof(Player), nameof(Player.GetTotalFoodValue))]
    internal static class FoodValuePatch
    {
        /// <summary>
        /// Adds to the totals the game has already computed. Bonuses of several active sets stack,
        /// and each value is read from config on every call, so edits apply without a restart.
        /// </summary>
        private static void Postfix(Player __instance, ref float hp, ref float stamina, ref float eitr)
        {
            if (__instance == null)
                return;
            SEMan seman = __instance.GetSEMan();
            if (seman == null)
                return;
            foreach (ArmorSet set in Plugin.Sets)
            {
                // Sets without an effect, or whose effect is not currently active on the player,
                // add nothing.
                if (set.Effect == null || !seman.HaveStatusEffect(set.EffectHash))
                    continue;
                float bonus = set.CfgBonus.Value;
                // Any other Bonus value, such as "Armored", adds nothing here.
                switch (set.Bonus)
                {
                    case "Vitality":
                        hp += bonus;
                        break;
                    case "Stamina":
                        stamina += bonus;
                        break;
                    case "Magic":
                        eitr += bonus;
                        break;
                }
            }
            foreach (Cape cape in Plugin.Capes)
            {
                // Only capes with a max-eitr entry contribute; ModConfig binds that entry only for
                // the Mage role.
                if (cape.Effect == null || cape.CfgMaxEitr == null)
                    continue;
                if (seman.HaveStatusEffect(cape.Effect.NameHash()))
                    eitr += cape.CfgMaxEitr.Value;
            }
        }
    }
}
