using System;
using System.Collections.Generic;
using Reborn.TaskManaging;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>TUTORIAL-2: the Training tutorial starts in the City once the campaign mission its stage data names has a
    /// result, a full-health sword-and-shield gladiator cannot level up and the training building stands; it leads from
    /// the building to his training.</summary>
    public class TutorialTrainingTests : CityTestBase
    {
        [Fact]
        public void TrainingLeadsFromTheTrainingBuildingToTheGladiatorsTraining()
        {
            this.AddBuilding("SwordShieldTraining", 1, new Vector3(-8f, 0f, 8f));
            this.BootCity();
            UnityEngine.Random.InitState(1);
            CityManager.Instance.AddGladiator(FighterManager.Instance.GenerateAIFighterData(FighterTypes.SWORD_SHIELD, 0, 0, true, 1f,
                Resources.Load<FighterPresetSO>("DefaultFighterPreset"), false));
            CampaignMatch mission = Resources.Load<CampaignMatch>("Matches/CampaignMatches/Map/Path0Mission0");
            GameFSM.gameData.progress.SetCampaignResultStars(mission.campaignId, mission.pathId, mission.GetName(), 1);
            ReenterCity();
            // The City entered again holds the gladiator anew.
            CityFighter fighter = Assert.Single(CityManager.Instance.GetAllFighters());
            TrainingTutorial tutorial = Assert.IsType<TrainingTutorial>(Tutorial.Instance.ActiveStage);
            Assert.Equal(0, tutorial.CurrentStage);

            Click(TutorialPanel.Instance.nextButton);
            // After the camera's move, the player looks at the building from above and taps it.
            EngineLoop.Step(60);
            TapBuilding(City.FindBuilding(UniqueBuildingTypes.SWORD_SHIELD_TRAINING));
            Assert.Equal(2, tutorial.CurrentStage);
            Click(CityHud.Instance.buildingSelectedButtons.specialButton);
            EngineLoop.Step(5);
            Assert.Equal(4, tutorial.CurrentStage);
            Click(CityHud.Instance.trainingWindow.FindGladiator(fighter).actionButton);
            EngineLoop.Step(5);

            Assert.Equal(TaskTypes.TRAINING, FighterManager.Instance.GetFighterCurrentTask(fighter.Data));
            Assert.Equal(5, tutorial.CurrentStage);
            Click(TutorialPanel.Instance.nextButton);
            Assert.True(Tutorial.Instance.isTutorialDone<TrainingTutorial>());
        }
    }
}
