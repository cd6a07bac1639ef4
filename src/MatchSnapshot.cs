using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Everything needed to start a combat and to play it again: the match definition it comes from,
/// both sides with their fighters and their lineup for each round, the arena, the traps, the
/// costs and the random seed.
/// </summary>
[Serializable]
public class MatchSnapshot
{
    /// <summary>
    /// One side of the match: who plays it, its fighters and its lineup round by round.
    /// </summary>
    [Serializable]
    public class MatchPlayerInfo
    {
        public string id;
        public string name;
        public bool isHuman;
        public int fame;
        public int cityLevel;
        public int division;
        public string clanName;
        public int clanXP;
        public string clanBanner;
        public bool clanDonationActive;
        public ResourceTypes clanDonationResource;
        public int fightersCountThatCanCombat;
        public Dictionary<string, FighterData> fighters = new Dictionary<string, FighterData>();
        public List<RoundSnapshot> rounds = new List<RoundSnapshot>();
        public Dictionary<StatType, float> fighterStatBonus = new Dictionary<StatType, float>();

        public FighterData GetFighter(string _fighterId)
        {
            FighterData data;
            this.fighters.TryGetValue(_fighterId, out data);
            return data;
        }

        public float GetStatBonus(StatType _stat)
        {
            float bonus;
            if (this.fighterStatBonus != null && this.fighterStatBonus.TryGetValue(_stat, out bonus))
            {
                return bonus;
            }
            return 0f;
        }

        public bool HasClan()
        {
            return !string.IsNullOrEmpty(this.clanName);
        }

        public bool HasClanDonationActive()
        {
            return this.clanDonationActive;
        }

        public bool ItsMe(UserInfo _user)
        {
            return _user != null && !string.IsNullOrEmpty(this.id) && this.id == _user.GetUserId();
        }

        public RoundSnapshot GetRound(int _round)
        {
            while (this.rounds.Count <= _round)
            {
                this.rounds.Add(new RoundSnapshot());
            }
            return this.rounds[_round];
        }
    }

    public MatchTypes type;
    public MatchMode mode;
    public MatchDifficulties difficulty;
    public string baseMatchPath;
    public string scene;
    public string missionNameKey;
    public int maxRounds = 1;
    public int randomSeed;
    public int lootMetaLevel;
    public int totalPower;
    public FENLAREXResourcesCollection[] costs;
    public string trapsConfis;
    public string singlePlayerEventId;
    public int stageIndex;
    public string revengeMatchId;
    public long endDateTicks;
    public RewardsRegistry.SaveableRegistry fixedRewardsRegistry = new RewardsRegistry.SaveableRegistry();
    public MatchPlayerInfo playerInfo = new MatchPlayerInfo();
    public MatchPlayerInfo enemyInfo = new MatchPlayerInfo();

    /// <summary>
    /// The match definition (campaign mission, event, challenge...) this snapshot was made from.
    /// </summary>
    public T LoadBaseMatch<T>() where T : BaseMatch
    {
        // A single-player event stage is played with the match its event configured in memory.
        if (this.IsPartOfSinglePlayerEvent() && SinglePlayerEventsManager.Instance != null)
        {
            SerializableSinglePlayerEvent singlePlayerEvent = SinglePlayerEventsManager.Instance.SearchEventInAllLists(this.singlePlayerEventId);
            if (singlePlayerEvent != null)
            {
                return singlePlayerEvent.GetStageBaseMatch(this.stageIndex) as T;
            }
        }
        if (string.IsNullOrEmpty(this.baseMatchPath))
        {
            return null;
        }
        return Resources.Load<T>(this.baseMatchPath);
    }

    public bool IsPartOfSinglePlayerEvent()
    {
        return !string.IsNullOrEmpty(this.singlePlayerEventId);
    }

    public bool IsRevenge()
    {
        return !string.IsNullOrEmpty(this.revengeMatchId);
    }

    public bool HasEndDate()
    {
        return this.endDateTicks > 0;
    }

    public DateTime? GetEndDate()
    {
        if (!this.HasEndDate())
        {
            return null;
        }
        return new DateTime(this.endDateTicks, DateTimeKind.Utc);
    }

    public RoundSnapshot GetRoundSnapshot(int _round, bool _isPlayer)
    {
        MatchPlayerInfo info = _isPlayer ? this.playerInfo : this.enemyInfo;
        return info.GetRound(_round);
    }

    public void AddFighter(FighterData _data, Vector3 _position, Quaternion _rotation, float _scale, int _round, bool _isPlayer)
    {
        MatchPlayerInfo info = _isPlayer ? this.playerInfo : this.enemyInfo;
        // A copy: the snapshot keeps the fighter as it entered the combat, whatever the combat does to it later.
        info.fighters[_data.id] = _data.CreateCopy();
        info.GetRound(_round).AddFighter(_data.id, _position, _rotation, _scale);
        info.fightersCountThatCanCombat = info.fighters.Count;
    }

    public void UpdateFighterPosition(string _fighterId, Vector3 _position, Quaternion _rotation, int _round, bool _isPlayer)
    {
        MatchPlayerInfo info = _isPlayer ? this.playerInfo : this.enemyInfo;
        info.GetRound(_round).UpdateFighterPosition(_fighterId, _position, _rotation);
    }

    /// <summary>
    /// Empties one side (the player's side when _isPlayer) before its lineup is written again.
    /// </summary>
    public void ClearFightersAndRounds(bool _isPlayer)
    {
        MatchPlayerInfo info = _isPlayer ? this.playerInfo : this.enemyInfo;
        info.fighters.Clear();
        info.rounds.Clear();
        info.fightersCountThatCanCombat = 0;
    }
}
