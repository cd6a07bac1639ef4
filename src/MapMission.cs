using UnityEngine;

/// <summary>
/// A point of the world map that holds a mission: the match played there, whether the player can
/// play it yet, and the 3D button that shows it (set by the button's Setup).
/// </summary>
public class MapMission : MonoBehaviour
{
    public BaseMatch mission;
    public bool isAvailable;

    [HideInInspector]
    public AbstractMissionButton uiBtn;
}
