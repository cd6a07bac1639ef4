/*
 * Rates a skill by how many fighters of one side can attack a chosen fighter: none gives MIN, one
 * gives NORMAL and more give MAX.
 */
using UnityEngine;

public class SurroundedAIAddon : SkillAIDirectorAddon
{
    public bool target;
    public bool allys;


    public override int EvaluateAddon(AbstractFighter _executer, AbstractFighter _target, Vector3 _position)
    {
        
        int surrounedBy = 0;

        // target picks the skill target instead of the executer; allys counts the executer's own
        // side instead of the opposing side.
        AbstractFighter targetFighter = target ? _target : _executer;

        bool enemy = allys ? _executer.IsPlayer : !_executer.IsPlayer;
        

        foreach (AbstractFighter fighter in CombatManager.Instance.GetFighters(enemy))
        {
            bool fighterInRange = fighter.CanAttackTo(targetFighter);

            if (fighterInRange)
            {
                surrounedBy++;
            }
        }
        
        int evaluationMethod = MIN;
        if (surrounedBy>0)
        {
            evaluationMethod = surrounedBy == 1 ? NORMAL :  MAX;
        }

        return evaluationMethod;
    }
}
