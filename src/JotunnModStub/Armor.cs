/*
 * Builds each armor set in Plugin.Sets: one SE_Stats set effect, plus three items cloned from
 * vanilla pieces. The items are tied to the effect through a shared set name and registered with
 * Jotunn along with their recipes. AddEffect fills the effect once. The values that come from live
 * config entries are kept in ApplyConfigValues, so RefreshEffects can rewrite them later on both
 * the stored effect and any matching effect active on the local player. AddEffect writes the set's
 * Effect and EffectHash, and AddPart and RefreshEffects read them, so the effect must exist before
 * the parts and before any refresh.
 */
using BepInEx.Configuration;
using HarmonyLib;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Managers;
using TalveBex;
using UnityEngine;

namespace JotunnModStub
{
    internal static class Armor
    {
        // Создаём все новые вещи.
        public static void AddAll()
        {
            // AddEffect must run before the three AddPart calls, because AddPart copies set.Effect
            // into each item's m_setStatusEffect. In the other order the items would carry no set
            // effect.
            foreach (ArmorSet set in Plugin.Sets)
            {
                AddEffect(set);
                AddPart(set, set.HelmetPrefab, set.VanillaHelmet, set.ItemName("helmet"), set.CfgHelmet, set.IconName("Helmet"));
                AddPart(set, set.ChestPrefab,  set.VanillaChest,  set.ItemName("chest"),  set.CfgChest,  set.IconName("Chest"));
                AddPart(set, set.LegsPrefab,   set.VanillaLegs,   set.ItemName("legs"),   set.CfgLegs,   set.IconName("Legs"));
            }
        }

        // Перечитать значения эффектов — когда поменяли конфиг вживую.
        public static void RefreshEffects()
        {
            foreach (ArmorSet set in Plugin.Sets)
                if (set.Effect != null) ApplyConfigValues(set.Effect, set);

            // активные эффекты локального игрока тоже обновляем
            if (Player.m_localPlayer == null) return;
            foreach (StatusEffect active in Player.m_localPlayer.GetSEMan().GetStatusEffects())
            {
                if (active is not SE_Stats stats) continue;
                // Active effects are matched by the name hash cached in EffectHash when the effect
                // was built. Sets whose Effect is still null are skipped.
                ArmorSet set = Plugin.Sets.Find(s => s.Effect != null && s.EffectHash == active.NameHash());
                if (set != null) ApplyConfigValues(stats, set);
            }
        }

        // значения, которые зависят от конфига, — отдельно, чтобы их можно было менять на лету
        private static void ApplyConfigValues(SE_Stats effect, ArmorSet set)
        {
            effect.m_tooltip = BuildTooltip(set);

            // Only an "Armored" set writes its bonus into the effect as flat armor. Every other
            // bonus sets it back to 0, so switching the bonus type on refresh leaves no armor
            // behind.
            effect.m_addArmor = set.Bonus == "Armored" ? set.CfgBonus.Value : 0;

            // у «Выносливости» скорость из конфига идёт в расход выносливости при беге
            float speed = set.CfgSpeed?.Value / 100f ?? 0f;
            // Both values are percents turned into fractions. For a "Stamina" set with CfgSpeed 10
            // and RunStamina -20, the run drain becomes 0.1 + -0.2 = -0.1 and speed is not
            // written. For any other set, speed becomes 0.1 and drain -0.2. A missing CfgSpeed
            // counts as 0.
            float stamina = set.RunStamina / 100f;
            if (set.Bonus == "Stamina") effect.m_runStaminaDrainModifier = speed + stamina;
            else { effect.m_speedModifier = speed; effect.m_runStaminaDrainModifier = stamina; }
        }

        #region effect building

        private static void AddEffect(ArmorSet set)
        {
            var effect = ScriptableObject.CreateInstance<SE_Stats>();
            effect.name = set.EffectName;
            effect.m_name = set.EffectDisplayName;

            ApplyConfigValues(effect, set);
            // Regen percents become multipliers around 1: HealthRegen 25 gives 1.25, and -10 gives
            // 0.9. At 0 the field is left as created.
            if (set.HealthRegen != 0) effect.m_healthRegenMultiplier = 1 + set.HealthRegen / 100f;
            if (set.StaminaRegen != 0) effect.m_staminaRegenMultiplier = 1 + set.StaminaRegen / 100f;

            effect.m_addMaxCarryWeight = set.CarryWeight;

            // расход выносливости на прыжок, блок, скрытность, атаку и уклонение — в процентах
            effect.m_jumpStaminaUseModifier = set.JumpStamina / 100f;
            effect.m_blockStaminaUseModifier = set.BlockStamina / 100f;
            effect.m_sneakStaminaUseModifier = set.SneakStamina / 100f;
            effect.m_attackStaminaUseModifier = set.AttackStamina / 100f;
            effect.m_dodgeStaminaUseModifier = set.DodgeStamina / 100f;

            if (set.EitrRegen != 0) effect.m_eitrRegenMultiplier = 1 + set.EitrRegen / 100f;

            // The second skill is read only when the first one is set.
            if (set.Skill1 != null)
            {
                effect.m_skillLevel = set.Skill1.Value;
                effect.m_skillLevelModifier = set.Skill1Level;
                if (set.Skill2 != null)
                {
                    effect.m_skillLevel2 = set.Skill2.Value;
                    effect.m_skillLevelModifier2 = set.Skill2Level;
                }
            }

            // урон атак одного навыка в процентах
            if (set.WeaponSkill != null)
            {
                effect.m_modifyAttackSkill = set.WeaponSkill.Value;
                // WeaponDamage 20 gives a multiplier of 1.2 for attacks of WeaponSkill.
                effect.m_damageModifier = 1 + set.WeaponDamage / 100f;
            }

            // сопротивление одному типу урона
            if (set.ResistType != null)
            {
                effect.m_mods.Add(new HitData.DamageModPair { m_type = set.ResistType.Value, m_modifier = HitData.DamageModifier.Resistant });
            }

            set.Effect = effect;
            // The hash is kept so RefreshEffects can recognise this effect among the player's
            // active ones.
            set.EffectHash = effect.NameHash();
            ItemManager.Instance.AddStatusEffect(new CustomStatusEffect(effect, false));
        }

