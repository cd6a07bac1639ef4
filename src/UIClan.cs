using UnityEngine;

/// <summary>
/// The clan panel of the HUD; clan features are available while the online service is ready.
/// </summary>
public class UIClan : MonoBehaviour
{
    public static bool IsAvailable
    {
        get { return FENLAREXOnlineManager.Instance != null && FENLAREXOnlineManager.Instance.IsReady(); }
    }
}
