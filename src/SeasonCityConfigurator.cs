using UnityEngine;

/// <summary>
/// Sits on the season event's city prefab: its buildings (season merchant, spin...) join the city
/// when the prefab is placed.
/// </summary>
public class SeasonCityConfigurator : MonoBehaviour
{
    public void Initialize()
    {
        foreach (Building building in this.GetComponentsInChildren<Building>(true))
        {
            building.ManuallyInitializeBuilding(building.name);
        }
    }
}
