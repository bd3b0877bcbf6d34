using BepInEx.Configuration;

namespace JotunnModStub
{
    internal class Cape
    {
        /// <summary>
        /// Line and Role must be set before any derived name is read. Example: Line "A" and Role
        /// "B" give "A_B".
        /// </summary>
        public string Id { get { return Line + "_" + Role; } }
        public string Prefab { get { return "Valbedex_Cape_" + Id; } }
        public string EffectName { get { return "Valbedex_CapeEffect_" + Id; } }
        public string ItemName { get { return "$valbedex_cape_" + Line.ToLower() + ": $valbedex_role_" + Role.ToLower(); } }
        // иконка из папки IconFolder или из корня бандла
        public string IconName { get { return string.IsNullOrEmpty(IconFolder) ? "Cape_" + Id : IconFolder + "/Cape_" + Id; } }
        public string Line;
        public string Role;
        public string Vanilla;
        public string IconFolder;   // папка в бандле, пусто — стандартная
        public float Damage;  // прибавка к урону роли в процентах
        public float Extra;   // вторая характеристика роли
        public float MaxEitr;
        public float ItemEitrRegen;
        public bool FireInsteadOfFrost;
        public string ExtraResources; // сырьё сверх основного рецепта
        public ConfigEntry<float> CfgDamage;
        public ConfigEntry<float> CfgExtra;
        public ConfigEntry<float> CfgMaxEitr;
        public ConfigEntry<string> CfgResources;
        public ConfigEntry<string> CfgRecipe;

        public SE_Stats Effect;
        public string VanillaTooltip;
    }
}
