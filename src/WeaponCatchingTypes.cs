/// <summary>
/// Which hands of a fighter class hold weapons.
/// </summary>
public enum WeaponCatchingTypes
{
    NO_WEAPONS,
    RIGHT_ONLY,
    LEFT_ONLY,
    BOTH_HANDS
}
