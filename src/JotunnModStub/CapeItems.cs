/*
 * Creates the capes in Plugin.Capes as clones of vanilla capes, each with its own role effect, and
 * registers the item, the effect and a recipe with Jotunn. The effect starts as a copy of the
 * vanilla cape's SE_Stats when there is one, so vanilla bonuses survive. ApplyValues then layers
 * the role's config values on top. Each Cape keeps its effect object and the vanilla tooltip, and
 * RefreshEffects relies on both to reapply values after a config change without stacking tooltip
 * lines.
 */
using System.Collections.Generic;
using HarmonyLib;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Managers;
using TalveBex;
using UnityEngine;

namespace JotunnModStub
{
    // Плащи: копии ванильных со своим эффектом по роли
    internal static class CapeItems
    {
        public static void AddAll()
        {
            foreach (Cape cape in Plugin.Capes) Add(cape);
        }

        private static void Add(Cape cape)
        {
            CustomItem item = new CustomItem(cape.Prefab, cape.Vanilla);
            ItemDrop.ItemData.SharedData shared = item.ItemDrop.m_itemData.m_shared;

            shared.m_name = cape.ItemName;
            shared.m_description = "$valbedex_cape_desc";

            Sprite icon = Icons.Get(cape.IconName);
            if (icon != null) shared.m_icons = new[] { icon };

            // регенерация эитра у предмета — не меньше заданной
            if (cape.ItemEitrRegen > shared.m_eitrRegenModifier) shared.m_eitrRegenModifier = cape.ItemEitrRegen;

            // модификаторы урона морозом становятся модификаторами урона огнём
            if (cape.FireInsteadOfFrost)
            {
                // The modifier list is rebuilt into a new list, with each pair copied into a local
                // before its type is changed. Pairs of other types keep their order and values.
                var damages = new List<HitData.DamageModPair>();
                foreach (var pair in shared.m_damageModifiers)
                {
                    HitData.DamageModPair p = pair;
                    if (p.m_type == HitData.DamageType.Frost) p.m_type = HitData.DamageType.Fire;
                    damages.Add(p);
                }
                shared.m_damageModifiers = damages;
            }

            // эффект ванильного плаща копируется, если он SE_Stats, иначе создаётся новый
            SE_Stats effect;
            if (shared.m_equipStatusEffect is SE_Stats vanilla)
            {
                // Object.Instantiate makes a separate copy, so the vanilla cape's own effect is
                // not changed by what follows.
                effect = Object.Instantiate(vanilla);
            }
            else
            {
                if (shared.m_equipStatusEffect != null)
                    Jotunn.Logger.LogWarning("У " + cape.Vanilla + " эффект не SE_Stats — ванильный эффект не сохранится");
                effect = ScriptableObject.CreateInstance<SE_Stats>();
            }

            effect.name = cape.EffectName;
            effect.m_name = "$valbedex_role_" + cape.Role.ToLower();
            if (icon != null) effect.m_icon = icon;

            cape.Effect = effect;   // тот же объект — дальше только дополнение его полей
            // The tooltip is captured before ApplyValues appends to it. ApplyValues always starts
            // from this saved text, so repeated calls replace the bonus lines instead of adding
            // them again.
            cape.VanillaTooltip = effect.m_tooltip;
            ApplyValues(effect, cape);

            ItemManager.Instance.AddStatusEffect(new CustomStatusEffect(effect, false));
            // The equip effect is pointed at the registered copy before the item itself is added.
            shared.m_equipStatusEffect = effect;

            if (!ItemManager.Instance.AddItem(item)) { Jotunn.Logger.LogError("Не удалось добавить " + cape.Prefab); return; }
            // The station level is derived from the cape's icon folder, and the recipe is added
            // only if the item was accepted.
            Recipes.Add(StationLevel.ForFolder(cape.IconFolder), cape.CfgResources, cape.Prefab, cape.Vanilla, cape.CfgRecipe);
        }

        // Проценты по группам — у эффекта (DamageGroups), остальное — в полях самого эффекта
        private static void ApplyValues(SE_Stats effect, Cape cape)
        {
            float damage = cape.CfgDamage.Value;
            float extra = cape.CfgExtra.Value;
            // Warrior maps to melee, Hunter to ranged, and any other role, including an unknown
            // one, to magic.
            var group = cape.Role == "Warrior" ? DamageGroup.Melee
                      : cape.Role == "Hunter"  ? DamageGroup.Ranged
                      : DamageGroup.Magic;

            // The damage percent is stored outside the effect, keyed by the effect's name hash,
            // and applied by the ModifyAttack patch. A value of 0 removes the entry.
            DamageGroups.Set(effect, group, damage);

            switch (cape.Role)
            {
                // For a Warrior, extra 20 gives a stagger modifier of -0.2. For any role that is
                // neither Warrior nor Hunter, extra 30 gives an eitr regen multiplier of 1.3.
                case "Warrior": effect.m_staggerModifier = -extra / 100f; break;
                case "Hunter": SetSkill(effect, Skills.SkillType.Sneak, extra); break;
                default: effect.m_eitrRegenMultiplier = 1f + extra / 100f; break;
            }

            // Example: damage 15 on a Hunter cape reads "+15% $valbedex_bonus_dmg_ranged". The
            // max-eitr line is appended only when that config exists and is not 0.
            string damageLine = string.Format("+{0:0}% $valbedex_bonus_dmg_{1}", damage, group.ToString().ToLower());
            if (cape.CfgMaxEitr != null && cape.CfgMaxEitr.Value != 0f)
                damageLine += string.Format("\n+{0:0} $valbedex_bonus_eitr", cape.CfgMaxEitr.Value);

            // ванильное описание эффекта сохраняется, строка бонусов добавляется к нему
            effect.m_tooltip = string.IsNullOrEmpty(cape.VanillaTooltip)
                ? damageLine
                : cape.VanillaTooltip + "\n" + damageLine;
        }

        // Навык ставится в первый слот, если он свободен или занят тем же навыком, иначе во второй
        private static void SetSkill(SE_Stats effect, Skills.SkillType skill, float level)
        {
            // A value of 0 counts as an empty first slot. The copied vanilla effect may already
            // boost another skill; Sneak then goes to the second slot and overwrites whatever was
            // there.
            if (effect.m_skillLevel == 0 || effect.m_skillLevel == skill)
            {
                effect.m_skillLevel = skill;
                effect.m_skillLevelModifier = level;
            }
            else
            {
                effect.m_skillLevel2 = skill;
                effect.m_skillLevelModifier2 = level;
            }
        }

        // Значения уже в объекте эффекта — меняем только их, а не создаём эффект заново
        public static void RefreshEffects()
        {
            foreach (Cape cape in Plugin.Capes)
                if (cape.Effect != null) ApplyValues(cape.Effect, cape);

            // и на активные эффекты локального игрока
            if (Player.m_localPlayer == null) return;
            foreach (StatusEffect active in Player.m_localPlayer.GetSEMan().GetStatusEffects())
            {
                if (active is not SE_Stats stats) continue;
                // Unlike the armor sets, no hash is cached here; it is computed from the stored
                // effect on each lookup.
                Cape cape = Plugin.Capes.Find(c => c.Effect != null && c.Effect.NameHash() == active.NameHash());
                if (cape != null) ApplyValues(stats, cape);
            }
        }
    }
}
