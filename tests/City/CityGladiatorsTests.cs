/*
 * Covers gladiator actions in the City: hiring and selling, healing, training, the loss of
 * training over time and levelling up. Each test seeds the building the action needs, boots, adds
 * a generated fighter through City.AddGladiator and calls the building's DoAction. Timed actions
 * become tasks that PassServerTime moves forward; training and levelling need a click on the
 * manual task icon to take effect, while healing finishes by itself.
 */
using System.Linq;
using Reborn.TaskManaging;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>CITY-9 to CITY-12: hiring and selling gladiators, healing, training and levelling up.</summary>
    public class CityGladiatorsTests : CityTestBase
    {
        private static FighterData NewFighter()
        {
            // A level-1 sword-and-shield AI fighter, so every test starts from the same kind of
            // gladiator.
            return FighterManager.Instance.GenerateAIFighterData(FighterTypes.SWORD_SHIELD, 1, 1, true, 1f, null, false);
        }

        [Fact]
        public void HireAndSellAGladiator()
        {
            this.AddBuilding("GladiatorResidence", 1, new Vector3(8f, 0f, 8f));
            this.BootCity();
            // An empty string means hiring is allowed; otherwise it is an error key, as
            // HiringRefusedWithoutAResidence shows.
            Assert.Equal(string.Empty, City.CanHireFighter());

            CityFighter fighter = City.AddGladiator(NewFighter(), true);
            EngineLoop.Step(5);
            // Hiring adds the data to the save's fighters and the entity to the city; selling
            // removes both.
            Assert.Contains(fighter.Data, GameFSM.gameData.fighters);
            Assert.Contains(fighter, City.fighterEntities);

            City.SellGladiator(fighter, true);
            EngineLoop.Step(2);
            Assert.DoesNotContain(fighter.Data, GameFSM.gameData.fighters);
            Assert.DoesNotContain(fighter, City.fighterEntities);
        }

        [Fact]
        public void HiringRefusedWithoutAResidence()
        {
            this.BootCity();
            Assert.Equal("NEED_GLADIATOR_RESIDENCE_ERROR", City.CanHireFighter());
        }

        [Fact]
        public void HealInTheInfirmaryUntilServerTimePasses()
        {
            this.AddBuilding("Infirmary", 1, new Vector3(8f, 0f, 8f));
            this.BootCity();
            CityFighter fighter = City.AddGladiator(NewFighter(), true);
            // A quarter health leaves healing work to do, and CanHealGladiator must agree before
            // DoAction.
            fighter.Data.normalizedHealth = 0.25f;
            Infirmary infirmary = (Infirmary)City.FindBuilding(UniqueBuildingTypes.INFIRMARY);
            Assert.True(City.CanHealGladiator(fighter));

            infirmary.DoAction(fighter, "INFIRMARY_BUILDING");
            Assert.Equal(800 - 75, Res(ResourceTypes.GOLD));
            Task<TaskTypes> task = Tasks(infirmary, TaskTypes.HEALING).Single();
            // The healing lasts 450 seconds; 451 seconds pass its end, and it completes without a
            // click: full health and no task left.
            Assert.Equal(450f, task.lengthInSeconds, 0);

            PassServerTime(451);
            Assert.Equal(1f, fighter.GetHealthProgress());
            Assert.Empty(Tasks(infirmary, TaskTypes.HEALING));
        }

        [Fact]
        public void TrainAGladiator_CollectedByHand()
        {
            this.AddBuilding("SwordShieldTraining", 1, new Vector3(8f, 0f, 8f));
            this.BootCity();
            CityFighter fighter = City.AddGladiator(NewFighter(), true);
            TrainingBuilding building = (TrainingBuilding)City.FindBuilding(UniqueBuildingTypes.SWORD_SHIELD_TRAINING);
            Assert.True(building.CanDoAction(fighter, "TRAINING_BUILDING", true).canDoAction);
            int training = fighter.Data.training;
            int gold = Res(ResourceTypes.GOLD);

            building.DoAction(fighter, "TRAINING_BUILDING");
            Task<TaskTypes> task = Tasks(building, TaskTypes.TRAINING).Single();
            // The cost is taken when DoAction runs, equal to GetTrainingCost measured against the
            // gold held just before.
            Assert.Equal(gold - building.GetTrainingCost(fighter).quantity, Res(ResourceTypes.GOLD));
            PassServerTime(task.lengthInSeconds + 1);
            Assert.Equal(Status.WAITING_MANUAL_COMPLETE, task.status);
            Click(ManualTaskIcon.GetManualTaskIcon(building).button_Training);
            EngineLoop.Step(2);
            // Only the manual click adds the one training point.
            Assert.Equal(training + 1, fighter.Data.training);
        }

        [Fact]
        public void ATrainingLossFallingDueTakesAPointAndSchedulesTheNext()
        {
            this.BootCity();
            CityFighter fighter = City.AddGladiator(NewFighter(), true);
            fighter.Data.training = 2;
            // ResetTrainingLost starts the countdown to the next loss; passing it takes training
            // from 2 to 1 and starts a new countdown, so the remaining seconds are positive again.
            FighterManager.Instance.ResetTrainingLost(fighter.Data);

            PassServerTime(fighter.GetTrainingLostReaiminngSeconds() + 1);

            Assert.Equal(1, fighter.Data.training);
            Assert.True(fighter.GetTrainingLostReaiminngSeconds() > 0f);
        }

        [Fact]
        public void LevelUpAGladiatorWithEnoughExperience()
        {
            this.AddBuilding("SwordShieldTraining", 1, new Vector3(8f, 0f, 8f));
            this.BootCity();
            CityFighter fighter = City.AddGladiator(NewFighter(), true);
            TrainingBuilding building;
            // Without enough experience no building is given for promotion, so the out value is
            // null.
            City.FindFreeTrainingBuilding(fighter, out building);
            Assert.Null(building);
            // Exactly the experience needed for the next level makes the fighter promotable; the
            // test then relies on the out building, not the return value.
            fighter.Data.totalExperience = fighter.Data.GetTotalExpToNextLevel();
            Assert.Null(City.FindFreeTrainingBuilding(fighter, out building));
            int meta = fighter.Data.GetMetaLevel();

            // PROMOTE_CONTEXT starts a LEVELING_UP task; after its time and the manual click the
            // meta level rises by one.
            building.DoAction(fighter, TrainingBuilding.PROMOTE_CONTEXT);
            Task<TaskTypes> task = Tasks(building, TaskTypes.LEVELING_UP).Single();
            PassServerTime(task.lengthInSeconds + 1);
            Click(ManualTaskIcon.GetManualTaskIcon(building).button_Level);
            EngineLoop.Step(2);
            Assert.Equal(meta + 1, fighter.Data.GetMetaLevel());
        }
    }
}
