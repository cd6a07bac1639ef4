using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The definition of a match (campaign mission, challenge, event...): its mode and arena, the
/// enemies' lineup, costs and power by difficulty, the class limits for the player's lineup and
/// the combat options (skills AI, surrender, speed, replay).
/// </summary>
public class BaseMatch : ScriptableObject
{
    [Serializable]
    public class DifficultySettings
    {
        public MatchDifficulties difficulty;
        public int totalPower;
        public FENLAREXResourcesCollection[] costs = new FENLAREXResourcesCollection[0];
    }

    private static readonly string MATCH_MODE_KEY = "MATCH_MODE_";
    private static readonly string MATCH_MODE_LOGOS_FOLDER = "MatchModes/";

    /// <summary>
    /// Path of this asset under Resources, kept in the snapshots made from it.
    /// </summary>
    public string resourcesPath;
    public MatchTypes type = MatchTypes.CAMPAIGN;
    public MatchMode mode = MatchMode.DEFAULT;
    public string scene;
    public string missionNameKey;
    public CombatLevelPreset enemiesPreset;
    public CombatModeSO combatMode;
    public DifficultySettings[] difficulties = new DifficultySettings[0];
    public FighterClassRestrictionsSV[] fighterClassRestrictions = new FighterClassRestrictionsSV[0];

    /// <summary>
    /// The chest a victory gives (none when empty), and whether it comes as a multi-chest.
    /// </summary>
    public ChestReward.ChestRewardInfo winChest = new ChestReward.ChestRewardInfo();
    public string winChestPath;
    public bool multiChests;

    [Range(0, 1)]
    public float skillsAIDifficultyForPlayer = 0.5f;
    [Range(0, 1)]
    public float skillsAIDifficultyForEnemy = 0.5f;
    public bool recordReplay;
    public bool canSurrender = true;
    public bool returnMoney;
    public bool canChangeCombatSpeed = true;
    public bool useCombatFighterScales;

    public string GetName()
    {
        return this.name;
    }

    public T GetCombatModeSO<T>() where T : CombatModeSO
    {
        return this.combatMode as T;
    }

    public virtual FENLAREXResourcesCollection[] GetCosts(MatchDifficulties _difficulty)
    {
        DifficultySettings settings = this.GetDifficultySettings(_difficulty);
        return settings != null ? settings.costs : new FENLAREXResourcesCollection[0];
    }

    public virtual int GetTotalPower(MatchDifficulties _difficulty)
    {
        DifficultySettings settings = this.GetDifficultySettings(_difficulty);
        return settings != null ? settings.totalPower : 0;
    }

    /// <summary>
    /// Whether the player already beat the match at that difficulty; only matches with saved
    /// progress (campaign missions) remember it.
    /// </summary>
    public virtual bool IsAlreadyPlayed(MatchDifficulties _difficulty)
    {
        return false;
    }

    /// <summary>
    /// Saves what the match changes in the player's progress, before the combat scene is left.
    /// </summary>
    public virtual void DoSaveGameOperationsBeforeExit(MatchResult _result)
    {
    }

    /// <summary>
    /// The class limits of this match, as live copies counting the fighters placed; there is
    /// always an entry for ALL (no limit when the match sets none).
    /// </summary>
    public List<FighterClassRestrictionsSV> InitializeRestrictions()
    {
        List<FighterClassRestrictionsSV> restrictions = new List<FighterClassRestrictionsSV>();
        bool hasAll = false;
        foreach (FighterClassRestrictionsSV restriction in this.fighterClassRestrictions)
        {
            restrictions.Add(restriction.CreateLiveCopy(CombatManager.Instance));
            hasAll |= restriction.fighterType == FighterTypes.ALL;
        }
        foreach (FighterTypes type in Enum.GetValues(typeof(FighterTypes)))
        {
            if (restrictions.Find(r => r.fighterType == type) == null && (type != FighterTypes.ALL || !hasAll))
            {
                restrictions.Add(new FighterClassRestrictionsSV(type, -1).CreateLiveCopy(CombatManager.Instance));
            }
        }
        return restrictions;
    }

    /// <summary>
    /// The limit set for a class. A class the match does not limit gets no limit, or null when
    /// only the configured limits are wanted.
    /// </summary>
    public FighterClassRestrictionsSV GetFighterClassRestriction(FighterTypes _type, bool _onlyConfigured = false)
    {
        foreach (FighterClassRestrictionsSV restriction in this.fighterClassRestrictions)
        {
            if (restriction.fighterType == _type)
            {
                return restriction;
            }
        }
        return _onlyConfigured ? null : new FighterClassRestrictionsSV(_type, -1);
    }

    public static string GetLocalizedMatchMode(MatchMode _mode)
    {
        return RebornLocalization.Get(MATCH_MODE_KEY + _mode.ToString());
    }

    public static Sprite LoadMatchModeLogo(MatchMode _mode)
    {
        return Resources.Load<Sprite>(MATCH_MODE_LOGOS_FOLDER + _mode.ToString());
    }

    private DifficultySettings GetDifficultySettings(MatchDifficulties _difficulty)
    {
        foreach (DifficultySettings settings in this.difficulties)
        {
            if (settings.difficulty == _difficulty)
            {
                return settings;
            }
        }
        return this.difficulties.Length > 0 ? this.difficulties[0] : null;
    }
}
