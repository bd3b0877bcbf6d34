using BepInEx.Configuration;

namespace JotunnModStub
{
    // Описание одного комплекта. Из каждого шаблона клонируется шлем, нагрудник и набедренник
    // с одинаковым эффектом — всего комплектов столько же, сколько есть описаний.
    internal class ArmorSet
    {
        public string Id;            // основа имён префабов: "Valbedex_Helmet_" + Id и т.п.
        public string Bonus;         // тип бонуса: из него ключи названий и имена иконок
        public string IconFolder = ""; // папка иконки внутри бандла; пусто — корень
        public string IconPrefix = "";   // приставка к имени иконки; пусто — без неё
        public string VanillaHelmet; // обычные вещи, с которых клонируем комплект
        public string VanillaChest;
        public string VanillaLegs;

        // название и описание в игре — ключи перевода
        public string ItemName(string part) { return "$valbedex_" + LineKey + "_" + part + ": $valbedex_type_" + TypeKey; }
        public string EffectDisplayName { get { return "$valbedex_set_" + TypeKey; } }
        public string ItemDescription { get { return "$valbedex_part_of_set $valbedex_type_" + TypeKey + "."; } }

        // иконка: [папка/][приставка_]Bonus_part
        public string IconName(string part)
        {
            // Example: folder "icons", prefix "p", Bonus "Speed", part "Chest" give
            // "icons/p_Speed_Chest".
            string name = string.IsNullOrEmpty(IconPrefix) ? Bonus + "_" + part : IconPrefix + "_" + Bonus + "_" + part;
            return string.IsNullOrEmpty(IconFolder) ? name : IconFolder + "/" + name;
        }

        public ConfigEntry<float> CfgBonus;   // величина бонуса комплекта
        public ConfigEntry<float> CfgSpeed;   // скорость в процентах; у «Выносливости» — расход при беге
        public ConfigEntry<string> CfgExtra;  // ресурсы сверх ванильного рецепта
        public ConfigEntry<string> CfgHelmet; // свой рецепт: "Предмет:кол-во, ..."
        public ConfigEntry<string> CfgChest;
        public ConfigEntry<string> CfgLegs;

        public float HealthRegen;
        public float StaminaRegen;
        public float CarryWeight;
        public float JumpStamina;
        public float BlockStamina;
        public float SneakStamina;
        public float AttackStamina;
        public float DodgeStamina;
        public float RunStamina;
        public float EitrRegen;
        /// <summary>
        /// null means the set gives no bonus to that skill.
        /// </summary>
        public Skills.SkillType? Skill1;
        public float Skill1Level;
        public Skills.SkillType? Skill2;
        public float Skill2Level;
        public Skills.SkillType? WeaponSkill;
        public float WeaponDamage;   // прибавка к урону оружия навыка WeaponSkill
        /// <summary>
        /// null means no resistance.
        /// </summary>
        public HitData.DamageType? ResistType;

        public string HelmetPrefab { get { return "Valbedex_Helmet_" + Id; } }
        public string ChestPrefab { get { return "Valbedex_Chest_" + Id; } }
        public string LegsPrefab { get { return "Valbedex_Legs_" + Id; } }
        public string SetName { get { return "Valbedex_Set_" + Id; } }
        /// <summary>
        /// The text before the first underscore, in lower case. Example: "A_B" gives "a". An Id
        /// with no underscore gives "leather".
        /// </summary>
        public string LineKey { get { return Id.Contains("_") ? Id.Substring(0, Id.IndexOf('_')).ToLower() : "leather"; } }
        public string TypeKey { get { return Bonus.ToLower(); } }

        // эффект комплекта, его имя и хэш
        public string EffectName;
        public int EffectHash;
        public SE_Stats Effect;
    }
}
