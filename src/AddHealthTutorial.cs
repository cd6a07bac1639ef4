/*
 * Guides the player through using one configured active skill during combat, then ends the module.
 * Stage 0 switches off the turn manager's automatic step increase, shows the first dialog and
 * points a UI arrow at the button of the matching skill. Stage 1 shows the second dialog, points a
 * 3D arrow at the first fighter from GetFighters(true), and listens for the skill being applied or
 * cancelled. Applying resumes to stage 2, which clears text and arrows and ends the module.
 * Cancelling returns to stage 0, so the arrow is shown again.
 */
using UnityEngine;
using TutorialBases;

public class AddHealthTutorial : TutorialConsumableStage {
    /// <summary>
    /// Compared by reference with each SkillCombatInfo.Skill in the scene to find the button for
    /// the arrow; if no info matches, actionButton is still null when passed to ShowArrowUI.
    /// </summary>
    public ActiveSkillSO skillToActive;

    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t){
        base.Init(_savedData, _t);
    }

    protected override void UpdateStages (){
        int debugStage = CurrentStage;
        switch (debugStage) {
        case 0: //DIALOG
            // Set at every entry to stage 0, including a re-entry after a cancelled skill.
            CombatManager.Instance.TurnsManager.autoStepsIncrease = false;
            ShowDialog(0);
            RebornButton actionButton = null;
            SkillCombatInfo[] infos = FindObjectsOfType<SkillCombatInfo>();
            foreach(SkillCombatInfo info in infos){
                // Linear search where the first matching info wins; break stops looking at the
                // rest.
                if(info.Skill == skillToActive){
                    actionButton = info.rebornButton;
                    break;
                }
            }

            //ARROW TO SKILL
            GameFSM.tutorialHelper.ShowArrowUI(actionButton, this, 50f);
            break;
        case 1: //DIALOG
            ShowDialog(1);
            //ARROW TO FIGHTER
            GameFSM.tutorialHelper.ShowArrow3D(CombatManager.Instance.GetFighters(true)[0].gameObject, null, 2f, true);
            // Both events are subscribed together, and each handler removes both, so whichever
            // fires first leaves neither attached and a later pass through stage 1 does not add
            // duplicates.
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
    /// Unsubscribing before GoToStage(0) keeps the next pass through stage 1 from adding a second
    /// copy of each handler.
    /// </summary>
    private void HandleOnSkillCancelled(SkillScriptableObject _skill, ActionController _action){
        CombatManager.Instance.SkillsManager.OnSkillApplied -= HandleOnSkillApplied;
        CombatManager.Instance.SkillsManager.OnSkillCancelled -= HandleOnSkillCancelled;
        GoToStage(0);
    }

    /// <summary>
    /// Any applied skill counts, not only skillToActive, because the parameters are ignored; the
    /// tutorial resumes to stage 2.
    /// </summary>
    private void HandleOnSkillApplied(SkillScriptableObject _skill, ActionController _action, bool _duplicated, bool _interrupted, bool _inmediate){
        CombatManager.Instance.SkillsManager.OnSkillApplied -= HandleOnSkillApplied;
        CombatManager.Instance.SkillsManager.OnSkillCancelled -= HandleOnSkillCancelled;
        Resume();
    }
}
