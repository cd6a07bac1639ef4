/*
 * Tests of the campaign map's mission windows: attacking a free mission, paying a paid one or
 * buying its shortfall, replaying an already played difficulty for free, exploring before paying,
 * winning a mission, and attacking a random challenge point. Each test boots into the map with a
 * callback that edits the save data, taps a mission's button to open its window, and taps the cost
 * button. SnapshotSentToCombat then returns the match snapshot handed to the combat. Gold is also
 * checked after the combat has started, to show the cost is charged exactly once.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>MAP-5: a campaign mission starts from its window once its cost is paid (or the shortfall bought with hard
    /// coins), the match snapshot going to the combat; the result coming back updates the progress.</summary>
    public class CampaignMissionTests : MapTestBase
    {
        private CampaignMissionWindow OpenMission(int _path, int _mission)
        {
            // The mission is chosen by its index on the path and opened by tapping its map button,
            // just as a player would.
            Tap(Path(_path).campaignMissions[_mission].uiBtn.btn);
            CampaignMissionWindow window = (CampaignMissionWindow)MapHud.Instance.campaignMissionWindow;
            Assert.True(window.IsOpened);
            return window;
        }

        [Fact]
        public void FreeMission_Attack_HandsItsSnapshotToTheCombat()
        {
            this.BootAndEnterMap(AddGladiator);
            CampaignMissionWindow window = this.OpenMission(0, 0);

            Tap(window.costButton.buyButton);

            MatchSnapshot snapshot = SnapshotSentToCombat();
            // The first mission needs no stars and has no cost to pay; its snapshot carries the
            // NORMAL difficulty and the Battle_Arena_1 scene.
            Assert.Equal("Path0Mission0", snapshot.LoadBaseMatch<CampaignMatch>().GetName());
            Assert.Equal(MatchDifficulties.NORMAL, snapshot.difficulty);
            Assert.Equal("Battle_Arena_1", snapshot.scene);
            // Handing the snapshot to the combat also closes the window.
            Assert.False(window.IsOpened);
        }

        /// <summary>
        /// With 500 gold the cost is paid and 400 remain, so it is 100; with 60 gold the shortfall
        /// of 40 is bought with hard coins and gold ends at 0.
        /// </summary>
        [Theory]
        [InlineData(500, 400, false)]
        [InlineData(60, 0, true)]
        public void PaidMission_PaysItsCostOrBuysTheShortfallWithHardCoins(int _gold, int _goldAfter, bool _buysShortfall)
        {
            this.BootAndEnterMap(d =>
            {
                AddGladiator(d);
                // One star on the first mission makes the second one available.
                d.progress.SetCampaignResultStars(CAMPAIGN, "Path 0", "Path0Mission0", 1);
            });
            SetResource(ResourceTypes.GOLD, _gold);
            // The 1000 hard coins are enough to buy any shortfall in these cases.
            SetResource(ResourceTypes.HARD_COIN, 1000);
            CampaignMissionWindow window = this.OpenMission(0, 1);

            Tap(window.costButton.buyButton);
            if (_buysShortfall)
            {
                BuyTheShortfall();
            }

            Assert.Equal("Path0Mission1", SnapshotSentToCombat().LoadBaseMatch<CampaignMatch>().GetName());
            Assert.Equal(_goldAfter, (int)FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.GOLD));

            // The fight started from the paid window is not charged again.
            CombatManager cm = null;
            // The lambda assigns cm while waiting, up to 3000 steps, so the combat manager can be
            // used once it is idle.
            Assert.True(this.StepUntil(() => (cm = CombatManager.Instance) != null && Combat.CombatTestBase.IsIdle(cm), 3000));
            Tap(cm.GetCombatHud().placeFightersState.toCombatButton);
            Assert.True(this.StepUntil(() => cm.Fsm.GetCurrentState() == cm.combatState));
            // Gold must be unchanged after the fight starts, because the window already charged
            // for it.
            Assert.Equal(_goldAfter, (int)FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.GOLD));
        }

        [Fact]
        public void PlayedMission_ReplayOfItsPlayedDifficulty_IsFree()
        {
            this.BootAndEnterMap(d =>
            {
                AddGladiator(d);
                d.progress.SetCampaignResultStars(CAMPAIGN, "Path 0", "Path0Mission0", 1);
                d.progress.SetCampaignResultStars(CAMPAIGN, "Path 0", "Path0Mission1", 1);
            });
            SetResource(ResourceTypes.GOLD, 500);
            CampaignMissionWindow window = this.OpenMission(0, 1);
            // One star on mission 1 marks NORMAL as already played, which makes replaying it free,
            // so gold stays at 500.
            Tap(window.difficultyButtons.First(b => b.difficulty == MatchDifficulties.NORMAL).rebornButton);

            Tap(window.costButton.buyButton);

            Assert.Equal(MatchDifficulties.NORMAL, SnapshotSentToCombat().difficulty);
            Assert.Equal(500, (int)FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.GOLD));
        }

        [Fact]
        public void Explore_IsFreeInExploreMode_AndNeedsAnAvailableGladiator()
        {
            // No gladiator is added this time, so nothing is available to fight.
            this.BootAndEnterMap(d => d.progress.SetCampaignResultStars(CAMPAIGN, "Path 0", "Path0Mission0", 1));
            SetResource(ResourceTypes.GOLD, 0);
            CampaignMissionWindow window = this.OpenMission(0, 1);
            // Without an available gladiator both explore and attack are off. The window is closed
            // so that reopening it picks up the added gladiator.
            Assert.False(window.exploreBtn.interactable);
            Assert.False(window.costButton.buyButton.interactable);
            window.Close(false);

            AddGladiator(GameFSM.gameData);
            window = this.OpenMission(0, 1);
            Tap(window.exploreBtn);

            Assert.Equal("Path0Mission1", SnapshotSentToCombat().LoadBaseMatch<CampaignMatch>().GetName());
            // The loading state's parameters carry exploreMode, which the combat reads to open the
            // arena for exploring.
            Assert.Equal(true, GameFSM.Instance.loadingState._newStateParameters["exploreMode"]);
            // No buy-hard window means exploring asked for no payment up front.
            Assert.False(FENLAREXBuyHardWindow.Instance.IsOpened);

            // The arena opens to be explored; its pay button leads to the placement only once the cost can be paid.
            Assert.True(this.StepUntil(() => CombatManager.Instance != null && CombatManager.Instance.GetCombatHud() != null
                && CombatManager.Instance.GetCombatHud().Fsm.GetCurrentState() == CombatManager.Instance.GetCombatHud().exploringState));
            NewCombatHud hud = CombatManager.Instance.GetCombatHud();
            // With 0 gold this tap leaves the HUD exploring; after gold is set to 100, the same
            // tap moves it to placement.
            Tap(hud.exploringState.toCombatButtonWithCosts.buyButton);
            Assert.Same(hud.exploringState, hud.Fsm.GetCurrentState());
            SetResource(ResourceTypes.GOLD, 100);
            Tap(hud.exploringState.toCombatButtonWithCosts.buyButton);
            Assert.Same(hud.placeFightersState, hud.Fsm.GetCurrentState());

            // The fight pays the cost once, in the combat.
            Tap(hud.placeFightersState.toCombatButton);
            Assert.True(this.StepUntil(() => CombatManager.Instance.Fsm.GetCurrentState() == CombatManager.Instance.combatState));
            // From 100 gold down to 0 means the cost of 100 was charged once, when the fight
            // began.
            Assert.Equal(0, (int)FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.GOLD));
        }

        [Fact]
        public void MissionWon_RaisesItsStarsAndOpensTheNextMission()
        {
            this.BootAndEnterMap(AddGladiator);
            CampaignMissionWindow window = this.OpenMission(0, 0);
            // HARD is selected, and the snapshot is then read from the window without attacking.
            Tap(window.difficultyButtons.First(b => b.difficulty == MatchDifficulties.HARD).rebornButton);
            MatchSnapshot snapshot = window.MatchSnapshot;
            Assert.Equal(MatchDifficulties.HARD, snapshot.difficulty);

            // The combat hands its result back to the match before leaving.
            snapshot.LoadBaseMatch<BaseMatch>().DoSaveGameOperationsBeforeExit(Win(snapshot));
            this.EnterMap();

            // The HARD win gives 2 stars, which shows the center star image but not the right one.
            Assert.Equal(2, GameFSM.gameData.progress.GetCampaignResult(CAMPAIGN, "Path 0", "Path0Mission0").stars);
            CampaignMissionButton played = (CampaignMissionButton)Path(0).campaignMissions[0].uiBtn;
            Assert.True(played.centerStarImg.activeSelf);
            Assert.False(played.rightStarImg.activeSelf);
            // The next mission becomes the last available one and its button turns interactable.
            Assert.Equal("Path0Mission1", GameFSM.gameData.lastAvailableStoryMission);
            Assert.True(Path(0).campaignMissions[1].uiBtn.btn.interactable);
        }
    

        [Fact]
        public void Challenge_Attack_PaysItsCostAndPlaysThePointsSnapshot()
        {
            this.BootAndEnterMap(AddGladiator);
            SetResource(ResourceTypes.GOLD, 120);
            RandomMapMission point = Path(0).randomMissions[0];
            Tap(point.uiBtn.btn);
            MissionInfoWindow window = MapHud.Instance.randomMissionWindow;
            Assert.True(window.IsOpened);

            Tap(window.costButton.buyButton);

            MatchSnapshot snapshot = SnapshotSentToCombat();
            Assert.Same(point.RandomMatchSnapshot, snapshot);
            Assert.Equal(MatchTypes.CHALLENGE, snapshot.type);
            // From 120 gold down to 70, the challenge point cost 50.
            Assert.Equal(70, (int)FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.GOLD));
        }
    }
}
