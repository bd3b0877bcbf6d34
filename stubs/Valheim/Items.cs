// Stand-in for the game Valheim (it can't be had here): items, their shared data and the inventory.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ItemDrop : MonoBehaviour
{
    // Item drops lying in the world (prefabs are inactive, so they never join).
    public static readonly List<ItemDrop> s_instances = new List<ItemDrop>();

    public ItemData m_itemData = new ItemData();

    private void Awake()
    {
        s_instances.Add(this);
        if (m_itemData.m_dropPrefab == null && ObjectDB.instance != null)
            m_itemData.m_dropPrefab = ObjectDB.instance.GetItemPrefab(Utils.GetPrefabName(gameObject));
    }

    private void OnDestroy() => s_instances.Remove(this);

    public void SetStack(int stack) => m_itemData.m_stack = Mathf.Clamp(stack, 1, Mathf.Max(1, m_itemData.m_shared.m_maxStackSize));

    // A fresh drop takes the world level it was made in.
    public static void OnCreateNew(ItemDrop item, bool fromPickup = false) => item.m_itemData.m_worldLevel = Game.m_worldLevel;

    [Serializable]
    public class ItemData
    {
        public enum ItemType
        {
            None = 0, Material = 1, Consumable = 2, OneHandedWeapon = 3, Bow = 4, Shield = 5, Helmet = 6, Chest = 7,
            Ammo = 9, Customization = 10, Legs = 11, Hands = 12, Trophy = 13, TwoHandedWeapon = 14, Torch = 15,
            Misc = 16, Shoulder = 17, Utility = 18, Tool = 19,
        }

        public int m_stack = 1;
        public int m_quality = 1;
        public int m_worldLevel;
        public bool m_equipped;
        public SharedData m_shared = new SharedData();
        [NonSerialized] public GameObject m_dropPrefab;

        // Items in an inventory share their SharedData with the prefab, as in the game.
        public ItemData Clone() => (ItemData)MemberwiseClone();

        public bool IsEquipable() => m_shared.m_itemType switch
        {
            ItemType.Helmet or ItemType.Chest or ItemType.Legs or ItemType.Shoulder or ItemType.Utility
                or ItemType.OneHandedWeapon or ItemType.TwoHandedWeapon or ItemType.Bow or ItemType.Shield or ItemType.Tool => true,
            _ => false,
        };

        [Serializable]
        public class SharedData
        {
            public string m_name = "";
            public string m_description = "";
            public ItemType m_itemType = ItemType.Misc;
            public Sprite[] m_icons = new Sprite[0];
            public int m_maxStackSize = 1;
            public int m_maxQuality = 1;
            public float m_armor;
            public float m_armorPerLevel;
            public bool m_canBeReparied = true;
            public float m_eitrRegenModifier;
            public List<HitData.DamageModPair> m_damageModifiers = new List<HitData.DamageModPair>();
            public StatusEffect m_equipStatusEffect;
            public string m_setName = "";
            public int m_setSize;
            public StatusEffect m_setStatusEffect;
            public Skills.SkillType m_skillType;
            public HitData.DamageTypes m_damages;
            public PieceTable m_buildPieces;
        }
    }
}

public class Inventory
{
    public List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();

    // Stacks onto a matching unequipped stack first, the rest as new items of quality 1.
    public ItemDrop.ItemData AddItem(GameObject prefab, int amount)
    {
        ItemDrop drop = prefab.GetComponent<ItemDrop>();
        ItemDrop.ItemData last = null;
        foreach (ItemDrop.ItemData item in m_inventory)
        {
            if (amount <= 0) break;
            if (item.m_shared != drop.m_itemData.m_shared || item.m_equipped || item.m_quality != 1) continue;
            int add = Mathf.Min(amount, item.m_shared.m_maxStackSize - item.m_stack);
            if (add <= 0) continue;
            item.m_stack += add;
            amount -= add;
            last = item;
        }
        while (amount > 0)
        {
            last = drop.m_itemData.Clone();
            last.m_stack = Mathf.Min(amount, Mathf.Max(1, last.m_shared.m_maxStackSize));
            last.m_quality = 1;
            last.m_equipped = false;
            last.m_worldLevel = Game.m_worldLevel;
            last.m_dropPrefab = prefab;
            amount -= last.m_stack;
            m_inventory.Add(last);
        }
        Changed();
        return last;
    }

    // Counts every item of that name, worn ones included, in list order.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public int CountItems(string name, int quality = -1, bool matchWorldLevel = true)
    {
        int count = 0;
        foreach (ItemDrop.ItemData item in m_inventory)
            if (Matches(item, name, quality, matchWorldLevel)) count += item.m_stack;
        return count;
    }

    // Takes items of that name in list order, worn ones included.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RemoveItem(string name, int amount, int itemQuality = -1, bool worldLevelBased = true)
    {
        foreach (ItemDrop.ItemData item in m_inventory.ToArray())
        {
            if (amount <= 0) break;
            if (!Matches(item, name, itemQuality, worldLevelBased)) continue;
            int take = Mathf.Min(item.m_stack, amount);
            item.m_stack -= take;
            amount -= take;
            if (item.m_stack <= 0) m_inventory.Remove(item);
        }
        Changed();
    }

    private static bool Matches(ItemDrop.ItemData item, string name, int quality, bool matchWorldLevel) =>
        item.m_shared.m_name == name && (quality < 0 || item.m_quality == quality)
        && (!matchWorldLevel || item.m_worldLevel >= Game.m_worldLevel);

    // Nothing here redraws the inventory, so a change needs no more.
    public void Changed(bool sort = false, bool updateWeight = false) { }
}

public static class Utils
{
    // The prefab name of an instance: the object's name without "(Clone)".
    public static string GetPrefabName(GameObject gameObject)
    {
        string name = gameObject.name;
        int clone = name.IndexOf("(Clone)", StringComparison.Ordinal);
        return clone >= 0 ? name.Substring(0, clone) : name;
    }
}
