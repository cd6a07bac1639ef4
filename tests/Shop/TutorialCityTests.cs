using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>TUTORIAL-2: the city tutorials start on their condition when the City opens (Tutorial.Init in the City
    /// state) and run to their end, one after the other in the scene's stage order: the dialogs on the next button, the
    /// gear and consumables walks along their arrows (residence, its gladiators, the gladiator's slot or consumables).</summary>
    public class TutorialCityTests : CityTestBase
    {
        private readonly List<Type> completed = new List<Type>();

        /// <summary>Opens the City from the save and collects the tutorials that end.</summary>
        private Tutorial Enter()
        {
            this.BootCity();
            Tutorial.Instance.OnTutorialComplete += _stage => this.completed.Add(_stage);
            return Tutorial.Instance;
        }

        /// <summary>Runs the active tutorial's dialog to its end; the tutorial is then saved as done.</summary>
        private void RunDialog<T>(Tutorial _tutorial) where T : TutorialConsumableStage
        {
            Assert.IsType<T>(_tutorial.ActiveStage);
            Assert.True(TutorialPanel.Instance.gameObject.activeSelf);
            Click(TutorialPanel.Instance.nextButton);
            Assert.Contains(typeof(T), this.completed);
            Assert.True(_tutorial.FindStage<T>().consumed);
        }

        [Fact]
        public void OrbsAndConsumableAdviceStartWhenHeldWithoutTheirBuildingAndEndOnTheirDialog()
        {
            this.save.orbs["BLUE_SMALL"] = 1;
            this.save.AddConsumableItem(new ConsumableItemData("Consumables/XPPotion"));
            Tutorial tutorial = this.Enter();

            this.RunDialog<ConsumibleCollectedAdviceTutorial>(tutorial);
            this.RunDialog<OrbsAdviceTutorial>(tutorial);
            Assert.Null(tutorial.ActiveStage);
        }

        /// <summary>Opens the City with a building, hires a gladiator, lets the test give him what he may use, then
        /// enters the City again (its state starts the tutorials whose condition is now met).</summary>
        private CityFighter EnterWithGladiator(string _building, Action<CityFighter> _give)
        {
            this.AddBuilding(_building, 1, new Vector3(8f, 0f, 8f));
            this.BootCity();
            UnityEngine.Random.InitState(1);
            CityFighter fighter = CityManager.Instance.AddGladiator(FighterManager.Instance.GenerateAIFighterData(FighterTypes.SWORD_SHIELD, 1, 1, true, 1f,
                Resources.Load<FighterPresetSO>("DefaultFighterPreset"), false));
            _give(fighter);
            ReenterCity();
            Tutorial.Instance.OnTutorialComplete += _stage => this.completed.Add(_stage);
            return fighter;
        }

        /// <summary>The tutorial's first dialog, then its arrows: the building (a tap on it) and its special button, whose
        /// window then opens.</summary>
        private static void WalkToBuildingWindow(UniqueBuildingTypes _building)
        {
            Click(TutorialPanel.Instance.nextButton);
            // The camera's moves end, then the player looks at the building from above.
            EngineLoop.Step(60);
            TapBuilding(City.FindBuilding(_building));
            Click(CityHud.Instance.buildingSelectedButtons.specialButton);
            EngineLoop.Step(10);
        }

        /// <summary>The walk to the residence's gladiators, then the arrow on the gladiator in the list (a row the player
        /// can tap); the gladiator's detail view is then open.</summary>
        private FighterDetailView WalkToGladiator(CityFighter _fighter)
        {
            WalkToBuildingWindow(UniqueBuildingTypes.GLADIATOR_RESIDENCE);
            RebornButton row = CityHud.Instance.userFightersWindow.gladiatorsInfoArray.Find(g => g.fighter.Data == _fighter.Data).btn;
            Assert.True(row.interactable);
            Click(row);
            EngineLoop.Step(30);
            return CityHud.Instance.FighterWindow.fighterView.fighterView;
        }

        [Fact]
        public void GearEquipLeadsFromTheResidenceToEquippingTheWeaponInTheArmory()
        {
            EquipableItemData sword = new EquipableItemData("Items/IronGladius");
            CityFighter fighter = this.EnterWithGladiator("GladiatorResidence", _f => GameFSM.gameData.AddArmoryItem(sword, false));
            Assert.IsType<GearEquipTutorial>(Tutorial.Instance.ActiveStage);

            FighterDetailView detail = this.WalkToGladiator(fighter);
            Click(detail.rightItem.btn);
            Click(detail.itemsOverlay.itemsList.Find(i => i.Item == sword).btn);
            EngineLoop.Step(10);
            Click(TutorialPanel.Instance.nextButton);

            Assert.Same(sword, fighter.Data.GetItem(SlotType.RightWeapon));
            Assert.Contains(typeof(GearEquipTutorial), this.completed);
            Assert.True(Tutorial.Instance.isTutorialDone<GearEquipTutorial>());
        }

        [Fact]
        public void ConsumablesLeadsFromTheResidenceToUsingAConsumableOnTheGladiator()
        {
            CityFighter fighter = this.EnterWithGladiator("GladiatorResidence", _f => GameFSM.gameData.AddConsumableItem(new ConsumableItemData("Consumables/XPPotion")));
            Assert.IsType<ConsumablesTutorial>(Tutorial.Instance.ActiveStage);

            FighterDetailView detail = this.WalkToGladiator(fighter);
            Click(detail.consumablesBtn);
            EngineLoop.Step(40);
            Click(detail.consumableOverlay.itemsList[0].btn);
            EngineLoop.Step(20);
            Click(TutorialPanel.Instance.nextButton);

            Assert.Contains(typeof(ConsumablesTutorial), this.completed);
            Assert.True(Tutorial.Instance.isTutorialDone<ConsumablesTutorial>());
        }

        [Fact]
        public void ConsumablesWaitsForTheResidenceUpgradeAndStartsWhenItEnds()
        {
            this.EnterWithGladiator("GladiatorResidence", _f =>
            {
                GameFSM.gameData.AddConsumableItem(new ConsumableItemData("Consumables/XPPotion"));
                City.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE).UpgradeBuilding(1, false);
            });
            Building residence = City.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE);
            // The potion's advice comes first; the walk waits for the residence.
            this.RunDialog<ConsumibleCollectedAdviceTutorial>(Tutorial.Instance);
            Assert.Null(Tutorial.Instance.ActiveStage);

            PassServerTime(residence.buildTaskProperty.levels[1].time + 1);
            Click(ManualTaskIcon.GetManualTaskIcon(residence).button_Upgrade);
            EngineLoop.Step(2);
            Assert.Equal(2, residence.GetLevel());
            Assert.IsType<ConsumablesTutorial>(Tutorial.Instance.ActiveStage);
        }

        [Fact]
        public void HealGladiatorLeadsAWoundedGladiatorIntoTheInfirmary()
        {
            this.EnterWithGladiator("Infirmary", _f => _f.Data.normalizedHealth = 0.25f);
            Assert.IsType<HealGladiatorTutorial>(Tutorial.Instance.ActiveStage);

            WalkToBuildingWindow(UniqueBuildingTypes.INFIRMARY);
            Click(((FENLAREXGladiatorActionInfo)CityHud.Instance.infirmaryWindow.gladiatorListInfo[0]).actionButton);
            EngineLoop.Step(5);

            Assert.Single(Tasks(City.FindBuilding(UniqueBuildingTypes.INFIRMARY), TaskTypes.HEALING));
            Assert.Contains(typeof(HealGladiatorTutorial), this.completed);
            Assert.True(Tutorial.Instance.isTutorialDone<HealGladiatorTutorial>());
        }

        [Fact]
        public void BuildInfirmaryLeadsFromTheBuildButtonToTheInfirmaryBuiltAndSkipsTheQuickComplete()
        {
            this.EnterWithGladiator("GladiatorResidence", _f =>
            {
                _f.Data.normalizedHealth = 0.25f;
                GameFSM.gameData.MarkTutorialStageConsumed(typeof(LevelUpTutorial));
            });
            Assert.IsType<BuildInfirmaryTutorial>(Tutorial.Instance.ActiveStage);

            Click(TutorialPanel.Instance.nextButton);
            Click(CityHud.Instance.buildButton);
            Click(CityHud.Instance.constructionWindow.buttons[1]);
            Click(CityHud.Instance.constructionWindow.SearchBuildingInfo("Infirmary").buildButton);
            EngineLoop.Step();
            Tap(new Vector3(-1000f, -1000f, 0f));
            Click(CityHud.Instance.placeBuildingsButtons.okButton);
            Building infirmary = City.FindBuilding(UniqueBuildingTypes.INFIRMARY);
            PassServerTime(infirmary.buildTaskProperty.levels[0].time + 1);
            Click(ManualTaskIcon.GetManualTaskIcon(infirmary).button_Upgrade);
            EngineLoop.Step(2);

            Assert.Equal(1, infirmary.GetLevel());
            Assert.Contains(typeof(BuildInfirmaryTutorial), this.completed);
            Assert.True(Tutorial.Instance.isTutorialDone<BuildInfirmaryTutorial>());
            Assert.True(Tutorial.Instance.isTutorialDone<QuickCompleteInfirmaryTutorial>());
        }

        [Fact]
        public void SculptorAndItsStatueTutorialsStartOnceBuiltAndEndOnTheirDialog()
        {
            this.AddBuilding("Sculptor", 1, new Vector3(-8f, 0f, 8f));
            this.AddBuilding("StatueProductionBlueSmall", 1, new Vector3(8f, 0f, 10f));
            this.save.orbs["BLUE_SMALL"] = 1;
            Tutorial tutorial = this.Enter();

            // The orbs advice is for a player without the sculptor: it stays to come.
            Assert.False(tutorial.FindStage<OrbsAdviceTutorial>().consumed);
            this.RunDialog<SculptorStatueTutorial>(tutorial);
            this.RunDialog<SculptorTutorial>(tutorial);
            Assert.Null(tutorial.ActiveStage);
        }

        [Fact]
        public void StoreHouseGivesABoosterAndLeadsFromTheStorehouseToUsingIt()
        {
            this.AddBuilding("Storehouse", 1, new Vector3(8f, 0f, 8f));
            Tutorial tutorial = this.Enter();
            Assert.IsType<StoreHouseTutorial>(tutorial.ActiveStage);
            Assert.False(CityHud.Instance.buildingSelectedButtons.upgradeButton.interactable);

            WalkToBuildingWindow(UniqueBuildingTypes.STOREHOUSE);
            Click(TutorialPanel.Instance.nextButton);
            FENLAREXConsumableStorehouseSlotBase slot = CityHud.Instance.storehouseWindow.slots[0].GetComponent<FENLAREXConsumableStorehouseSlotBase>();
            Assert.Equal("Consumables/TrainingBooster", slot.Item.objPath);
            Click(slot.useButton);

            Assert.True(BoosterManager.Instance.CheckIfBoostersAreActive(BoosterType.TRAINING));
            Assert.True(CityHud.Instance.buildingSelectedButtons.upgradeButton.interactable);
            Assert.Contains(typeof(StoreHouseTutorial), this.completed);
            Assert.True(tutorial.isTutorialDone<StoreHouseTutorial>());
        }
    }
}
