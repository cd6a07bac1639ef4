/*
 * Completes a training level-up task. The fighter is promoted if CanPromote allows it and levelled
 * up otherwise, and the game is saved with upload and the event logged. Then the promote-fighter
 * HUD opens for the source training building, and the fighter's first active TRAINING task is set
 * back to PROGRESS.
 */
using System.Collections.Generic;
using UnityEngine;
using Reborn.TaskManaging;

public class TrainingLevelUpTraskProperty : FENLAREXTaskProperty
{

    [System.Serializable]
    public class TaskRequeriments
    {
        public FENLAREXResourcesCollection[] cost;
        public float time;
    }
    
    public TaskRequeriments[] requirements;

    public override void DoTaskAction(Reborn.TaskManaging.Task<TaskTypes> _task)
    {
        base.DoTaskAction(_task);
        CityFighter fighter = _task.GetTarget() as CityFighter;
        if (fighter == null) {
            return;
        }

        FighterData fData = fighter.Data;
        // CanPromote picks promotion over a plain level-up.
        bool success = fData.CanPromote();
        if (success)
        {
            FighterManager.Instance.ForcePromoteFighter(fData);
        }
        else
        {
            FighterManager.Instance.ForceLevelUp(fData);
        }
        SaveGameManager.Instance.SaveGameSoftWithUpload("LevelUp");
        EventTracker.Instance.LevelUpGladiator_OLD(fData);

        // These checks come after saving and logging, so those still run when the HUD is skipped.
        if(_task.GetTarget() == null){
            return;
        }

        if(_task.GetSource() == null){
            return;
        }

        CityHud.Instance.OpenPromoteFighter(_task.GetTarget().GetComponent<CityFighter>(), true, _task.GetSource() as TrainingBuilding);

        // Only the first active training task for this fighter is resumed.
        List<Reborn.TaskManaging.Task<TaskTypes>> training = TaskManager<TaskTypes>.Instance.GetActiveTasks(_task.GetTarget(), TaskTypes.TRAINING);
        if (training != null && training.Count > 0)
        {
            training[0].status = Reborn.TaskManaging.Status.PROGRESS;
        }
        
    }

    /// <summary>
    /// No checks; the task can always be created.
    /// </summary>
    public override bool CanCreateTask(AbstractEntity _target, int _level, out string _errorMsg)
    {
        _errorMsg = string.Empty;
        return true;
    }

}
