// Stand-in for the game Valheim (it can't be had here): pieces, stations, the network view and the item database.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Piece : MonoBehaviour
{
    public enum PieceCategory { Misc = 0, Crafting = 1, BuildingWorkbench = 2, BuildingStonecutter = 3, Furniture = 4, Feasts = 5, Food = 6, Meads = 7 }

    public string m_name = "";
    public string m_description = "";
    public PieceCategory m_category;
    public Sprite m_icon;
    public Requirement[] m_resources = new Requirement[0];
    public float m_returnResourceHeightOffset = 1f;

    // Drops every recoverable resource into the world, in stacks no bigger than the item's max stack.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DropResources()
    {
        Vector3 position = transform.position + Vector3.up * m_returnResourceHeightOffset;
        foreach (Requirement requirement in m_resources)
        {
            if (requirement.m_resItem == null || !requirement.m_recover) continue;
            int amount = requirement.m_amount;
            while (amount > 0)
            {
                ItemDrop drop = Instantiate(requirement.m_resItem.gameObject, position, Quaternion.identity).GetComponent<ItemDrop>();
                drop.SetStack(amount);
                amount -= drop.m_itemData.m_stack;
            }
        }
    }

    [Serializable]
    public class Requirement
    {
        public ItemDrop m_resItem;
        public int m_amount = 1;
        public int m_extraAmountOnlyOneIngredient;
        public int m_amountPerLevel = 1;
        public bool m_recover = true;
        public bool m_upgraderResource;

        // m_amount to craft (quality 1), m_amountPerLevel per level above.
        public int GetAmount(int qualityLevel) => qualityLevel <= 1 ? m_amount : (qualityLevel - 1) * m_amountPerLevel;
    }
}

public class PieceTable : MonoBehaviour
{
    public List<GameObject> m_pieces = new List<GameObject>();
}

public class WearNTear : MonoBehaviour
{
    public GameObject m_new;
    public GameObject m_worn;
    public GameObject m_broken;
}

public class CraftingStation : MonoBehaviour
{
    public static readonly List<CraftingStation> m_allStations = new List<CraftingStation>();

    public string m_name = "";
    public bool m_craftRequireRoof = true;
    public bool m_craftRequireFire = true;
    public bool m_showBasicRecipies;
    public ZNetView m_nview;

    private void Awake()
    {
        m_nview = GetComponent<ZNetView>();
        m_allStations.Add(this);
    }

    private void OnDestroy() => m_allStations.Remove(this);

    // No station extensions exist here, so every station works at level 1.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public int GetLevel(bool checkExtensions = true) => 1;

    // A player uses the station: the roof and fire rules decide, then the crafting panel opens.
    public bool Interact(Player player)
    {
        if (m_craftRequireRoof && !Cover.IsUnderRoof(transform.position)) { player.Message(MessageHud.MessageType.Center, "$msg_missingroof"); return false; }
        if (m_craftRequireFire && !EffectArea.IsPointInsideArea(transform.position, EffectArea.Type.Heat)) { player.Message(MessageHud.MessageType.Center, "$msg_needfire"); return false; }
        player.SetCraftingStation(this);
        InventoryGui.instance.Show();
        return true;
    }
}

// Stand-in for the game's roof check: the host says whether the world around the player is roofed.
public static class Cover
{
    public static bool s_underRoof = true;
    public static bool IsUnderRoof(Vector3 position) => s_underRoof;
}

// Stand-in for the game's fire areas: the host says whether a fire burns nearby.
public static class EffectArea
{
    public enum Type { Heat = 1, Fire = 2 }
    public static bool s_heatNearby;
    public static bool IsPointInsideArea(Vector3 point, Type type) => s_heatNearby;
}

public class ZDO
{
    private readonly Dictionary<string, int> m_ints = new Dictionary<string, int>();
    public long m_owner;

    public int GetInt(string name, int defaultValue = 0) => m_ints.TryGetValue(name, out int value) ? value : defaultValue;
    public void Set(string name, int value) => m_ints[name] = value;
}

public class ZNetView : MonoBehaviour
{
    public const long LocalPeer = 1;
    private ZDO m_zdo;

    // Only objects living in the world have a ZDO; prefabs never awake.
    private void Awake() => m_zdo = new ZDO();
    private void OnDestroy() => m_zdo = null;

    public bool IsValid() => m_zdo != null;
    public ZDO GetZDO() => m_zdo;
    public void ClaimOwnership() { if (m_zdo != null) m_zdo.m_owner = LocalPeer; }
}

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;
    public List<GameObject> m_prefabs = new List<GameObject>();

    private void Awake() => instance = this;

    public GameObject GetPrefab(string name) => m_prefabs.Find(p => p != null && p.name == name);
}

public class Recipe : ScriptableObject
{
    public ItemDrop m_item;
    public int m_amount = 1;
    public bool m_enabled = true;
    public CraftingStation m_craftingStation;
    public CraftingStation m_repairStation;
    public int m_minStationLevel = 1;
    public Piece.Requirement[] m_resources = new Piece.Requirement[0];

    [MethodImpl(MethodImplOptions.NoInlining)]
    public int GetRequiredStationLevel(int quality) => Mathf.Max(1, m_minStationLevel) + quality - 1;
}

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;
    public List<GameObject> m_items = new List<GameObject>();
    public List<Recipe> m_recipes = new List<Recipe>();
    public List<StatusEffect> m_StatusEffects = new List<StatusEffect>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake() => instance = this;

    public GameObject GetItemPrefab(string name) => m_items.Find(i => i != null && i.name == name);

    public Recipe GetRecipe(ItemDrop.ItemData item) =>
        m_recipes.Find(r => r != null && r.m_item != null && r.m_item.m_itemData.m_shared.m_name == item.m_shared.m_name);

    public StatusEffect GetStatusEffect(int nameHash) => m_StatusEffects.Find(se => se.NameHash() == nameHash);
}
