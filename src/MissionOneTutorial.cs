/*
 * Walks the player to the first campaign mission. Init skips when SelectCombatGladiatorTutorial is
 * done and starts otherwise. Stage 0 waits for the map to be idle, blocking UI meanwhile. Stage 1
 * shows an intro dialog. Stage 2 pans to the first mission of the first path, points an arrow at
 * it and resumes on its click. Stage 3 adds the resources the mission window's cost button lists
 * and points at its buy button. Stage 4 reports the end to the event tracker.
 */
using UnityEngine;
using TutorialBases;

public class MissionOneTutorial : TutorialConsumableStage {

    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t){
        base.Init(_savedData, _t);

        if (!consumed) {
            // The inverse of the challenge tutorials: completion of SelectCombatGladiatorTutorial
            // makes this one skip instead of start.
            if (myManager.isTutorialDone<SelectCombatGladiatorTutorial>()) {  //New Combat Tutorial

                Skip();

            }else{
                StartTutorial();
            }
        }
    }

    protected override void UpdateStages (){
        switch (CurrentStage) {
        case 0:
            // Already idle means resume straight away; otherwise wait for a map state change that
            // leaves the map idle.
            if (MapManager.Instance.IsIdle()) {
                Resume();
            }else{
                // Called with no argument while waiting, unlike stage 2, which passes the mission
                // button.
                GameFSM.tutorialHelper.BlockUIButtons();
                MapManager.Instance.Fsm.OnStateChange += MapManager_Instance_Fsm_OnStateChange;
            }
            break;
        case 1: //INTRO
            RaiseEvent ((int)Events.MissionOneTutorial.STEP_1);
            ShowDialog();
            break;
        case 2:
            RaiseEvent ((int)Events.MissionOneTutorial.STEP_2);
            CampaignMapMission campaignMissionButton = MapManager.Instance.paths[0].campaignMissions[0];
            CameraBehaviour.Instance.GoTo(campaignMissionButton.transform.position, 0.2f, true, 1f);
            GameFSM.tutorialHelper.ShowArrow3D(campaignMissionButton.gameObject, this, 3f, false);
            GameFSM.tutorialHelper.BlockUIButtons(campaignMissionButton.uiBtn.btn);
            campaignMissionButton.uiBtn.btn.OnClickEvent +=SelectedArrowHandler;
            break;
        case 3:
            RaiseEvent ((int)Events.MissionOneTutorial.STEP_3);
            // Adds whatever Costs the mission window's cost button holds before the arrow points
            // at its buy button.
            AddNeededResources(MapHud.Instance.campaignMissionWindow.costButton.Costs);
            GameFSM.tutorialHelper.ShowArrowUI(MapHud.Instance.campaignMissionWindow.costButton.buyButton, this, 0f);
            break;
        case 4:
            RaiseEvent ((int)Events.MissionOneTutorial.STEP_4);
            // Reports the type name and the current stage (4) but does not call EndTutorialModule.
            EventTracker.Instance.TutorialEndEvent(GetType().ToString(), CurrentStage);
            break;

        }
    }

    #region Arrow
    private void SelectedArrowHandler(GameObject _obj){
        // Reads the same path 0, mission 0 button as stage 2 so the subscription made there is the
        // one removed.
        MapManager.Instance.paths[0].campaignMissions[0].uiBtn.btn.OnClickEvent -= SelectedArrowHandler;
        GameFSM.tutorialHelper.EndArrowAndResume();
    }
    #endregion

    /// <summary>
    /// Called on every map state change; only the first one that finds the map idle unsubscribes
    /// and resumes.
    /// </summary>
    private void MapManager_Instance_Fsm_OnStateChange(FSM.FSMState _oldState, FSM.FSMState _newState){
        if (MapManager.Instance.IsIdle()) {
            MapManager.Instance.Fsm.OnStateChange -= MapManager_Instance_Fsm_OnStateChange;

            Resume();
        }
    }
}
