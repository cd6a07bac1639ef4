/*
 * Declares enumerations for combat, bans, buildings, clans, matches, rewards, resources, online
 * messages and fighter stats. Most members take implicit values from zero in declaration order, so
 * reordering or inserting a member renumbers every member after it. Several enums pin values
 * explicitly, and ConsumableType is a bit-flag set.
 */
using UnityEngine;

public enum AttackTypes
{
    NONE,
    NORMAL,
    BACK,
    COUNTER,
    SKILL,
    BLOCK,
    TRAP,
    WALL,
    DODGE,
    DAMAGE_CONDITION,
    HIT
}

[System.Serializable]
public enum BanReason
{
    BAN_REASON_MISBEHAVIOUR,
    BAN_REASON_INAPROPRIATE_LANGUAGE,
    BAN_REASON_HACK,
    BAN_REASON_UNDEFINED
}

[System.Serializable]
public enum BanType
{
    BAN_TYPE_TEMPORAL,
    BAN_TYPE_UNDEFINED
}

public enum BonusTypes
{
    PRODUCTION,
    BUILD_TIME,
    HEALING_TRAINING_TIME,
    FIGHTER_STATS
}

public enum BoosterType
{
    HEALING,
    TRAINING,
    XP
}


public enum BuildingCategories
{
    RESOURCES,
    GLADIATORS,
    GENERAL,
    SCULPTOR_STATUE,
    NO_CONSTRUIBLE,
    NONE
}

public enum CapturePointOwner
{
    NONE,
    MYTEAM,
    ENEMY
}

public enum CapturePointVisualModelType
{
    BASE,
    REGULAR,
    HARD,
    EPIC
}

public enum ChainedType
{
    CHAINED,
    SEASON,
    SURVIVAL,
    HORDE
}

public enum ClanRole
{
    /// <summary>
    /// None is -1, below every real role; General is pinned at 0 and ClanMaster follows at 1.
    /// </summary>
    None = -1,
    General = 0,
    ClanMaster,
}

public enum ClanTier
{
    /// <summary>
    /// TIER1 to TIER3 take 0, 1 and 2, while CANT_PLAY sits far apart at 999, so a numeric
    /// comparison sees it above all three tiers.
    /// </summary>
    TIER1 = 0,
    TIER2,
    TIER3,
    CANT_PLAY = 999
}

public enum ClanWarEventType
{
    /// <summary>
    /// None at -1 leaves 0 for ArenaStateChange; ConfigurationChange and Order follow as 1 and 2.
    /// </summary>
    None = -1,
    ArenaStateChange = 0,
    ConfigurationChange,
    Order,
}

public enum ClanWarState
{
    None = 0,
    Searching = 1,
    InWar = 2,
    /// <summary>
    /// Ended jumps to 10 and the members after it continue from there, so CalculateWarResults is 11
    /// and InPreview is 12.
    /// </summary>
    Ended = 10,
    CalculateWarResults,
    InPreview,
}

/// <summary>
/// Each member is a distinct power of two, so values combine with bitwise OR, e.g. HEALING | XP is
/// 5; no member is zero, so an empty set is plain 0.
/// </summary>
[System.Flags]
public enum ConsumableType
{
    HEALING = 1,
    TRAINING = 2,
    XP = 4,
    BOOSTER = 8
}

public enum ConversionMode
{
    None,
    Plain,
    Compressed,
    CompressedAndEncrypted
}

public enum DamageTypes
{
    /// <summary>
    /// The hex literals 0x00 to 0x09 equal what positional numbering would give, placing NONE at 9
    /// after every real damage type.
    /// </summary>
    FIRE = 0x00,
    ICE = 0x01,
    POISON = 0x02,
    BLEED = 0x03,
    STUN = 0x04,
    CRIPPLE = 0x05,
    BLIND = 0x06,
    ARMOR_BREAK = 0x07,
    LIFE_ON_HIT = 0x08,
    NONE = 0x09
}

public enum EquipableSubType
{
    NONE,
    SWORD,
    BLUNT,
    AXE
}

public enum EquipableType
{
    ONEHAND,
    SHIELD,
    TWOHANDS,
    DUAL,
    SPEAR,
    HELMET,
	UTIL1,
	UTIL2,
    SCRAP,
    NONE
}

public enum FIGHTER_PREFABS
{
    STATS,
    VISUAL,
    COMBAT,
    CITY
}

public enum FighterTypes
{
    SWORD_SHIELD,
    DUAL_WEAPON,
    SPEAR,
    TWO_HANDED,
    ALL
}

public enum GeneralBonusReason
{
    NONE,
    VIPPLAYER
}

public enum HighLightType
{
    ITEM,
    CONSUMABLE
}

public enum LogLevel
{
    /// <summary>
    /// NONE at -1 sits below DEBUG at 0, and WARN, ERROR and FATAL ascend as 1, 2 and 3, so numeric
    /// comparison orders levels by severity.
    /// </summary>
    NONE = -1,
    DEBUG,
    WARN,
    ERROR,
    FATAL
}

[System.Serializable]
public enum LoginTypeEnum
{
    None,
    Device,
    UserPass,
    GameCenter,
    GooglePlay,
    Facebook
}

public enum MatchDifficulties
{
    NORMAL,
    HARD,
    EPIC,
    NONE
}

