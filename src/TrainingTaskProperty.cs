/*
 * Holds training task settings and completes training tasks. Time and cost are interpolated from
 * minimum to maximum by training level over maxTraining - 1. On completion of a TRAINING task, it
 * logs the result with its source building, raises the fighter's training by one up to
 * maxTraining, and saves with upload.
 */
using UnityEngine;
using Reborn;
using Reborn.TaskManaging;

public class TrainingTaskProperty : FENLAREXTaskProperty
{

    [System.Serializable]
    public class TaskBaseRequirements
    {
        public FENLAREXResourcesCollection minCost;
        public FENLAREXResourcesCollection maxCost;

        public float minTime;
        public float maxTime;

        public float GetTaskTime(int _trainingLevel, float _buildingTimeFactor)
        {
            // Dividing by maxTraining - 1 makes level maxTraining - 1 reach maxTime. min 60, max
            // 600, maxTraining 10 and level 3 give 60 + 540 × 3/9 = 240 s, before the building
            // factor.
            return Mathf.Lerp(minTime, maxTime, (float)_trainingLevel / (FighterManager.Instance.maxTraining-1)) * _buildingTimeFactor;
        }

        public FENLAREXResourcesCollection GetTaskCost(int _trainingLevel)
        {

            // minCost 100, maxCost 1000 at level 3 of maxTraining 10 gives 400, truncated to int.
            // The type comes from minCost.
            int cost_ = (int)Mathf.Lerp(minCost.quantity, maxCost.quantity, (float)_trainingLevel / (FighterManager.Instance.maxTraining-1));

            return new FENLAREXResourcesCollection(minCost.type, cost_);
        }
    }

    public TaskBaseRequirements[] requirements;

    public override void DoTaskAction(Reborn.TaskManaging.Task<TaskTypes> _task)
    {
        base.DoTaskAction(_task);

        if (_task.type == TaskTypes.TRAINING)
        {
            FighterData fighter = ((CityFighter)_task.GetTarget()).Data;
            if (fighter == null)
            {
                return;
            }

            FENLAREXResourcesCollection[] instantPaidRes = null;
            if (_task.status == Reborn.TaskManaging.Status.QUICK_COMPLETED)
            {
                instantPaidRes = FENLAREXResourcesManager.Instance.GetLastPayment();
            }
            Building building = _task.GetSource() as Building;
            if (building == null) {
                // Without a Building source, training is not increased and nothing is saved.
                return;
            }
            EventTracker.Instance.GladiatorActionDDNA(fighter, "gladiatorTrain", EventTracker.ProcessStatus.COMPLETE, _task.GetTimeInSecondsFromCreation(), building, 0, null, instantPaidRes);

            // Training stops rising at maxTraining.
            if (fighter.training < FighterManager.Instance.maxTraining)
                fighter.training++;

            SaveGameManager.Instance.SaveGameSoftWithUpload("Training");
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
