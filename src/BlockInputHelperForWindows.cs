using UnityEngine;

/// <summary>
/// While any enabled instance exists (e.g. on a window playing its opening animation), city input
/// is blocked.
/// </summary>
public class BlockInputHelperForWindows : MonoBehaviour
{
    private static int activeBlockers;

    void OnEnable()
    {
        activeBlockers++;
    }

    void OnDisable()
    {
        activeBlockers--;
    }

    public static bool IsBlockingInput()
    {
        return activeBlockers > 0;
    }
}
