using System;
using System.Collections;
using System.IO;
using System.Linq;
using GameSparks.Core;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>MAP-6: a single-player event from the server's catalogue is placed on the map, its stages are played one
    /// after the other from its window, and its reward is claimed once it ends.</summary>
    public class SinglePlayerEventTests : MapTestBase
    {
        private const string EVENT = "spe1";

        /// <summary>A two-stage chained event, live since yesterday; stage 0 guarantees 20 hard coins.</summary>
        private static string EventEntry()
        {
            string stage = "{'matchMode': 'DEFAULT', 'difficulty': 'NORMAL', 'scene': 'Battle_Arena_1', "
                + "'combats': [{'combatPreset': 'Matches/CampaignMatches/FirstCombatMission/FirstCombatEnemies', 'stageFighters': []}], "
                + "'hasSpecialReward': {0}, 'specialReward': {'hardCoinsContent': 20}}";
            return "{'_id': {'$oid': '" + EVENT + "'}, 'body': {'titleKey': 'SPE_TITLE', 'descriptionKey': 'SPE_DESC', 'imgUrl': 'spe1.png', "
                + "'previewDateString': '" + Date(-2) + "', 'startDateString': '" + Date(-1) + "', 'endDateString': '" + Date(2) + "', 'fixedSeed': 7, "
                + "'chainedMatches': {'chainedType': 'CHAINED', 'stages': [" + stage.Replace("{0}", "true") + ", " + stage.Replace("{0}", "false") + "]}}}";
        }

        private static string Date(int _days)
        {
            return DateTime.UtcNow.AddDays(_days).ToString("yyyy-MM-ddTHH:mm:ssZ");
        }

        private void ServeTheEvent()
        {
            this.ServeOnline();
            this.answers["GET_SP_AND_SEASON_EVENTS"] = _r => Json("{'scriptData': {'result': "
                + (_r.GetString("collectionName") == "singleplayerEvents" ? "[" + EventEntry() + "]" : "[]") + "}}");
        }

        private void BootWithEvent()
        {
            this.ServeTheEvent();
            this.BootAndEnterMap(AddGladiator);
            // A new event's building pops in after the camera has flown to it.
            EngineLoop.Step(60);
            SetResource(ResourceTypes.GOLD, 100);
        }

        private static SinglePlayerEventMissionButton Building()
        {
            return MapManager.Instance.paths.SelectMany(p => p.singlePlayerEvents).Select(p => p.GetComponentInChildren<SinglePlayerEventMissionButton>(true)).Single(b => b != null);
        }

        /// <summary>Taps the event's building and attacks from its window; returns the stage sent to the combat.</summary>
        private static int AttackFromTheWindow()
        {
            Tap(Building().btn);
            SinglePlayerEventWindow window = MapHud.Instance.singlePlayerEventWindow;
            Assert.True(window.IsOpened);
            EngineLoop.Step();
            Tap(window.combatButton.buyButton);
            Hashtable parameters = GameFSM.Instance.loadingState._newStateParameters;
            Assert.Same(GameFSM.Instance.combatState, GameFSM.Instance.loadingState.nextState);
            Assert.Equal(EVENT, ((SerializableSinglePlayerEvent)parameters[GameFSM.CombatState.SP_EVENT_PARAMETER]).GetId());
            return (int)parameters[GameFSM.CombatState.SP_EVENT_STAGEINDEX_PARAMETER];
        }

        /// <summary>The combat of the stage starts (joining the event) and is won.</summary>
        private void WinStage(int _stage)
        {
            Assert.True(this.StepUntil(() => GameFSM.Instance.fsm.GetCurrentState() == GameFSM.Instance.combatState));
            SerializableSinglePlayerEvent spEvent = SinglePlayerEventsManager.Instance.SearchActiveEvent(EVENT);
            SinglePlayerEventData data = GameFSM.gameData.GetSinglePlayerEventData(EVENT);
            Assert.True(data.joined);
            MatchSnapshot snapshot = spEvent.GenerateStageMatchSnapshot(_stage, data.generationDataForSnapshots);
            snapshot.LoadBaseMatch<BaseMatch>().DoSaveGameOperationsBeforeExit(Win(snapshot));
        }

        [Fact]
        public void EventFromTheCatalogue_IsPlacedOnTheMapAndPlayedStageByStage()
        {
            this.BootWithEvent();
            Assert.NotNull(Building());
            Assert.Equal("Path 0", GameFSM.gameData.GetSinglePlayerEventData(EVENT).GetPathId());

            Assert.Equal(0, AttackFromTheWindow());
            Assert.Equal(70, (int)FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.GOLD));
            // The fight of the stage the window paid is not charged again.
            CombatManager cm = null;
            Assert.True(this.StepUntil(() => (cm = CombatManager.Instance) != null && Combat.CombatTestBase.IsIdle(cm), 3000));
            Tap(cm.GetCombatHud().placeFightersState.toCombatButton);
            Assert.True(this.StepUntil(() => cm.Fsm.GetCurrentState() == cm.combatState));
            Assert.Equal(70, (int)FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.GOLD));
            this.WinStage(0);
            SinglePlayerEventData data = GameFSM.gameData.GetSinglePlayerEventData(EVENT);
            Assert.True(data.hasRewardToBeClaimed);
            Assert.False(data.isCompleted);

            this.EnterMap();
            Assert.Equal(1, AttackFromTheWindow());
            this.WinStage(1);
            Assert.True(GameFSM.gameData.GetSinglePlayerEventData(EVENT).isCompleted);
        }

        /// <summary>The host's finger: a drag moves the map's camera with it, a tap on the event's building opens its window.</summary>
        [Fact]
        public void MapDraggedByFinger_ThenTheEventsBuildingTappedOpensItsWindow()
        {
            this.BootWithEvent();
            Func<Vector3> seen = () => ScreenResolutionChanger.RtCamera.WorldToScreenPoint(Building().btn.transform.position);
            Vector3 before = seen();
            Host.Program.Command("drag " + before.x + " " + before.y + " " + (before.x - 400f) + " " + before.y + " 20", TextWriter.Null);
            Vector3 after = seen();
            Assert.InRange(after.x, before.x - 402f, before.x - 398f);
            Host.Program.Command("touch " + after.x + " " + after.y, TextWriter.Null);
            Assert.True(MapHud.Instance.singlePlayerEventWindow.IsOpened);
        }

        [Fact]
        public void StageThePlayerCantPay_StartsOnlyOnceTheShortfallIsBoughtWithHardCoins()
        {
            this.BootWithEvent();
            SetResource(ResourceTypes.GOLD, 10);
            SetResource(ResourceTypes.HARD_COIN, 1000);
            Tap(Building().btn);
            EngineLoop.Step();
            Tap(MapHud.Instance.singlePlayerEventWindow.combatButton.buyButton);
            BuyTheShortfall();
            Assert.Equal(0, (int)FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.GOLD));
            Assert.Same(GameFSM.Instance.combatState, GameFSM.Instance.loadingState.nextState);
        }

        [Fact]
        public void NewEvent_IsAnnouncedInTheCity_AndNextShowsItOnTheMap()
        {
            this.ServeTheEvent();
            this.answers["RETRIEVE_MATCH_RESULTS"] = _r => Json("{'scriptData': {'matchResults': []}}");
            // A save whose tutorial is done: the boot goes to the City, whose automatic windows (the notifications question,
            // the update news) end with the new event's announcement.
            GameData save = new GameData();
            BuildingData hq = new BuildingData(Vector3.zero, 1, "Headquarters");
            save.AddBuilding(hq.id, hq);
            MarkFirstRunDone(save);
            LocalSaveGame<GameData>.Save(typeof(GameData).ToString(), save, ConversionMode.CompressedAndEncrypted);
            this.BootToPlay();
            Assert.True(this.StepUntil(() => CityHud.Instance != null && CityHud.Instance.yesNoWindow.IsOpened), "no notifications question");
            Tap(CityHud.Instance.yesNoWindow.noButton);
            Assert.True(this.StepUntil(() => CityHud.Instance.updateNewsWindow.IsOpened), "no update news");
            Tap(CityHud.Instance.updateNewsWindow.closeButton);

            SinglePlayerEventInfoWindow window = CityHud.Instance.singlePlayerEventInfoWindow;
            Assert.True(this.StepUntil(() => window.IsOpened), "the new event was not announced");
            Assert.Equal(RebornLocalization.Get("SPE_TITLE"), window.title.text);
            // Opened as a preview, its timer finds the event started and turns it live.
            EngineLoop.Step(2);
            Assert.True(window.liveTimer.activeSelf);
            Tap(window.nextButton);
            Assert.True(this.StepUntil(() => MapManager.Instance != null && MapManager.Instance.Fsm != null && MapManager.Instance.IsIdle()));
            EngineLoop.Step(60);
            Assert.NotNull(Building());
        }

        [Fact]
        public void EndedEvent_Tapped_ClaimsTheRewardsOfTheStagesWon()
        {
            this.BootWithEvent();
            AttackFromTheWindow();
            this.WinStage(0);
            // The event ends a few seconds after the next map entry, while the map is shown (the server clock is the machine's).
            DateTime end = DateTime.UtcNow.AddSeconds(4);
            SinglePlayerEventsManager.Instance.SearchActiveEvent(EVENT).endDateString = end.ToString("o");
            this.EnterMap();
            SinglePlayerEventMissionButton building = Building();
            Assert.True(building.time.activeSelf);

            System.Threading.Thread.Sleep(Math.Max(0, (int)(end - DateTime.UtcNow).TotalMilliseconds) + 100);
            EngineLoop.Step(31);
            Assert.False(building.time.activeSelf);
            Tap(building.btn);

            SinglePlayerEventData data = GameFSM.gameData.GetSinglePlayerEventData(EVENT);
            Assert.True(data.isClaimed);
            Assert.False(data.hasRewardToBeClaimed);
            Assert.True(MapHud.Instance.worldMapRewardsWindow.IsOpened);
        }
    }
}
