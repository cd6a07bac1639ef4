/*
 * A jump variant that refuses to run when the jump point is the executer's current hex. When
 * ending, it turns the executer toward the nearest enemy, or toward its own hex if there is none.
 * The AI weight likewise rejects a target position on the executer's own hex.
 */
using UnityEngine;
using Settworks.Hexagons;

public class TeleportAction : JumpBaseAction
{
    public override string DoErrorsCheckBeforeApply()
    {
        // The own-hex check runs only when the base check returned no error.
        string result = base.DoErrorsCheckBeforeApply();

        if(string.IsNullOrEmpty(result))
        {
            HexCoord coord = Executer.GetPoint();
            if(coord == validTargetPoint)
                result = RebornLocalization.Get("NO_SPACE_TO_JUMP_ERROR");
        }

        return result;
    }

    protected override void EndAction()
    {
        if (!HasFinished())
        {
            AbstractFighter nearestEnemy = CombatManager.Instance.Grid.GetNearestEnemy(Executer, null);
            HexCoord lookAtPoint;
            if(nearestEnemy != null)
                lookAtPoint = nearestEnemy.GetPoint();
            else
                lookAtPoint = Executer.GetPoint();
            Executer.FighterMovementRotation.LookAtPoint(lookAtPoint.Position3D());
        }
        base.EndAction();
    }

    public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, Vector3 _position, ActiveSkillSO _activeSkill, SkillAIEvaluationTrigger _trigger)
    {
        int result = 0;
        HexCoord targetPoint = HexCoord.AtPosition(_position);
        if(targetPoint == _executer.GetPoint())
            result = int.MinValue;

        return result;
    }
}
