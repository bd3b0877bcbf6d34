/*
 * Turns a comma-separated text of item:amount pairs into a dictionary.
 */
using System.Collections.Generic;

namespace JotunnModStub
{
    internal static class Utils
    {
        /// <summary>
        /// Разбирает рецепт из текста вида "Recipe_Amethyst:5,Resin:5" в словарь предмет - количество.
        /// </summary>
        public static Dictionary<string, int> ParseRecipe(string text)
        {
            Dictionary<string, int> recipe = new Dictionary<string, int>();
            if (string.IsNullOrEmpty(text))
            {
                return recipe;
            }
            string[] parts = text.Split(',');
            foreach (string part in parts)
            {
                // For example, " Resin:5" trims to "Resin:5" and splits into Resin and 5, while a
                // piece with no colon or more than one colon is skipped.
                string[] kv = part.Trim().Split(':');
                if (kv.Length == 2)
                {
                    string item = kv[0].Trim();
                    // Blank item names and amounts that are non-numeric or below 1 are dropped
                    // without any message.
                    if (item.Length > 0 && int.TryParse(kv[1].Trim(), out int amount) && amount >= 1)
                    {
                        // A repeated item keeps its last amount, so "Resin:5,Resin:2" gives Resin
                        // 2.
                        recipe[item] = amount;
                    }
                }
            }
            return recipe;
        }
    }
}
