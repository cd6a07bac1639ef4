/// <summary>
/// Buildings the city looks up by kind (CityManager.FindBuilding).
/// </summary>
public enum UniqueBuildingTypes
{
    HQ,
    INFIRMARY,
    ARMORY,
    SWORD_SHIELD_TRAINING,
    DUAL_WEAPON_TRAINING,
    TWO_HANDED_TRAINING,
    SPEAR_TRAINING,
    GLADIATOR_RESIDENCE,
    FORGE,
    MERCHANT,
    STOREHOUSE,
    CLAN,
    SCULPTOR
}
