/*
 * Shows one dialog once LevelUpTutorial is done, then raises its step event and ends the module;
 * if that check fails during Init, nothing is started.
 */
using UnityEngine;
using TutorialBases;

public class DialogAfterLevelUpTutorial : TutorialConsumableStage {

    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);

        // Checked only during Init, so completing LevelUpTutorial later does not start this module
        // from here.
        if (!consumed && myManager.isTutorialDone<LevelUpTutorial>() ) 
        {
            StartTutorial();
        }

    }

    protected override void UpdateStages()
    {
        int debugStage = CurrentStage;
        switch (debugStage)
        {
            case 0:
                ShowDialog(0);
                break;
            case 1:
                RaiseEvent((int)Events.DialogAfterLevelUpTutorial.STEP_0);
                EndTutorialModule();
                break;
        }

    }


}
