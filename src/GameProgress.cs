using System;
using System.Collections.Generic;

/// <summary>
/// The player's progress on the world map, saved with the game data: by campaign the paths
/// unlocked, the stars of each mission, the map chests and the random challenges on the map; the
/// challenges won by difficulty and the won challenge still to be removed from the map.
/// </summary>
[Serializable]
public class GameProgress
{
    public enum CampaignMissionState
    {
        AVAILABLE,
        ALREADY_PLAYED,
        DISABLED
    }

    /// <summary>
    /// The result of one campaign mission: the stars earned (one per difficulty beaten).
    /// </summary>
    [Serializable]
    public class CampaignResultData
    {
        public int stars;
    }

    [Serializable]
    public class CampaignProgress
    {
        [Serializable]
        public class PathProgress
        {
            public Dictionary<string, CampaignResultData> results = new Dictionary<string, CampaignResultData>();
            public List<string> openedChests = new List<string>();

            /// <summary>
            /// A mission counts as played (reached) once it has a result, even with no stars.
            /// </summary>
            public bool IsMissionPlayed(string _missionName)
            {
                return this.results.ContainsKey(_missionName);
            }

            public bool IsChestOpened(string _chestId)
            {
                return this.openedChests.Contains(_chestId);
            }

            public void SetChestOpened(string _chestId)
            {
                if (!this.openedChests.Contains(_chestId))
                {
                    this.openedChests.Add(_chestId);
                }
            }
        }

        public Dictionary<string, PathProgress> pathProgress = new Dictionary<string, PathProgress>();

        /// <summary>
        /// Random hard-coin chests: the ones still to be picked, where they are ("pathId-point")
        /// and when they were last refilled.
        /// </summary>
        public int chestsToPick;
        public List<string> chestsPositions = new List<string>();
        public DateTime lastPicked;

        public List<RandomMatchSnapshot> randomMatches = new List<RandomMatchSnapshot>();
        public DateTime lastRandomMatchesGeneration;

        /// <summary>
        /// True when the path was not unlocked before.
        /// </summary>
        public bool UnlockPathIfNeeded(string _pathId)
        {
            if (this.pathProgress.ContainsKey(_pathId))
            {
                return false;
            }
            this.pathProgress[_pathId] = new PathProgress();
            return true;
        }

        /// <summary>
        /// Null for a path not unlocked.
        /// </summary>
        public PathProgress GetPathProgress(string _pathId)
        {
            PathProgress progress;
            this.pathProgress.TryGetValue(_pathId, out progress);
            return progress;
        }

        public int GetRandomMatchsCount(MatchDifficulties _difficulty)
        {
            return this.randomMatches.FindAll(x => x.difficulty == _difficulty).Count;
        }

        public RandomMatchSnapshot SearchExistingRandomMatch(string _matchId)
        {
            return this.randomMatches.Find(x => x.id == _matchId);
        }

        public void AddRandomMatch(RandomMatchSnapshot _match)
        {
            this.randomMatches.Add(_match);
        }

        public void RemoveRandomMatch(string _matchId)
        {
            this.randomMatches.RemoveAll(x => x.id == _matchId);
        }
    }

    public Dictionary<string, CampaignProgress> campaigns = new Dictionary<string, CampaignProgress>();
    public Dictionary<MatchDifficulties, int> challengesWon = new Dictionary<MatchDifficulties, int>();
    public string pendingChallengeIdToRemove;

    #region Campaign
    /// <summary>
    /// Null for a campaign never started.
    /// </summary>
    public CampaignProgress GetCampaignProgress(string _campaignId)
    {
        CampaignProgress progress;
        this.campaigns.TryGetValue(_campaignId, out progress);
        return progress;
    }

    public void SetCampaignProgress(string _campaignId, CampaignProgress _progress)
    {
        this.campaigns[_campaignId] = _progress;
    }

    /// <summary>
    /// Null when the campaign, the path or the mission has no result yet.
    /// </summary>
    public CampaignResultData GetCampaignResult(string _campaignId, string _pathId, string _missionName)
    {
        CampaignProgress campaign = this.GetCampaignProgress(_campaignId);
        CampaignProgress.PathProgress path = campaign != null ? campaign.GetPathProgress(_pathId) : null;
        CampaignResultData result = null;
        if (path != null)
        {
            path.results.TryGetValue(_missionName, out result);
        }
        return result;
    }

    /// <summary>
    /// The mission's result, created empty (no stars) with its campaign and path when missing.
    /// </summary>
    public CampaignResultData CreateOrGetCampaignResult(string _campaignId, string _pathId, string _missionName)
    {
        CampaignProgress campaign = this.GetCampaignProgress(_campaignId);
        if (campaign == null)
        {
            campaign = new CampaignProgress();
            this.SetCampaignProgress(_campaignId, campaign);
        }
        campaign.UnlockPathIfNeeded(_pathId);
        CampaignProgress.PathProgress path = campaign.GetPathProgress(_pathId);

        CampaignResultData result;
        if (!path.results.TryGetValue(_missionName, out result))
        {
            result = new CampaignResultData();
            path.results[_missionName] = result;
        }
        return result;
    }

    public void SetCampaignResultStars(string _campaignId, string _pathId, string _missionName, int _stars)
    {
        this.CreateOrGetCampaignResult(_campaignId, _pathId, _missionName).stars = _stars;
    }

    /// <summary>
    /// A difficulty beaten is already played; NORMAL is always open and each harder one opens once
    /// the one below is beaten.
    /// </summary>
    public CampaignMissionState IsDifficultyUnlocked(CampaignMatch _match, MatchDifficulties _difficulty)
    {
        CampaignResultData result = this.GetCampaignResult(_match.campaignId, _match.pathId, _match.GetName());
        int stars = result != null ? result.stars : 0;
        if (stars > (int)_difficulty)
        {
            return CampaignMissionState.ALREADY_PLAYED;
        }
        if (stars >= (int)_difficulty)
        {
            return CampaignMissionState.AVAILABLE;
        }
        return CampaignMissionState.DISABLED;
    }
    #endregion

    #region Challenges
    public int GetChallengesWon(MatchDifficulties _difficulty)
    {
        int won;
        this.challengesWon.TryGetValue(_difficulty, out won);
        return won;
    }

    public void AddChallengeWon(MatchDifficulties _difficulty)
    {
        this.challengesWon[_difficulty] = this.GetChallengesWon(_difficulty) + 1;
    }

    /// <summary>
    /// Spends wins of a difficulty, when they unlock a challenge of the next one.
    /// </summary>
    public void ConsumeChallengesWon(MatchDifficulties _difficulty, int _quantity)
    {
        this.challengesWon[_difficulty] = Math.Max(0, this.GetChallengesWon(_difficulty) - _quantity);
    }

    public bool ThereIsAChallengePendingOfBeingRemoved()
    {
        return !string.IsNullOrEmpty(this.pendingChallengeIdToRemove);
    }

    public string GetIdOfPendingChallenge()
    {
        return this.pendingChallengeIdToRemove;
    }

    /// <summary>
    /// The challenge just won, removed from the map on the next map entry (null: none).
    /// </summary>
    public void SetPendingChallengeIdToRemoveItLater(string _challengeId)
    {
        this.pendingChallengeIdToRemove = _challengeId;
    }
    #endregion
}
