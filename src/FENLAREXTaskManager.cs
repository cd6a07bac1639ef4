/*
 * Specializes the generic task manager for TaskTypes. It subscribes to the static
 * online-initialized event in Awake and unsubscribes in OnDestroy. It also defines an abstract
 * task property base that plays a sound on completion and asks subclasses whether a task may be
 * created.
 */
using Reborn.TaskManaging;
using UnityEngine;

public class FENLAREXTaskManager : TaskManager<TaskTypes>
{
    protected override void Awake()
    {
        base.Awake();

        // The event is static, so the matching removal in OnDestroy keeps a destroyed manager from
        // still being referenced by it.
        GameFSM.OnOnlineInitialized += GameFSM_OnOnlineInitialized;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        GameFSM.OnOnlineInitialized -= GameFSM_OnOnlineInitialized;
    }

    private void OnApplicationPause(bool pauseStatus)
    {
    }

    private void GameFSM_OnOnlineInitialized()
    {
    }
}

public abstract class FENLAREXTaskProperty : TaskProperties<TaskTypes>
{
    public Sprite icon;

    public AudioClip audioClipWhenCompleted;

    /// <summary>
    /// Plays the completion clip on the UI effects mixer only when a clip is assigned; otherwise
    /// the action does nothing.
    /// </summary>
    public override void DoTaskAction(Task<TaskTypes> _task)
    {
        if (audioClipWhenCompleted != null)
        {
            SoundManager.Instance.Play2DSound(audioClipWhenCompleted, SoundManager.SoundMangerAudiomixers.UI_EFFECTS);
        }
    }

    /// <summary>
    /// Subclasses decide whether a task can be created for the given target and level, and explain
    /// a refusal through the error message.
    /// </summary>
    public abstract bool CanCreateTask(AbstractEntity _target, int _level, out string _errorMsg);
}
