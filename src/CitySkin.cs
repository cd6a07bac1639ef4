using UnityEngine;

/// <summary>
/// A city look loaded from Resources/CitySkins: the building snow texture and the materials for
/// the city's swap groups.
/// </summary>
public class CitySkin : MonoBehaviour
{
    public Texture2D texture1;
    public CityMaterialSwapGroup[] snowSwapGroups;
}
