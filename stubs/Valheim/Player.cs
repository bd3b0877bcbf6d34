// Stand-in for the game Valheim (it can't be had here): the local player, equipment effects, food values, building.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Player : MonoBehaviour
{
    public static Player m_localPlayer;

    public class Food
    {
        public float m_health, m_stamina, m_eitr;
    }

    public float m_baseHP = 25f;
    public float m_baseStamina = 50f;
    public List<Food> m_foods = new List<Food>();
    public HashSet<string> m_knownRecipes = new HashSet<string>();
    public Dictionary<string, int> m_knownStations = new Dictionary<string, int>();
    public bool m_noPlacementCost;

    private readonly Inventory m_inventory = new Inventory();
    private readonly SEMan m_seman = new SEMan();
    private readonly HashSet<StatusEffect> m_equipmentStatusEffects = new HashSet<StatusEffect>();
    private CraftingStation m_currentStation;

    private void Awake() => m_localPlayer = this;

    private void OnDestroy()
    {
        if (m_localPlayer == this) m_localPlayer = null;
    }

    public Inventory GetInventory() => m_inventory;
    public SEMan GetSEMan() => m_seman;
    public bool NoCostCheat() => m_noPlacementCost;
    public void SetNoPlacementCost(bool value) => m_noPlacementCost = value;
    public CraftingStation GetCurrentCraftingStation() => m_currentStation;
    public void SetCraftingStation(CraftingStation station) { m_currentStation = station; if (station != null) AddKnownStation(station); }
    public void AddKnownStation(CraftingStation station) => m_knownStations[station.m_name] = station.GetLevel();

    /// <summary>
    /// The amount and icon are dropped, and only the text reaches the HUD list.
    /// </summary>
    public void Message(MessageHud.MessageType type, string msg, int amount = 0, Sprite icon = null)
    {
        if (MessageHud.instance != null) MessageHud.instance.ShowMessage(type, msg);
    }

    // Base values plus what the eaten food gives.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void GetTotalFoodValue(out float hp, out float stamina, out float eitr)
    {
        hp = m_baseHP;
        stamina = m_baseStamina;
        eitr = 0f;
        foreach (Food food in m_foods) { hp += food.m_health; stamina += food.m_stamina; eitr += food.m_eitr; }
    }

    public float GetMaxHealth() { GetTotalFoodValue(out float hp, out _, out _); return hp; }
    public float GetMaxStamina() { GetTotalFoodValue(out _, out float stamina, out _); return stamina; }
    public float GetMaxEitr() { GetTotalFoodValue(out _, out _, out float eitr); return eitr; }

    // Armour of the worn pieces plus what active effects add.
    public float GetBodyArmor()
    {
        float armor = 0f;
        foreach (ItemDrop.ItemData item in m_inventory.m_inventory)
            if (item.m_equipped) armor += item.m_shared.m_armor + item.m_shared.m_armorPerLevel * (item.m_quality - 1);
        foreach (StatusEffect se in m_seman.GetStatusEffects())
            if (se is SE_Stats stats) armor += stats.m_addArmor;
        return armor;
    }

    // One item per equipment slot (item type); the one worn before in that slot comes off.
    public bool EquipItem(ItemDrop.ItemData item)
    {
        if (!item.IsEquipable() || !m_inventory.m_inventory.Contains(item)) return false;
        foreach (ItemDrop.ItemData other in m_inventory.m_inventory)
            if (other.m_equipped && other.m_shared.m_itemType == item.m_shared.m_itemType) other.m_equipped = false;
        item.m_equipped = true;
        UpdateEquipmentStatusEffects();
        return true;
    }

    public void UnequipItem(ItemDrop.ItemData item)
    {
        item.m_equipped = false;
        UpdateEquipmentStatusEffects();
    }

    // Each worn item's equip effect, and a set effect once m_setSize worn items share its set name.
    private void UpdateEquipmentStatusEffects()
    {
        var wanted = new HashSet<StatusEffect>();
        var setCounts = new Dictionary<string, int>();
        foreach (ItemDrop.ItemData item in m_inventory.m_inventory)
        {
            if (!item.m_equipped) continue;
            if (item.m_shared.m_equipStatusEffect != null) wanted.Add(item.m_shared.m_equipStatusEffect);
            if (string.IsNullOrEmpty(item.m_shared.m_setName)) continue;
            setCounts.TryGetValue(item.m_shared.m_setName, out int count);
            setCounts[item.m_shared.m_setName] = ++count;
            if (count >= item.m_shared.m_setSize && item.m_shared.m_setStatusEffect != null)
                wanted.Add(item.m_shared.m_setStatusEffect);
        }
        foreach (StatusEffect old in m_equipmentStatusEffects)
            if (!wanted.Contains(old)) m_seman.RemoveStatusEffect(old.NameHash());
        foreach (StatusEffect se in wanted)
            if (!m_equipmentStatusEffects.Contains(se)) m_seman.AddStatusEffect(se);
        m_equipmentStatusEffects.Clear();
        m_equipmentStatusEffects.UnionWith(wanted);
    }

    // A hit with the weapon after the active effects modified it.
    public HitData Attack(ItemDrop.ItemData weapon)
    {
        var hit = new HitData { m_damage = weapon.m_shared.m_damages, m_skill = weapon.m_shared.m_skillType };
        m_seman.ModifyAttack(hit.m_skill, ref hit);
        return hit;
    }

    public bool HaveRequirements(Piece.Requirement[] resources, int qualityLevel, int itemQuality = -1, int multiplier = 1)
    {
        foreach (Piece.Requirement req in resources)
        {
            if (req.m_resItem == null) continue;
            int amount = req.GetAmount(qualityLevel) * multiplier;
            if (amount > 0 && m_inventory.CountItems(req.m_resItem.m_itemData.m_shared.m_name, itemQuality) < amount) return false;
        }
        return true;
    }

    public void ConsumeResources(Piece.Requirement[] requirements, int qualityLevel, int itemQuality = -1, int multiplier = 1)
    {
        foreach (Piece.Requirement req in requirements)
        {
            if (req.m_resItem == null) continue;
            int amount = req.GetAmount(qualityLevel) * multiplier;
            if (amount > 0) m_inventory.RemoveItem(req.m_resItem.m_itemData.m_shared.m_name, amount, itemQuality);
        }
    }

    // Builds the piece at the position, paying its resources unless the no-cost cheat is on.
    public Piece PlacePiece(Piece piece, Vector3 position)
    {
        if (!m_noPlacementCost)
        {
            if (!HaveRequirements(piece.m_resources, 1)) { Message(MessageHud.MessageType.Center, "$msg_missingrequirement"); return null; }
            ConsumeResources(piece.m_resources, 1);
        }
        return Instantiate(piece.gameObject, position, Quaternion.identity).GetComponent<Piece>();
    }

    // Tears the piece down: its resources drop, then it is gone.
    public void RemovePiece(Piece piece)
    {
        piece.DropResources();
        if (m_currentStation != null && m_currentStation.gameObject == piece.gameObject) m_currentStation = null;
        Destroy(piece.gameObject);
    }
}
