/// <summary>
/// What a fighter unlocks on the way up: skill slots, armor stages, rank-ups, the helmet,
/// utility slots and the aura.
/// </summary>
public enum UnlockTypes
{
    ActiveSkill1,
    ActiveSkill2,
    PassiveSkill1,
    PassiveSkill2,
    PassiveSkill3,
    ArmorPart,
    RankUp,
    Helmet,
    Utility,
    UtilSlot,
    Aura
}
