/*
 * Leads the player to train a SWORD_SHIELD gladiator at its training building in the city, then
 * offers Facebook login. Init needs a saved result for the configured campaign match and a
 * full-health SWORD_SHIELD fighter that cannot level up and that the training building can take.
 * Stage 1 points at the building and resumes on selection, while deselection resets to stage 1.
 * Stage 2 points at the special button and resumes when the training window initialises. Stage 4
 * adds the fighter's gold cost and resumes when the window closes. Stages 5 and 6 show a dialog
 * and the Facebook window.
 */
using UnityEngine;
using System.Collections;
using TutorialBases;
using GameSparks.Core;


public class TrainingTutorial : CityTutorial {
    /// <summary>
    /// Its campaignId, pathId and name look up a campaign result; with no result Init returns and
    /// the tutorial neither starts nor skips.
    /// </summary>
    public CampaignMatch missionCompletedCondition;

    /// <summary>
    /// First full-health SWORD_SHIELD fighter found in Init; stage 4 uses it to find its entry in
    /// the training window.
    /// </summary>
    private CityFighter cachedFighter;
    /// <summary>
    /// Found in Init and used from stage 1 on for the camera, the arrow and selection events.
    /// </summary>
    private TrainingBuilding cachedTraining;

    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t){
        base.Init(_savedData, _t);

        if (!consumed) {
            GameProgress.CampaignResultData result = GameFSM.gameData.progress.GetCampaignResult(missionCompletedCondition.campaignId, missionCompletedCondition.pathId, missionCompletedCondition.GetName());
            if (result == null) return;

            bool hasOngoingTraining = false;
            foreach (CityFighter f in CityManager.Instance.GetAllFighters()) {
                // A fighter already in training sets the flag and break ends the scan, so fighters
                // after it are not examined.
                if (f.Data.training > 0) {
                    hasOngoingTraining = true;
                    break;
                }else if(f.Data.normalizedHealth == 1){
                    if(cachedFighter==null && f.Data.type == FighterTypes.SWORD_SHIELD){
                        cachedFighter = f;
                    }

                    // Reached for each full-health fighter once cachedFighter is set, so later
                    // full-health fighters repeat this check.
                    if(!hasOngoingTraining && cachedFighter != null && !cachedFighter.Data.CanLevelUp()){
                        cachedTraining = (TrainingBuilding)CityManager.Instance.FindBuilding(UniqueBuildingTypes.SWORD_SHIELD_TRAINING);

                        // The training building must exist and its max gladiator level must reach
                        // the fighter's meta level before the tutorial starts.
                        if (cachedTraining != null && cachedTraining.GetMaxGladiatorLevel() >= cachedFighter.Data.GetMetaLevel()) {
                            // Example: a building max level of 5 with a fighter meta level of 5
                            // starts the tutorial, and a meta level of 6 does not.
                            StartTutorial();
                        }
                    }else if(hasOngoingTraining){
                        Skip();
                    }
                }
            }
        }
    }

    public override void StartTutorial(bool _skipQueue = false){
        base.StartTutorial(_skipQueue);
        GameFSM.SceneExit -= GameFSM_SceneExit;
    }

    protected override void UpdateStages (){
        switch (CurrentStage) {
        case 0:
            FENLAREXWindow.CloseAll();
            ShowDialog();
            break;
        case 1:
            RaiseEvent ((int)Events.TrainingTutorial.STEP_3);
            CameraBehaviour.Instance.GoTo(cachedTraining.transform.position, 0.5f, true, 0.5f);
            GameFSM.tutorialHelper.ShowArrow3D(cachedTraining.gameObject, this, 2f, true);

            cachedTraining.onSelectBuilding+=SelectedBuildingHandler;
            break;
        case 2:
            RaiseEvent ((int)Events.TrainingTutorial.STEP_4);
            GameFSM.tutorialHelper.exception = null;

            GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildingSelectedButtons.specialButton, this, 75f);

            // Resume is subscribed directly, so the window's initialisation advances the stage;
            // the subscription is removed only at stage 4.
            CityHud.Instance.trainingWindow.OnInitialize += Resume;
            break;
        case 3:
            RaiseEvent ((int)Events.TrainingTutorial.STEP_5);
            // From here on, deselecting the building no longer triggers ResetToSafeState.
            cachedTraining.onSelectBuilding-=SelectedBuildingHandler;
            break;
        case 4:
            CityHud.Instance.trainingWindow.OnInitialize -= Resume;
            // Adds exactly the gold cost listed for cachedFighter in the training window before
            // pointing at that entry's action button.
            AddNeededResources(new FENLAREXResourcesCollection(ResourceTypes.GOLD, CityHud.Instance.trainingWindow.FindGladiator(cachedFighter).goldCost));
            GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.trainingWindow.FindGladiator(cachedFighter).actionButton, this, 100f);
            // Closing the window resumes to stage 5, which removes this subscription first.
            CityHud.Instance.trainingWindow.OnClose += Resume;
            break;
        case 5:
            CityHud.Instance.trainingWindow.OnClose -= Resume;
            RaiseEvent ((int)Events.TrainingTutorial.STEP_5_1);
            FENLAREXWindow.CloseAll();
            ShowDialog();
            // Reported only when the platform's local user is authenticated; the callback ignores
            // the result.
            if(Social.localUser.authenticated)
                Social.ReportProgress("ACHIEVEMENT_ID_PLACEHOLDER", 100.0, (bool success) => {});

            break;
        case 6:
            // Opens the Facebook window only when not logged in and login is enabled; otherwise
            // Skip runs now, or when that window closes.
            if(!Facebook.Unity.FB.IsLoggedIn && GameFSM.Instance.enableFacebookLogin){
                CityHud.Instance.facebookWindow.Open();
                CityHud.Instance.facebookWindow.OnClose+=OnFacebookWindowClose;
            }else{
                Skip();
            }
            break;
        case 8:
            RaiseEvent ((int)Events.TrainingTutorial.STEP_0);
            EndTutorialModule();
            break;
        }
    }

    protected void SelectedBuildingHandler(Building _building, bool _isSelected){
        // Runs the check on GameFSM's coroutine runner so the decision happens at the end of the
        // current frame.
        GameFSM.Instance.StartCoroutine(DelayedSelectedBuildingHandler(_building, _isSelected));
    }

    protected IEnumerator DelayedSelectedBuildingHandler(Building _building, bool _isSelected){
        yield return new WaitForEndOfFrame();

        // Events for other buildings are ignored; selecting the training building clears the arrow
        // and resumes, and deselecting it falls back to stage 1.
        if (_building == cachedTraining){
            if(_isSelected)
                GameFSM.tutorialHelper.EndArrowAndResume();
            else
                ResetToSafeState();
        }
    }

    private void OnFacebookWindowClose(){
        CityHud.Instance.facebookWindow.OnClose -= OnFacebookWindowClose;
        Skip();
    }

    /// <summary>
    /// Removes the handler before stage 1 runs again and resubscribes it, so only one subscription
    /// remains.
    /// </summary>
    private void ResetToSafeState(){
        cachedTraining.onSelectBuilding-=SelectedBuildingHandler;
        // Sets the stage directly and calls UpdateStages itself, so the stage 1 event, camera move
        // and arrow are redone.
        CurrentStage = 1;
        UpdateStages();
    }

    /// <summary>
    /// Removes itself and the Facebook close handler when the scene exits.
    /// </summary>
    private void GameFSM_SceneExit(){
        GameFSM.SceneExit -= GameFSM_SceneExit;
        CityHud.Instance.facebookWindow.OnClose -= OnFacebookWindowClose;
    }
}
