/*
 * Checks City features beyond plain buildings: orb-paid statues, clan donations, city XP, fame and
 * divisions, entry pop-ups and pending rewards, HUD navigation, spectator visits, the winter skin,
 * gifts, CSV level tables and the debug overlay. Like the other City tests it seeds the save,
 * calls BootCity and acts through the FSM, HUD clicks or direct manager calls. Engine steps let
 * scenes and windows settle between actions. Balances are asserted as the boot amounts, 800 of a
 * resource or 100 hard coins, plus or minus what an action moves.
 */
using System.Collections;
using System.Linq;
using Reborn.TaskManaging;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>CITY-13 to CITY-20: statues paid with orbs, city XP and fame, the pop-ups on entry, HUD navigation, the
    /// developer overlay.</summary>
    public class CityLifeTests : CityTestBase
    {
        /// <summary>A city with a sculptor, a mine and three small blue orbs, where a statue (2 orbs, 100 gold) is
        /// placed beside the mine and confirmed.</summary>
        private SculptorStatue BootAndPlaceStatue()
        {
            // The sculptor makes statues available, and the mine is the building whose production
            // the statue's bonus is checked on.
            this.AddBuilding("Sculptor", 1, new Vector3(-8f, 0f, 8f));
            this.AddBuilding("GoldMine", 1, new Vector3(8f, 0f, 8f));
            // Three orbs, so after the statue takes two the count reads 1, and a refund brings it
            // back to 3.
            this.save.orbs["BLUE_SMALL"] = 3;
            this.BootCity();

            // The statue enters movingState as a temporary building, is put beside the mine,
            // dropped by a far tap and bought with the ok button.
            City.PlaceTempBuilding(Catalogue("StatueProductionBlueSmall"));
            City.movingState.SelectedBuilding.transform.position = new Vector3(8f, 0f, 10f);
            EngineLoop.Step();
            Tap(new Vector3(-1000f, -1000f, 0f));
            Click(CityHud.Instance.placeBuildingsButtons.okButton);
            return City.GetEntitiesOfType<SculptorStatue>().Single();
        }

        private static int BlueSmallOrbs()
        {
            return OrbManager.Instance.GetOrbQuantity(OrbManager.OrbColor.BLUE, OrbManager.OrbSize.SMALL);
        }

        [Fact]
        public void SculptorStatuePaidWithOrbsGivesItsBonus()
        {
            SculptorStatue statue = this.BootAndPlaceStatue();
            Assert.Equal(1, BlueSmallOrbs());
            Assert.Equal(800 - 100, Res(ResourceTypes.GOLD));

            // After the statue's own time a task may still wait for a manual complete; the icon
            // finishes it only if so.
            PassServerTime(statue.statueTaskProperty.timeInSeconds + 1);
            Task<TaskTypes> task = Tasks(statue, TaskTypes.UPGRADE).SingleOrDefault();
            if (task != null)
            {
                Click(ManualTaskIcon.GetManualTaskIcon(statue).button_Upgrade);
                EngineLoop.Step(2);
            }
            Assert.Equal(1, statue.GetLevel());
            float bonus = statue.GetBonusValue();
            // The bonus falls between minBonus and maxBonus, and the mine's PRODUCTION bonus
            // equals it.
            Assert.InRange(bonus, statue.minBonus, statue.maxBonus);
            float production;
            City.FindBuilding("GoldMine").GetBonus(BonusTypes.PRODUCTION, false, true, out production);
            Assert.Equal(bonus, production);

            // Claimed back, the statue returns its orbs and its bonus leaves the mine.
            City.Fsm.ChangeState(City.selectBuildingState, new Hashtable { { "building", statue }, { "new", false } });
            EngineLoop.Step();
            Click(CityHud.Instance.buildingSelectedButtons.claimStatueButton);
            // Claiming returns both orbs and removes the statue, and the mine's production bonus
            // drops back to 0.
            Click(CityHud.Instance.claimStatueWindow.yesButton);
            EngineLoop.Step(2);
            Assert.Equal(3, BlueSmallOrbs());
            Assert.Empty(City.GetEntitiesOfType<SculptorStatue>());
            City.FindBuilding("GoldMine").GetBonus(BonusTypes.PRODUCTION, false, true, out production);
            Assert.Equal(0f, production);
        }

        [Fact]
        public void CancellingAStatueUnderConstructionRefundsItsOrbsAndCost()
        {
            SculptorStatue statue = this.BootAndPlaceStatue();
            City.Fsm.ChangeState(City.selectBuildingState, new Hashtable { { "building", statue }, { "new", false } });
            EngineLoop.Step();

            // Cancelling a statue under construction opens claimStatueWindow, and yes removes it
            // from scene and save and refunds both orbs and the 100 gold.
            Click(CityHud.Instance.buildingSelectedButtons.cancelButton);
            Assert.True(CityHud.Instance.claimStatueWindow.IsOpened);
            Click(CityHud.Instance.claimStatueWindow.yesButton);
            EngineLoop.Step(2);

            Assert.Empty(City.GetEntitiesOfType<SculptorStatue>());
            Assert.DoesNotContain(statue.GetId(), GameFSM.gameData.buildings.Keys);
            Assert.Equal(3, BlueSmallOrbs());
            Assert.Equal(800, Res(ResourceTypes.GOLD));
        }

        [Fact]
        public void ClanDonationGivesATimedBonus()
        {
            this.AddBuilding("ClanBuilding", 1, new Vector3(-8f, 0f, 8f));
            // The server's clock runs three hours behind the device's.
            PlayerPrefs.SetString("TIME_OFFSET_SERVER", System.TimeSpan.FromHours(-3).ToString());
            this.BootCity();
            ClanBuilding clan = (ClanBuilding)City.FindBuilding(UniqueBuildingTypes.CLAN);
            Assert.False(clan.IsSomeDonationActive());

            clan.RegisterDonation(ResourceTypes.CLAN_GREEN_ORB, 1);
            float left;
            // The donation is checked at the server time, and its remaining time must be just
            // under two hours despite the three-hour offset.
            Assert.True(clan.IsDonationActive(ResourceTypes.CLAN_GREEN_ORB, TimeManager.Instance.GetServerTime(), out left));
            Assert.InRange(left, 2 * 3600 - 5, 2 * 3600);
            // The donation adds a global BUILD_TIME bonus of 0.1, compared to three decimals.
            Assert.Equal(0.1f, GameFSM.gameData.GetGlobalAccumulatedBonus(BonusTypes.BUILD_TIME), 3);

            // Selected, the building names the orb of the bonus running; its special button opens the clan window.
            City.Fsm.ChangeState(City.selectBuildingState, new Hashtable { { "building", clan }, { "new", false } });
            EngineLoop.Step();
            Click(CityHud.Instance.buildingSelectedButtons.specialButton);
            Assert.True(CityHud.Instance.clanWindow.IsOpened);
            // The window's donation text differs from the no-donation message, so a running bonus
            // is named.
            Assert.NotEqual(RebornLocalization.Get("CLAN_NO_DONATION_ACTIVE"), CityHud.Instance.clanWindow.donationText.text);
        }

        [Fact]
        public void XpRaisesTheCityLevel_FameCountsBuildings()
        {
            this.AddBuilding("GoldMine", 2, new Vector3(8f, 0f, 8f));
            this.BootCity();
            int level = CityManager.GetCityLevel();
            // When the module needs XP for this level, the next level's total XP plus one is
            // given; otherwise 1000. Either way the level must rise by exactly one.
            City.AddXp(GameFSM.Instance.prefabs.cityExperienceModule.GetNeededExpToLevelUp(level) > 0
                ? (int)GameFSM.Instance.prefabs.cityExperienceModule.GetLevelTotalExp(level + 1) + 1 : 1000, City.transform);

            Assert.Equal(level + 1, CityManager.GetCityLevel());
            // Fame: each building's level plus one (HQ 1, mine 2).
            Assert.Equal(2 + 3, City.CalculateFame());
            City.ChangeName("Rome");
            Assert.Equal("Rome", GameFSM.userSaveGame.GetUserInfo().Username);

            // The league's divisions follow the fame the server gives the player.
            City.leagueEvent.divisionsFame = new[] { 0, 10, 50 };
            GameFSM.userSaveGame.GetUserInfo().OverrideFame(12);
            int changedTo = -1;
            City.OnDivisionChange += (_old, _new) => changedTo = _new;
            // CheckDivisionChange returns 0 here, while the user info records division 1 and the
            // event reports 1 as the new division.
            Assert.Equal(0, City.CheckDivisionChange());
            Assert.Equal(1, GameFSM.userSaveGame.GetUserInfo().GetDivision());
            Assert.Equal(1, changedTo);
        }

        [Fact]
        public void EnteringTheCityAsksForNotifications()
        {
            // With the flag given to BootCity, entry asks about notifications in yesNoWindow.
            this.BootCity(true);
            Assert.True(CityHud.Instance.yesNoWindow.IsOpened);
            // A gladiator an event gave waits to be presented until the question is answered.
            GameFSM.gameData.SetPendingFighterToHire(FighterManager.Instance.GenerateAIFighterData(FighterTypes.SWORD_SHIELD, 1, 1, true, 1f, null, false));
            EngineLoop.Step(5);
            // The fighter's presentation stays closed while the question is open; answering no
            // saves that the player was asked and then shows it.
            Assert.False(CityHud.Instance.gladiatorPresentationWindow.IsOpened);
            Click(CityHud.Instance.yesNoWindow.noButton);
            EngineLoop.Step(5);
            Assert.True(GameFSM.userSaveGame.hasBeenAskedAboutNotifications);
            Assert.True(CityHud.Instance.gladiatorPresentationWindow.IsOpened);
        }

        /// <summary>A window is closed until it is opened: none stands on the City's screen on entry, and the shop (from the
        /// HUD's hard-coin button) opens on its grid, its offer window closed.</summary>
        [Fact]
        public void WindowsStayClosedUntilOpened()
        {
            this.BootCity();
            // FindObjectsOfType returns only active objects, so any window left standing fails the
            // test, and listing names shows which one.
            Assert.Empty(Object.FindObjectsOfType<FENLAREXWindow>().Select(w => w.name));
            Assert.Empty(Object.FindObjectsOfType<ChestRewardsWindow>());

            Click(CityHud.Instance.addHardCoinsButton);

            Assert.True(GladiatorShopWindows.Instance.shopGrp.gameObject.activeInHierarchy);
            Assert.Empty(Object.FindObjectsOfType<GameOfferWindow>());
        }

        /// <summary>SHOP-7: a chest stored pending in the save (left unopened) is offered on entering the City and claimed there.</summary>
        [Fact]
        public void EnteringTheCityOffersARewardStoredPendingToClaim()
        {
            RewardsRegistry chest = new RewardsRegistry();
            chest.chestPath = "Gift_Chest";
            // A chest with one reward of 40 hard coins, stored pending before boot so the city
            // offers it on entry.
            chest.RegisterReward(new RewardCollection(Resources.Load<RewardSO>("Hard Reward")) { quantity = 40, rarity = Rarity.R5 });
            this.save.StorePendingReward(chest);
            this.BootCity();
            PendingRewardsWindow window = CityHud.Instance.pendingRewardsWindow;
            Assert.True(window.IsOpened);
            EngineLoop.Step(10);

            // Tapping until the chest is claimed adds the 40 hard coins and empties
            // gameData.pendingRewards.
            RewardTests.TapUntilClaimed(window.areaToClickAndOpenChest, window.GetComponentInChildren<ChestRewardsWindow>(true));

            Assert.Equal(100 + 40, Res(ResourceTypes.HARD_COIN));
            Assert.Empty(GameFSM.gameData.pendingRewards);
        }

        [Fact]
        public void MapButtonOpensTheWorldMap()
        {
            this.BootCity();
            Click(CityHud.Instance.mapButton);
            // Two hundred steps give the WorldMap scene time to load and become active.
            EngineLoop.Step(200);
            Assert.Equal("WorldMap", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void FlagMenuFoldsOutToTheSettings()
        {
            this.BootCity();
            FlagBehaviour flag = Object.FindObjectOfType<FlagBehaviour>();
            // The x button unfolds the flag menu so settings can open the option window.
            Click(flag.xBtn);
            Click(flag.settingsBtn);
            Assert.True(CityHud.Instance.optionWindow.IsOpened);
            CityHud.Instance.optionWindow.Close(false);
            EngineLoop.Step();

            // Folded again, its buttons do nothing.
            Click(flag.xBtn);
            Click(flag.settingsBtn);
            Assert.False(CityHud.Instance.optionWindow.IsOpened);
        }

        [Fact]
        public void VisitACityAsSpectatorAndLeave()
        {
            this.AddBuilding("GoldMine", 2, new Vector3(8f, 0f, 8f));
            this.BootCity();
            // The banner is set in gameData before the visit, and the visit is to the player's own
            // city, so the level-2 mine appears there too.
            GameFSM.gameData.bannerBase64 = BANNER_PNG;
            VisitCityManager.instance.VisitMyCityAsSpectator();
            EngineLoop.Step(200);

            Assert.True(GameFSM.Instance.isSpectator);
            Assert.Equal(2, City.FindBuilding("GoldMine").GetLevel());
            // A visitor sees the visited city's clan banner.
            Assert.Equal(1, City.BannerCapture.CapturedTexture.width);
            Assert.True(City.cityClanBanner.bannerObject.activeSelf);
            Assert.Same(City.BannerCapture.CapturedTexture, City.cityClanBanner.bannerRenderer.material.mainTexture);

            VisitCityManager.instance.LeaveCity();
            EngineLoop.Step(200);
            Assert.False(GameFSM.Instance.isSpectator);
            Assert.True(City.IsInitialized);
        }

        /// <summary>A one-pixel PNG: the clan banner picture a city saves.</summary>
        private const string BANNER_PNG = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==";

        [Fact]
        public void WinterThemeDressesTheCityInTheSnowSkin()
        {
            this.BootCity();
            // The first renderer of the first snow swap group starts with the plain Ground
            // material.
            Renderer ground = City.snowSwapGroups[0].renderers[0];
            Assert.Equal("Ground", ground.sharedMaterial.name);

            // The server's game variables turn the winter theme on; the city is entered again.
            GameFSM.Instance.GameVars.winterTheme = true;
            GameFSM.Instance.GoToCityScene();
            EngineLoop.Step(200);

            Assert.True(City.IsInitialized);
            ground = City.snowSwapGroups[0].renderers[0];
            Assert.Equal("GroundSnow", ground.sharedMaterial.name);
            Assert.Equal("SnowTexture", City.snowBuildingTexture.name);
            // Snow off puts the skin's default materials back.
            City.SetSnowy(false);
            // Turning snow off puts GroundGrass on the renderer, not the Ground material it
            // started with.
            Assert.Equal("GroundGrass", ground.sharedMaterial.name);
        }

        [Fact]
        public void GiftsBecomeRewardsToClaim()
        {
            this.BootCity();
            // A gift of 5 hard coins becomes one reward, and claiming it raises the balance from
            // 100 to 105.
            RewardsRegistry gift = GiftManager.Instance.CreateGiftRegistry("GIFT_MSG", new FENLAREXResourcesCollection(ResourceTypes.HARD_COIN, 5));
            Assert.True(gift.isAGift);
            Assert.Equal(1, gift.GetTotalNumberOfRewards());
            gift.TryToClaimAllRewards("test");
            Assert.Equal(100 + 5, Res(ResourceTypes.HARD_COIN));
            // A gift of a type no one knows gives nothing.
            Assert.Null(GiftManager.Instance.CreateGiftRegistry("GIFT_MSG", new GiftManager.Gift("UnknownGift", "Hard Reward", 5)));
        }

        [Fact]
        public void CsvTablesFillABuildingsLevels()
        {
            this.BootCity();
            // A separate instance of the catalogue mine, so the configurator edits it and not the
            // city's buildings.
            ProductionBuilding mine = (ProductionBuilding)Object.Instantiate(Catalogue("GoldMine"));
            BuildingConfigurator configurator = mine.gameObject.AddComponent<BuildingConfigurator>();
            // Each column holds one value per level; COST_GOLD has only two rows for the three
            // levels.
            configurator.csvDictionary = new System.Collections.Generic.Dictionary<string, string[]>
            {
                { "LVL", new[] { "1", "2", "3" } },
                { "HQ_LVL", new[] { "1", "1", "2" } },
                { "XP_GAIN", new[] { "5", "10", "20" } },
                { "UPGRADE_TIME", new[] { "30", "120", "600" } },
                { "COST_GOLD", new[] { "50", "150" } },
                { "CAPACITY_GOLD", new[] { "100", "300", "900" } },
                { "PRODUCTION_GOLD", new[] { "360", "720", "1440" } },
            };
            configurator.ApplyConfig();

            Assert.Equal(3, mine.buildTaskProperty.levels.Length);
            // levels[2] is the third row, so its time is 600 and its capacity 900.
            Assert.Equal(600, mine.buildTaskProperty.levels[2].time);
            Assert.Equal(150, mine.buildTaskProperty.levels[1].resources.First(r => r.type == ResourceTypes.GOLD).quantity);
            // A row missing from a column reads as nothing to pay.
            Assert.Equal(0, mine.buildTaskProperty.levels[2].resources.First(r => r.type == ResourceTypes.GOLD).quantity);
            Assert.Equal(ResourceTypes.GOLD, mine.resource);
            Assert.Equal(900, mine.productionLevels[2].maxCapacity);
            // Per hour in the table, per second in the building.
            Assert.Equal(0.1f, mine.productionLevels[0].ratioPerSecond, 4);
            Assert.Equal(0.4f, mine.productionLevels[2].ratioPerSecond, 4);
        }

        [Fact]
        public void DeveloperOverlayOnlyForDevelopers()
        {
            this.BootCity();
            // After a normal boot no active CityDebugHud exists.
            Assert.Null(Object.FindObjectOfType<CityDebugHud>());
        }
    }
}
