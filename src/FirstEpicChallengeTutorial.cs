/*
 * Same flow as the normal challenge tutorial, for EPIC random challenges. After
 * SelectCombatGladiatorTutorial is done, Init starts when saved EPIC matches exist or when the
 * creation check reports new EPIC ones. When neither holds, it hides no HUD widget. Stage 0
 * resumes at once for existing challenges or waits for a map progress event, stage 1 closes
 * windows and shows a dialog, and stage 2 raises its event and ends.
 */
using UnityEngine;
using TutorialBases;

public class FirstEpicChallengeTutorial : TutorialConsumableStage {
    private bool existingChallenges;
    private bool newChallenges;

    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t){
        base.Init(_savedData, _t);

        bool tStepDone = myManager.isTutorialDone<SelectCombatGladiatorTutorial>();

        if (!consumed) {
            if (tStepDone) {
                existingChallenges = GameFSM.gameData.progress.GetCampaignProgress(MapManager.DEFAULT_CAMPAIGN_ID).GetRandomMatchsCount(MatchDifficulties.EPIC) > 0;
                // Passes EPIC and false; a count above zero means EPIC challenges can be created.
                newChallenges = MapManager.Instance.generateEpicChallenges.CheckCreationConditionsForHardAndEpicChallenges(MatchDifficulties.EPIC, false) > 0;

                if (newChallenges || existingChallenges) {
                    StartTutorial();
                }
            }
        }
    }

    protected override void UpdateStages (){
        int debugStage = CurrentStage;
        switch (debugStage) {
        case 0:
            if(existingChallenges){
                Resume();
            } else if(!existingChallenges && newChallenges){
                MapManager.Instance.idleState.OnMapProgressChange += MapManagerInitializationProgressChange;
            }


            break;
            //------EPIC-------
        case 1:
            FENLAREXWindow.CloseAll();
            RaiseEvent ((int)Events.FirstEpicChallengeTutorial.STEP_1);
            ShowDialog();
            break;
        case 2:
            RaiseEvent ((int)Events.FirstEpicChallengeTutorial.STEP_2);
            EndTutorialModule();
            break;
        }
    }

    #region Handlers
    /// <summary>
    /// Waits for GENERATE_HARD_CHALLENGES rather than MAP_INI_FINISHED; it unsubscribes on that
    /// value so Resume runs only once, and other values leave the subscription in place.
    /// </summary>
    private void MapManagerInitializationProgressChange(MapManager.MapManagerIdleState.MapProgress _mapProgress){
        bool result = false;
        result = _mapProgress == MapManager.MapManagerIdleState.MapProgress.GENERATE_HARD_CHALLENGES;

        if (result) {
            MapManager.Instance.idleState.OnMapProgressChange -= MapManagerInitializationProgressChange;
            Resume();
        }
    }
    #endregion
}