        // Описание бонусов комплекта
        private static string BuildTooltip(ArmorSet set)
        {
            float bonus = set.CfgBonus.Value;

            // An unknown Bonus yields an empty tooltip and returns at once, without the speed or
            // damage lines.
            string tooltip = set.Bonus switch
            {
                "Vitality" => string.Format("+{0:0} $valbedex_bonus_health", bonus),
                "Armored" => string.Format("+{0:0} $valbedex_bonus_armor", bonus),
                "Magic" => string.Format("+{0:0} $valbedex_bonus_eitr", bonus),
                "Stamina" => string.Format("+{0:0} $valbedex_bonus_stamina", bonus),
                _ => ""
            };
            if (tooltip == "") return tooltip;

            if (set.CfgSpeed != null && set.CfgSpeed.Value != 0)
            {
                float value = set.CfgSpeed.Value;
                // The "+0;-0" format prints a sign either way: 10 becomes "+10" and -5 becomes
                // "-5". On a "Stamina" set the speed value is labelled as run stamina, matching
                // how ApplyConfigValues uses it.
                tooltip += set.Bonus == "Stamina"
                    ? string.Format("\n{0:+0;-0}% $valbedex_bonus_run_stamina", value)
                    : string.Format("\n{0:+0;-0}% $valbedex_bonus_speed", value);
            }

            if (set.WeaponSkill != null && set.WeaponDamage != 0)
                tooltip += string.Format("\n{0:+0;-0}% $valbedex_bonus_damage: $skill_{1}", set.WeaponDamage, set.WeaponSkill.Value.ToString().ToLower());

            return tooltip;
        }

        // регенерация эитра у магических вещей по уровню станции
        private static float MagicItemEitrRegen(int biomeLevel)
        {
            // Levels 1–2 give 0.02, 3–4 give 0.04, 5–6 give 0.06, and 7 or more give 0.08. Zero or
            // negative levels fall into the first band.
            if (biomeLevel <= 2) return 0.02f;
            if (biomeLevel <= 4) return 0.04f;
            if (biomeLevel <= 6) return 0.06f;
            return 0.08f;
        }

        // Одна вещь комплекта.
        private static void AddPart(ArmorSet set, string prefabName, string vanillaPrefab, string displayName,
                                    ConfigEntry<string> recipeFromConfig, string iconName)
        {
            // The item is a clone of vanillaPrefab under prefabName, so every field not
            // overwritten below keeps the vanilla value.
            var item = new CustomItem(prefabName, vanillaPrefab);

            item.ItemDrop.m_itemData.m_shared.m_name        = displayName;
            item.ItemDrop.m_itemData.m_shared.m_description = set.ItemDescription;

            Sprite icon = Icons.Get(iconName);
            // When the icon fails to load, the vanilla icon stays.
            if (icon != null) item.ItemDrop.m_itemData.m_shared.m_icons = new[] { icon };

            // магические вещи получают регенерацию эитра не ниже, чем по уровню станции
            if (set.Bonus == "Magic")
            {
                // The station floor only raises the vanilla modifier; a higher vanilla value is
                // kept.
                if (item.ItemDrop.m_itemData.m_shared.m_eitrRegenModifier < MagicItemEitrRegen(StationLevel.ForSet(set)))
                    item.ItemDrop.m_itemData.m_shared.m_eitrRegenModifier = MagicItemEitrRegen(StationLevel.ForSet(set));
            }

            // полный комплект из 3 вещей включает общий эффект
            item.ItemDrop.m_itemData.m_shared.m_setName = set.SetName;
            item.ItemDrop.m_itemData.m_shared.m_setSize = 3;
            item.ItemDrop.m_itemData.m_shared.m_setStatusEffect = set.Effect;

            if (!ItemManager.Instance.AddItem(item))
            {
                Jotunn.Logger.LogError("Не удалось добавить " + prefabName);
                return;
            }

            // The recipe is registered only for items Jotunn accepted; a rejected item gets
            // neither.
            Recipes.Add(set, prefabName, vanillaPrefab, recipeFromConfig);
        }

        #endregion
    }
}
