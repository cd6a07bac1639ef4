using System.Collections.Generic;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>ONLINE-2: PvP matchmaking on the event's board, and the results of matches played against the player.</summary>
    public class PvpTests : OnlineTestBase
    {
        [Fact]
        public void Matchmaking_AsksTheEventBoard_TriesItsOfflineEnemy_AndWithoutOneGoesBackToTheCity()
        {
            this.answers["AROUND_DIFFICULTY_LEADERBOARD_REQUEST"] = _r => Json("{'scriptData': {'" + _r.GetString("lbShortCode") + "': ["
                + "{'userId': 'E1', 'userName': 'One', 'online': false}, {'userId': 'E2', 'userName': 'Two', 'online': true}]}}");
            this.answers["LOAD_USER_INFO"] = _r => _r.GetString("playerIdTarget") == null ? Json("{'scriptData': {}}") : Error("NO_PLAYER");
            this.BootOnline();
            MultiplayerEvent league = ScriptableObject.CreateInstance<MultiplayerEvent>();
            league.name = "ArenaLeague";
            league.matchmakingLeaderboard.leaderboardName = "LB_ARENA";
            league.ignoreOnlinePlayersForMatchmaking = true;

            GameFSM.Instance.GoToMultiplayerCombat(league, MatchDifficulties.NORMAL, null, null, true);
            EngineLoop.Step(300);

            GSRequestData board = Assert.Single(this.Sent("AROUND_DIFFICULTY_LEADERBOARD_REQUEST"));
            Assert.Equal("LB_ARENA", board.GetString("lbShortCode"));
            Assert.Equal(18L, board.GetLong("numResults"));
            Assert.Equal(1L, board.GetLong("useShield"));
            Assert.Equal(new[] { "E1" }, this.Sent("LOAD_USER_INFO").ConvertAll(r => r.GetString("playerIdTarget")).FindAll(id => id != null));
            Assert.Equal("City", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void MatchResults_BecomeSummaries_AndAnAnswerWithErrorsGivesNone()
        {
            this.answers["RETRIEVE_MATCH_RESULTS"] = _r => Json("{'scriptData': {'matchResults': [{'id': 'R1', 'attackerId': 'E1', 'attackerName': 'One', "
                + "'attackerFame': '120', 'attackerRemainingLifePercentage': '0.25', 'attackerPlayerPower': 900, 'defenderId': '" + this.signedInId + "', "
                + "'defenderFame': '80', 'winnerId': 'E1', 'eventId': 'ArenaLeague', 'matchDifficulty': 'HARD', 'attackerFameDiff': 12, 'rewardClaimed': 1}]}}");
            this.BootOnline();
            GameSparksManager gameSparks = FENLAREXOnlineManager.Instance.GetComponent<GameSparksManager>();

            List<MatchResultSummary> results = null;
            gameSparks.RetrieveMatchResults(true, (_response, _results) => results = _results);
            MultiplayerEventsController.Instance.ForceCheckForNewMultiplayerResults();
            EngineLoop.Step(2);

            Assert.Equal(1L, this.Sent("RETRIEVE_MATCH_RESULTS")[0].GetLong("deleteResults"));
            Assert.Equal(0L, this.Sent("RETRIEVE_MATCH_RESULTS")[1].GetLong("deleteResults"));
            MatchResultSummary summary = Assert.Single(results);
            Assert.Equal("R1", summary.GetId());
            Assert.Equal("One", summary.attacker.name);
            Assert.Equal(120, summary.attacker.fame);
            Assert.Equal(0.25f, summary.attacker.remainingLifePercentage);
            Assert.Equal(900L, summary.attacker.playerPower);
            Assert.Equal(this.signedInId, summary.defender.playerId);
            Assert.Equal(80, summary.defender.fame);
            Assert.Equal(MatchDifficulties.HARD, summary.difficulty);
            Assert.True(summary.rewardClaimed);
            Assert.True(MultiplayerEventsController.Instance.ThereAreNewMatchResults());

            this.answers["RETRIEVE_MATCH_RESULTS"] = _r => Error("TIMEOUT");
            MultiplayerEventsController.Instance.ForceCheckForNewMultiplayerResults();
            EngineLoop.Step(2);
            Assert.False(MultiplayerEventsController.Instance.ThereAreNewMatchResults());
        }
    }
}
