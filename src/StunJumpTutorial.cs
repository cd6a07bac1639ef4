/*
 * Teaches using one configured active skill during combat. StartTutorial first looks up the combat
 * HUD when the match snapshot loads a BaseMatch, then starts. Stage 0 shows the first dialog and
 * points a UI arrow, with a 75 offset, at the skill's button. Stage 1 shows the second dialog,
 * points a 3D arrow at the first fighter from GetFighters(false), and listens for the skill being
 * applied or cancelled. Applying resumes to stage 2, which clears text and arrows and ends the
 * module; cancelling returns to stage 0.
 */
using UnityEngine;
using TutorialBases;

public class StunJumpTutorial : TutorialConsumableStage {
    /// <summary>
    /// Matched by reference against each SkillCombatInfo.Skill to find the button for the stage 0
    /// arrow.
    /// </summary>
    public ActiveSkillSO skillToActive;

    private NewCombatHud combatHud;

    public override void StartTutorial(bool _skipQueue = false){
        // If no BaseMatch loads, combatHud stays null; base.StartTutorial runs either way.
        BaseMatch baseMatch = CombatManager.Instance.MatchSnapshot.LoadBaseMatch<BaseMatch>();

        if (baseMatch != null) {
            combatHud = GameObject.FindObjectOfType<NewCombatHud>();
        }

        base.StartTutorial(_skipQueue);
    }

    protected override void UpdateStages (){
        int debugStage = CurrentStage;
        switch (debugStage) {
            //START
        case 0: //DIALOG
            ShowDialog(0);
            RebornButton actionButton = null;
            SkillCombatInfo[] infos = FindObjectsOfType<SkillCombatInfo>();
            foreach(SkillCombatInfo info in infos){
                // The first info whose Skill is the configured asset supplies the button; without
                // a match actionButton stays null.
                if(info.Skill == skillToActive){
                    actionButton = info.rebornButton;
                    break;
                }
            }

            //ARROW TO SKILL
            GameFSM.tutorialHelper.ShowArrowUI(actionButton, this, 75f);
            break;
        case 1: //DIALOG
            ShowDialog(1);
            //ARROW TO FIGHTER
            GameFSM.tutorialHelper.ShowArrow3D(CombatManager.Instance.GetFighters(false)[0].gameObject, null, 2f, true);
            // Subscribed as a pair, and both handlers remove both, so only the first event to fire
            // acts.
            CombatManager.Instance.SkillsManager.OnSkillApplied += HandleOnSkillApplied;
            CombatManager.Instance.SkillsManager.OnSkillCancelled += HandleOnSkillCancelled;
            break;
        case 2: //RESTORE ARROWS
            GameFSM.tutorialHelper.CleanText();
            GameFSM.tutorialHelper.EndArrowAndResume();

            //END
            EndTutorialModule();
            break;
        }
    }

    /// <summary>
    /// Parameters are ignored, so any applied skill moves the tutorial to stage 2.
    /// </summary>
    private void HandleOnSkillApplied(SkillScriptableObject _skill, ActionController _action, bool _duplicated, bool _interrupted, bool _inmediate){
        CombatManager.Instance.SkillsManager.OnSkillApplied -= HandleOnSkillApplied;
        CombatManager.Instance.SkillsManager.OnSkillCancelled -= HandleOnSkillCancelled;
        Resume();
    }

    /// <summary>
    /// Removing both handlers before GoToStage(0) keeps the next pass through stage 1 from
    /// duplicating them.
    /// </summary>
    private void HandleOnSkillCancelled(SkillScriptableObject _skill, ActionController _action){
        CombatManager.Instance.SkillsManager.OnSkillApplied -= HandleOnSkillApplied;
        CombatManager.Instance.SkillsManager.OnSkillCancelled -= HandleOnSkillCancelled;
        GoToStage(0);
    }

    /// <summary>
    /// Resumes only on entering combatHud.combatState, and depends on combatHud having been found
    /// in StartTutorial.
    /// </summary>
    private void HandleOnStateChange(FSM.FSMState _oldState, FSM.FSMState _newState){
        if(_newState == combatHud.combatState){
            combatHud.Fsm.OnStateChange -= HandleOnStateChange;
            Resume();
        }
    }
}
