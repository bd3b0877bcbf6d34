/*
 * Adds values for each set's bonus. Apply runs inside each builder that calls it and fills in
 * regen or skill values. ApplyToAll runs once per set from Plugin after all sets exist and changes
 * only Magic sets.
 */
namespace JotunnModStub;

/// <summary>
/// Per type bonus for the armor sets.
/// </summary>
internal static class TypeBuffs
{
    public static void Apply(ArmorSet set)
    {
        // A bonus with no matching case leaves the set unchanged.
        switch (set.Bonus)
        {
            case "Vitality":
                set.HealthRegen = 25f;
                break;
            case "Armored":
                set.Skill1 = Skills.SkillType.Blocking;
                set.Skill1Level = 10f;
                break;
            case "Magic":
                set.Skill1 = Skills.SkillType.ElementalMagic;
                set.Skill1Level = 10f;
                set.Skill2 = Skills.SkillType.BloodMagic;
                set.Skill2Level = 10f;
                break;
            case "Stamina":
                set.StaminaRegen = 25f;
                break;
        }
    }

    public static void ApplyToAll(ArmorSet set)
    {
        if (set.Bonus != "Magic") return;

        // The EitrRegen value is added to, so a line's base value is kept. For example, Embla's 20
        // rises by five times StationLevel.ForSet.
        set.EitrRegen += 5f * StationLevel.ForSet(set);
        // This overwrites any line trait, e.g. Rotbone's -15.
        set.AttackStamina = 0f;
    }
}
