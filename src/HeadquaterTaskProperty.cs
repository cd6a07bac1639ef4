using UnityEngine;

public class HeadquaterTaskProperty : BuildingTaskProperty
{
    [Tooltip("Which city level requieres the HQ in order to be upgraded")]
    public int[] neededCityLevels;

    /// <summary>
    /// Adds a city-level requirement on top of the base checks, and only when those base checks
    /// pass.
    /// </summary>
    public override bool  CanCreateTask(AbstractEntity _target, int _level, out string _errorMsg)
    {
        bool better = base.CanCreateTask(_target, _level, out _errorMsg);
        if (better) {
            int cityLevel = CityManager.GetCityLevel();
            int neededCityLevel = neededCityLevels[_level];
            //we are fiting the HQ level to the city level -1, thats why we add 1
            //thus the displayed HQ bonuses will be at level -1
            if (cityLevel+1 < neededCityLevel) {
                better = false;
                // The message shows the configured city level, while the check itself accepts one
                // level less.
                _errorMsg = RebornLocalization.Get("CITY_LVL_REQUIRED", neededCityLevel.ToString());
            }    
        }
        return better;
    }
}
