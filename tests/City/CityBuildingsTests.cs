/*
 * Tests that load the city from an edited save and check buildings, their tasks, the wallet and
 * obstacles, both in the scene and in GameFSM.gameData. Each test edits this.save (through
 * AddBuilding, resources or RemoveObstacle) before BootCity, because the city is built from that
 * save when it boots. The tests then drive the city through its state machine (City.Fsm with
 * Hashtable arguments), HUD buttons, taps and host commands, and run engine frames with
 * EngineLoop.Step so that the queued reactions take place. Server time is moved forward with
 * PassServerTime to finish building tasks, and resources are read with Res.
 */
using System.Collections;
using System.IO;
using System.Linq;
using Reborn.TaskManaging;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>CITY-1 to CITY-8: the city from the save, selection, placing, moving, upgrading, collecting, the
    /// wallet and obstacles.</summary>
    public class CityBuildingsTests : CityTestBase
    {
        [Fact]
        public void ShowsTheSavedCity()
        {
            // The building is added before BootCity, so the scene spawns it from the save at level
            // 2 and at this position.
            this.AddBuilding("GoldMine", 2, new Vector3(6f, 0f, -4f));
            // Only the rock is removed from the save, so the asserts below expect the rock to be
            // gone and the tree to stay.
            this.save.RemoveObstacle("Obstacle_Rock");
            this.BootCity();

            Assert.Equal("City", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.True(City.IsInitialized);
            Building mine = City.FindBuilding("GoldMine");
            Assert.Equal(2, mine.GetLevel());
            Assert.Equal(1, City.FindBuilding(UniqueBuildingTypes.HQ).GetLevel());
            Assert.Equal(new Vector3(6f, 0f, -4f), mine.transform.position);
            Assert.Null(GameObject.Find("Obstacle_Rock"));
            Assert.NotNull(GameObject.Find("Obstacle_Tree"));
            // The mine's cells are taken: another building cannot stand there.
            GameObject other = new GameObject("Other");
            other.transform.position = mine.transform.position;
            // CheckIntersection returns true here because a 1 by 1 footprint at the mine's
            // position overlaps cells the mine already occupies.
            Assert.True(City.GridManager.CheckIntersection(other.transform, new Vector2(1f, 1f)));
        }

        [Fact]
        public void TapSelectsABuilding()
        {
            this.AddBuilding("GoldMine", 1, new Vector3(2f, 0f, 12f));
            this.BootCity();
            Building mine = City.FindBuilding("GoldMine");

            TapBuilding(mine);

            // A tap on a building puts the city into selectBuildingState, and that state holds the
            // tapped building.
            Assert.Same(City.selectBuildingState, City.Fsm.GetCurrentState());
            Assert.Same(mine, City.selectBuildingState.SelectedBuilding);
        }

        [Fact]
        public void PlaceAndBuyANewBuilding()
        {
            this.BootCity();
            PlaceAndConfirm("Sawmill");

            Building sawmill = City.FindBuilding("Sawmill");
            Assert.NotNull(sawmill);
            // The asserts take starting gold as 800 and the Sawmill's price as 50, so 750 is left;
            // the new building also carries one UPGRADE task, which is its construction.
            Assert.Equal(800 - 50, Res(ResourceTypes.GOLD));
            Assert.Contains(sawmill.GetId(), GameFSM.gameData.buildings.Keys);
            Assert.Single(Tasks(sawmill, TaskTypes.UPGRADE));
        }

        [Fact]
        public void BuildButtonListsTheCatalogueAndStartsPlacing()
        {
            this.BootCity();
            Click(CityHud.Instance.buildButton);
            FENLAREXBuildingsWindow window = CityHud.Instance.constructionWindow;
            Assert.True(window.IsOpened);

            Assert.NotNull(window.SearchBuildingInfo("Sawmill"));
            // The second catalogue button switches to a list without the Sawmill, while the
            // Infirmary can still be found afterwards.
            Click(window.buttons[1]);
            Assert.Null(window.SearchBuildingInfo("Sawmill"));

            Click(window.SearchBuildingInfo("Infirmary").buildButton);
            Assert.False(window.IsOpened);
            // Choosing a building to build closes the window and enters movingState, with the new
            // building set to the Infirmary prefab.
            Assert.Same(City.movingState, City.Fsm.GetCurrentState());
            Assert.Equal("Infirmary", City.movingState.SelectedBuilding.GetOriginalPrefabName());
        }

        [Fact]
        public void RefusedWhenShortOrWithoutAFreeSlot()
        {
            // 20 gold is short of the Sawmill's 50, so confirming opens the hard-coin window
            // instead of buying.
            this.save.resources["GOLD"] = 20;
            this.BootCity();
            PlaceAndConfirm("Sawmill");
            Assert.True(FENLAREXBuyHardWindow.Instance.IsOpened);
            // The window is closed with false, so nothing is bought; one frame lets the refusal
            // settle before the asserts check that the city and wallet are unchanged.
            FENLAREXBuyHardWindow.Instance.Close(false);
            EngineLoop.Step();
            Assert.Null(City.FindBuilding("Sawmill"));
            Assert.Equal(20, Res(ResourceTypes.GOLD));

            // Enough wood for a mine, but the one construction slot is taken by a running upgrade.
            Building hq = City.FindBuilding(UniqueBuildingTypes.HQ);
            // Starting the HQ upgrade takes the only construction slot, so the GoldMine is refused
            // even though the wood would cover it.
            hq.UpgradeBuilding(1, false);
            PlaceAndConfirm("GoldMine");
            Assert.True(FENLAREXBuyHardWindow.Instance.IsOpened);
            Assert.Null(City.FindBuilding("GoldMine"));
        }

        [Fact]
        public void UpgradeCompletesWhenServerTimePassesAndIsCollected()
        {
            BuildingData data = this.AddBuilding("GoldMine", 1, new Vector3(6f, 0f, -4f));
            this.BootCity();
            Building mine = City.FindBuilding("GoldMine");
            int xp = GameFSM.userSaveGame.GetUserInfo().GetXp();

            CityHud.Instance.OpenSelectedBuildingWindow(mine);
            // A frame runs between opening the window and pressing its upgrade button so that the
            // window is ready first.
            EngineLoop.Step();
            CityHud.Instance.buildingSelectedWindow.upgradeButton.TryToBuy(null);
            EngineLoop.Step();
            Task<TaskTypes> task = Tasks(mine, TaskTypes.UPGRADE).Single();
            // The asserts take a level-1 GoldMine upgrade as costing 150 of the 800 wood.
            Assert.Equal(800 - 150, Res(ResourceTypes.WOOD));

            // Five seconds short of the level's time the task is still in PROGRESS; ten more
            // seconds take it 5 seconds past its end.
            PassServerTime(mine.buildTaskProperty.levels[1].time - 5);
            Assert.Equal(Status.PROGRESS, task.status);
            PassServerTime(10);
            // A finished upgrade waits for manual completion, so the level stays 1 until the icon
            // is clicked.
            Assert.Equal(Status.WAITING_MANUAL_COMPLETE, task.status);
            Assert.Equal(1, mine.GetLevel());

            Click(ManualTaskIcon.GetManualTaskIcon(mine).button_Upgrade);
            // Two frames let the completion apply the new level to the scene and the save and add
            // the level's xpGain to the user's XP.
            EngineLoop.Step(2);
            Assert.Equal(2, mine.GetLevel());
            Assert.Equal(2, GameFSM.gameData.buildings[data.id].level);
            Assert.Equal(xp + mine.buildTaskProperty.levels[1].xpGain, GameFSM.userSaveGame.GetUserInfo().GetXp());
        }

        [Fact]
        public void SpeedUpWithHardCoinsAndCancelRefunds()
        {
            this.AddBuilding("GoldMine", 1, new Vector3(6f, 0f, -4f));
            this.BootCity();
            Building mine = City.FindBuilding("GoldMine");
            mine.UpgradeBuilding(1, false);
            EngineLoop.Step();
            // Passing "new" as false selects the building as an existing one, which shows the
            // selected-building buttons for the running upgrade.
            City.Fsm.ChangeState(City.selectBuildingState, new Hashtable { { "building", mine }, { "new", false } });
            EngineLoop.Step();
            // The price is read before buying; the assert below expects hard coins to start at 100
            // and to drop by exactly this price.
            int price = CityHud.Instance.buildingSelectedButtons.hardCoinButton.TotalHardCost;
            Assert.True(price > 0);
            Click(CityHud.Instance.buildingSelectedButtons.hardCoinButton.buyHardButton);
            // A confirmation window may come up; it is accepted only when it is open, so the test
            // passes either way.
            if (FENLAREXBuySellWindow.Instance.IsOpened)
            {
                Click(FENLAREXBuySellWindow.Instance.acceptButton);
            }
            EngineLoop.Step(2);
            Assert.Equal(2, mine.GetLevel());
            Assert.Equal(100 - price, Res(ResourceTypes.HARD_COIN));

            // A first construction cancelled gives its level-0 cost back and leaves the city.
            PlaceAndConfirm("Sawmill");
            Building sawmill = City.FindBuilding("Sawmill");
            int gold = Res(ResourceTypes.GOLD);
            City.Fsm.ChangeState(City.selectBuildingState, new Hashtable { { "building", sawmill }, { "new", false } });
            EngineLoop.Step();
            Click(CityHud.Instance.buildingSelectedButtons.cancelButton);
            Click(CityHud.Instance.yesNoWindow.yesButton);
            EngineLoop.Step(2);
            Assert.Null(City.FindBuilding("Sawmill"));
            // The refund equals the Sawmill's 50 gold price, and the building is removed from the
            // city.
            Assert.Equal(gold + 50, Res(ResourceTypes.GOLD));
        }

        [Fact]
        public void AnUpgradeRunningWhenThePlayerLeavesGoesOnOnReturn()
        {
            BuildingData data = this.AddBuilding("GoldMine", 1, new Vector3(6f, 0f, -4f));
            this.BootCity();
            City.FindBuilding("GoldMine").UpgradeBuilding(1, false);
            EngineLoop.Step();
            // The end date is taken before leaving the scene, to check that the reloaded city
            // keeps the same task.
            System.DateTime end = Tasks(City.FindBuilding("GoldMine"), TaskTypes.UPGRADE).Single().GetUtcEndDate();

            GameFSM.Instance.GoToCityScene();
            // Two hundred frames give the city scene time to reload; the task found afterwards has
            // the same end date and is still in progress.
            EngineLoop.Step(200);
            Building mine = City.FindBuilding("GoldMine");
            Task<TaskTypes> task = Tasks(mine, TaskTypes.UPGRADE).Single();
            Assert.Equal(end, task.GetUtcEndDate());
            Assert.Equal(Status.PROGRESS, task.status);
            PassServerTime(mine.buildTaskProperty.levels[1].time + 1);
            Assert.Equal(Status.WAITING_MANUAL_COMPLETE, task.status);
            Click(ManualTaskIcon.GetManualTaskIcon(mine).button_Upgrade);
            EngineLoop.Step(2);
            Assert.Equal(2, GameFSM.gameData.buildings[data.id].level);
        }

        [Fact]
        public void MoveAPlacedBuilding()
        {
            BuildingData data = this.AddBuilding("GoldMine", 1, new Vector3(6f, 0f, -4f));
            this.BootCity();
            Building mine = City.FindBuilding("GoldMine");
            City.Fsm.ChangeState(City.movingState, new Hashtable { { "building", mine } });
            EngineLoop.Step();
            mine.transform.position = new Vector3(10f, 0f, 10f);
            // Returning to idleState saves the new position, and the old cells at (6, 0, -4)
            // become free.
            City.Fsm.ChangeState(City.idleState);
            EngineLoop.Step();

            Assert.Equal(new Vector3(10f, 0f, 10f), GameFSM.gameData.buildings[data.id].GetPosition());
            GameObject other = new GameObject("Other");
            other.transform.position = new Vector3(6f, 0f, -4f);
            Assert.False(City.GridManager.CheckIntersection(other.transform, new Vector2(1f, 1f)));
        }

        /// <summary>The host's finger drags the selected building to the screen's edge: the camera scrolls on with it, and
        /// the building stays (and is saved) where it is dropped.</summary>
        [Fact]
        public void DraggedByFingerToTheEdge_TheCameraFollows()
        {
            BuildingData data = this.AddBuilding("GoldMine", 1, new Vector3(6f, 0f, -4f));
            this.BootCity();
            Building mine = City.FindBuilding("GoldMine");
            // Thirty frames run before the news window's close button is clicked, then the
            // building is tapped to select it.
            EngineLoop.Step(30);
            Click(CityHud.Instance.updateNewsWindow.closeButton);
            TapBuilding(mine);
            Transform view = ScreenResolutionChanger.RtCamera.transform;
            Vector3 from = ScreenResolutionChanger.RtCamera.WorldToScreenPoint(mine.transform.position), camera = view.position;
            // The drag goes from the building's screen point to 5 pixels from the right edge at
            // the same height; TextWriter.Null throws away the command's output.
            Host.Program.Command("drag " + from.x + " " + from.y + " " + (Screen.width - 5) + " " + from.y + " 30", TextWriter.Null);

            Assert.True(view.position.x > camera.x);
            Assert.True(mine.transform.position.x > 6f);
            Assert.Equal(mine.transform.position, GameFSM.gameData.buildings[data.id].GetPosition());
        }

        [Fact]
        public void DroppedOnATakenSpotGoesBack()
        {
            BuildingData data = this.AddBuilding("GoldMine", 1, new Vector3(6f, 0f, -4f));
            this.BootCity();
            Building mine = City.FindBuilding("GoldMine");
            City.Fsm.ChangeState(City.movingState, new Hashtable { { "building", mine } });
            EngineLoop.Step();
            // Moving the mine onto the HQ's spot makes the drop fail; a tap far off the screen
            // ends the move.
            mine.transform.position = City.FindBuilding(UniqueBuildingTypes.HQ).transform.position;
            Tap(new Vector3(-1000f, -1000f, 0f));

            // A failed drop puts the building back at its last saved position, unchanged in the
            // save, and the city stays in selectBuildingState.
            Assert.Equal(new Vector3(6f, 0f, -4f), mine.transform.position);
            Assert.Equal(new Vector3(6f, 0f, -4f), GameFSM.gameData.buildings[data.id].GetPosition());
            Assert.Same(City.selectBuildingState, City.Fsm.GetCurrentState());
        }

        [Fact]
        public void HarvestIconCollectsWhatTheMineMade_UpToTheWalletCap()
        {
            // With 950 gold and a cap of 1000, collecting the mine's stored 100 takes only 50, so
            // 50 stays in the mine.
            this.save.resources["GOLD"] = 950;
            this.AddBuilding("GoldMine", 1, new Vector3(6f, 0f, -4f));
            this.BootCity();
            ProductionBuilding mine = (ProductionBuilding)City.FindBuilding("GoldMine");
            RebornButton icon = Object.FindObjectsOfType<HarvestIcon>().Single().GetComponent<RebornButton>();
            Assert.Equal(100, mine.GetStoredResources());

            Click(icon);
            Assert.Equal(1000, Res(ResourceTypes.GOLD));
            Assert.Equal(50, mine.GetStoredResources());
            // The warehouses are full now: the icon shows an error and collects nothing.
            Assert.DoesNotContain(Object.FindObjectsOfType<ErrorMessage>(), e => e.gameObject.activeSelf);
            // At the cap, a second click collects nothing and shows an active ErrorMessage.
            Click(icon);
            Assert.Equal(50, mine.GetStoredResources());
            Assert.Contains(Object.FindObjectsOfType<ErrorMessage>(), e => e.gameObject.activeSelf);
        }

        [Fact]
        public void HarvestIconHidesWhileTheMineIsUpgraded()
        {
            this.AddBuilding("GoldMine", 1, new Vector3(6f, 0f, -4f));
            this.BootCity();
            Building mine = City.FindBuilding("GoldMine");
            HarvestIcon icon = Object.FindObjectsOfType<HarvestIcon>().Single();
            Assert.True(icon.gameObject.activeSelf);

            mine.UpgradeBuilding(1, false);
            EngineLoop.Step();
            // The harvest icon is hidden while the upgrade runs and comes back once the upgrade is
            // completed by hand.
            Assert.False(icon.gameObject.activeSelf);
            PassServerTime(mine.buildTaskProperty.levels[1].time + 1);
            Click(ManualTaskIcon.GetManualTaskIcon(mine).button_Upgrade);
            EngineLoop.Step(2);
            Assert.True(icon.gameObject.activeSelf);
        }

        [Fact]
        public void WalletCapsRefusesWhenShortAndPricesInHardCoins()
        {
            this.BootCity();
            FENLAREXResourcesManager wallet = FENLAREXResourcesManager.Instance;
            // Gold is 800 with a cap of 1000, so only 200 of the 500 fit; TryAdd returns the
            // amount that was actually added.
            Assert.Equal(200, wallet.TryAdd(ResourceTypes.GOLD, 500));
            Assert.Equal(1000, Res(ResourceTypes.GOLD));
            // Over its cap (a warehouse gone), adding changes nothing.
            wallet.OverwriteCapacities(new System.Collections.Generic.Dictionary<string, int> { { "GOLD", 600 } });
            wallet.TryAdd(ResourceTypes.GOLD, 10);
            Assert.Equal(1000, Res(ResourceTypes.GOLD));

            // Asking for 900 wood with 800 held returns a negative leftover quantity, and no wood
            // is taken.
            ResourcesCollection<ResourceTypes>[] left = wallet.TrySubstract(new ResourcesCollection<ResourceTypes>[] { new ResourcesCollection<ResourceTypes>(ResourceTypes.WOOD, 900) });
            Assert.True(left[0].quantity < 0);
            Assert.Equal(800, Res(ResourceTypes.WOOD));
            // These two asserts pin the hard-coin price of wood at two amounts: 1000 wood costs 5
            // coins and 550 wood costs 3.
            Assert.Equal(5, wallet.ConvertToHardCoin(ResourceTypes.WOOD, 1000));
            Assert.Equal(3, wallet.ConvertToHardCoin(ResourceTypes.WOOD, 550));
            // Once cleared, stone (never held) has no entry left: it counts as none held, so even 1 is out of reach.
            wallet.Reset();
            Assert.False(wallet.HasEnoughResource(ResourceTypes.STONE, 1));
        }

        [Fact]
        public void RemoveAnObstacle_PaysAndRewards()
        {
            this.BootCity();
            CityObstacle rock = GameObject.Find("Obstacle_Rock").GetComponent<CityObstacle>();
            City.Fsm.ChangeState(City.selectObstacleState, new Hashtable { { "obstacle", rock }, { "new", false } });
            EngineLoop.Step();
            // The remove handler is called directly; accepting the buy window pays 50 gold, gives
            // 20 wood, and records the rock as removed in the save.
            CityHud.Instance.obstacleSelectedButtons.RemoveObstacleHandler(null);
            Click(FENLAREXBuySellWindow.Instance.acceptButton);
            EngineLoop.Step(2);

            Assert.Equal(800 - 50, Res(ResourceTypes.GOLD));
            Assert.Equal(800 + 20, Res(ResourceTypes.WOOD));
            Assert.True(GameFSM.gameData.IsObstacleRemoved("Obstacle_Rock"));
            Assert.Null(GameObject.Find("Obstacle_Rock"));
        }
    }
}