public enum MatchMode
{
    DEFAULT,
    ROUNDS,
    ROUNDS_SURVIVAL,
    ROUNDS_HORDE,
    CHAINED,
    RANDOM
}

public enum MatchTypes
{
    CAMPAIGN,
    CHALLENGE,
    MULTIPLAYER,
    MULTIPLAYER_EVENT_CONFIG,
    PRIMUS,
    SINGLE_PLAYER_EVENT
}

public enum OnlineMessageTarget
{
    TARGET_BROADCAST,
    TARGET_GROUP,
    TARGET_INDIVIDUAL,
    TARGET_CUSTOM
}

public enum OnlineMessageType
{
    TYPE_INFO,
    TYPE_GIFT,
    TYPE_URL,
    TYPE_AUTOGIFT,
    TYPE_SEASON_END,
    TYPE_CLAN_SEASON_END,
    TYPE_CLAN_ACTION,
    TYPE_CLAN_WAR_RESULT,
    TYPE_RECOVERY_DATA
}

public enum OnlineRewardType
{
    NOSE,
    HARDCOIN,
    STATUE,
    FORGESTONE,
    EQUIPABLE,
    CONSUMABLE,
    TRANSMUTABLE,
    FIXEDEQUIPABLE,
    RANDOM
}

public enum OrnamentsCategories
{
    RESOURCES,
    GLADIATORS,
    LUCK,
    WEAPONS
}

public enum RankingCategories
{
    GLOBAL,
    LOCAL,
    FRIENDS
}

public enum Rarity
{
    /// <summary>
    /// R1 to R5 take 0 to 4, with NONE at 5 and LOCKED at 6 after them.
    /// </summary>
    R1,
    R2,
    R3,
    R4,
    R5,
    NONE,
    LOCKED
}

public enum RaritySkinConfigs
{
    RANDOM,
    FIXED,
    PREMIUM
}

public enum ResourceTypes
{
    /// <summary>
    /// Values follow declaration order from GOLD at 0 to VALENTINES_SPECIAL_TICKET at 32; a type
    /// added anywhere but the end renumbers every later one.
    /// </summary>
    GOLD,
    WOOD,
    STONE,
    IRON,
    HARD_COIN,
    XP,
    FORGESTONE,
    TOKEN_CHALLENGE_WOOD,
    TOKEN_CHALLENGE_SILVER,
    TOKEN_CHALLENGE_GOLD,
    TOKEN_MULTIPLAYER_WOOD,
    TOKEN_MULTIPLAYER_SILVER,
    TOKEN_MULTIPLAYER_GOLD,
    TICKET_MULTIPLAYER_SILVER,
    TICKET_MULTIPLAYER_GOLD,
    FORGE_TRANSMUTATION_STONE_R1,
    FORGE_TRANSMUTATION_STONE_R2,
    FORGE_TRANSMUTATION_STONE_R3,
    FORGE_TRANSMUTATION_STONE_R4,
    FORGE_TRANSMUTATION_STONE_R5,
    HALLOWEEN_REGULAR_KEY,
    HALLOWEEN_SPECIAL_KEY,
    HALLOWEEN_SPECIAL_TICKET,
    CLAN_BLUE_ORB,
    CLAN_PINK_ORB,
    CLAN_GREEN_ORB,
    CLAN_ORANGE_ORB,
    CHRISTMAS_REGULAR_KEY,
    CHRISTMAS_SPECIAL_KEY,
    CHRISTMAS_SPECIAL_TICKET,
    VALENTINES_REGULAR_KEY,
    VALENTINES_SPECIAL_KEY,
    VALENTINES_SPECIAL_TICKET
}

public enum SeasonResourcesType
{
	Ticket,
	NormalKey,
	SpecialKey
}

public enum SkillAIEvaluationTrigger
{
    Timer,
    OnAllyAttacked,
    OnEnemyPreAttack,
    OnStepStart,
    OnStepEnd
}

public enum SkillTarget
{
    MYSELF,
    ENEMY,
    FLOOR,
    SOME_ALLY,
    NONE
}

public enum Skin
{
    NONE,
    WOOD,
    RUST,
    NORMAL,
    GOLD,
    SILVER,
    BRONZE,
    DAMASCUS,
    CHEAP
}

public enum SlotType
{
    Generic,
    Head,
    LeftWeapon,
    RightWeapon,
    Utility1,
    Utility2
}

public enum SpinCharaceterAdvice
{ 

    START_PLAY,
    TRY_AGAIN,
    SPIN_AGAIN,
    SPECIAL_ROUND,
    SWIPE_TUTO,
    END_MINIGAME
}

public enum StatType
{
    ATTACK,
    DEFENSE,
    HEALTH,
    ATTACK_RANGE,
    MOVEMENT_POINTS,
    ARMOR,
    DAMAGE,
    INITIATIVE,
    ATTACK_POINTS,
    NEAR_ENEMY_MOVEMENT_COST,
    COUNTER_DAMAGE_MULTIPLIER,
    COUNTER_DAMAGE_RECEIVED_MULTIPLIER,
    ATTACK_RADIUS,
    ATTACK_DISTANCE,
    PUSH_MULTIPLIER,
    BACKSTAB_DAMAGE_MULTIPLIER,
    BACKSTAB_DAMAGE_RECEIVED_MULTIPLIER,
    BACK_DEFENSE_MULTIPLIER,
    CRITICAL_CHANCES,
    CRITICAL_DAMAGE_MULTIPLIER
}
