using System;
using System.Collections.Generic;
using Reborn.TaskManaging;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>TUTORIAL-2: the LevelUp tutorial starts in the City once the first combat's tutorial is done and a
    /// gladiator can level up, and leads from the training building and the residence to his promotion, then to the map
    /// button.</summary>
    public class TutorialLevelUpTests : CityTestBase
    {
        private readonly List<Type> completed = new List<Type>();

        /// <summary>Opens the City with the training building and the residence, hires a gladiator with the experience for
        /// his next level, marks the first combat's tutorial done, then enters the City again (its state starts them).</summary>
        private CityFighter EnterWithGladiatorToLevelUp()
        {
            this.AddBuilding("GladiatorResidence", 1, new Vector3(8f, 0f, 8f));
            this.AddBuilding("SwordShieldTraining", 1, new Vector3(-8f, 0f, 8f));
            this.BootCity();
            UnityEngine.Random.InitState(1);
            CityFighter fighter = CityManager.Instance.AddGladiator(FighterManager.Instance.GenerateAIFighterData(FighterTypes.SWORD_SHIELD, 0, 0, true, 1f,
                Resources.Load<FighterPresetSO>("DefaultFighterPreset"), false));
            // A new gladiator: meta level 0 (the default preset gives 1, which skips the tutorial).
            fighter.Data.lvlData = FighterManager.Instance.GetLevelDataFromMetaLevel(0);
            FighterManager.Instance.AddExp(fighter.Data, fighter.Data.GetTotalExpToNextLevel() - fighter.Data.totalExperience);
            GameFSM.gameData.MarkTutorialStageConsumed(typeof(SelectCombatGladiatorTutorial));
            ReenterCity();
            Tutorial.Instance.OnTutorialComplete += _stage => this.completed.Add(_stage);
            return fighter;
        }

        /// <summary>After the camera's move, the player looks at the building from above and taps it.</summary>
        private static void TapBuilding(UniqueBuildingTypes _building)
        {
            EngineLoop.Step(60);
            TapBuilding(City.FindBuilding(_building));
        }

        [Fact]
        public void LevelUpLeadsFromTheTrainingBuildingAndResidenceToThePromotionAndTheMapButton()
        {
            CityFighter fighter = this.EnterWithGladiatorToLevelUp();
            LevelUpTutorial tutorial = Assert.IsType<LevelUpTutorial>(Tutorial.Instance.ActiveStage);
            Assert.Equal(6, tutorial.CurrentStage);

            TapBuilding(UniqueBuildingTypes.SWORD_SHIELD_TRAINING);
            Click(TutorialPanel.Instance.nextButton);
            TapBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE);
            Click(CityHud.Instance.buildingSelectedButtons.specialButton);
            EngineLoop.Step(10);
            Click(CityHud.Instance.userFightersWindow.gladiatorsInfoArray.Find(g => g.fighter.Data == fighter.Data).btn);
            EngineLoop.Step(30);
            Click(CityHud.Instance.FighterWindow.fighterView.fighterView.promoteBtn);
            Click(CityHud.Instance.FighterWindow.promoteView.promoteView.multiResourcesButtonInstance.buyButton);
            Assert.Equal(14, tutorial.CurrentStage);
            Assert.Equal(TaskTypes.LEVELING_UP, FighterManager.Instance.GetFighterCurrentTask(fighter.Data));

            // The level-up finished now with hard coins from the promote view; closing the gladiator's window then
            // brings the last dialog and the arrow on the map button.
            CityHud.Instance.FighterWindow.OpenPromoteFighter(fighter, false, null, false, "Test");
            Click(CityHud.Instance.FighterWindow.promoteView.promoteView.buyHardButton.buyHardButton);
            if (FENLAREXBuySellWindow.Instance.IsOpened)
            {
                Click(FENLAREXBuySellWindow.Instance.acceptButton);
            }
            EngineLoop.Step(30);
            Assert.Equal(16, tutorial.CurrentStage);
            CityHud.Instance.FighterWindow.Close(false);
            EngineLoop.Step(5);
            Click(TutorialPanel.Instance.nextButton);
            Click(CityHud.Instance.mapButton);

            Assert.Equal(1, fighter.Data.GetMetaLevel());
            Assert.Contains(typeof(LevelUpTutorial), this.completed);
            Assert.True(Tutorial.Instance.isTutorialDone<LevelUpTutorial>());
        }
    }
}
