using System;
using UnityEngine;

/// <summary>
/// The combats of a single-player event: a list of stages played one after another. A stage may
/// need a minimum HQ level (the one recorded when the player joined). Once configured, each stage
/// has the match it is played with.
/// </summary>
[Serializable]
public class SerializableChainedMatch
{
    /// <summary>
    /// One enemy of a stage combat: what it takes from the combat's preset or overrides.
    /// </summary>
    [Serializable]
    public class StageFighter
    {
        public bool useThisAndNotFromPreset;
        public bool overrideFighterPreset;
        public string fighterPreset;
        public bool overrideName;
        public string nameOverride;
        public bool overrideFighterType;
        public FighterTypes fighterTypeOverride;
        public bool overrideIsABoss;
        public bool isBoss;
        public bool overrideScale;
        public float scaleOverride = 1f;
    }

    /// <summary>
    /// One combat (one round) of a stage: the enemies' preset (a Resources path) and its fighters.
    /// </summary>
    [Serializable]
    public class StageCombat
    {
        public string combatPreset;
        public StageFighter[] stageFighters = new StageFighter[0];
    }

    [Serializable]
    public class Stage
    {
        public MatchMode matchMode;
        public MatchDifficulties difficulty;
        public bool useDifficultyBalance;
        public string scene;
        public string trapPreset;
        public bool isCheckpoint;
        public int minHqLevel;
        public StageCombat[] combats = new StageCombat[0];
        public bool hasSpecialReward;
        public ChestReward.ChestRewardInfo specialReward;
        public string[] customLootTables;
        public FENLAREXResourcesCollection[] extraFixedRewards;
        public FighterClassRestrictionsSV[] fighterClassRestrictions = new FighterClassRestrictionsSV[0];
        public string stageSkinConfigColorOverride;

        /// <summary>
        /// The first stage is always played; the others need their HQ level.
        /// </summary>
        public bool StageCanBePlayed(int _stageIndex, int _hqLevel)
        {
            return _stageIndex == 0 || _hqLevel >= this.minHqLevel;
        }

        /// <summary>
        /// Each combat of the stage is a round.
        /// </summary>
        public int GetRoundsCount(bool _byHqLevel, int _hqLevel)
        {
            return this.combats != null ? Mathf.Max(1, this.combats.Length) : 1;
        }
    }

    /// <summary>
    /// The match a configured stage is played with. Winning it records the stage in the player's
    /// event progress.
    /// </summary>
    public class StageMatch : BaseMatch
    {
        public override void DoSaveGameOperationsBeforeExit(MatchResult _result)
        {
            if (_result == null || !_result.IAmTheWinner())
            {
                return;
            }
            MatchSnapshot snapshot = _result.matchSnapshot;
            SinglePlayerEventData data = GameFSM.gameData.GetSinglePlayerEventData(snapshot.singlePlayerEventId);
            SerializableSinglePlayerEvent singlePlayerEvent = SinglePlayerEventsManager.Instance.SearchEventInAllLists(snapshot.singlePlayerEventId);
            if (data == null || singlePlayerEvent == null)
            {
                return;
            }
            data.stageIndex = snapshot.stageIndex;
            if (singlePlayerEvent.GetStage(snapshot.stageIndex).hasSpecialReward)
            {
                data.hasRewardToBeClaimed = true;
            }
            data.isCompleted = !singlePlayerEvent.chainedMatches.ThereIsAnotherStage(snapshot.stageIndex, data.playerHqLevelWhenJoined);
        }
    }

    public ChainedType chainedType;
    public Stage[] stages = new Stage[0];

    [NonSerialized]
    private BaseMatch[] configuredMatches;
    [NonSerialized]
    private string eventId;

    public bool IsConfigured
    {
        get { return this.configuredMatches != null && this.configuredMatches.Length == this.stages.Length; }
    }

    /// <summary>
    /// The stages' matches, made for the event with that id.
    /// </summary>
    public void SetConfiguredMatches(BaseMatch[] _matches, string _eventId)
    {
        this.configuredMatches = _matches;
        this.eventId = _eventId;
    }

    /// <summary>
    /// Null while not configured or out of range.
    /// </summary>
    public BaseMatch GetConfiguredMatch(int _stageIndex)
    {
        if (!this.IsConfigured || _stageIndex < 0 || _stageIndex >= this.configuredMatches.Length)
        {
            return null;
        }
        return this.configuredMatches[_stageIndex];
    }

    /// <summary>
    /// All the stages, or only the ones the HQ level lets play.
    /// </summary>
    public int GetStagesCount(bool _onlyPlayable, int _hqLevel)
    {
        if (!_onlyPlayable)
        {
            return this.stages.Length;
        }
        int count = 0;
        for (int i = 0; i < this.stages.Length; i++)
        {
            if (this.stages[i].StageCanBePlayed(i, _hqLevel))
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// The first playable stage after the given one; the same index when there is none.
    /// </summary>
    public int GetNextStageIndex(int _stageIndex, int _hqLevel)
    {
        for (int i = _stageIndex + 1; i < this.stages.Length; i++)
        {
            if (this.stages[i].StageCanBePlayed(i, _hqLevel))
            {
                return i;
            }
        }
        return _stageIndex;
    }

    public bool ThereIsAnotherStage(int _stageIndex, int _hqLevel)
    {
        return this.GetNextStageIndex(_stageIndex, _hqLevel) != _stageIndex;
    }

    /// <summary>
    /// Null when the HQ level does not let play the stage.
    /// </summary>
    public Stage GetStage(int _stageIndex, int _hqLevel)
    {
        Stage stage = this.stages[_stageIndex];
        return stage.StageCanBePlayed(_stageIndex, _hqLevel) ? stage : null;
    }

    /// <summary>
    /// The snapshot of a configured stage of the event, with its enemies, traps and rounds.
    /// </summary>
    public MatchSnapshot GenerateMatchSnapshot(int _stageIndex, int _hqLevel)
    {
        Stage stage = this.stages[_stageIndex];
        MatchSnapshot snapshot = MatchsFactory.Instance.GenerateMatchSnapshot(this.GetConfiguredMatch(_stageIndex), stage.difficulty, true);
        snapshot.singlePlayerEventId = this.eventId;
        snapshot.stageIndex = _stageIndex;
        snapshot.trapsConfis = stage.trapPreset;
        snapshot.maxRounds = stage.GetRoundsCount(true, _hqLevel);
        return snapshot;
    }
}
