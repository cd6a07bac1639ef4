using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>SHOP-8 / MAP-7 spin: the season event's spin building opens the wheel; a spin costs its tickets, turns
    /// the wheel generated from the season's spin configuration and collects the prize of the slice it lands on.</summary>
    public class SpinTests : MapTestBase
    {
        private static string Date(double _days)
        {
            return DateTime.UtcNow.AddDays(_days).ToString("yyyy-MM-ddTHH:mm:ssZ");
        }

        /// <summary>A running season event whose spin wheel has one round with a single winning slice (a hard coins
        /// loot table).</summary>
        private void BootWithSeasonInCity()
        {
            this.ServeOnline();
            string body = "{'theme': 'HALLOWEEN', 'titleKey': 'SEASON_TITLE', 'descriptionKey': 'SEASON_DESC', 'imgUrl': 'season.png', "
                + "'previewDateString': '" + Date(-5) + "', 'startDateString': '" + Date(-2.5) + "', 'endDateString': '" + Date(10) + "', "
                + "'fixedSeed': 1234, 'scenario': 'Battle_Arena_1', 'dailyCombats': 3, "
                + "'SeasonCombats': {'availableCombats': [{'weight': 1, 'combatModePath': 'Events/Season/RandomCombat'}]}, "
                + "'cityPrefabPath': 'Events/Season/SeasonCity', 'spinConfiguratorPath': 'Events/Season/SpinConfigurator', "
                + "'fighterPresetsPath': '', 'fighterNames': ['SEASON_NAME_A', 'SEASON_NAME_B'], "
                + "'extraFixedRewardsAllMatches': [{'type': 'HALLOWEEN_SPECIAL_TICKET', 'quantity': 1}], "
                + "'smallChestResourcesToBuy': [{'type': 'HALLOWEEN_REGULAR_KEY', 'quantity': 1}], 'specialChestResourcesToBuy': [{'type': 'HALLOWEEN_SPECIAL_KEY', 'quantity': 1}], "
                + "'smallChestPath': 'MerchantChest/Merchant_SpecialOffer_Chest_Prefab', 'smallChestContent': {'hardCoinsContent': 15}}";
            this.answers["GET_SP_AND_SEASON_EVENTS"] = _r => Json("{'scriptData': {'result': "
                + (_r.GetString("collectionName") == "seasonEvents" ? "[{'_id': {'$oid': 'season1'}, 'body': " + body + "}]" : "[]") + "}}");
            this.BootToPlay();
            if (GameFSM.Instance.fsm.GetCurrentState() != GameFSM.Instance.cityState)
            {
                GameFSM.Instance.GoToCityScene();
                Assert.True(this.StepUntil(() => GameFSM.Instance.fsm.GetCurrentState() == GameFSM.Instance.cityState && CityHud.Instance != null));
            }
        }

        [Fact]
        public void Spin_CostsItsTicketsAndGrantsThePrizeItLandsOn()
        {
            this.BootWithSeasonInCity();
            ResourceTypes ticket = SeasonEventsManager.Instance.GetResourceTypeForSeasonResource(SeasonResourcesType.Ticket);
            SetResource(ticket, 3);
            // A tap on the spin's building shows its special button, which opens the wheel.
            CityTestBase.TapBuilding(UnityEngine.Object.FindObjectOfType<SeasonEventSpin>());
            Assert.True(CityHud.Instance.buildingSelectedButtons.specialButton.gameObject.activeInHierarchy);
            Tap(CityHud.Instance.buildingSelectedButtons.specialButton);
            SeasonEventSpinWindow window = CityHud.Instance.seasonEventSpinWindow;
            Assert.True(window.IsOpened);

            Tap(window.startSpinButton.buyButton);

            Assert.Equal(3 - window.spinCost, (int)FENLAREXResourcesManager.Instance.GetResource(ticket));
            // The wheel turns, lands on its only slice, and past the last round the prizes can be collected.
            Assert.True(this.StepUntil(() => window.spinMinigameFsm.spinController.IsFinalRound() && window.collectButton.interactable, 3000),
                "spin did not finish: " + EngineLoop.lastException);
            RewardCollection prize = window.spinMinigameFsm.rewardsCollected.Single();
            Assert.Contains(prize.quantity, new[] { 5, 10 });

            int coins = (int)FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN);
            Tap(window.collectButton);

            Assert.False(window.IsOpened);
            // The collected prize is revealed in the merchant rewards window and claimed there.
            MerchantRewardsWindow rewards = CityHud.Instance.merchantRewardsWindow;
            Assert.True(rewards.IsOpened);
            EngineLoop.Step(10);
            Tap(rewards.areaToClickAndOpenChest);
            Assert.True(this.StepUntil(() => rewards.GetComponentsInChildren<ChestRewardInfo>().Length == 1 && !rewards.GetComponentInChildren<ChestRewardInfo>().backImage.gameObject.activeSelf));
            ChestRewardInfo card = rewards.GetComponentInChildren<ChestRewardInfo>();
            Assert.NotEmpty(card.nameTxt.text);
            Assert.Equal("+" + prize.quantity, card.value.text);
            RewardTests.TapUntilClaimed(rewards.areaToClickAndOpenChest, rewards.GetComponentInChildren<ChestRewardsWindow>(true));
            Assert.Equal(coins + prize.quantity, (int)FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN));
            Assert.Empty(GameFSM.gameData.pendingRewards);
        }
    }
}
