/*
 * A cheat console command. It adds to the local player's known recipes the item name of every
 * recipe whose result prefab name starts with "Valbedex_", and reports how many were new.
 */
using System;
using Jotunn.Entities;
using TalveBex;

namespace JotunnModStub
{
    // Открывает игроку все рецепты мода (префабы с именем Valbedex_...). Игровая команда valbedex_unlock
    internal class UnlockCommand : ConsoleCommand
    {
        public override string Name => "valbedex_unlock";
        public override string Help => "Unlock all GarmeRo recipes for this character";
        public override bool IsCheat => true;

        public override void Run(string[] args)
        {
            Player player = Player.m_localPlayer;
            if (player == null || ObjectDB.instance == null)
            {
                Console.instance?.Print("valbedex_unlock: no player or ObjectDB");
                return;
            }

            int count = 0;
            foreach (Recipe recipe in ObjectDB.instance.m_recipes)
            {
                // Skips null recipes and those with no result item.
                if (recipe == null || recipe.m_item == null) continue;
                if (!recipe.m_item.gameObject.name.StartsWith("Valbedex_")) continue;
                // The add fails for names already known, so count holds only newly unlocked
                // recipes.
                if (player.m_knownRecipes.Add(recipe.m_item.m_itemData.m_shared.m_name)) count++;
            }

            Console.instance?.Print("valbedex_unlock: recipes unlocked: " + count);
            Jotunn.Logger.LogInfo("valbedex_unlock: открыто рецептов: " + count);
        }
    }
}
