/*
 * Shows a single caravan dialog, then raises the caravan step event and ends. Init skips when the
 * game data already holds levels for the caravan building. When there are none, it starts only if
 * the last campaign mission of the first path shows its left star image and the second path is
 * still locked. Otherwise it neither starts nor skips.
 */
using UnityEngine;
using TutorialBases;

public class CaravanTutorial : TutorialConsumableStage {

    public override void Init (Tutorial.TutorialSaveInfo _savedData, Tutorial _t){
        base.Init (_savedData, _t);

        if (!consumed) {
            int[] resultLevels = GameFSM.gameData.GetBuildingLevels(MapManager.Instance.generateAndUnlockPathsState.caravan.GetOriginalPrefabName());           

            if(resultLevels == null || resultLevels.Length == 0){
                // paths[0] with index Length - 1 selects the last campaign mission on the first
                // path; its uiBtn is cast to CampaignMissionButton to read leftStarImg.
                if (((CampaignMissionButton)MapManager.Instance.paths[0].campaignMissions[MapManager.Instance.paths[0].campaignMissions.Length - 1].uiBtn).leftStarImg.gameObject.activeInHierarchy && !MapManager.Instance.paths[1].isUnlocked) {
                    StartTutorial();
                }
            }else{
                Skip();
            }
        }
    }

    protected override void UpdateStages (){
        int debugStage = CurrentStage;
        switch (debugStage) {
        case 0: //DIALOG
            ShowDialog(0);
            break;
        case 1: //END
            RaiseEvent ((int)Events.CaravanTutorial.STEP_1);
            EndTutorialModule();
            break;
        }
    }
}
