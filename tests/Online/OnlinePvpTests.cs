/*
 * Checks PvP matchmaking and the results of matches played against the player. The matchmaking
 * tests start a multiplayer combat through GameFSM and step up to 300 frames. In that time the
 * client asks the event's leaderboard for nearby players and loads each candidate with
 * LOAD_USER_INFO. It then builds a human enemy from that player's uploaded save, or falls back to
 * the event's own enemies. The results test calls RetrieveMatchResults directly and through the
 * events controller, and checks how the raw record becomes a MatchResultSummary.
 */
using System.Collections.Generic;
using GameSparks.Core;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>ONLINE-2: PvP matchmaking on the event's board, and the results of matches played against the player.</summary>
    public class OnlinePvpTests : OnlineTestBase
    {
        [Fact]
        public void Matchmaking_AsksTheEventBoard_TriesItsOfflineEnemy_AndWithoutOneFightsGeneratedFighters()
        {
            // The board answer is keyed by the requested lbShortCode. E1 is offline and E2 online.
            this.answers["AROUND_DIFFICULTY_LEADERBOARD_REQUEST"] = _r => Json("{'scriptData': {'" + _r.GetString("lbShortCode") + "': ["
                + "{'userId': 'E1', 'userName': 'One', 'online': false}, {'userId': 'E2', 'userName': 'Two', 'online': true}]}}");
            // A request without playerIdTarget is the player's own info load and gets an empty
            // answer. Any target gets an error, so no enemy can be loaded.
            this.answers["LOAD_USER_INFO"] = _r => _r.GetString("playerIdTarget") == null ? Json("{'scriptData': {}}") : Error("NO_PLAYER");
            this.BootOnline();
            MultiplayerEvent league = ScriptableObject.CreateInstance<MultiplayerEvent>();
            league.name = "ArenaLeague";
            league.matchmakingLeaderboard.leaderboardName = "LB_ARENA";
            // With online players ignored, only the offline E1 should be tried.
            league.ignoreOnlinePlayersForMatchmaking = true;
            league.scene = "Battle_Arena_1";
            // These enemies are the fall-back when no board player can be loaded.
            league.enemiesPreset = Resources.Load<CombatLevelPreset>("Matches/CampaignMatches/FirstCombatMission/FirstCombatEnemies");

            GameFSM.Instance.GoToMultiplayerCombat(league, MatchDifficulties.NORMAL, null, null, true);
            EngineLoop.Step(300);

            GSRequestData board = Assert.Single(this.Sent("AROUND_DIFFICULTY_LEADERBOARD_REQUEST"));
            Assert.Equal("LB_ARENA", board.GetString("lbShortCode"));
            // numResults 18 and useShield 1 are the values the client is expected to put in the
            // board request.
            Assert.Equal(18L, board.GetLong("numResults"));
            Assert.Equal(1L, board.GetLong("useShield"));
            // The player's own info loads carry no target and are filtered out, leaving the single
            // lookup of E1.
            Assert.Equal(new[] { "E1" }, this.Sent("LOAD_USER_INFO").ConvertAll(r => r.GetString("playerIdTarget")).FindAll(id => id != null));
            // isHuman false means the match used the preset enemies, because E1 failed to load.
            Assert.False(CombatManager.Instance.MatchSnapshot.enemyInfo.isHuman);
        }

        [Fact]
        public void Matchmaking_TurnsTheBoardIntoAnEnemyAndAMatchSnapshot()
        {
            this.BootOnline();
            LeagueEvent league = GameFSM.Instance.multiplayerCombatHandshakeState.leagueEvent;
            league.scene = "Battle_Arena_1";
            // The enemy's save as the server keeps its upload: a gladiator in a defence lineup for the league.
            GameData enemySave = new GameData();
            // One AI sword-and-shield fighter is the enemy's only fighter.
            enemySave.fighters.Add(FighterManager.Instance.GenerateAIFighterData(FighterTypes.SWORD_SHIELD, 1, 1, true, 1f,
                Resources.Load<FighterPresetSO>("DefaultFighterPreset"), false));
            MultiplayerEventData defence = MultiplayerEventData.NewFromMultiplayerEvent(league);
            // The defence lineup names that fighter by id, which ties it to the snapshot checked
            // at the end.
            defence.fightersConfig.Add(new MultiplayerEventData.FighterEventConfig { fighterId = enemySave.fighters[0].id, position = new Vector3(2, 0, 3) });
            enemySave.UpdateOrCreateMultiplayerEvent(defence);
            string upload = System.IO.Path.Combine(this.dataFolder, "UP1");
            // The save is written to dataFolder under the upload id UP1, the file that the
            // .GetUploadedRequest answer points to.
            System.IO.File.WriteAllBytes(upload, FENLAREXSerializator<GameData>.SerializeToBytes(enemySave, ConversionMode.None));
            // joined marks the enemy as entered in this league; Quoted embeds its JSON text in the
            // player record.
            string joined = UserInfo.MultiplayerEvent.ToJSON(new UserInfo.MultiplayerEvent { eventId = league.name });
            this.answers["AROUND_DIFFICULTY_LEADERBOARD_REQUEST"] = _r => Json("{'scriptData': {'" + _r.GetString("lbShortCode") + "': [{'userId': 'E1', 'userName': 'One'}]}}");
            // compatibilityVersion is copied from the signed-in player's save, so the two versions
            // match.
            this.answers["LOAD_USER_INFO"] = _r => _r.GetString("playerIdTarget") == null ? Json("{'scriptData': {}}") : Json("{'scriptData': {'player': {"
                + "'playerID': '" + _r.GetString("playerIdTarget") + "', 'customUserName': 'One', 'fame': 321, 'gameDataUploadId': 'UP1', "
                + "'compatibilityVersion': " + GameFSM.userSaveGame.user.compatibilityVersion + ", 'multiplayerEvents': {'" + league.name + "': " + Quoted(joined) + "}}}}");
            // The download URL is a file URL into dataFolder named by the requested uploadId.
            this.answers[".GetUploadedRequest"] = _r => Json("{'url': 'file://" + this.dataFolder + "/" + _r.GetString("uploadId") + "'}");
            this.answers["GET_SERVER_TIME"] = _r => Json("{'scriptData': {'serverTime': 1700000000000}}");

            GameFSM.Instance.GoToMultiplayerCombat(league, MatchDifficulties.NORMAL, null, null, true);
            EngineLoop.Step(300);

            MatchSnapshot snapshot = CombatManager.Instance.MatchSnapshot;
            Assert.Equal(MatchTypes.MULTIPLAYER, snapshot.type);
            Assert.Equal("E1", snapshot.enemyInfo.id);
            Assert.Equal(321, snapshot.enemyInfo.fame);
            Assert.True(snapshot.enemyInfo.isHuman);
            // The enemy's fighters come from the downloaded save, so the only key is the generated
            // fighter's id.
            Assert.Equal(enemySave.fighters[0].id, Assert.Single(snapshot.enemyInfo.fighters).Key);
        }

        private static string Quoted(string _text)
        {
            // Turns the text into a JSON string literal with single quotes, the style of the
            // answer texts.
            return Newtonsoft.Json.JsonConvert.SerializeObject(_text).Replace('"', '\'');
        }

        [Fact]
        public void MatchResults_BecomeSummaries_AndAnAnswerWithErrorsGivesNone()
        {
            // Fame, life percentage and defender fame arrive as strings, playerPower as a number
            // and rewardClaimed as 1.
            this.answers["RETRIEVE_MATCH_RESULTS"] = _r => Json("{'scriptData': {'matchResults': [{'id': 'R1', 'attackerId': 'E1', 'attackerName': 'One', "
                + "'attackerFame': '120', 'attackerRemainingLifePercentage': '0.25', 'attackerPlayerPower': 900, 'defenderId': '" + this.signedInId + "', "
                + "'defenderFame': '80', 'winnerId': 'E1', 'eventId': 'ArenaLeague', 'matchDifficulty': 'HARD', 'attackerFameDiff': 12, 'rewardClaimed': 1}]}}");
            this.BootOnline();
            GameSparksManager gameSparks = FENLAREXOnlineManager.Instance.GetComponent<GameSparksManager>();

            List<MatchResultSummary> results = null;
            // The direct call goes out first and the controller's forced check second, which gives
            // the order of the deleteResults values below.
            gameSparks.RetrieveMatchResults(true, (_response, _results) => results = _results);
            MultiplayerEventsController.Instance.ForceCheckForNewMultiplayerResults();
            EngineLoop.Step(2);

            // The direct call with true sends deleteResults 1; the controller's check sends 0.
            Assert.Equal(1L, this.Sent("RETRIEVE_MATCH_RESULTS")[0].GetLong("deleteResults"));
            Assert.Equal(0L, this.Sent("RETRIEVE_MATCH_RESULTS")[1].GetLong("deleteResults"));
            MatchResultSummary summary = Assert.Single(results);
            Assert.Equal("R1", summary.GetId());
            Assert.Equal("One", summary.attacker.name);
            Assert.Equal(120, summary.attacker.fame);
            // The string '0.25' is expected as 0.25f, and '120' and '80' as whole numbers.
            Assert.Equal(0.25f, summary.attacker.remainingLifePercentage);
            Assert.Equal(900L, summary.attacker.playerPower);
            Assert.Equal(this.signedInId, summary.defender.playerId);
            Assert.Equal(80, summary.defender.fame);
            Assert.Equal(MatchDifficulties.HARD, summary.difficulty);
            Assert.True(summary.rewardClaimed);
            // The controller's check found the one result, so new results are reported.
            Assert.True(MultiplayerEventsController.Instance.ThereAreNewMatchResults());

            this.answers["RETRIEVE_MATCH_RESULTS"] = _r => Error("TIMEOUT");
            MultiplayerEventsController.Instance.ForceCheckForNewMultiplayerResults();
            EngineLoop.Step(2);
            // After an answer with errors, no new results are reported.
            Assert.False(MultiplayerEventsController.Instance.ThereAreNewMatchResults());
        }
    }
}
