using System;
using System.Collections.Generic;

/// <summary>
/// The outcome of a match: who won, the result of each round with the health each fighter ended
/// it with, the rewards, and the replay of the combat.
/// </summary>
[Serializable]
public class MatchResult
{
    [Serializable]
    public class FighterResult
    {
        /// <summary>Health at the end of the round (0..1).</summary>
        public float normalizedHealth;
        /// <summary>Health the fighter started the round with (0..1).</summary>
        public float originalNormalizedHealth;

        public FighterResult()
        {
        }

        public FighterResult(float _normalizedHealth, float _originalNormalizedHealth)
        {
            this.normalizedHealth = _normalizedHealth;
            this.originalNormalizedHealth = _originalNormalizedHealth;
        }
    }

    [Serializable]
    public class RoundResult
    {
        public int roundIndex;
        public string winnerId;
        public string loserId;
        public bool surrender;
        public Dictionary<string, FighterResult> winnerFightersResults = new Dictionary<string, FighterResult>();
        public Dictionary<string, FighterResult> loserFighterResults = new Dictionary<string, FighterResult>();

        public bool IAmTheWinner(string _userId)
        {
            return this.winnerId == _userId;
        }

        /// <summary>
        /// The result of a fighter of the given player in the given round, or null.
        /// </summary>
        public FighterResult GetFighterResult(string _fighterId, int _roundIndex, string _playerId)
        {
            if (_roundIndex != this.roundIndex)
            {
                return null;
            }
            Dictionary<string, FighterResult> results = this.IAmTheWinner(_playerId) ? this.winnerFightersResults : this.loserFighterResults;
            FighterResult result;
            results.TryGetValue(_fighterId, out result);
            return result;
        }
    }

    public MatchSnapshot matchSnapshot;
    public MatchSnapshot.MatchPlayerInfo winner;
    public MatchSnapshot.MatchPlayerInfo loser;
    public bool surrender;
    public bool multiChests;
    public List<RoundResult> rounds = new List<RoundResult>();
    /// <summary>Experience each of the player's fighters won, by fighter id.</summary>
    public Dictionary<string, int> experience = new Dictionary<string, int>();
    public RewardsRegistry.SaveableRegistry randomRewardsRegistry;
    public ReplayManager.ReplayInfo replayInfo;

    public RoundResult GetRoundResult(int _round)
    {
        if (_round < 0 || _round >= this.rounds.Count)
        {
            return null;
        }
        return this.rounds[_round];
    }

    /// <summary>
    /// True when the current user is the winner of the match.
    /// </summary>
    public bool IAmTheWinner()
    {
        return this.winner != null && this.winner.ItsMe(GameFSM.userSaveGame.GetUserInfo());
    }
}
