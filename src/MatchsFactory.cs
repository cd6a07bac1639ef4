using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Makes matches and settles them: builds the snapshot of a match from its definition (the
/// enemies' lineup, power, loot level, costs, seed), the snapshots of online matches, the enemies
/// of each new round; at the end of a round records its result, and at the end of the match the
/// result with the health and experience of the player's fighters and the chest won.
/// </summary>
public class MatchsFactory : MonoBehaviour
{
    /// <summary>
    /// Power and loot range fixed when the player joins a single-player event, so that its stages
    /// are generated the same way every time.
    /// </summary>
    [Serializable]
    public class GenerationDataForSnapshots
    {
        public int fixedSeed;
        public int hqLevel;
        public int minPower;
        public int maxPower;
        public int minLootMetaLevel;
        public int maxLootMetaLevel;
    }

    private static readonly string AI_PLAYER_ID = "AI";
    private static readonly int FIGHTERS_FOR_COMBAT_POWER = 3;

    public static MatchsFactory Instance { get; private set; }

    public MultiChestsController multiChestController;
    public LeagueEvent leagueEvent;
    public DevelopmentMatch defaultDevelopmentMatch;

    /// <summary>
    /// Experience multiplier by the enemy's power over the player's (1 at even power).
    /// </summary>
    public AnimationCurve xpMultiplierByPowerRatio = AnimationCurve.Linear(0.5f, 0.5f, 2f, 2f);
    public int experienceForVictory = 100;
    public int experienceForDefeat = 25;
    /// <summary>
    /// Enemy power by difficulty, as a multiple of the player's fighters' power.
    /// </summary>
    public float[] powerMultiplierByDifficulty = new float[] { 1f, 1.25f, 1.5f, 1f };
    /// <summary>
    /// How far the flexible part of the power may move (0.1 is ±10%).
    /// </summary>
    public float powerFlexRange = 0.1f;

    public MatchResult LastMatchResult { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    #region Snapshots

    /// <summary>
    /// A snapshot of the match at that difficulty; with _generateEnemies the enemies of the first
    /// round are generated now.
    /// </summary>
    public MatchSnapshot GenerateMatchSnapshot(BaseMatch _match, MatchDifficulties _difficulty, bool _generateEnemies)
    {
        MatchSnapshot snapshot = this.NewSnapshot(_match, _difficulty);
        snapshot.lootMetaLevel = this.GetCombatLootMetalevelBasedOnUserFighters(0f);
        snapshot.totalPower = _match.GetTotalPower(_difficulty);
        if (snapshot.totalPower <= 0)
        {
            float fixedPower;
            snapshot.totalPower = this.GetCombatPowerBasedOnUserFighters(true, 0f, _difficulty, out fixedPower);
        }

        RoundsCombatMode rounds = _match.GetCombatModeSO<RoundsCombatMode>();
        if (rounds != null)
        {
            snapshot.maxRounds = rounds.GetRoundsCount(true, GameFSM.gameData.GetHqLevel());
        }

        if (_generateEnemies)
        {
            CombatLevelPreset preset = rounds != null && rounds.rounds.Length > 0 ? rounds.rounds[0].enemiesPreset : _match.enemiesPreset;
            this.AddEnemies(snapshot, preset, 0, snapshot.totalPower);
        }
        return snapshot;
    }

    public MatchSnapshot GenerateDefaultDevelopmentMatch(MatchDifficulties _difficulty)
    {
        return this.GenerateMatchSnapshot(this.defaultDevelopmentMatch, _difficulty, false);
    }

    /// <summary>
    /// Completes a challenge's snapshot with its combat mode: the mode, the rounds and the
    /// enemies of the first round.
    /// </summary>
    public void CompleteSnapshotWithCombatMode(ChallengeMatch _match, ref MatchSnapshot _snapshot)
    {
        _snapshot.mode = _match.mode;
        RoundsCombatMode rounds = _match.GetCombatModeSO<RoundsCombatMode>();
        CombatLevelPreset preset = _match.enemiesPreset;
        if (rounds != null && rounds.rounds.Length > 0)
        {
            _snapshot.maxRounds = rounds.GetRoundsCount(true, GameFSM.gameData.GetHqLevel());
            preset = rounds.rounds[0].enemiesPreset;
        }
        _snapshot.enemyInfo.fighters.Clear();
        _snapshot.enemyInfo.rounds.Clear();
        this.AddEnemies(_snapshot, preset, 0, _snapshot.totalPower);
    }

    /// <summary>
    /// The enemies of a new round (after a round won) and the place of the player's survivors.
    /// </summary>
    public void GenerateNewRoundSnapshot(MatchSnapshot _snapshot, RoundsCombatMode _roundsMode, int _round, List<Vector3> _playerPositions)
    {
        CombatLevelPreset preset = null;
        if (_roundsMode != null && _roundsMode.rounds.Length > 0)
        {
            preset = _roundsMode.rounds[Mathf.Min(_round, _roundsMode.rounds.Length - 1)].enemiesPreset;
        }
        else
        {
            BaseMatch match = _snapshot.LoadBaseMatch<BaseMatch>();
            preset = match != null ? match.enemiesPreset : null;
        }
        _snapshot.GetRoundSnapshot(_round, false);
        this.AddEnemies(_snapshot, preset, _round, _snapshot.totalPower);

        CombatManager combat = CombatManager.Instance;
        AbstractFighter[] survivors = combat.GetFighters(combat.PlayerIsAttacker());
        for (int i = 0; i < survivors.Length && i < _playerPositions.Count; i++)
        {
            if (survivors[i].HasData())
            {
                _snapshot.AddFighter(survivors[i].Data, _playerPositions[i], survivors[i].MyTransform.rotation, 1f, _round, true);
            }
        }
    }

    /// <summary>
    /// The player's own defence lineup of a multiplayer event, set up against no one.
    /// </summary>
    public MatchSnapshot GenerateMultiplayerEventConfigMatch(MultiplayerEvent _event, DateTime _date)
    {
        MatchSnapshot snapshot = this.NewSnapshot(_event, MatchDifficulties.NORMAL);
        snapshot.type = MatchTypes.MULTIPLAYER_EVENT_CONFIG;
        snapshot.costs = new FENLAREXResourcesCollection[0];
        snapshot.enemyInfo.id = string.Empty;
        // No enemies, but CombatManager reads the enemy's round as it reads the player's.
        snapshot.GetRoundSnapshot(0, false);
        return snapshot;
    }

    /// <summary>
    /// A match against another player: the enemy's defence lineup of the event, read from its
    /// game data.
    /// </summary>
    public MatchSnapshot GenerateOnlineMatch(MultiplayerEvent _event, UserInfo _enemy, MultiplayerEventData _enemyEventData, GameData _enemyGameData, MatchDifficulties _difficulty, DateTime _date, string _revengeMatchId)
    {
        MatchSnapshot snapshot = this.NewSnapshot(_event, _difficulty);
        snapshot.type = MatchTypes.MULTIPLAYER;
        // The handshake has charged the event's cost already.
        snapshot.costs = new FENLAREXResourcesCollection[0];
        snapshot.revengeMatchId = _revengeMatchId;
        snapshot.totalPower = _event.GetTotalPower(_difficulty);
        snapshot.lootMetaLevel = this.GetCombatLootMetalevelBasedOnUserFighters(0f);

        MatchSnapshot.MatchPlayerInfo enemy = snapshot.enemyInfo;
        enemy.id = _enemy.GetUserId();
        enemy.name = _enemy.GetUserName();
        enemy.isHuman = true;
        enemy.fame = _enemy.GetFame();
        enemy.division = _enemy.GetDivision();
        enemy.cityLevel = _enemyGameData.GetHqLevel();

        foreach (MultiplayerEventData.FighterEventConfig config in _enemyEventData.fightersConfig)
        {
            FighterData data = _enemyGameData.fighters.Find(f => f.id == config.fighterId);
            if (data != null)
            {
                snapshot.AddFighter(data.CreateCopy(), config.position, config.rotation, 1f, 0, false);
            }
        }
        return snapshot;
    }

    /// <summary>
    /// A multiplayer match against generated fighters, when no other player could be found.
    /// </summary>
    public MatchSnapshot GenerateOnlineMatchWithDummyEnemy(MultiplayerEvent _event, DateTime _date, MatchDifficulties _difficulty)
    {
        MatchSnapshot snapshot = this.GenerateMatchSnapshot(_event, _difficulty, true);
        snapshot.type = MatchTypes.MULTIPLAYER;
        // The handshake has charged the event's cost already.
        snapshot.costs = new FENLAREXResourcesCollection[0];
        return snapshot;
    }

    /// <summary>
    /// Hands the end of an online match to the game server: a clan war attack posts its points to
    /// the attacked arena; a match against another player uploads its summary (the server keeps it
    /// for the defender and answers with the season's state).
    /// </summary>
    private void SendOnlineResult(CombatManager _combat, MatchResult _result, bool _win)
    {
        MatchSnapshot snapshot = _result.matchSnapshot;
        float playerLife = _combat.GetTeamNormalizeLife(true);
        float enemyLife = _combat.GetTeamNormalizeLife(false);
        playerLife = float.IsNaN(playerLife) ? 0f : playerLife;
        enemyLife = float.IsNaN(enemyLife) ? 0f : enemyLife;
        if (_combat.BaseMatch is ClanWarMultiplayerEvent)
        {
            // A won attack scores the life its attackers kept, a lost one the life the defenders kept for the enemy.
            ClanWarsManager.Instance.PostAttackResult(_win ? Mathf.RoundToInt(playerLife * 100f) : -Mathf.RoundToInt(enemyLife * 100f));
            return;
        }
        if (!snapshot.enemyInfo.isHuman || FENLAREXOnlineManager.Instance == null)
        {
            return;
        }

        MatchResultSummary summary = new MatchResultSummary();
        summary.attacker = this.NewPlayerSummary(snapshot.playerInfo, snapshot, playerLife, _combat, true);
        summary.defender = this.NewPlayerSummary(snapshot.enemyInfo, snapshot, enemyLife, _combat, false);
        summary.winnerId = _result.winner.id;
        summary.eventId = _combat.BaseMatch.GetName();
        summary.difficulty = snapshot.difficulty;
        summary.revengeTaken = snapshot.IsRevenge() ? 1 : 0;
        string uploadId = OnGoingMatchController.Instance.CurrentUploadId ?? string.Empty;
        summary.uploadId = uploadId;
        summary.matchSnapshotId = uploadId;
        summary.gameVersion = GameFSM.Instance.gameVersion;
        summary.compatibilityVersion = GameFSM.Instance.compatibilityVersion;
        FENLAREXOnlineManager.Instance.GetComponent<GameSparksManager>().UploadMatchResult(uploadId, summary, _result, null);
    }

    private MatchResultSummary.PlayerSummary NewPlayerSummary(MatchSnapshot.MatchPlayerInfo _player, MatchSnapshot _snapshot, float _life, CombatManager _combat, bool _isPlayer)
    {
        MatchResultSummary.PlayerSummary summary = new MatchResultSummary.PlayerSummary();
        summary.playerId = _player.id;
        summary.name = _player.name;
        summary.cityLevel = _player.cityLevel;
        summary.fame = _player.fame;
        summary.metalevel = _snapshot.lootMetaLevel;
        summary.remainingLifePercentage = _life;
        summary.totalPower = _snapshot.totalPower;
        foreach (AbstractFighter fighter in _combat.fighters)
        {
            if (fighter != null && fighter.IsPlayer == _isPlayer)
            {
                summary.playerPower += fighter.InitialPower;
            }
        }
        return summary;
    }

    private MatchSnapshot NewSnapshot(BaseMatch _match, MatchDifficulties _difficulty)
    {
        MatchSnapshot snapshot = new MatchSnapshot();
        snapshot.type = _match.type;
        snapshot.mode = _match.mode;
        snapshot.difficulty = _difficulty;
        snapshot.baseMatchPath = _match.resourcesPath;
        snapshot.scene = _match.scene;
        snapshot.missionNameKey = _match.missionNameKey;
        snapshot.costs = _match.GetCosts(_difficulty);
        snapshot.randomSeed = UnityEngine.Random.Range(1, int.MaxValue);

        UserInfo user = GameFSM.userSaveGame.GetUserInfo();
        MatchSnapshot.MatchPlayerInfo player = snapshot.playerInfo;
        player.id = user.GetUserId();
        player.name = user.GetUserName();
        player.isHuman = true;
        player.fame = user.GetFame();
        player.division = user.GetDivision();
        player.cityLevel = GameFSM.gameData.GetHqLevel();
        FighterStats referenceStats = FighterManager.Instance.GetFighterStats(FighterTypes.SWORD_SHIELD).GetComponent<FighterStatsMonobehaviourWrapper>().fighterStats;
        player.fighterStatBonus = GameFSM.gameData.GetGlobalAccumulatedStatsBonus(referenceStats);

        // The player's lineup of the first round starts empty: CombatManager reads it before the
        // fighters are placed.
        snapshot.GetRoundSnapshot(0, true);

        snapshot.enemyInfo.id = AI_PLAYER_ID;
        snapshot.enemyInfo.name = RebornLocalization.Get(_match.missionNameKey);
        return snapshot;
    }

    /// <summary>
    /// Generates the preset's enemies for a round, sharing the power among them.
    /// </summary>
    private void AddEnemies(MatchSnapshot _snapshot, CombatLevelPreset _preset, int _round, int _totalPower)
    {
        _snapshot.GetRoundSnapshot(_round, false);
        if (_preset == null || _preset.fighterPositions.Count == 0)
        {
            return;
        }

        int powerPerFighter = Mathf.Max(1, _totalPower / _preset.fighterPositions.Count);
        for (int i = 0; i < _preset.fighterPositions.Count; i++)
        {
            CombatLevelPreset.FighterPosition position = _preset.fighterPositions[i];
            FighterData data = FighterManager.Instance.GenerateAIFighterData(position.type, _snapshot.lootMetaLevel, powerPerFighter, false, 1f, position.fighterPreset, true, new FighterManager.FighterGenerationOverrideFields(position));
            data.id = string.Format("{0}_{1}_{2}", AI_PLAYER_ID, _round, i);
            _snapshot.AddFighter(data, position.position, position.orientation, position.fighterScale, _round, false);
        }
    }

    #endregion

    #region Power and loot level

    /// <summary>
    /// A combat power fitting the player's best fighters at that difficulty. The flex (-1..1)
    /// moves it within the flex range; the fixed power is the value without flex.
    /// </summary>
    public int GetCombatPowerBasedOnUserFighters(bool _bestFighters, float _flex, MatchDifficulties _difficulty, out float _fixedPower)
    {
        IEnumerable<FighterData> fighters = GameFSM.gameData.fighters.OrderByDescending(f => f.power);
        if (!_bestFighters)
        {
            fighters = fighters.Reverse();
        }
        int power = fighters.Take(FIGHTERS_FOR_COMBAT_POWER).Sum(f => f.power);
        int difficultyIndex = Mathf.Clamp((int)_difficulty, 0, this.powerMultiplierByDifficulty.Length - 1);
        _fixedPower = power * this.powerMultiplierByDifficulty[difficultyIndex];
        return Mathf.RoundToInt(_fixedPower * (1f + Mathf.Clamp(_flex, -1f, 1f) * this.powerFlexRange));
    }

    /// <summary>
    /// The loot level fitting the player's best fighters, moved by the flex (-1..1) one level.
    /// </summary>
    public int GetCombatLootMetalevelBasedOnUserFighters(float _flex)
    {
        List<FighterData> best = GameFSM.gameData.fighters.OrderByDescending(f => f.power).Take(FIGHTERS_FOR_COMBAT_POWER).ToList();
        if (best.Count == 0)
        {
            return 0;
        }
        float average = (float)best.Average(f => f.GetMetaLevel());
        int level = Mathf.RoundToInt(average + Mathf.Clamp(_flex, -1f, 1f));
        return Mathf.Clamp(level, 0, FighterManager.GetMaxMetalevel());
    }

    /// <summary>
    /// Experience multiplier for fighting an enemy of that power with a lineup of that power.
    /// </summary>
    public float GetXpMultiplierBasedOnDifficulty(int _combatPower, int _playerPower, BaseMatch _match)
    {
        if (_playerPower <= 0)
        {
            return float.MaxValue;
        }
        return this.xpMultiplierByPowerRatio.Evaluate(_combatPower / (float)_playerPower);
    }

    #endregion

    #region Results

    /// <summary>
    /// The result of the round just played: the winner and the health each fighter ended with.
    /// </summary>
    public MatchResult.RoundResult EndRound(CombatManager _combat, MatchSnapshot _snapshot, bool _gameOver, bool _surrender, object _extra = null)
    {
        MatchResult.RoundResult result = new MatchResult.RoundResult();
        result.roundIndex = _combat.RoundIndex;
        result.surrender = _surrender;
        MatchSnapshot.MatchPlayerInfo winner = _gameOver ? _snapshot.enemyInfo : _snapshot.playerInfo;
        MatchSnapshot.MatchPlayerInfo loser = _gameOver ? _snapshot.playerInfo : _snapshot.enemyInfo;
        result.winnerId = winner.id;
        result.loserId = loser.id;

        bool winnersArePlayers = !_gameOver;
        foreach (AbstractFighter fighter in _combat.fighters)
        {
            if (fighter == null)
            {
                continue;
            }
            string id = fighter.GetFighterId();
            float health = Mathf.Clamp01(fighter.MyLifeModule.GetPercentage());
            float original = this.GetRoundStartHealth(_combat, fighter);
            MatchResult.FighterResult fighterResult = new MatchResult.FighterResult(health, original);
            if (fighter.IsPlayer == winnersArePlayers)
            {
                result.winnerFightersResults[id] = fighterResult;
            }
            else
            {
                result.loserFighterResults[id] = fighterResult;
            }
        }
        return result;
    }

    /// <summary>
    /// The result of the match. The player's fighters keep the health they ended with and win
    /// experience (more against a stronger enemy); a victory wins the match's chest.
    /// </summary>
    public MatchResult EndMatch(CombatManager _combat, List<MatchResult.RoundResult> _rounds, MatchSnapshot _snapshot, bool _gameOver, bool _surrender, Action<MatchResult> _onCreated)
    {
        MatchResult result = new MatchResult();
        result.matchSnapshot = _snapshot;
        result.surrender = _surrender;
        result.winner = _gameOver ? _snapshot.enemyInfo : _snapshot.playerInfo;
        result.loser = _gameOver ? _snapshot.playerInfo : _snapshot.enemyInfo;
        result.rounds = new List<MatchResult.RoundResult>(_rounds);

        BaseMatch match = _combat.BaseMatch;
        bool iWin = result.IAmTheWinner();
        bool iPlayed = _snapshot.playerInfo.ItsMe(GameFSM.userSaveGame.GetUserInfo());

        if (iPlayed && _snapshot.type != MatchTypes.MULTIPLAYER_EVENT_CONFIG)
        {
            this.UpdatePlayerFighters(_combat, result, iWin);
        }

        RewardsRegistry rewards = new RewardsRegistry();
        if (iWin && match != null && match.winChest != null)
        {
            ChestRewardGenerator generator = GameFSM.Instance.prefabs.chestRewardGenerator;
            if (generator != null && generator.GetNumberOfItemsInRewardChest(match.winChest) > 0)
            {
                rewards = generator.GenerateReward(match.winChest, _snapshot.lootMetaLevel, match.winChestPath, false);
            }
        }
        result.randomRewardsRegistry = new RewardsRegistry.SaveableRegistry(rewards);
        result.multiChests = iWin && match != null && match.multiChests;

        if (iPlayed && _snapshot.type == MatchTypes.MULTIPLAYER)
        {
            this.SendOnlineResult(_combat, result, iWin);
        }

        this.LastMatchResult = result;
        if (_onCreated != null)
        {
            _onCreated(result);
        }
        return result;
    }

    private void UpdatePlayerFighters(CombatManager _combat, MatchResult _result, bool _win)
    {
        int playerPower = 0;
        foreach (AbstractFighter fighter in _combat.fighters)
        {
            if (fighter != null && fighter.IsPlayer)
            {
                playerPower += fighter.InitialPower;
            }
        }
        float multiplier = _win ? this.GetXpMultiplierBasedOnDifficulty(_combat.GetCombatPower(), playerPower, _combat.BaseMatch) : 1f;
        int experience = Mathf.RoundToInt((_win ? this.experienceForVictory : this.experienceForDefeat) * Mathf.Min(multiplier, this.xpMultiplierByPowerRatio.Evaluate(float.MaxValue)));

        foreach (AbstractFighter fighter in _combat.fighters)
        {
            if (fighter == null || !fighter.IsPlayer || !fighter.HasData())
            {
                continue;
            }
            FighterData data = GameFSM.gameData.fighters.Find(f => f.id == fighter.GetFighterId());
            if (data == null)
            {
                continue;
            }
            FighterManager.Instance.ModifyHealth(data, Mathf.Clamp01(fighter.MyLifeModule.GetPercentage()));
            FighterManager.Instance.AddExp(data, experience);
            _result.experience[data.id] = experience;
        }

        // Fighters who fell in an earlier round are no longer in the arena: the last round they played holds their health.
        for (int i = _result.rounds.Count - 1; i >= 0; i--)
        {
            MatchResult.RoundResult round = _result.rounds[i];
            Dictionary<string, MatchResult.FighterResult> results = round.IAmTheWinner(_result.matchSnapshot.playerInfo.id) ? round.winnerFightersResults : round.loserFighterResults;
            foreach (KeyValuePair<string, MatchResult.FighterResult> fighterResult in results)
            {
                FighterData data = GameFSM.gameData.fighters.Find(f => f.id == fighterResult.Key);
                if (data == null || _result.experience.ContainsKey(data.id))
                {
                    continue;
                }
                FighterManager.Instance.ModifyHealth(data, fighterResult.Value.normalizedHealth);
                FighterManager.Instance.AddExp(data, experience);
                _result.experience[data.id] = experience;
            }
        }
    }

    private float GetRoundStartHealth(CombatManager _combat, AbstractFighter _fighter)
    {
        string id = _fighter.GetFighterId();
        for (int i = _combat.RoundResults.Count - 1; i >= 0; i--)
        {
            MatchResult.RoundResult round = _combat.RoundResults[i];
            MatchResult.FighterResult previous;
            if (round.winnerFightersResults.TryGetValue(id, out previous) || round.loserFighterResults.TryGetValue(id, out previous))
            {
                return previous.normalizedHealth;
            }
        }
        return _fighter.HasData() ? _fighter.Data.normalizedHealth : 1f;
    }

    #endregion
}
