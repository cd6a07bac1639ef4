/*
 * Drives the first combat setup. Init hides the record and AR buttons and starts whenever not
 * consumed. Stage 0 waits for the combat HUD FSM to enter the place-fighters state. Stage 1 shows
 * a dialog and points at the first fighter entry. Stage 2 blocks UI and the auto button and waits
 * for a fighter to be added. Stage 3 points at the combat button. Stage 4 ends the module when
 * combat reaches its results state, passing MissionOneTutorial, StatueTutorial and this type to
 * EndTutorialModule.
 */
using UnityEngine;
using TutorialBases;

public class SelectCombatGladiatorTutorial : TutorialConsumableStage {
    private NewCombatHud combatHud;

    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t){
        base.Init(_savedData, _t);

        if (!consumed) {
            combatHud = GameObject.FindObjectOfType<NewCombatHud>();
            // Hidden only when the tutorial is not consumed; this class does not show them again.
            combatHud.placeFightersState.recordCombatButton.gameObject.SetActive(false);
            combatHud.placeFightersState.arButton.gameObject.SetActive(false);
            StartTutorial();
        }
    }


    protected override void UpdateStages (){
        switch (CurrentStage) {
        case 0:
            combatHud.Fsm.OnStateChange += HandleOnStateChange;
            break;
        case 1:
            ShowDialog();
            GameFSM.tutorialHelper.ShowArrowUI(combatHud.placeFightersState.fightersScroll[0].button, this, 0f);
            break;
        case 2:
            RaiseEvent ((int)Events.NewCombatTutorial.STEP_2);
            ShowDialog();
            GameFSM.tutorialHelper.BlockUIButtons();
            GameFSM.tutorialHelper.DisableAutoButton();
            CombatManager.Instance.OnFighterAdded+=HandleOnFighterAdded;
            break;
        case 3:
            RaiseEvent ((int)Events.NewCombatTutorial.STEP_3);
            ShowDialog();
            GameFSM.tutorialHelper.ShowArrowUI(combatHud.placeFightersState.toCombatButton, this, 0f);
            break;
        case 4:
            RaiseEvent ((int)Events.NewCombatTutorial.STEP_4);
            GameFSM.tutorialHelper.CleanText();
            // The lambda checks every combat FSM transition and ends the module on entering
            // shwoingResultsState.
            CombatManager.Instance.Fsm.OnStateChange += (_oldState, _newState)=>{
                if(_newState == CombatManager.Instance.shwoingResultsState) {
                    EndTutorialModule(false, true, typeof(MissionOneTutorial), typeof(StatueTutorial), typeof(SelectCombatGladiatorTutorial));
                }
            };
            break;
        }
    }

    #region Handle
    /// <summary>
    /// Only the place-fighters state counts; earlier transitions are ignored and the subscription
    /// is kept.
    /// </summary>
    private void HandleOnStateChange(FSM.FSMState _oldState, FSM.FSMState _newState){
        if(_newState == combatHud.placeFightersState){
            combatHud.Fsm.OnStateChange-= HandleOnStateChange;
            Resume();
        }
    }

    /// <summary>
    /// Any added fighter resumes to stage 3, player side or not; the handler then removes itself,
    /// so later additions do nothing.
    /// </summary>
    private void HandleOnFighterAdded(AbstractFighter _fighter, bool _isPlayer){
        Resume();
        CombatManager.Instance.OnFighterAdded-= HandleOnFighterAdded;
    }
    #endregion
}
