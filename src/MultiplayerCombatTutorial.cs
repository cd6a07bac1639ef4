/*
 * Guides team setup for a multiplayer event match. Init loads the league event, looks up saved
 * data for it, and runs only when no such data exists and the match snapshot type is
 * MULTIPLAYER_EVENT_CONFIG. Stage 0 shows a dialog, disables the save button whenever it becomes
 * active, and watches fighters being added or removed. When the team is full, those listeners are
 * removed and the tutorial resumes. Stage 1 points at the save button, and stage 2 raises its
 * event and ends.
 */
using UnityEngine;
using TutorialBases;

public class MultiplayerCombatTutorial : TutorialConsumableStage {
    private NewCombatHud combatHud;


    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t){
        base.Init(_savedData, _t);

        LeagueEvent leagueEvent = MultiplayerEvent.LoadEvent<LeagueEvent>("LeagueEvent");
        // eventData stays null when the league event does not load, so that case also lets the
        // tutorial start.
        MultiplayerEventData eventData = leagueEvent != null ? GameFSM.gameData.SearchMultiplayerEvent(leagueEvent.GetName()) : null;
        // Cleared after base.Init, so the consumed check below always passes and only eventData
        // and the match type decide.
        consumed = false;

        if (!consumed && eventData == null) {
            // Cached for the stages and handlers, and found only when the tutorial may start.
            combatHud = GameObject.FindObjectOfType<NewCombatHud>();
            if (CombatManager.Instance.MatchSnapshot.type == MatchTypes.MULTIPLAYER_EVENT_CONFIG) {
                StartTutorial();

                GameFSM.SceneExit +=GameFSM_SceneExit;
            }
        }
    }

    protected override void UpdateStages (){
        switch (CurrentStage) {
        case 0:
            FENLAREXWindow.CloseAll();
            ShowDialog(0);
            // Each time the config state reports its save button active, DiableSaveButton makes it
            // non-interactable until the fighter count check resumes.
            combatHud.multiplayerEventConfigState.OnSaveButtonActive += DiableSaveButton;
            CombatManager.Instance.OnFighterAdded+=CheckFighterForContinue;
            CombatManager.Instance.OnFighterRemoved+=CheckFighterForContinue;
            break;
        case 1:
            GameFSM.tutorialHelper.ShowArrowUI(combatHud.multiplayerEventConfigState.saveConfigButton.GetComponent<RebornButton>(), this, 0f);
            break;
        case 2:
            RaiseEvent ((int)Events.MultiplayerCombatTutorial.STEP_1);

            EndTutorialModule();
            break;
        }
    }

    public void CheckFighterForContinue(AbstractFighter _fighter, bool _isPlayer){
        AbstractFighter[] fighters = CombatManager.Instance.GetFighters(true);
        // Example: with 5 owned gladiators the check passes at 3 placed fighters, and with 2 owned
        // it passes at 2.
        int glads = GameFSM.gameData.fighters.Count;

        if (fighters.Length == glads || fighters.Length == 3) {
            combatHud.multiplayerEventConfigState.OnSaveButtonActive -= DiableSaveButton;
            CombatManager.Instance.OnFighterAdded-=CheckFighterForContinue;
            CombatManager.Instance.OnFighterRemoved-=CheckFighterForContinue;

            Resume();
        }
    }

    public void DiableSaveButton(){
        combatHud.multiplayerEventConfigState.saveConfigButton.GetComponent<RebornButton>().interactable = false;
    }

    private void GameFSM_SceneExit(){
        GameFSM.SceneExit -= GameFSM_SceneExit;
    }
}
