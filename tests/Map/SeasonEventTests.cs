/*
 * Checks three things about a season event served by the mocked backend. It becomes a
 * single-player event whose combats for the day are drawn from a seed, a joined player's daily
 * progress resets when the day changes, and the season merchant sells and opens chests for the
 * season keys. Every test boots through BootWithSeason, which registers a canned answer for the
 * events request before booting, so the managers already hold the event when the test reads them.
 * The merchant tests then call GoToCity first, because the merchant building and the city HUD only
 * exist in the city scene.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>MAP-7: the season event from the server becomes a single-player event whose combats of the day are drawn
    /// from its seed (the same day gives the same combats), and a joined player's progress resets when the day changes.</summary>
    public class SeasonEventTests : MapTestBase
    {
        /// <summary>
        /// Served as the event's _id; the tests look up both the event and the player's event data
        /// by this id.
        /// </summary>
        private const string SEASON = "season1";
        /// <summary>
        /// Served as fixedSeed; the seed for each day is derived from it, which the first test
        /// checks.
        /// </summary>
        private const int SEED = 1234;

        /// <summary>A season event that started two and a half days ago: three efforts a day, drawn among a random
        /// combat (effort 1) and a two-round combat (effort 1).</summary>
        private static string SeasonBody()
        {
            // The JSON uses single quotes, so any caller that parses it directly must first swap
            // them for double quotes. All dates are offsets from now, so the event started two and
            // a half days ago on every run and the current day index stays 2.
            return "{'theme': 'HALLOWEEN', 'titleKey': 'SEASON_TITLE', 'descriptionKey': 'SEASON_DESC', 'imgUrl': 'season.png', "
                + "'previewDateString': '" + Date(-5) + "', 'startDateString': '" + Date(-2.5) + "', 'endDateString': '" + Date(10) + "', "
                + "'fixedSeed': " + SEED + ", 'scenario': 'Battle_Arena_1', 'dailyCombats': 3, "
                + "'SeasonCombats': {'availableCombats': [{'weight': 1, 'combatModePath': 'Events/Season/RandomCombat'}, "
                + "{'weight': 2, 'combatModePath': 'Events/Season/TwoRoundsCombat'}]}, "
                + "'cityPrefabPath': 'Events/Season/SeasonCity', 'fighterPresetsPath': '', 'fighterNames': ['SEASON_NAME_A', 'SEASON_NAME_B', 'SEASON_NAME_C', 'SEASON_NAME_D'], "
                + "'extraFixedRewardsAllMatches': [{'type': 'HALLOWEEN_SPECIAL_TICKET', 'quantity': 1}], "
                + "'smallChestOpenCost': [{'type': 'HALLOWEEN_REGULAR_KEY', 'quantity': 1}], 'smallChestResourcesToBuy': [{'type': 'HALLOWEEN_REGULAR_KEY', 'quantity': 1}], "
                + "'smallChestPath': 'MerchantChest/Merchant_SpecialOffer_Chest_Prefab', 'smallChestContent': {'hardCoinsContent': 15}, "
                + "'specialChestOpenCost': [{'type': 'HALLOWEEN_SPECIAL_KEY', 'quantity': 1}], 'specialChestResourcesToBuy': [{'type': 'HALLOWEEN_SPECIAL_KEY', 'quantity': 1}], "
                + "'specialChestPath': 'MerchantChest/Merchant_SpecialOffer_Chest_Prefab', 'specialChestContent': {'hardCoinsContent': 40}}";
        }

        /// <summary>
        /// Turns an offset in days from the current UTC time into an ISO-8601 UTC string with
        /// seconds, so the event window moves with the clock and no test depends on a calendar day.
        /// </summary>
        private static string Date(double _days)
        {
            return DateTime.UtcNow.AddDays(_days).ToString("yyyy-MM-ddTHH:mm:ssZ");
        }

        private void BootWithSeason()
        {
            this.ServeOnline();
            // Only a request whose collectionName is seasonEvents gets the event; every other
            // collection gets an empty result, so the season event is the only event loaded.
            this.answers["GET_SP_AND_SEASON_EVENTS"] = _r => Json("{'scriptData': {'result': "
                + (_r.GetString("collectionName") == "seasonEvents" ? "[{'_id': {'$oid': '" + SEASON + "'}, 'body': " + SeasonBody() + "}]" : "[]") + "}}");
            // The answer has to be in place before booting, because the boot sequence is what
            // sends the events request.
            this.BootToPlay();
        }

        private void GoToCity()
        {
            // Does nothing when the game is already in the city state, so a second call has no
            // effect.
            if (GameFSM.Instance.fsm.GetCurrentState() != GameFSM.Instance.cityState)
            {
                GameFSM.Instance.GoToCityScene();
                // Waits for both the state change and the HUD singleton, since the HUD appears
                // only after the state has switched; the test fails if this never happens.
                Assert.True(this.StepUntil(() => GameFSM.Instance.fsm.GetCurrentState() == GameFSM.Instance.cityState && CityHud.Instance != null));
            }
        }

        /// <summary>The day's combats: mode and enemy names of each stage.</summary>
        private static string Combats(SerializableSinglePlayerEvent _event)
        {
            // Builds a fingerprint with one entry per stage: the match mode, a colon, then the
            // override names of every fighter in every combat of that stage. An example is
            // ROUNDS:SEASON_NAME_A,SEASON_NAME_C|... Two events match only if they drew the same
            // modes and names in the same order.
            return string.Join("|", _event.chainedMatches.stages.Select(s => s.matchMode + ":" + string.Join(",",
                s.combats.SelectMany(c => c.stageFighters).Select(f => f.nameOverride))));
        }

        [Fact]
        public void SeasonEvent_DrawsTheCombatsOfTheDayFromItsSeed()
        {
            this.BootWithSeason();

            // The season event is registered among the single-player events under its server id.
            SerializableSinglePlayerEvent daily = SinglePlayerEventsManager.Instance.GetEventFromId(SEASON);
            Assert.Equal(ChainedType.SEASON, daily.chainedMatches.chainedType);
            Assert.Equal(2, SeasonEventsManager.Instance.ActiveSeasonEvent.GetCurrentDayIndex());
            // The seed for day 2 is SEED plus the day index times 999999, which is 1234 + 1999998
            // = 2001232.
            Assert.Equal(SEED + 2 * 999999, daily.fixedSeed);
            // A ROUNDS stage counts half a point per combat and any other stage counts one point.
            // The total must fall between 3 and 4. For example, two single stages plus a
            // two-combat ROUNDS stage give 1 + 1 + 1 = 3.
            float effort = daily.chainedMatches.stages.Sum(s => s.matchMode == MatchMode.ROUNDS ? s.combats.Length * 0.5f : 1f);
            Assert.InRange(effort, 3f, 4f);
            // Every stage index must resolve to a base match that can be loaded.
            Assert.All(daily.chainedMatches.stages, s => Assert.NotNull(daily.GetStageBaseMatch(Array.IndexOf(daily.chainedMatches.stages, s))));

            // The same event on the same day draws the same combats.
            SerializableSeasonEvent again = Newtonsoft.Json.JsonConvert.DeserializeObject<SerializableSeasonEvent>(SeasonBody().Replace('\'', '"'));
            // The body carries no id, so the copy gets the server id before it is configured.
            again.id = SEASON;
            SeasonEventConfigurator configurator = SeasonEventsManager.Instance.defaultSeasonEventConfigurator;
            // ConfigureEvent takes the event by ref and reports success; the generated
            // single-player event is read from the configurator afterwards.
            Assert.True(configurator.ConfigureEvent(ref again));
            // Rules out two empty fingerprints, which would make the equality check below pass
            // without drawing anything.
            Assert.Contains("SEASON_NAME", Combats(daily));
            Assert.Equal(Combats(daily), Combats(configurator.generatedSinglePlayerEvent));
        }

        [Fact]
        public void SeasonEvent_JoinedPlayer_GetsTheNewDaysCombatsWhenTheDayChanges()
        {
            this.BootWithSeason();
            this.GoToCity();
            // Joins the season event, then puts its progress into a finished state recorded as
            // played on day 1, so the manager sees a different day from the current day 2.
            GameFSM.gameData.JoinToSinglePlayerEvent(SinglePlayerEventsManager.Instance.GetEventFromId(SEASON));
            SinglePlayerEventData data = GameFSM.gameData.GetSinglePlayerEventData(SEASON);
            data.stageIndex = 1;
            data.isCompleted = true;
            data.UpdateExtraData("PLAYED_DAY", "1");
            int resets = 0;
            // Counts reset notifications; subscribing after the join means only a reset during the
            // steps below is counted.
            SeasonEventsManager.Instance.OnSeasonEventDailyCombatReset += () => resets++;

            // Forty frames give the manager time to compare the stored day with the current one.
            EngineLoop.Step(40);

            // Exactly one reset happens, because once the stored day matches the current day the
            // later frames find nothing to reset.
            Assert.Equal(1, resets);
            // A stage index of -1 puts the player before the first stage of the new day.
            Assert.Equal(-1, data.stageIndex);
            Assert.False(data.isCompleted);
            Assert.Equal("2", data.GetExtraData("PLAYED_DAY"));
        }
    

        [Fact]
        public void SeasonMerchant_OpensAChestForItsKey()
        {
            this.BootWithSeason();
            this.GoToCity();
            // Exactly one regular key, which is the regular chest's opening cost in the served
            // body.
            SetResource(ResourceTypes.HALLOWEEN_REGULAR_KEY, 1);
            // The season's city prefab placed the merchant's building in the city; a tap on it shows its special
            // button, which opens its window.
            CityTestBase.TapBuilding(UnityEngine.Object.FindObjectOfType<SeasonEventMerchant>());
            Assert.True(CityHud.Instance.buildingSelectedButtons.specialButton.gameObject.activeInHierarchy);
            Tap(CityHud.Instance.buildingSelectedButtons.specialButton);
            SeasonEventMerchantWindow window = CityHud.Instance.seasonEventMerchantWindow;
            Assert.True(window.IsOpened);
            SeasonEventMerchantWindowChest regular = window.chests.Single(c => c.type == SeasonEventMerchantWindowChest.ChestType.REGULAR);

            // Opening the chest spends the key and closes the merchant window.
            Tap(regular.openButton.buyButton);

            Assert.Equal(0, (int)FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.HALLOWEEN_REGULAR_KEY));
            Assert.False(window.IsOpened);
            // The chest's content is drawn and kept as a pending reward for the rewards window.
            RewardsRegistry reward = GameFSM.gameData.pendingRewards.Single(r => r.chestPath == "MerchantChest/Merchant_SpecialOffer_Chest_Prefab");
            Assert.True(reward.GetTotalNumberOfRewards(true) > 0);
        }

        [Fact]
        public void SeasonMerchant_SellsAKeyForHardCoins_AndOpensAgain()
        {
            this.BootWithSeason();
            this.GoToCity();
            // With no key but plenty of hard coins, the chest cannot be opened, so its buy button
            // leads to the hard-coin purchase window.
            SetResource(ResourceTypes.HALLOWEEN_REGULAR_KEY, 0);
            SetResource(ResourceTypes.HARD_COIN, 1000);
            // Opens the merchant window directly, skipping the building tap that the previous test
            // covers.
            CityHud.Instance.OpenSpecialBuildingWindow(UnityEngine.Object.FindObjectOfType<SeasonEventMerchant>());
            SeasonEventMerchantWindow window = CityHud.Instance.seasonEventMerchantWindow;
            SeasonEventMerchantWindowChest regular = window.chests.Single(c => c.type == SeasonEventMerchantWindowChest.ChestType.REGULAR);

            Tap(regular.buyButton);
            Assert.False(window.IsOpened);
            Assert.True(FENLAREXBuyHardWindow.Instance.IsOpened);
            // The price is read from the window rather than fixed, so the balance check holds
            // whatever the key costs.
            int price = FENLAREXBuyHardWindow.Instance.hardButton.TotalHardCost;
            Assert.True(price > 0);
            Tap(FENLAREXBuyHardWindow.Instance.hardButton.buyHardButton);

            Assert.Equal(1000 - price, HardCoins());
            Assert.Equal(1, (int)FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.HALLOWEEN_REGULAR_KEY));
            // After the purchase, the merchant window opens again.
            Assert.True(window.IsOpened);
        }
    }
}
