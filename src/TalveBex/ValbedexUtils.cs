/*
 * Parses recipe strings from the config into a map of prefab names to amounts.
 */
using System.Collections.Generic;

namespace TalveBex
{
    internal static class ValbedexUtils
    {
        // "Resin:8, Wood:16" → { "Resin": 8, "Wood": 16 }
        public static Dictionary<string, int> ParseRecipe(string text)
        {
            var result = new Dictionary<string, int>();
            if (string.IsNullOrEmpty(text)) return result;

            foreach (string pair in text.Split(','))
            {
                string[] part = pair.Trim().Split(':');
                // Malformed pairs, empty names, non-numbers and amounts below 1 are skipped
                // silently.
                if (part.Length != 2) continue;

                string item = part[0].Trim();
                if (item.Length == 0) continue;

                if (!int.TryParse(part[1].Trim(), out int amount) || amount < 1) continue;

                // A repeated name keeps the last amount: "Wood:2, Wood:5" gives Wood 5.
                result[item] = amount;
            }

            return result;
        }

    }
}
