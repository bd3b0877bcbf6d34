// Stand-in for the Jotunn library (it can't be had here): the configs that describe recipes and pieces by name.
using System.Collections.Generic;

namespace Jotunn.Configs
{
    public class RequirementConfig
    {
        public string Item;
        public int Amount = 1;
        public int AmountPerLevel;
        public bool Recover = true;
    }

    public class RecipeConfig
    {
        public string Name;
        public string Item;
        public int Amount = 1;
        public bool Enabled = true;
        public string CraftingStation;
        public int MinStationLevel;
        /// <summary>
        /// Requirements is a List in this stub; in Jotunn it is a RequirementConfig array.
        /// </summary>
        public List<RequirementConfig> Requirements = new List<RequirementConfig>();

        public void AddRequirement(string item, int amount, int amountPerLevel = 0) =>
            Requirements.Add(new RequirementConfig { Item = item, Amount = amount, AmountPerLevel = amountPerLevel });
    }

    public class PieceConfig
    {
        public string Name;
        public string Description;
        public string PieceTable;
        public string Category;
        public List<RequirementConfig> Requirements = new List<RequirementConfig>();

        public void AddRequirement(string item, int amount, bool recover) =>
            Requirements.Add(new RequirementConfig { Item = item, Amount = amount, Recover = recover });
    }
}
