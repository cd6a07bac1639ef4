using UnityEngine;

/// <summary>
/// Holder of the city HUD's notification area, set in the scene.
/// </summary>
public class FENLAREXCityNotifications : MonoBehaviour
{
}
