/*
 * Three damage groups with implicit values: Melee 0, Ranged 1, Magic 2.
 */
namespace TalveBex;

internal enum DamageGroup
{
    Melee,
    Ranged,
    Magic,
}
