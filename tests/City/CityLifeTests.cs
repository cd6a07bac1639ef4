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
            this.AddBuilding("Sculptor", 1, new Vector3(-8f, 0f, 8f));
            this.AddBuilding("GoldMine", 1, new Vector3(8f, 0f, 8f));
            this.save.orbs["BLUE_SMALL"] = 3;
            this.BootCity();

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
        public void City13_SculptorStatuePaidWithOrbsGivesItsBonus()
        {
            SculptorStatue statue = this.BootAndPlaceStatue();
            Assert.Equal(1, BlueSmallOrbs());
            Assert.Equal(800 - 100, Res(ResourceTypes.GOLD));

            PassServerTime(statue.statueTaskProperty.timeInSeconds + 1);
            Task<TaskTypes> task = Tasks(statue, TaskTypes.UPGRADE).SingleOrDefault();
            if (task != null)
            {
                Click(ManualTaskIcon.GetManualTaskIcon(statue).button_Upgrade);
                EngineLoop.Step(2);
            }
            Assert.Equal(1, statue.GetLevel());
            float bonus = statue.GetBonusValue();
            Assert.InRange(bonus, statue.minBonus, statue.maxBonus);
            float production;
            City.FindBuilding("GoldMine").GetBonus(BonusTypes.PRODUCTION, false, true, out production);
            Assert.Equal(bonus, production);
        }

        [Fact]
        public void City13_CancellingAStatueUnderConstructionRefundsItsOrbsAndCost()
        {
            SculptorStatue statue = this.BootAndPlaceStatue();
            City.Fsm.ChangeState(City.selectBuildingState, new Hashtable { { "building", statue }, { "new", false } });
            EngineLoop.Step();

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
        public void City15_ClanDonationGivesATimedBonus()
        {
            this.AddBuilding("ClanBuilding", 1, new Vector3(-8f, 0f, 8f));
            this.BootCity();
            ClanBuilding clan = (ClanBuilding)City.FindBuilding(UniqueBuildingTypes.CLAN);
            Assert.False(clan.IsSomeDonationActive());

            clan.RegisterDonation(ResourceTypes.WOOD, 1);
            float left;
            Assert.True(clan.IsDonationActive(ResourceTypes.WOOD, TimeManager.Instance.GetServerTime(), out left));
            Assert.InRange(left, 2 * 3600 - 5, 2 * 3600);
            Assert.Equal(0.1f, GameFSM.gameData.GetGlobalAccumulatedBonus(BonusTypes.BUILD_TIME), 3);
        }

        [Fact]
        public void City16_XpRaisesTheCityLevel_FameCountsBuildings()
        {
            this.AddBuilding("GoldMine", 2, new Vector3(8f, 0f, 8f));
            this.BootCity();
            int level = CityManager.GetCityLevel();
            City.AddXp(GameFSM.Instance.prefabs.cityExperienceModule.GetNeededExpToLevelUp(level) > 0
                ? (int)GameFSM.Instance.prefabs.cityExperienceModule.GetLevelTotalExp(level + 1) + 1 : 1000, City.transform);

            Assert.Equal(level + 1, CityManager.GetCityLevel());
            // Fame: each building's level plus one (HQ 1, mine 2).
            Assert.Equal(2 + 3, City.CalculateFame());
            City.ChangeName("Rome");
            Assert.Equal("Rome", GameFSM.userSaveGame.GetUserInfo().Username);
        }

        [Fact]
        public void City17_EnteringTheCityAsksForNotifications()
        {
            this.BootCity(true);
            Assert.True(CityHud.Instance.yesNoWindow.IsOpened);
            Click(CityHud.Instance.yesNoWindow.noButton);
            EngineLoop.Step(5);
            Assert.True(GameFSM.userSaveGame.hasBeenAskedAboutNotifications);
        }

        [Fact]
        public void City18_MapButtonOpensTheWorldMap()
        {
            this.BootCity();
            Click(CityHud.Instance.mapButton);
            EngineLoop.Step(200);
            Assert.Equal("WorldMap", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void City19_VisitACityAsSpectatorAndLeave()
        {
            this.AddBuilding("GoldMine", 2, new Vector3(8f, 0f, 8f));
            this.BootCity();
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
        public void City20_WinterThemeDressesTheCityInTheSnowSkin()
        {
            this.BootCity();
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
            Assert.Equal("GroundGrass", ground.sharedMaterial.name);
        }

        [Fact]
        public void City20_DeveloperOverlayOnlyForDevelopers()
        {
            this.BootCity();
            Assert.Null(Object.FindObjectOfType<CityDebugHud>());
        }
    }
}
