/*
 * Base class for passive skill actions. It carries the passive skill asset and lets subclasses
 * block application in combat or in the city; both checks allow it by default. It also holds a
 * refreshed flag, which SetAsRefreshed raises.
 */
using UnityEngine;

public class PassiveActionController : ActionController
{
    protected static bool SHOW_STAT_TEXT = false;

    /// <summary>
    /// StatModifyWithHealthAction checks this flag on start and skips its first stat update when it
    /// is set.
    /// </summary>
    protected bool refreshed;

    public PassiveSkillSO PassiveSkillSO
    {
        get;
        set;
    }

    public override void InitializeAction(SerializableAction _action, AbstractFighter _executer, AbstractFighter _target, Vector3 _targetPosition)
    {
        base.InitializeAction(_action, _executer, _target, _targetPosition);
    }

    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);
    }

    protected override void EndAction()
    {
        base.EndAction();
    }

    public virtual bool CanApplyActionForCombat(AbstractFighter _fighter)
    {
        return true;
    }

    public virtual bool CanApplyActionForCity(FighterData _fighter)
    {
        return true;
    }  

    // Para no tener cambios grandotes en todos los skills, lo pongo aca
    public void SetAsRefreshed()
    {
        refreshed = true;
    }
}
