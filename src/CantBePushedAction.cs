/*
 * A stats boost whose AI weighting favours use when the executer may become surrounded and
 * hazardous or unstandable cells lie close by.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Settworks.Hexagons;
using Facebook.Unity;
using UnityEngine;
using Object = UnityEngine.Object;

public class CantBePushedAction : StatsBoostAction
{
    private static readonly int RADIUS = 2;
    public SkillAIDirectorAddon surroundedAddonHelper;


    public override void StartExecutingAction(Action _callback)
    {

        base.StartExecutingAction(_callback);
    }

    public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, Vector3 _position, ActiveSkillSO _activeSkill,
        SkillAIEvaluationTrigger _trigger)
    {

        int originalWeight = base.EvaluateWeightForAI(_executer, _target, _position, _activeSkill, _trigger);

        // A negative base weight is passed through unchanged, so a rejection from the base class
        // stands.
        if (originalWeight < 0)
        {
            return originalWeight;
        }

        int weight = 0;

        var surroundedAddon = surroundedAddonHelper.EvaluateAddon(_executer, _target, _position);
        // A zero surrounded addon means the skill is ruled out.
        var canBecomeSurrounded = surroundedAddon != 0;

        if (!canBecomeSurrounded)
        {
            weight = int.MinValue + 1;
        }
        else
        {
            FENLAREXGrid grid = CombatManager.Instance.Grid;

            IEnumerable<HexCoord> cellsToCheck = _executer.GetPoint().WithinRange(RADIUS, false);

            int numAffectedFighters = 0;
            foreach (var point in cellsToCheck)
            {
                // Any cell outside the grid returns a neutral 0 at once, so positions near the
                // edge are never scored.
                if (!grid.IsInsideGrid(point))
                {
                    return 0;
                }

                FENLAREXGridCell cell = grid.GetCell(point);
                if (cell == null)
                {
                    continue;
                }

                if (cell.IsATrap() || !cell.CanStay)
                {
                    var distance = HexCoord.Distance(point, _executer.GetPoint());

                    // This uses integer division: a hazard at distance 1 adds 2 and one at
                    // distance 2 adds 1.
                    numAffectedFighters += (RADIUS) / distance;
                }
            }

            // No hazards rules the skill out, 1 to 3 scores 1, and more than 3 scores 2.
            if (numAffectedFighters == 0)
            {
                weight = int.MinValue + 1;
            }
            else if (numAffectedFighters <= 3)
            {
                weight = 1;
            }
            else if (numAffectedFighters > 3)
            {
                weight = 2;
            }
        }
        return weight;
    }


}
