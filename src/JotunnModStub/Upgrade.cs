/*
 * Upgrades the bench. Cost turns the configured string for a target level into requirements, and
 * CostText shows each one against the player's stock. TryUpgrade stops at MaxLevel and refuses a
 * configured cost that resolves to nothing. Unless the no-cost cheat is on, it checks every
 * requirement and then consumes them. Finally it claims the station's ZDO and writes the next
 * level there, where TableVisuals picks it up.
 */
using BepInEx.Configuration;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Managers;
using TalveBex;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace JotunnModStub
{
    // Прокачка верстака. Уровень хранится в ZDO станции; при улучшении владение ZDO забираем на себя
    internal static class Upgrade
    {
        // цена улучшения до уровня targetLevel (2–7) из конфига
        public static List<Piece.Requirement> Cost(int targetLevel)
        {
            List<Piece.Requirement> result = new List<Piece.Requirement>();
            // Returns an empty list before ObjectDB exists or outside 2..MaxLevel; an empty cost
            // makes the upgrade free.
            if (ObjectDB.instance == null || targetLevel < 2 || targetLevel > StationLevel.MaxLevel) return result;

            Recipes.AddItems(result, ValbedexUtils.ParseRecipe(ModConfig.UpgradeCost[targetLevel].Value), 1);
            return result;
        }

        // цена строками: хватает в инвентаре — белым, не хватает — красным
        public static string CostText(Player player, int targetLevel)
        {
            StringBuilder text = new StringBuilder();
            Inventory inventory = player.GetInventory();
            foreach (Piece.Requirement r in Cost(targetLevel))
            {
                string itemName = r.m_resItem.m_itemData.m_shared.m_name;
                int have = inventory.CountItems(itemName);
                // White when the stock covers the amount, red otherwise; for example, 3 held
                // against 5 needed is red.
                string color = have >= r.m_amount ? "white" : "red";
                if (text.Length > 0) text.Append('\n');
                text.Append($"<color={color}>{Translations.Get(itemName)} {r.m_amount}</color> " +
                            $"({Translations.Get("$valbedex_have")} {have})");
            }
            return text.ToString();
        }

        public static void TryUpgrade(Player player, CraftingStation station)
        {
            int current = StationLevel.Get(station);
            // A bench at MaxLevel cannot be upgraded further.
            if (current >= StationLevel.MaxLevel) return;
            int next = current + 1;

            // если рецепт в конфиге задан, но ни один предмет не распознан — не улучшаем
            string costText = ModConfig.UpgradeCost[next].Value;
            List<Piece.Requirement> cost = Cost(next);
            // An empty config still allows a free upgrade; only a non-empty recipe that resolves
            // to no items is refused.
            if (cost.Count == 0 && ValbedexUtils.ParseRecipe(costText).Count > 0)
            {
                Jotunn.Logger.LogWarning($"Цена улучшения до {next} не распознана: {costText}");
                return;
            }

            // с читом без затрат ресурсы не проверяем и не списываем
            if (!player.NoCostCheat())
            {
                Inventory inventory = player.GetInventory();
                foreach (Piece.Requirement r in cost)
                {
                    // Every requirement is checked before anything is taken, so a shortfall
                    // consumes nothing.
                    if (inventory.CountItems(r.m_resItem.m_itemData.m_shared.m_name) < r.m_amount)
                    {
                        player.Message(MessageHud.MessageType.Center,
                            Translations.Get("$valbedex_need") + ":\n" + CostText(player, next));
                        return;
                    }
                }
                player.ConsumeResources(cost.ToArray(), 1);
            }

            ZNetView nview = station.m_nview;
            // Ownership is claimed before the level is written to the ZDO.
            nview.ClaimOwnership();
            nview.GetZDO().Set(StationLevel.ZdoKey, next);
            // запоминаем станцию как известную игроку
            player.AddKnownStation(station);
            player.Message(MessageHud.MessageType.Center,
                Translations.Get("$valbedex_upgraded") + ": " + BiomeFilter.NameForLevel(next));
            Jotunn.Logger.LogInfo($"Верстак скорняка улучшен до уровня {next}");
        }
    }
}
