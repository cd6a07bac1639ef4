/*
 * Holds healing task settings and completes healing tasks. Per-level cost and time scale with the
 * fighter's missing health. On completion of a HEALING task, the heal is logged with its source
 * building and the fighter is fully healed. CanCreateTask places no limits.
 */
using UnityEngine;
using Reborn;
using Reborn.TaskManaging;

public class HealingTaskProperty : FENLAREXTaskProperty
{

    [System.Serializable]
    public class HealingTaskPropertyLevels
    {

        public FENLAREXResourcesCollection cost;
        public float healingTime;

        //normalized Health is between 0 (almost dead) and 1 (full healt)
        public float GetTaskTime(float _normalizedHealth, float _buildingTimeFactor)
        {
            // healingTime 60, health 0.25 and factor 1 give 60 × 0.75 = 45 s; full health gives 0.
            return healingTime * (1.0f - _normalizedHealth) * _buildingTimeFactor;
        }

        public FENLAREXResourcesCollection GetTaskCost(float _normalizedHealth)
        {
            // Cost 100 at health 0.25 gives 75; the int cast truncates, so 100 at health 0.995
            // gives 0.
            int cost_ = (int)(cost.quantity * (1f - _normalizedHealth));

            return new FENLAREXResourcesCollection(cost.type, cost_);
        }
    }

    public HealingTaskPropertyLevels[] requirements;

    public override void DoTaskAction(Reborn.TaskManaging.Task<TaskTypes> _task)
    {
        base.DoTaskAction(_task);

        if (_task.type == TaskTypes.HEALING)
        {

            
            CityFighter fighter = _task.GetTarget() as CityFighter;
            if (fighter == null) {
                return;
            }

              

            FENLAREXResourcesCollection[] instantPaidRes = null;
            if (_task.status == Reborn.TaskManaging.Status.QUICK_COMPLETED)
            {
                instantPaidRes = FENLAREXResourcesManager.Instance.GetLastPayment();
            }
            Building building = _task.GetSource() as Building;
            // Without a Building source the method returns before InstantHeal, so the fighter is
            // not healed.
            if (building == null) {
                return;
            }
            EventTracker.Instance.GladiatorActionDDNA(fighter.Data, "gladiatorHeal", EventTracker.ProcessStatus.COMPLETE, _task.GetTimeInSecondsFromCreation(), building, 0, null, instantPaidRes);




            fighter.InstantHeal();
        }
    }

    public override bool CanCreateTask(AbstractEntity _target, int _level, out string _errorMsg)
    {
        _errorMsg = string.Empty;
        return true;
    }

}
