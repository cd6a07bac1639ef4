/*
 * Same flow as the normal challenge tutorial, for HARD random challenges. After
 * SelectCombatGladiatorTutorial is done, Init starts when saved HARD matches exist or the creation
 * check reports new HARD ones. Otherwise it hides only the hard combat progress widget. If the
 * prerequisite tutorial is not done, nothing is hidden. Stage 0 resumes at once or waits for a map
 * progress event, stage 1 closes windows and shows a dialog, and stage 2 raises its event and
 * ends.
 */
using UnityEngine;
using TutorialBases;

public class FirstHardChallengeTutorial : TutorialConsumableStage {
    private bool existingChallenges;
    private bool newChallenges;

    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t){
        base.Init(_savedData, _t);

        bool tStepDone = myManager.isTutorialDone<SelectCombatGladiatorTutorial>();

        if (!consumed) {
            if (tStepDone) {
                existingChallenges = GameFSM.gameData.progress.GetCampaignProgress(MapManager.DEFAULT_CAMPAIGN_ID).GetRandomMatchsCount(MatchDifficulties.HARD) > 0;
                // The generator on generateEpicChallenges is called with HARD, so one object
                // serves both the hard and epic checks.
                newChallenges = MapManager.Instance.generateEpicChallenges.CheckCreationConditionsForHardAndEpicChallenges(MatchDifficulties.HARD, false) > 0;

                if (newChallenges || existingChallenges) {
                    StartTutorial();
                }else{
                    MapHud.Instance.progressOfHardCombats.gameObject.SetActive(false);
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
            //------HARD-------
        case 1:
            FENLAREXWindow.CloseAll();
            RaiseEvent ((int)Events.FirstHardChallengeTutorial.STEP_1);
            ShowDialog();
            break;
        case 2:
            RaiseEvent ((int)Events.FirstHardChallengeTutorial.STEP_2);
            EndTutorialModule();
            break;
        }
    }

    #region Handlers
    /// <summary>
    /// Resumes on GENERATE_NORMAL_CHALLENGES, a different progress value from the one the epic
    /// handler waits for; any other value leaves the subscription attached.
    /// </summary>
    private void MapManagerInitializationProgressChange(MapManager.MapManagerIdleState.MapProgress _mapProgress){
        bool result = false;
        result = _mapProgress == MapManager.MapManagerIdleState.MapProgress.GENERATE_NORMAL_CHALLENGES;

        if (result) {
            MapManager.Instance.idleState.OnMapProgressChange -= MapManagerInitializationProgressChange;
            Resume();
        }
    }
    #endregion
}
