/*
 * Introduces normal-difficulty random challenges on the campaign map once
 * SelectCombatGladiatorTutorial is done. Init records whether NORMAL random matches already exist
 * and whether new ones can be created. If either holds, it closes all windows and starts;
 * otherwise it hides the normal and hard combat progress widgets. Stage 0 resumes at once when
 * challenges exist, or waits for the map idle state to report MAP_INI_FINISHED. Stages 1 and 2
 * show dialogs, stage 3 focuses camera and arrow on the first created challenge button, and that
 * click resumes to stage 4, which ends the module.
 */
using UnityEngine;
using TutorialBases;

public class FirstChallengeTutorial : TutorialConsumableStage {
    /// <summary>
    /// Set in stage 3 and read again by SelectedArrowHandler to unsubscribe from the same button.
    /// </summary>
    private RandomMissionButton challengeMapButton;
    /// <summary>
    /// Both flags are filled only in Init and read in stage 0; they stay false unless Init reached
    /// the tStepDone branch.
    /// </summary>
    private bool existingChallenges;
    private bool newChallenges;

    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t){
        base.Init(_savedData, _t);

        bool tStepDone = myManager.isTutorialDone<SelectCombatGladiatorTutorial>();

        if (!consumed) {
            if (tStepDone) {
                // True when saved progress for the default campaign holds at least one NORMAL
                // random match.
                existingChallenges = GameFSM.gameData.progress.GetCampaignProgress(MapManager.DEFAULT_CAMPAIGN_ID).GetRandomMatchsCount(MatchDifficulties.NORMAL) > 0;
                // The check returns a count, and any value above zero means new normal challenges
                // can be generated.
                newChallenges = MapManager.Instance.generateNormalChallenges.CheckCreationConditionsForNormalChallenges() > 0;

                if (newChallenges || existingChallenges) {
                    FENLAREXWindow.CloseAll();
                    StartTutorial();
                }else{
                    MapHud.Instance.progressOfNormalCombats.gameObject.SetActive(false);
                    MapHud.Instance.progressOfHardCombats.gameObject.SetActive(false);
                }

            }else{
                MapHud.Instance.progressOfNormalCombats.gameObject.SetActive( false );
                MapHud.Instance.progressOfHardCombats.gameObject.SetActive( false );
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
            //------NORMAL-------
        case 1: //DIALOG
            FENLAREXWindow.CloseAll();
            RaiseEvent ((int)Events.FirstChallengeTutorial.STEP_1);
            ShowDialog();
            break;
        case 2:
            RaiseEvent ((int)Events.FirstChallengeTutorial.STEP_2);

            ShowDialog();
            break;
        case 3:
            RaiseEvent ((int)Events.FirstChallengeTutorial.STEP_3);
            // Index 0 assumes at least one challenge button was created by the generator.
            challengeMapButton = MapManager.Instance.generateNormalChallenges.ChallengesButtonsCreated[0];
            GameFSM.tutorialHelper.ShowArrow3D(challengeMapButton.gameObject, this, 3f, true);
            CameraBehaviour.Instance.GoTo(challengeMapButton.transform.position, 0.2f, true, 1f);
            // This button is passed to BlockUIButtons as the one to keep while the rest of the UI
            // is blocked.
            GameFSM.tutorialHelper.BlockUIButtons(challengeMapButton.btn);
            ((RandomMissionButton)challengeMapButton).btn.OnClickEvent +=SelectedArrowHandler;
            break;
        case 4:
            RaiseEvent ((int)Events.FirstChallengeTutorial.STEP_4);
            EndTutorialModule();
            break;
        }
    }

    #region Handlers
    /// <summary>
    /// Ignores every progress value except MAP_INI_FINISHED and unsubscribes only then, so Resume
    /// runs once.
    /// </summary>
    private void MapManagerInitializationProgressChange(MapManager.MapManagerIdleState.MapProgress _mapProgress){
        if (_mapProgress == MapManager.MapManagerIdleState.MapProgress.MAP_INI_FINISHED) {
            MapManager.Instance.idleState.OnMapProgressChange -= MapManagerInitializationProgressChange;
            Resume();
        }
    }

    private void SelectedArrowHandler(GameObject _obj){
        challengeMapButton.btn.OnClickEvent -= SelectedArrowHandler;
        GameFSM.tutorialHelper.EndArrowAndResume();
    }

    private void BuyButtonClickHandler(GameObject _obj){
        MapHud.Instance.randomMissionWindow.costButton.buyButton.OnClickEvent -= BuyButtonClickHandler;
        GameFSM.tutorialHelper.EndArrowAndResume();
    }
    #endregion
}
