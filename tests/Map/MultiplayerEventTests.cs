/*
 * Tests of multiplayer events from the city: the events window and its defence setup, a league
 * match that is paid, fought and uploaded, a clan-war attack from its map, the developer scene's
 * league player list, the results window's revenge offer, and the City HUD badge. Server requests
 * are answered from the answers dictionary, keyed by event key, with single-quoted JSON built
 * inside the tests. Several tests wrap GS.RequestHandler so every request is recorded before it is
 * passed on, and then assert on the recorded requests. ServeEnemy writes an enemy save to the data
 * folder and answers every request needed to find and load player E1 as an opponent.
 * Random.InitState fixes the generated fighters.
 */
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>MAP-8: the multiplayer events window lists the events (Resources/Matches/MultiplayerEvents and the
    /// server's board), an event without a defence goes to its defence setup, and the City HUD badge counts such events.
    /// ONLINE-2: a league match from the window is paid once, placed, fought, and its result reaches the server; the results
    /// window offers revenge. ONLINE-4: a clan-war attack from the clan wars map is fought and posts its points. The developer
    /// scene lists the league leaderboard's players and attacks one.</summary>
    public class MultiplayerEventTests : MapTestBase
    {
        private void BootToCity()
        {
            // The online answers are set up before booting, and the boot then continues to play.
            this.ServeOnline();
            this.BootToPlay();
            // The boot may stop in another state; if so, the city scene is entered and waited for
            // until its HUD exists.
            if (GameFSM.Instance.fsm.GetCurrentState() != GameFSM.Instance.cityState)
            {
                GameFSM.Instance.GoToCityScene();
                Assert.True(this.StepUntil(() => GameFSM.Instance.fsm.GetCurrentState() == GameFSM.Instance.cityState && CityHud.Instance != null));
            }
        }

        /// <summary>Waits for the multiplayer match's placement state in the combat HUD.</summary>
        private NewCombatHud WaitForMultiplayerPlacement()
        {
            NewCombatHud hud = null;
            // The lambda also assigns hud, with a limit of 3000 steps, so the found HUD is
            // returned once it reaches the multiplayer state.
            Assert.True(this.StepUntil(() => CombatManager.Instance != null && Combat.CombatTestBase.IsIdle(CombatManager.Instance)
                && (hud = Object.FindObjectOfType<NewCombatHud>()) != null && hud.Fsm.GetCurrentState() == hud.multiplayerState, 3000));
            return hud;
        }

        /// <summary>The player's card, then a cell of the arena (placing does not loop: combat Idle -> Idle), then the fight
        /// to its result.</summary>
        private void PlaceOneAndFight(NewCombatHud _hud)
        {
            CombatManager cm = CombatManager.Instance;
            EngineLoop.Step(30);
            // Tapping the first card and then the arena cell at (-3, 0, 0) places one gladiator;
            // combat can start only after that placement.
            Tap(_hud.multiplayerState.fightersScroll[0].button);
            Combat.ArenaTests.Tap(new Vector3(-3f, 0f, 0f));
            Assert.True(this.StepUntil(() => cm.CanStartCombat(), 300));
            Tap(_hud.multiplayerState.toCombatButton);
            // The fight gets up to 8000 steps to produce results, and 5 more steps pass before the
            // caller asserts.
            Assert.True(this.StepUntil(() => cm.MatchResults != null, 8000));
            EngineLoop.Step(5);
        }

        [Fact]
        public void EventsWindow_ListsTheEvent_AndEntersItsDefenceSetup()
        {
            this.BootToCity();
            MultiplayerEventsWindow window = CityHud.Instance.multiplayerEventsWindow;

            window.Open();

            Assert.True(window.IsOpened);
            // GetFirstEventObjectforTutorial is used only to reach the first entry in the list.
            MultiplayerEventInfo entry = window.GetFirstEventObjectforTutorial().GetComponent<MultiplayerEventInfo>();
            // The league comes first (the local events sorted by their order index).
            Assert.Equal(RebornLocalization.Get("LEAGUE_EVENT_NAME"), entry.eventNameLabel.text);
            // No defence is saved for the event yet: the entry offers its setup, not the fight.
            Assert.True(entry.configureButton.gameObject.activeSelf);
            Assert.False(entry.enterCombatButton.gameObject.activeSelf);

            Tap(entry.configureButton);

            // Configuring hands the combat a snapshot of type MULTIPLAYER_EVENT_CONFIG instead of
            // a match.
            MatchSnapshot config = SnapshotSentToCombat();
            Assert.Equal(MatchTypes.MULTIPLAYER_EVENT_CONFIG, config.type);
            Assert.False(window.IsOpened);
        }

        [Fact]
        public void LeagueMatch_IsPaidOnce_Placed_Fought_AndItsResultReachesTheServer()
        {
            Random.InitState(3);
            this.BootToCity();
            List<GSRequestData> sent = new List<GSRequestData>();
            System.Func<GSRequestData, GSData> server = GS.RequestHandler;
            // Each request is appended to sent and passed to the previous handler, so the answers
            // stay the same.
            GS.RequestHandler = _r => { sent.Add(_r); return server(_r); };
            LeagueEvent league = Resources.Load<LeagueEvent>("Matches/MultiplayerEvents/LeagueEvent");
            // A generated AI fighter is added to the player's own save, so the player has someone
            // to place.
            FighterData mine = FighterManager.Instance.GenerateAIFighterData(FighterTypes.SWORD_SHIELD, 0, 1, false, 1f, null, false);
            GameFSM.gameData.AddFighter(mine);
            // A saved defence for the league, dated with the server time and carrying its current
            // season index, makes the entry offer the fight instead of the setup.
            MultiplayerEventData defence = MultiplayerEventData.NewFromMultiplayerEvent(league);
            defence.fightersConfig.Add(new MultiplayerEventData.FighterEventConfig { fighterId = mine.id, position = new Vector3(-3, 0, 0) });
            defence.RefreshDate(TimeManager.Instance.GetServerTime());
            defence.RefreshSeasonIndex(league.GetCurrentSeasonConfigIndex(GameFSM.userSaveGame.GetUserInfo(), TimeManager.Instance.GetServerTime()));
            GameFSM.gameData.UpdateOrCreateMultiplayerEvent(defence);
            this.ServeEnemy(league);
            // Entering charges 50 from the 600, so 550 remain before placement, and the fight must
            // not charge again.
            SetResource(ResourceTypes.GOLD, 600);

            CityHud.Instance.multiplayerEventsWindow.Open();
            Tap(CityHud.Instance.multiplayerEventsWindow.GetFirstEventObjectforTutorial().GetComponent<MultiplayerEventInfo>().enterCombatButton.buyButton);
            NewCombatHud hud = this.WaitForMultiplayerPlacement();
            CombatManager cm = CombatManager.Instance;
            // The opponent search must ask the UpdateLeagueScores board.
            Assert.Equal("UpdateLeagueScores", sent.First(r => r.GetString("eventKey") == "AROUND_DIFFICULTY_LEADERBOARD_REQUEST").GetString("lbShortCode"));
            Assert.Equal(550, (int)FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.GOLD));

            this.PlaceOneAndFight(hud);

            Assert.Equal(550, (int)FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.GOLD));
            Assert.Same(hud.gameOverState, hud.Fsm.GetCurrentState());
            // Exactly one result upload is made: the player attacks, E1 from ServeEnemy defends,
            // and the winner comes from the match results.
            GSRequestData upload = Assert.Single(sent, r => r.GetString("eventKey") == "SAVE_MATCH_RESULT");
            Assert.Equal(GameFSM.userSaveGame.GetUserInfo().GetUserId(), upload.GetString("attackerId"));
            Assert.Equal("E1", upload.GetString("defenderId"));
            Assert.Equal(cm.MatchResults.winner.id, upload.GetString("winnerId"));
            Assert.Equal("LeagueEvent", upload.GetString("eventId"));
            // The server's answer ends the season.
            Assert.Equal(4, GameFSM.liveData.seasonIndex);
        }

        /// <summary>The enemy leads arena 0 (one of its players defends it); arena 1 it does not lead, so its attack is
        /// fought against the AI raid.</summary>
        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void ClanWarAttack_FromTheMap_IsFought_AndItsPointsReachTheServer(int _arena)
        {
            Random.InitState(3);
            // The team answer puts the player in clan T1 with the war state set to InWar, which
            // lets the clan wars button appear.
            this.answers["GET_MY_TEAM"] = _r => Json("{'scriptData': {'teams': [{'teamType': 'CLAN', 'teamId': 'T1', 'teamName': 'Wolves', "
                + "'owner': {'id': 'P2', 'displayName': 'Two'}, 'members': [{'id': 'P2', 'displayName': 'Two', 'online': false}]}], "
                + "'extra': {'minRank': 5, 'isOpen': true, 'totalRank': 300, 'totalPower': 900, 'time': 864000000, 'lastEvent': 42, 'clanWarState': " + (int)ClanWarState.InWar
                + ", 'roles': [], 'playerLevel': [3], 'playerFame': [1], 'playerPower': [1], 'playerIcon': [1], 'playerActivity': [0]}}}");
            // The war's teams carry their orders (an object keyed by order), the arenas are three: the enemy leads the first.
            this.answers["CLAN_WARS_GET_DETAILS"] = _r => Json("{'scriptData': {'IsDetailed': true, 'IsParticipant': true, 'Details': {'ownerTeamID': 'T1', "
                + "'teams': [{'id': 'T1', 'teamName': 'Wolves', 'orders': {'o1': {'playerId': 'P2', 'orderType': 1, 'targetIndex': 0}}}, {'id': 'T9', 'teamName': 'Bears'}], "
                + "'arenas': [{'score': -3}, {'score': 0}, {'score': 2}]}}}");
            // One enemy player, E1, is found for an attack on an arena the enemy does not lead.
            this.answers["CLAN_WARS_FIND_PLAYERS"] = _r => Json("{'scriptData': {'players': [{'id': 'E1', 'power': 100}]}}");
            // The ArenaScore of 7 in this answer is checked against the arena at the end.
            this.answers["CLAN_WARS_POST_ATTACK_RESULT"] = _r => Json("{'scriptData': {'ArenaScore': 7, 'NextAttack': 1700000600000}}");
            this.BootToCity();
            List<GSRequestData> sent = new List<GSRequestData>();
            System.Func<GSRequestData, GSData> server = GS.RequestHandler;
            GS.RequestHandler = _r => { sent.Add(_r); return server(_r); };
            this.ServeEnemy(Resources.Load<LeagueEvent>("Matches/MultiplayerEvents/LeagueEvent"));
            // The clan war's event has no board of its own: a search on it finds no one.
            this.answers["AROUND_DIFFICULTY_LEADERBOARD_REQUEST"] = _r => Json("{'scriptData': {}}");
            GameFSM.gameData.AddFighter(FighterManager.Instance.GenerateAIFighterData(FighterTypes.SWORD_SHIELD, 0, 1, false, 1f, null, false));

            // The clan wars button appears only after the team answer arrives, which is waited for
            // up to 300 steps.
            Assert.True(this.StepUntil(() => CityHud.Instance.clanWarsButton.gameObject.activeSelf, 300));
            Tap(CityHud.Instance.clanWarsButton);
            // The scene has to be loaded, its details received, and no details request still in
            // flight before an arena is tapped.
            Assert.True(this.StepUntil(() => GameFSM.Instance.fsm.GetCurrentState() == GameFSM.Instance.clanWarsState && ClanWarsScene.Instance != null
                && ClanWarsManager.Instance.Details != null && !ClanWarsManager.Instance.IsRequestingDetails(), 1500));
            // The single order from the details answer names P2 on arena 0.
            Assert.Equal("P2", ClanWarsManager.Instance.MyTeam.orders.Single().playerId);
            Tap(ClanWarsScene.Instance.capturePoints[_arena].GetComponent<RebornButton>());
            NewCombatHud hud = this.WaitForMultiplayerPlacement();
            CombatManager cm = CombatManager.Instance;
            Assert.IsType<ClanWarMultiplayerEvent>(cm.BaseMatch);
            // Only arena 0, which the enemy leads, is defended by a human player.
            Assert.Equal(_arena == 0, cm.MatchSnapshot.enemyInfo.isHuman);

            this.PlaceOneAndFight(hud);

            GSRequestData post = Assert.Single(sent, r => r.GetString("eventKey") == "CLAN_WARS_POST_ATTACK_RESULT");
            Assert.Equal("T1", post.GetString("teamId"));
            Assert.Equal((long)_arena, post.GetLong("arenaIndex"));
            // Points are positive exactly when the player won.
            Assert.Equal(cm.MatchResults.IAmTheWinner(), post.GetLong("points") > 0);
            // The server's answer is the arena's new score.
            Assert.Equal(7, ClanWarsScene.Instance == null ? ClanWarsManager.Instance.Details.extraData.arenas[_arena].score : ClanWarsScene.Instance.capturePoints[_arena].Score);
        }

        /// <summary>The league's board holds player E1, whose uploaded save defends the league with a gladiator; the
        /// match's result is answered with the end of season 4.</summary>
        [Fact]
        public void DeveloperScene_ListsTheLeaguePlayers_AndAttacksOne_ThenComesBack()
        {
            Random.InitState(3);
            this.BootToCity();
            this.ServeEnemy(Resources.Load<LeagueEvent>("Matches/MultiplayerEvents/LeagueEvent"));
            GameFSM.gameData.AddFighter(FighterManager.Instance.GenerateAIFighterData(FighterTypes.SWORD_SHIELD, 0, 1, false, 1f, null, false));

            List<string> exceptions = new List<string>();
            // Exception log messages are collected during the whole developer-scene flow, and the
            // handler is removed once the flow has returned.
            Application.LogCallback onLog = (_text, _trace, _type) => { if (_type == LogType.Exception) exceptions.Add(_text); };
            Application.logMessageReceived += onLog;
            GameFSM.Instance.GoToDeveloperScene();
            // The row list is filled from ServeEnemy's leaderboard answer, so one row for One is
            // expected.
            Assert.True(this.StepUntil(() => DeveloperMenu.instance != null && DeveloperMenu.instance.playersContainer.childCount > 0, 300));
            PlayerMatchmakingDeveloperRow row = Assert.Single(DeveloperMenu.instance.playersContainer.GetComponentsInChildren<PlayerMatchmakingDeveloperRow>());
            Assert.Equal("One", row.userLabel.text);
            row.attackButton.onClick.Invoke();
            NewCombatHud hud = this.WaitForMultiplayerPlacement();
            Assert.Equal("E1", CombatManager.Instance.MatchSnapshot.enemyInfo.id);
            this.PlaceOneAndFight(hud);
            // Leaving with MATCH_ENDED must bring the game back to the developer scene, which is
            // waited for up to 600 steps.
            CombatManager.Instance.Exit(CombatManager.EXIT_REASON.MATCH_ENDED);

            Assert.True(this.StepUntil(() => GameFSM.Instance.fsm.GetCurrentState() == GameFSM.Instance.developerSceneState, 600));
            Application.logMessageReceived -= onLog;
            // A developer-mode fight starts with the fighters' own skills.
            Assert.Empty(exceptions);
        }

        private void ServeEnemy(MultiplayerEvent _league)
        {
            // The enemy's save holds one fighter built from DefaultFighterPreset, which defends
            // the league at (2, 0, 3).
            GameData enemySave = new GameData();
            enemySave.fighters.Add(FighterManager.Instance.GenerateAIFighterData(FighterTypes.SWORD_SHIELD, 1, 1, true, 1f,
                Resources.Load<FighterPresetSO>("DefaultFighterPreset"), false));
            MultiplayerEventData defence = MultiplayerEventData.NewFromMultiplayerEvent(_league);
            defence.fightersConfig.Add(new MultiplayerEventData.FighterEventConfig { fighterId = enemySave.fighters[0].id, position = new Vector3(2, 0, 3) });
            enemySave.UpdateOrCreateMultiplayerEvent(defence);
            // The save is written as file UP1 in the data folder; the .GetUploadedRequest answer
            // below points at that file, so downloading the upload reads it back.
            System.IO.File.WriteAllBytes(System.IO.Path.Combine(this.dataFolder, "UP1"), FENLAREXSerializator<GameData>.SerializeToBytes(enemySave, ConversionMode.None));
            // Double quotes become single quotes so the event JSON can be spliced into the
            // single-quoted answers.
            string joined = Newtonsoft.Json.JsonConvert.SerializeObject(UserInfo.MultiplayerEvent.ToJSON(new UserInfo.MultiplayerEvent { eventId = _league.name })).Replace('"', '\'');
            // The answer is keyed by whatever lbShortCode was asked for, so every board lists E1.
            this.answers["AROUND_DIFFICULTY_LEADERBOARD_REQUEST"] = _r => Json("{'scriptData': {'" + _r.GetString("lbShortCode") + "': [{'userId': 'E1', 'userName': 'One'}]}}");
            // Without playerIdTarget the request is for the player's own info and gets an empty
            // answer. Otherwise it returns E1 with upload UP1 and the player's own
            // compatibilityVersion, so the save is accepted, and with the league listed among E1's
            // events.
            this.answers["LOAD_USER_INFO"] = _r => _r.GetString("playerIdTarget") == null ? Json("{'scriptData': {}}") : Json("{'scriptData': {'player': {"
                + "'playerID': 'E1', 'customUserName': 'One', 'fame': 321, 'gameDataUploadId': 'UP1', "
                + "'compatibilityVersion': " + GameFSM.userSaveGame.user.compatibilityVersion + ", 'multiplayerEvents': {'" + _league.name + "': " + joined + "}}}}");
            this.answers[".GetUploadedRequest"] = _r => Json("{'url': 'file://" + this.dataFolder + "/" + _r.GetString("uploadId") + "'}");
            this.answers["GET_SERVER_TIME"] = _r => Json("{'scriptData': {'serverTime': 1700000000000}}");
            this.answers["SAVE_MATCH_RESULT"] = _r => Json("{'scriptData': {'SEASON_ENDED': 4, 'SEASON_END_DATE': 1700000000000}}");
        }

        [Fact]
        public void ResultsWindow_ListsTheResults_AndOffersRevengeOnALostDefence()
        {
            // Two results: E1 beat the player in R1, and the player won R2, so only R1 offers
            // revenge.
            this.answers["RETRIEVE_MATCH_RESULTS"] = _r => Json("{'scriptData': {'matchResults': ["
                + "{'id': 'R1', 'attackerId': 'E1', 'attackerName': 'One', 'winnerId': 'E1', 'eventId': 'LeagueEvent', 'matchDifficulty': 'NORMAL'},"
                + "{'id': 'R2', 'attackerId': 'E2', 'attackerName': 'Two', 'winnerId': '" + GameFSM.userSaveGame.GetUserInfo().GetUserId() + "', 'eventId': 'LeagueEvent', 'matchDifficulty': 'NORMAL'}]}}");
            this.BootToCity();
            MultiplayerResultsWindow window = CityHud.Instance.multiplayerResultsWindow;
            // The City's start asks about notifications first, then for the results of the matches played against the player.
            Assert.True(this.StepUntil(() => CityHud.Instance.yesNoWindow.IsOpened, 300));
            Tap(CityHud.Instance.yesNoWindow.noButton);
            Assert.True(this.StepUntil(() => window.IsOpened, 600));

            // Each active label's text before its ':' is the attacker's name, listed in the order
            // of the results.
            Assert.Equal(new[] { "One", "Two" }, window.resultsContent.GetComponentsInChildren<Text>().Where(t => t.gameObject.activeSelf)
                .Select(t => t.text.Split(':')[0]));
            RebornButton revenge = Assert.Single(window.resultsContent.GetComponentsInChildren<RebornButton>().Where(b => b.gameObject.activeSelf));
            Tap(revenge);

            Assert.False(window.IsOpened);
            // Revenge goes through the loading state to the multiplayer combat handshake, carrying
            // E1 and the id of result R1.
            Assert.Same(GameFSM.Instance.multiplayerCombatHandshakeState, GameFSM.Instance.loadingState.nextState);
            Assert.Equal("E1", GameFSM.Instance.loadingState._newStateParameters["enemyUserId"]);
            Assert.Equal("R1", GameFSM.Instance.loadingState._newStateParameters["idOfMatchResultSummaryIfRevenge"]);
        }

        [Fact]
        public void Badge_CountsTheEventsWithoutADefence()
        {
            this.BootToCity();

            MultiplayerEventsNotificationBadge badge = CityHud.Instance.GetComponentInChildren<MultiplayerEventsNotificationBadge>(true);
            // The badge is shown while any event lacks a defence, and its label gives the count.
            Assert.True(badge.badget.activeSelf);
            // The league and the arena cup.
            Assert.Equal("2", badge.quantityLabel.text);
        }
    }
}
