/*
 * Checks the HUD buttons that single-player and season events get from the server's catalogue.
 * BootToCityWith serves the online session and answers the events request with one entry for the
 * named collection and an empty list for the other. It then boots and enters the City if boot
 * ended elsewhere. Event JSON is built as strings with dates relative to now, so the preview,
 * start and end fall around the moment the test runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>CITY-18: the events' buttons on the City HUD. A single-player event from the server's catalogue gets a
    /// button that counts down (to its start while previewed and locked, to its end while live) and opens the event's
    /// window. A season event gets its theme's button.</summary>
    public class CityEventButtonsTests : MapTestBase
    {
        /// <summary>
        /// Id given to the served single-player event.
        /// </summary>
        private const string EVENT = "spe1";

        /// <summary>A one-stage event previewed since two days ago, starting on the given day and ending in three.</summary>
        private static string EventEntry(int _startDay)
        {
            // Preview two days ago and end in three days; a negative _startDay makes the event
            // live now, a positive one leaves it previewed and locked.
            return "{'_id': {'$oid': '" + EVENT + "'}, 'body': {'titleKey': 'SPE_TITLE', 'descriptionKey': 'SPE_DESC', 'imgUrl': 'spe1.png', "
                + "'previewDateString': '" + Date(-2) + "', 'startDateString': '" + Date(_startDay) + "', 'endDateString': '" + Date(3) + "', 'fixedSeed': 7, "
                + "'chainedMatches': {'chainedType': 'CHAINED', 'stages': [{'matchMode': 'DEFAULT', 'difficulty': 'NORMAL', 'scene': 'Battle_Arena_1', "
                + "'combats': [{'combatPreset': 'Matches/CampaignMatches/FirstCombatMission/FirstCombatEnemies', 'stageFighters': []}]}]}}}";
        }

        private static string Date(double _days)
        {
            // UTC with a trailing Z, so the dates mean the same instant whatever the machine's
            // time zone.
            return DateTime.UtcNow.AddDays(_days).ToString("yyyy-MM-ddTHH:mm:ssZ");
        }

        /// <summary>Boots with the server's catalogue answering the collection's entries, then enters the City.</summary>
        private void BootToCityWith(string _collection, string _entry)
        {
            this.ServeOnline();
            // The answer checks collectionName on each request, so one handler serves both
            // collections, returning the entry for only one.
            this.answers["GET_SP_AND_SEASON_EVENTS"] = _r => Json("{'scriptData': {'result': "
                + (_r.GetString("collectionName") == _collection ? "[" + _entry + "]" : "[]") + "}}");
            this.BootToPlay();
            // BootToPlay can end in another state; then the city is entered and StepUntil waits
            // for cityState and a HUD, failing the test if they never come.
            if (GameFSM.Instance.fsm.GetCurrentState() != GameFSM.Instance.cityState)
            {
                GameFSM.Instance.GoToCityScene();
                Assert.True(this.StepUntil(() => GameFSM.Instance.fsm.GetCurrentState() == GameFSM.Instance.cityState && CityHud.Instance != null));
            }
            // A few more steps let the HUD create the event button.
            EngineLoop.Step(5);
        }

        private static SinglePlayerEventsCityButton EventButton()
        {
            // The button is created under the timer's placeHolder, so it is searched there rather
            // than on the HUD root.
            return CityHud.Instance.GetComponentInChildren<SinglePlayerEventsCityTimer>().placeHolder.GetComponentInChildren<SinglePlayerEventsCityButton>();
        }

        [Theory]
        [InlineData(-1)]
        [InlineData(1)]
        public void EventButton_CountsDownAndOpensTheEventsWindow(int _startDay)
        {
            this.BootToCityWith("singleplayerEvents", EventEntry(_startDay));

            SinglePlayerEventsCityButton button = EventButton();
            Assert.True(button.gameObject.activeSelf);
            // With _startDay -1 the event is live: unlocked, with the live timer current; with 1
            // it is locked and the preview timer counts down to its start.
            bool live = _startDay < 0;
            Assert.Equal(!live, button.locked.activeSelf);
            Text timer = live ? button.timerLive : button.timerPreview;
            Assert.Same(timer, button.currentTimer);
            Assert.False(string.IsNullOrEmpty(timer.text));

            Tap(button.button);
            Assert.True(CityHud.Instance.singlePlayerEventInfoWindow.IsOpened);
        }

        [Fact]
        public void SeasonEvent_GetsItsThemesButton_WhichOpensTheEventsWindow()
        {
            string season = "{'_id': {'$oid': 'season1'}, 'body': {'theme': 'HALLOWEEN', 'titleKey': 'SEASON_TITLE', 'descriptionKey': 'SEASON_DESC', "
                + "'imgUrl': 'season.png', 'previewDateString': '" + Date(-5) + "', 'startDateString': '" + Date(-2) + "', 'endDateString': '" + Date(10) + "', "
                + "'fixedSeed': 1234, 'scenario': 'Battle_Arena_1', 'dailyCombats': 1, "
                + "'SeasonCombats': {'availableCombats': [{'weight': 1, 'combatModePath': 'Events/Season/RandomCombat'}]}, "
                + "'cityPrefabPath': 'Events/Season/SeasonCity', 'themeCityButtonPrefabPath': 'Events/Season/SeasonCityButton', "
                + "'fighterNames': ['SEASON_NAME_A']}}";
            this.BootToCityWith("seasonEvents", season);

            SinglePlayerEventsCityButton button = EventButton();
            // The prefab from themeCityButtonPrefabPath replaces the default button, so the
            // instance's name starts with that prefab's name.
            Assert.StartsWith("SeasonCityButton", button.name);
            Assert.True(button.timerLiveGameObject.activeSelf);

            Tap(button.button);
            Assert.True(CityHud.Instance.singlePlayerEventInfoWindow.IsOpened);
            // The window shows the season entry's localized title, proving it opened on this
            // event.
            Assert.Equal(RebornLocalization.Get("SEASON_TITLE"), CityHud.Instance.singlePlayerEventInfoWindow.title.text);
        }
    }
}
