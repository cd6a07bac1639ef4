/*
 * Drives the five multiplayer tutorial stages of the City through the real game loop, with each
 * online request answered by a function the test stores in answers under the request's name.
 * BootOnlineCity installs those answers before BootCity, so what the server reports at boot
 * decides which stage starts. Hire fixes Unity's random sequence so the generated gladiator is the
 * same on every run. WaitForCombat and WaitForCity step the engine until the scene switch has
 * finished, and Place then puts the player's gladiator on the field. Each test checks the active
 * stage, clicks through its panel and checks that the stage is recorded as done.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>TUTORIAL-2: the multiplayer tutorials, with the game online (the game server's stand-in answering). City 1
    /// starts when the city reaches its level, plays the intro video and leads to the league's defence setup, where the
    /// combat scene's MultiplayerCombat tutorial runs; back in the City, City 2 leads to the first league match. City 3
    /// follows a league match, City 4 the server's new results, City 5 an outdated league defence.</summary>
    public class TutorialMultiplayerTests : CityTestBase
    {
        /// <summary>
        /// The league is loaded by name on every read rather than cached; the tests use its name,
        /// its name key and its data template.
        /// </summary>
        private static LeagueEvent League
        {
            get { return MultiplayerEvent.LoadEvent<LeagueEvent>("LeagueEvent"); }
        }

        /// <summary>Boots online into the City; the server has no results of matches against the player unless the test's
        /// answers say otherwise.</summary>
        private void BootOnlineCity(Action _answers = null)
        {
            this.ServeOnline();
            // The default is an empty result list, set before _answers runs so that a test's own
            // answer for the same key replaces it, and set before BootCity because boot asks for
            // these results.
            this.answers["RETRIEVE_MATCH_RESULTS"] = _r => Json("{'scriptData': {'matchResults': []}}");
            if (_answers != null)
            {
                _answers();
            }
            this.BootCity();
        }

        private static CityFighter Hire()
        {
            // Seeding with 1 before generating makes the hired gladiator repeatable across runs.
            UnityEngine.Random.InitState(1);
            return City.AddGladiator(FighterManager.Instance.GenerateAIFighterData(FighterTypes.SWORD_SHIELD, 1, 1, true, 1f,
                Resources.Load<FighterPresetSO>("DefaultFighterPreset"), false));
        }

        private static bool Done<T>() where T : TutorialConsumableStage
        {
            return Tutorial.Instance.isTutorialDone<T>();
        }

        private static MultiplayerEventInfo FirstEvent()
        {
            return CityHud.Instance.multiplayerEventsWindow.GetFirstEventObjectforTutorial().GetComponent<MultiplayerEventInfo>();
        }

        private static CombatManager WaitForCombat()
        {
            // Steps up to 1000 frames until the combat manager is idle and fails the test
            // otherwise, then runs five more frames before the scene is used.
            Assert.True(Combat.CombatTestBase.StepUntil(() => Combat.CombatTestBase.IsIdle(CombatManager.Instance), 1000));
            EngineLoop.Step(5);
            return CombatManager.Instance;
        }

        private static void WaitForCity()
        {
            // CityManager.Instance is checked for null first because no City manager exists while
            // the scene is still loading.
            Assert.True(Combat.CombatTestBase.StepUntil(() => CityManager.Instance != null && CityManager.Instance.IsInitialized, 1000));
            EngineLoop.Step(10);
        }

        /// <summary>The player's gladiator placed in the combat, once his entry is over.</summary>
        private static void Place(CombatManager _cm, CityFighter _fighter)
        {
            // Places the gladiator at (-3, 0, 1) facing +x, then steps up to 300 frames until the
            // manager allows the combat to start.
            _cm.AddPlayerFighterManually(_fighter.Data, new Vector3(-3f, 0f, 1f), Quaternion.LookRotation(Vector3.right), true, null, true);
            Assert.True(Combat.CombatTestBase.StepUntil(() => _cm.CanStartCombat(), 300));
        }

        [Fact]
        public void City1StartsAtItsCityLevel_ThenMultiplayerCombatAtTheLeagueDefence_ThenCity2LeadsToTheLeagueMatch()
        {
            this.BootOnlineCity();
            CityFighter fighter = Hire();
            // Below the tutorial's city level the multiplayer button stays hidden.
            Assert.False(CityHud.Instance.multiplayerButton.gameObject.activeSelf);

            // Adds exactly the XP missing to reach the level-3 total: with 40 XP and a level-3
            // total of 300, it adds 260, so the city lands exactly on the level that starts City
            // 1.
            City.AddXp((int)GameFSM.Instance.prefabs.cityExperienceModule.GetLevelTotalExp(3) - GameFSM.userSaveGame.user.GetXp(), City.transform);
            // Two frames let the level-up queue and start City 1.
            EngineLoop.Step(2);
            Assert.IsType<MultiplayerCity1Tutorial>(Tutorial.Instance.ActiveStage);
            Click(TutorialPanel.Instance.nextButton);
            // No copy of the video was downloaded (no network): it is streamed from its address.
            Assert.Equal("http://media-cdn.example/gladiators-heroes/IntroMultiplayer.mp4", Handheld.lastMovie);
            Click(TutorialPanel.Instance.nextButton);
            Click(CityHud.Instance.multiplayerButton);
            Assert.True(CityHud.Instance.multiplayerEventsWindow.IsOpened);
            Assert.Equal(RebornLocalization.Get(League.eventNameKey), FirstEvent().eventNameLabel.text);
            Click(FirstEvent().configureButton);
            // Pressing configure is what finishes City 1, before the combat scene loads.
            Assert.True(Done<MultiplayerCity1Tutorial>());

            CombatManager cm = WaitForCombat();
            Assert.Equal(MatchTypes.MULTIPLAYER_EVENT_CONFIG, cm.MatchSnapshot.type);
            Assert.IsType<MultiplayerCombatTutorial>(Tutorial.Instance.ActiveStage);
            // Its text stays over the setup (its Next leaves it there), whose gladiator cards take taps; once the gladiator is
            // placed, its arrow points at the save button, which saves the defence.
            Click(TutorialPanel.Instance.nextButton);
            NewCombatHud hud = cm.GetCombatHud();
            // The first gladiator card must still take taps while the tutorial text sits over the
            // setup.
            Assert.True(hud.multiplayerEventConfigState.fightersScroll[0].button.interactable);
            Place(cm, fighter);
            RebornButton save = hud.multiplayerEventConfigState.saveConfigButton;
            Assert.True(Combat.CombatTestBase.StepUntil(() => save.interactable, 300));
            // Stage step 1 is the arrow on the save button, reached once the gladiator is placed.
            Assert.Equal(1, Tutorial.Instance.ActiveStage.CurrentStage);
            Click(save);
            Assert.True(Done<MultiplayerCombatTutorial>());

            WaitForCity();
            // Saving the defence stores the league's entry in the game data, and City 2 follows
            // once the City is back.
            Assert.NotNull(GameFSM.gameData.SearchMultiplayerEvent(League.GetName()));
            Assert.IsType<MultiplayerCity2Tutorial>(Tutorial.Instance.ActiveStage);
            Click(TutorialPanel.Instance.nextButton);
            Click(TutorialPanel.Instance.nextButton);
            Click(CityHud.Instance.multiplayerButton);
            EngineLoop.Step(2);
            // Tapping the buy button of enter combat is what finishes City 2.
            Click(FirstEvent().enterCombatButton.buyButton);
            Assert.True(Done<MultiplayerCity2Tutorial>());
        }

        [Fact]
        public void AfterALeagueMatchThePlayerPlayed_City2IsSkippedAndCity3ShowsTheDialogOfItsLoss()
        {
            // City 1 is marked consumed before boot so it does not start at level 3, while City 2
            // is left pending for this test to skip.
            this.save.MarkTutorialStageConsumed(typeof(MultiplayerCity1Tutorial));
            this.BootOnlineCity();
            CityFighter fighter = Hire();
            City.AddXp((int)GameFSM.Instance.prefabs.cityExperienceModule.GetLevelTotalExp(3) - GameFSM.userSaveGame.user.GetXp(), City.transform);
            MultiplayerEventData defence = MultiplayerEventData.NewFromMultiplayerEvent(League);
            defence.fightersConfig.Add(new MultiplayerEventData.FighterEventConfig { fighterId = fighter.Data.id });
            // The defence is stored with season index 0 and the hired gladiator, so the league can
            // be entered straight away.
            defence.RefreshSeasonIndex(0);
            GameFSM.gameData.UpdateOrCreateMultiplayerEvent(defence);
            // The opponent's answers are installed after boot but before the match button is
            // pressed.
            this.ServeOpponent();

            Click(CityHud.Instance.multiplayerButton);
            EngineLoop.Step(2);
            Click(FirstEvent().enterCombatButton.buyButton);
            CombatManager cm = WaitForCombat();
            Assert.Equal(MatchTypes.MULTIPLAYER, cm.MatchSnapshot.type);
            Place(cm, fighter);
            cm.StartCombat();
            EngineLoop.Step(30);
            // Surrendering after 30 frames makes the match a loss; PlayToResult then steps up to
            // 2000 frames until there is a result.
            cm.Surrender();
            Assert.True(Combat.CombatTestBase.PlayToResult(cm, 2000));
            cm.Exit(CombatManager.EXIT_REASON.MATCH_ENDED);

            WaitForCity();
            Assert.True(Done<MultiplayerCity2Tutorial>());
            MultiplayerCity3Tutorial tutorial = Assert.IsType<MultiplayerCity3Tutorial>(Tutorial.Instance.ActiveStage);
            // The second dialog is the loss's.
            Assert.Equal(2, tutorial.dialogIndex);
            Click(TutorialPanel.Instance.nextButton);
            Assert.True(Done<MultiplayerCity3Tutorial>());
        }

        /// <summary>The league's board holds one opponent, E1, whose save (as uploaded to the server) defends the league
        /// with one gladiator.</summary>
        private void ServeOpponent()
        {
            GameData enemySave = new GameData();
            enemySave.fighters.Add(FighterManager.Instance.GenerateAIFighterData(FighterTypes.SWORD_SHIELD, 1, 1, true, 1f,
                Resources.Load<FighterPresetSO>("DefaultFighterPreset"), false));
            MultiplayerEventData enemyDefence = MultiplayerEventData.NewFromMultiplayerEvent(League);
            // The opponent's gladiator is placed at (2, 0, 3), across the field from the player's
            // (-3, 0, 1).
            enemyDefence.fightersConfig.Add(new MultiplayerEventData.FighterEventConfig { fighterId = enemySave.fighters[0].id, position = new Vector3(2f, 0f, 3f) });
            enemySave.UpdateOrCreateMultiplayerEvent(enemyDefence);
            // The opponent's save is written under dataFolder as UP1, the upload id that
            // LOAD_USER_INFO reports; .GetUploadedRequest then answers with a file URL into the
            // same folder, so the game downloads this file.
            File.WriteAllBytes(Path.Combine(this.dataFolder, "UP1"), FENLAREXSerializator<GameData>.SerializeToBytes(enemySave, ConversionMode.None));
            // Double quotes become single quotes so the JSON splices into the single-quoted answer
            // strings.
            string joined = Newtonsoft.Json.JsonConvert.SerializeObject(UserInfo.MultiplayerEvent.ToJSON(new UserInfo.MultiplayerEvent { eventId = League.name })).Replace('"', '\'');
            // The board answer is keyed by whatever lbShortCode was requested, so any leaderboard
            // the game asks for holds E1.
            this.answers["AROUND_DIFFICULTY_LEADERBOARD_REQUEST"] = _r => Json("{'scriptData': {'" + _r.GetString("lbShortCode") + "': [{'userId': 'E1', 'userName': 'One'}]}}");
            // A request without playerIdTarget gets an empty player; any other id gets the
            // opponent, whose compatibilityVersion is copied from the player's so the two saves
            // match.
            this.answers["LOAD_USER_INFO"] = _r => _r.GetString("playerIdTarget") == null ? Json("{'scriptData': {}}") : Json("{'scriptData': {'player': {"
                + "'playerID': '" + _r.GetString("playerIdTarget") + "', 'customUserName': 'One', 'fame': 321, 'gameDataUploadId': 'UP1', "
                + "'compatibilityVersion': " + GameFSM.userSaveGame.user.compatibilityVersion + ", 'multiplayerEvents': {'" + League.name + "': " + joined + "}}}}");
            this.answers[".GetUploadedRequest"] = _r => Json("{'url': 'file://" + this.dataFolder + "/" + _r.GetString("uploadId") + "'}");
        }

        [Fact]
        public void City4StartsWhenTheServerHasNewResultsOfMatchesAgainstThePlayer()
        {
            // me is set inside the authentication answer and read later by the results answer, so
            // defenderId is the player's own id built from the userName sent, which makes the
            // result a match against the player.
            string me = null;
            this.BootOnlineCity(() =>
            {
                this.answers[".AuthenticationRequest"] = _r => Json("{'userId': '" + (me = "ID-" + _r.GetString("userName")) + "'}");
                this.answers["RETRIEVE_MATCH_RESULTS"] = _r => Json("{'scriptData': {'matchResults': [{'id': 'R1', 'attackerId': 'E1', "
                    + "'attackerName': 'One', 'attackerFame': '120', 'defenderId': '" + me + "', 'defenderFame': '80', 'winnerId': 'E1', "
                    + "'eventId': 'LeagueEvent', 'matchDifficulty': 'NORMAL'}]}}");
            });

            Assert.IsType<MultiplayerCity4Tutorial>(Tutorial.Instance.ActiveStage);
            Click(TutorialPanel.Instance.nextButton);
            Assert.True(Done<MultiplayerCity4Tutorial>());
        }

        [Fact]
        public void City5StartsOnAnOutdatedLeagueDefence()
        {
            // A league entry made straight from the template, without RefreshSeasonIndex as in the
            // City 3 test, is what starts City 5; the boot is not online.
            this.save.UpdateOrCreateMultiplayerEvent(MultiplayerEventData.NewFromMultiplayerEvent(League));
            this.BootCity();

            Assert.IsType<MultiplayerCity5Tutorial>(Tutorial.Instance.ActiveStage);
            Click(TutorialPanel.Instance.nextButton);
            Assert.True(Done<MultiplayerCity5Tutorial>());
            // No other stage is queued after City 5.
            Assert.Null(Tutorial.Instance.ActiveStage);
        }
    }
}
