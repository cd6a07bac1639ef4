/*
 * Checks the world map on entry and on taps. Entering builds the paths, mission buttons, boss,
 * chests and random challenges from the saved progress, and taps on chests and buttons change that
 * progress. Each test boots through BootAndEnterMap, which can edit the saved data first, and many
 * tests call EnterMap again to see what the next entry does with the changed progress. Chests and
 * challenges depend on timestamps, so tests set times relative to now and step frames with
 * EngineLoop to let animations and timers run.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>MAP-1 to MAP-4: entering the world map and its entry sequence, map chests, random challenges, the HUD's
    /// routing of mission clicks; and the rules they rest on (paths by caravan level, chest refill timing).</summary>
    public class WorldMapTests : MapTestBase
    {
        [Fact]
        public void EnterMap_RunsTheSequenceOverTheProgress()
        {
            this.BootAndEnterMap();

            // At the default caravan level only the first path is open.
            Assert.True(Path(0).isUnlocked);
            Assert.False(Path(1).isUnlocked);
            Assert.All(Path(0).campaignMissions, m => Assert.NotNull(m.uiBtn));
            // The last available story mission is the first one on path 0, and only that mission's
            // button accepts clicks.
            Assert.Equal("Path0Mission0", GameFSM.gameData.lastAvailableStoryMission);
            Assert.Same(Path(0).campaignMissions[0].uiBtn, MapManager.Instance.LastCampaignMission3DButton);
            Assert.True(Path(0).campaignMissions[0].uiBtn.btn.interactable);
            Assert.False(Path(0).campaignMissions[1].uiBtn.btn.interactable);
            // A first entry generates the normal challenges (randomMissionCount[0]) on free points of the open paths.
            Assert.Equal(2, this.Campaign.GetRandomMatchsCount(MatchDifficulties.NORMAL));
            Assert.All(Path(0).randomMissions, p => Assert.NotNull(p.uiBtn));
        }

        [Fact]
        public void Boss_StandsOnItsUnplayedMission_AndSpeaksOnlyTheFirstTime()
        {
            this.BootAndEnterMap();
            // The boss stands on the anchor of the second mission of path 0 while that mission is
            // unplayed.
            MapBossInfo boss = Path(0).campaignMissions[1].GetComponent<MapBossInfo>();
            CityFighter fighter = boss.bossAnchor.GetComponentInChildren<CityFighter>();
            Assert.NotNull(fighter);
            // Exactly one boss dialog shows on the first entry, and it names the boss fighter.
            BossDialog dialog = Assert.Single(UnityEngine.Object.FindObjectsOfType<BossDialog>());
            Assert.Equal(fighter.Data.name, dialog.bossName.text);
            Assert.Equal(RebornLocalization.Get(Host.MapScene.BOSS_DIALOG_KEY), dialog.GetComponent<CombatDialogContainer>().text.text);
            Assert.Equal(Host.MapScene.BOSS_MISSION, GameFSM.gameData.currentBossLevel);

            // On the second entry the boss still stands, but its dialog is not shown again.
            this.EnterMap();
            Assert.NotNull(Path(0).campaignMissions[1].GetComponent<MapBossInfo>().bossAnchor.GetComponentInChildren<CityFighter>());
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<BossDialog>());
        }

        /// <summary>
        /// In these cases caravan level n opens n + 1 paths. The caravan button sits on path n
        /// while a further path remains, and there is none at level 2.
        /// </summary>
        [Theory]
        [InlineData(0, 1, 0)]
        [InlineData(1, 2, 1)]
        [InlineData(2, 3, -1)]
        public void Paths_UnlockByCaravanLevel(int _level, int _unlocked, int _caravanButtonPath)
        {
            this.BootAndEnterMap(d => SetCaravanLevel(d, _level));

            // Counts open paths in the map's own state; the next line checks the same number
            // against the stored progress.
            Assert.Equal(_unlocked, MapManager.Instance.paths.Count(p => p.isUnlocked));
            // The campaign progress holds one entry per open path.
            Assert.Equal(_unlocked, this.Campaign.pathProgress.Count);
            // The newest path lost its clouds in the unlock animation.
            Assert.False(Path(_unlocked - 1).cloudsParent.activeSelf);
            // A negative path index marks the case with no caravan button.
            if (_caravanButtonPath < 0)
            {
                Assert.Null(MapManager.Instance.Caravan3DButton);
            }
            else
            {
                Assert.Same(Path(_caravanButtonPath), MapManager.Instance.Caravan3DButton.Path);
            }
        }

        [Fact]
        public void MapChest_Tapped_GivesHardCoinsFromItsLootTable()
        {
            this.BootAndEnterMap();
            // Picks the first spawn point that currently holds a chest.
            Transform point = Path(0).chestSpawnPoints.First(t => t.childCount > 0);
            int before = HardCoins();
            int toPick = this.Campaign.chestsToPick;

            // Sends the mouse message straight to the chest; sixty frames let the opening and the
            // reward run.
            point.GetChild(0).SendMessage("OnMouseUpAsButton");
            EngineLoop.Step(60);

            // This chest's loot table gives either 5 or 10 hard coins.
            Assert.Contains(HardCoins() - before, new[] { 5, 10 });
            Assert.Equal(toPick - 1, this.Campaign.chestsToPick);
            // Remaining chests are stored as "Path 0-" followed by the point name, and a picked
            // chest's entry is removed.
            Assert.DoesNotContain("Path 0-" + point.name, this.Campaign.chestsPositions);
        }

        [Fact]
        public void MissionChest_Tapped_ShowsItsRewardsAndStaysOpenedOnTheNextEntry()
        {
            this.BootAndEnterMap();
            MissionChestInMap spot = Path(0).missionChests[0];
            ChestController chest = spot.GetComponentInChildren<ChestController>();
            Assert.NotNull(chest);

            // Taps the mission chest the same way, then lets sixty frames run for the rewards
            // window to open.
            chest.SendMessage("OnMouseUpAsButton");
            EngineLoop.Step(60);

            Assert.True(MapHud.Instance.worldMapRewardsWindow.IsOpened);
            Assert.True(this.Campaign.GetPathProgress(Path(0).id).IsChestOpened(spot.name));
            this.EnterMap();
            // The opened chest is recorded in the path progress, so the next entry spawns no chest
            // at that spot.
            Assert.Null(Path(0).missionChests[0].GetComponentInChildren<ChestController>());
        }

        /// <summary>
        /// After one hour the single unpicked chest stays alone; after nine hours chests refill up
        /// to two, the count for one upgrade.
        /// </summary>
        [Theory]
        [InlineData(1, 1)]
        [InlineData(9, 2)]
        public void MapChests_RefillAfterTheirHoursUpToTheCountForTheUpgrades(int _hoursSinceRefill, int _chestsAfter)
        {
            // Caravan level 1: two paths, one upgrade (chestCount[1] = 2); one chest is still unpicked.
            this.BootAndEnterMap(d =>
            {
                SetCaravanLevel(d, 1);
                // Fresh campaign progress with one chest left at point Chest 1 of path 0, last
                // picked _hoursSinceRefill hours ago in local time.
                GameProgress.CampaignProgress campaign = new GameProgress.CampaignProgress();
                campaign.chestsToPick = 1;
                campaign.chestsPositions.Add("Path 0-Chest 1");
                campaign.lastPicked = DateTime.Now.AddHours(-_hoursSinceRefill);
                d.SetCampaignProgress(CAMPAIGN, campaign);
            });

            // The saved chest is restored at its own spawn point in both cases.
            Assert.Equal(1, Path(0).chestSpawnPoints[1].childCount);
            Assert.Equal(_chestsAfter, MapManager.Instance.paths.SelectMany(p => p.chestSpawnPoints).Sum(t => t.childCount));
            // The saved positions grow together with the chests spawned on the map.
            Assert.Equal(_chestsAfter, this.Campaign.chestsPositions.Count);
        }
    

        [Fact]
        public void Challenge_WonInCombat_IsConsumedOnTheNextEntryAndNotRefilledBeforeItsHours()
        {
            this.BootAndEnterMap();
            RandomMapMission point = Path(0).randomMissions[0];
            RandomMatchSnapshot won = point.RandomMatchSnapshot;

            // Records the win the way the match would on exit, without playing it.
            won.LoadBaseMatch<BaseMatch>().DoSaveGameOperationsBeforeExit(Win(won));
            Assert.Equal(1, GameFSM.gameData.progress.GetChallengesWon(MatchDifficulties.NORMAL));
            // Re-entering removes the won challenge and frees its point.
            this.EnterMap();

            Assert.Null(this.Campaign.SearchExistingRandomMatch(won.id));
            Assert.False(GameFSM.gameData.progress.ThereIsAChallengePendingOfBeingRemoved());
            Assert.True(Path(0).randomMissions[0].ItsFree());
            // The single normal win shows as 1 of the 3 needed for a hard challenge.
            Assert.Equal("1/3", MapHud.Instance.progressOfNormalCombats.progressTxt.text);
            // The normal challenges were refilled less than hoursToGenerateRandomMissions ago.
            Assert.Equal(1, this.Campaign.GetRandomMatchsCount(MatchDifficulties.NORMAL));
        }

        [Fact]
        public void HardChallenge_AppearsForEnoughNormalWins_SpendsThemAndCountsDown()
        {
            // Three normal wins at caravan level 1 are enough for a hard challenge to appear on
            // entry.
            this.BootAndEnterMap(d =>
            {
                SetCaravanLevel(d, 1);
                for (int i = 0; i < 3; i++)
                {
                    d.progress.AddChallengeWon(MatchDifficulties.NORMAL);
                }
            });

            RandomMatchSnapshot hard = this.Campaign.randomMatches.Single(r => r.difficulty == MatchDifficulties.HARD);
            // Creating the hard challenge spends all the normal wins.
            Assert.Equal(0, GameFSM.gameData.progress.GetChallengesWon(MatchDifficulties.NORMAL));
            // The hard challenge ends 24 hours after the server time, compared to one decimal
            // place.
            Assert.Equal(24.0, (hard.GetEndDate().Value - TimeManager.Instance.GetServerTime()).TotalHours, 1);
            RandomMapMission point = MapManager.Instance.SearchChallenge(hard.pathTransformId, hard.cityTransformId);
            RandomMissionButton button = (RandomMissionButton)point.uiBtn;
            // Thirty-one frames let the button's label refresh; it shows 23 hours and some minutes
            // left.
            EngineLoop.Step(31);
            Assert.StartsWith("23", button.timeLeftLabel.Text);

            // At its end the challenge shrinks away from the map.
            hard.endDateTicks = TimeManager.Instance.GetServerTime().Ticks;
            // Moving the end date to now makes the challenge expire; sixty frames let its shrink
            // finish at zero scale.
            EngineLoop.Step(60);
            Assert.Equal(Vector3.zero, point.transform.localScale);
        }

        [Fact]
        public void HudClicks_AreRoutedToTheMissionsWindowOneAtATime_AndToTheCity()
        {
            this.BootAndEnterMap();
            AbstractMissionButton campaign = Path(0).campaignMissions[0].uiBtn;
            AbstractMissionButton challenge = Path(0).randomMissions[0].uiBtn;

            Tap(campaign.btn);
            Assert.True(MapHud.Instance.campaignMissionWindow.IsOpened);
            Tap(challenge.btn);
            // While the campaign window is open, a tap on a challenge is ignored.
            Assert.False(MapHud.Instance.randomMissionWindow.IsOpened);

            MapHud.Instance.campaignMissionWindow.Close();
            Tap(challenge.btn);
            Assert.True(MapHud.Instance.randomMissionWindow.IsOpened);
            // The window shows the exact snapshot belonging to the tapped point.
            Assert.Same(Path(0).randomMissions[0].RandomMatchSnapshot, MapHud.Instance.randomMissionWindow.MatchSnapshot);

            // The HUD's city button leaves the map for the city.
            MapHud.Instance.randomMissionWindow.Close();
            Tap(MapHud.Instance.cityBtn);
            // The city button goes through the loading state with the city as the next state.
            Assert.Same(GameFSM.Instance.cityState, GameFSM.Instance.loadingState.nextState);
            Assert.True(this.StepUntil(() => GameFSM.Instance.fsm.GetCurrentState() == GameFSM.Instance.cityState));
        }
    }
}
