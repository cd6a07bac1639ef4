/*
 * A variant of the company boost whose factor grows with how far the opposing side outnumbers the
 * executer's side.
 */
using UnityEngine;

public class IAmAloneBoostAction : CompanayBoostAction
{
    protected override float GetFinalValue()
    {
        float result = 0f;
        var allies = CombatManager.Instance.GetFighters(Executer.IsPlayer);
        var enemies = CombatManager.Instance.GetFighters(!Executer.IsPlayer);
        var counter = enemies.Length - allies.Length;
        // Negative differences clamp to zero. Four enemies against two allies with a value of 0.1
        // give 1.2.
        counter = Mathf.Clamp(counter, 0, Mathf.Abs(counter));
        if (counter != 0)
        {
            result = 1 + (Action.value * counter);
        }
        else
            result = 1f;

        return result;
    }
}
