/*
 * Finishes a statue task through the base class, then picks a random combat stat and stores its
 * name on that statue's bonus. It then refreshes the stats of every city fighter so the new bonus
 * takes effect.
 */
using UnityEngine;
using DRAVOLIN;
using Reborn.TaskManaging;

public class SculptorStatueFighterStatsTaskProperty : SculptorStatueTaskProperty
{

    public FighterStatSO[] possibleCombatStats;

    public override void DoTaskAction(Reborn.TaskManaging.Task<TaskTypes> _task)
    {
        base.DoTaskAction(_task);
        SculptorStatue statue = _task.GetTarget() as SculptorStatue;
        if (statue == null) {
            return;
        }
        // The int overload of Range excludes the max, so each entry is equally likely.
        FighterStatSO randomStat = possibleCombatStats[UnityEngine.Random.Range(0, possibleCombatStats.Length)];

        // The base call has just added this statue's bonus, which is looked up here by the statue
        // id.
        BonusData fighterStatBonus = GameFSM.gameData.GetStatueBonusData(statue.GetId());
        fighterStatBonus.randomProperty = randomStat.name.ToString();

        foreach (CityFighter fighter in CityManager.Instance.fighterEntities)
        {
            fighter.RefreshStats();
        }
    }
}
