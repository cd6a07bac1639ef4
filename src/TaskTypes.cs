/// <summary>
/// The city's timed task types. A building's construction and its level-ups are one task type that the code names
/// UPGRADE, BUILD, BUILDING, CONSTRUCT, BUILDING_BUILD or BUILDING_UPGRADE: those names are aliases of one value.
/// </summary>
public enum TaskTypes
{
    NONE,
    UPGRADE,
    BUILD = UPGRADE,
    BUILDING = UPGRADE,
    BUILDING_BUILD = UPGRADE,
    BUILDING_UPGRADE = UPGRADE,
    CONSTRUCT = UPGRADE,
    FINISH_CONSTRUCTION,
    PRODUCTION,
    HEALING,
    TRAINING,
    LEVELING_UP
}
