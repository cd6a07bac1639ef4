/*
 * Caravan building whose travel distance per level comes from travelDistanceLevels, with 0 for any
 * index outside the table.
 */
using UnityEngine;

public class Caravan : Building
{
    public int[] travelDistanceLevels;


    public int GetTravelDistance(int _level)
    {
        if (_level >= travelDistanceLevels.Length || _level < 0)
        {
            return 0;
        }
        return travelDistanceLevels[_level];
    }

    public int GetTravelDistance()
    {
        // Building level 1 reads index 0.
        return GetTravelDistance(GetLevel() - 1);
    }
}
