using UnityEngine;

/// <summary>
/// Records the combat on video where the device can (a screen-recording plug-in); the
/// recording stops when the combat is left.
/// </summary>
public class RecordVideoManager : DRAVOLIN.Singleton<RecordVideoManager>
{
    public static RecordVideoManager Instance
    {
        get { return instance; }
    }

    public bool Recording { get; private set; }

    /// <summary>
    /// No screen-recording plug-in is part of this build, so recording is never offered.
    /// </summary>
    public bool IsRecordVideoAvilable()
    {
        return false;
    }

    public void StartRecord()
    {
        if (!this.IsRecordVideoAvilable())
        {
            return;
        }
        this.Recording = true;
    }

    public void RecordCombatFinish(CombatManager.EXIT_REASON _reason)
    {
        if (this.Recording)
        {
            this.Recording = false;
            Debug.Log("[RecordVideoManager] recording finished: " + _reason);
        }
    }
}
