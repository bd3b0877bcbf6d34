// Stand-in for the game Valheim (it can't be had here): the crafting panel, tooltips, messages and key input.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InventoryGui : MonoBehaviour
{
    public static InventoryGui instance;

    public Button m_tabCraft;
    public Button m_tabUpgrade;
    public Button m_repairButton;
    public Button m_craftButton;
    public TMP_Text m_craftingStationName;
    public SplitDialog m_splitDialog = new SplitDialog();
    public List<Recipe> m_availableRecipes = new List<Recipe>();
    public Recipe m_selectedRecipe;
    private bool m_visible;

    public class SplitDialog
    {
        public bool IsActive { get; set; }
    }

    // Builds the crafting panel: tabs, repair and craft buttons (RectTransform, Button, a TMP_Text label) and the title.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake()
    {
        instance = this;
        var panel = new GameObject("Crafting", typeof(RectTransform));
        panel.transform.SetParent(transform, false);
        var tooltipTemplate = new GameObject("InventoryTooltip", typeof(RectTransform));
        tooltipTemplate.SetActive(false);
        tooltipTemplate.transform.SetParent(panel.transform, false);

        m_tabCraft = MakeButton(panel, "TabCraft", "$inventory_craftbutton");
        var hint = new GameObject("GamepadHint", typeof(RectTransform));
        hint.transform.SetParent(m_tabCraft.transform, false);
        m_tabCraft.gameObject.AddComponent<UIGamePad>().m_hint = hint;
        m_tabUpgrade = MakeButton(panel, "TabUpgrade", "$inventory_upgradebutton");
        m_repairButton = MakeButton(panel, "RepairButton", "");
        m_repairButton.gameObject.AddComponent<UITooltip>().m_tooltipPrefab = tooltipTemplate;
        m_craftButton = MakeButton(panel, "CraftButton", "$inventory_craftbutton");
        var title = new GameObject("StationName", typeof(RectTransform));
        title.transform.SetParent(panel.transform, false);
        m_craftingStationName = title.AddComponent<TextMeshProUGUI>();

        m_tabCraft.onClick.AddListener(OnTabCraftPressed);
        m_tabUpgrade.onClick.AddListener(OnTabUpgradePressed);
        m_craftButton.onClick.AddListener(OnCraftPressed);
        m_tabCraft.interactable = false;
    }

    private static Button MakeButton(GameObject panel, string name, string label)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(panel.transform, false);
        var text = new GameObject("Text", typeof(RectTransform));
        text.transform.SetParent(go.transform, false);
        text.AddComponent<TextMeshProUGUI>().text = Localization.instance.Localize(label);
        return go.AddComponent<Button>();
    }

    public static bool IsVisible() => instance != null && instance.m_visible;

    public void Show()
    {
        m_visible = true;
        UpdateCraftingPanel();
    }

    public void Hide() => m_visible = false;

    // The selected tab's button is the one that can't be pressed.
    public bool InCraftTab() => !m_tabCraft.interactable;

    public void OnTabCraftPressed()
    {
        m_tabCraft.interactable = false;
        m_tabUpgrade.interactable = true;
        UpdateCraftingPanel();
    }

    public void OnTabUpgradePressed()
    {
        m_tabCraft.interactable = true;
        m_tabUpgrade.interactable = false;
        UpdateCraftingPanel();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update()
    {
        if (!m_visible) return;
        Player player = Player.m_localPlayer;
        if (player == null || player.GetCurrentCraftingStation() == null) { Hide(); return; }
        UpdateRecipe(player, Time.deltaTime);
    }

    // Craft tab: known recipes of the current station; upgrade tab: recipes of carried items below max quality.
    public void UpdateCraftingPanel(bool focusView = false)
    {
        Player player = Player.m_localPlayer;
        if (player == null || ObjectDB.instance == null) return;
        CraftingStation station = player.GetCurrentCraftingStation();
        var recipes = new List<Recipe>();
        if (InCraftTab())
        {
            foreach (Recipe recipe in ObjectDB.instance.m_recipes)
                if (recipe.m_enabled && recipe.m_item != null && AtStation(recipe, station)
                    && player.m_knownRecipes.Contains(recipe.m_item.m_itemData.m_shared.m_name))
                    recipes.Add(recipe);
        }
        else
        {
            foreach (ItemDrop.ItemData item in player.GetInventory().m_inventory)
            {
                Recipe recipe = ObjectDB.instance.GetRecipe(item);
                if (recipe != null && AtStation(recipe, station) && item.m_quality < item.m_shared.m_maxQuality && !recipes.Contains(recipe))
                    recipes.Add(recipe);
            }
        }
        UpdateRecipeList(recipes);
        UpdateRecipe(player, 0f);
    }

    private static bool AtStation(Recipe recipe, CraftingStation station) =>
        station == null ? recipe.m_craftingStation == null
        : recipe.m_craftingStation != null ? recipe.m_craftingStation.m_name == station.m_name : station.m_showBasicRecipies;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateRecipeList(List<Recipe> recipes)
    {
        m_availableRecipes = new List<Recipe>(recipes);
        if (!m_availableRecipes.Contains(m_selectedRecipe))
            m_selectedRecipe = m_availableRecipes.Count > 0 ? m_availableRecipes[0] : null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateRecipe(Player player, float dt)
    {
        CraftingStation station = player.GetCurrentCraftingStation();
        m_craftingStationName.text = Localization.instance.Localize(station != null ? station.m_name : "$hud_crafting");
    }

    public void SetRecipe(Recipe recipe) => m_selectedRecipe = recipe;

    public void OnCraftPressed() => DoCrafting(Player.m_localPlayer);

    // Crafts the selected recipe (or raises the quality of a carried item on the upgrade tab).
    private void DoCrafting(Player player)
    {
        Recipe recipe = m_selectedRecipe;
        if (player == null || recipe == null) return;
        int quality = 1;
        ItemDrop.ItemData upgrade = null;
        if (!InCraftTab())
        {
            upgrade = player.GetInventory().m_inventory.Find(i => i.m_shared.m_name == recipe.m_item.m_itemData.m_shared.m_name && i.m_quality < i.m_shared.m_maxQuality);
            if (upgrade == null) return;
            quality = upgrade.m_quality + 1;
        }
        CraftingStation station = player.GetCurrentCraftingStation();
        if ((station != null ? station.GetLevel() : 1) < recipe.GetRequiredStationLevel(quality))
        {
            player.Message(MessageHud.MessageType.Center, "$msg_missingstation");
            return;
        }
        if (!player.NoCostCheat())
        {
            if (!player.HaveRequirements(recipe.m_resources, quality))
            {
                player.Message(MessageHud.MessageType.Center, "$msg_missingrequirement");
                return;
            }
            player.ConsumeResources(recipe.m_resources, quality);
        }
        if (upgrade != null) upgrade.m_quality = quality;
        else player.GetInventory().AddItem(recipe.m_item.gameObject, recipe.m_amount);
        UpdateCraftingPanel();
    }

    // Repairs happen at the item's crafting station, and only up to the station's level.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool CanRepair(ItemDrop.ItemData item)
    {
        if (item == null || !item.m_shared.m_canBeReparied) return false;
        CraftingStation station = Player.m_localPlayer != null ? Player.m_localPlayer.GetCurrentCraftingStation() : null;
        Recipe recipe = station != null && ObjectDB.instance != null ? ObjectDB.instance.GetRecipe(item) : null;
        if (recipe == null) return false;
        CraftingStation repairAt = recipe.m_repairStation != null ? recipe.m_repairStation : recipe.m_craftingStation;
        if (repairAt == null || repairAt.m_name != station.m_name) return false;
        return station.GetLevel() >= item.m_quality;
    }
}

public class UITooltip : MonoBehaviour
{
    public GameObject m_tooltipPrefab;
    public string m_topic = "";
    public string m_text = "";

    public void Set(string topic, string text) { m_topic = topic; m_text = text; }
}

public class UIGamePad : MonoBehaviour
{
    public GameObject m_hint;
}

/// <summary>
/// Empty here, whereas the game's component flickers its light.
/// </summary>
public class LightFlicker : MonoBehaviour { }

public class LightLod : MonoBehaviour { }

public class MessageHud : MonoBehaviour
{
    public enum MessageType { TopLeft = 1, Center = 2 }

    public static MessageHud instance;
    // Every message shown, localized, newest last.
    public readonly List<string> m_messages = new List<string>();

    private void Awake() => instance = this;

    /// <summary>
    /// The message type is ignored here and every message lands in one list, whereas the game
    /// places messages on screen by type.
    /// </summary>
    public void ShowMessage(MessageType type, string text) => m_messages.Add(Localization.instance.Localize(text));
}

// Stand-in for the game's input: the host presses keys, which count as down during the next frame.
public static class ZInput
{
    private static readonly HashSet<KeyCode> s_pressed = new HashSet<KeyCode>();
    private static int s_frame = -1;

    public static void PressKey(KeyCode key)
    {
        if (s_frame != Time.frameCount + 1) s_pressed.Clear();
        s_frame = Time.frameCount + 1;
        s_pressed.Add(key);
    }

    /// <summary>
    /// The logWarning argument is ignored; only keys pressed through PressKey count, never real
    /// input.
    /// </summary>
    public static bool GetKeyDown(KeyCode key, bool logWarning = true) => Time.frameCount == s_frame && s_pressed.Contains(key);
}
