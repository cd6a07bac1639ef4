/*
 * Base asset for one tutorial lesson, run by Tutorial. Init copies the saved consumed and
 * resources flags, and StartTutorial hands an unconsumed stage to the manager, which later calls
 * TutorialBegin. Subclasses implement UpdateStages as a step machine on CurrentStage:
 * TutorialBegin sets it to 0, Resume (called by TutorialHelper when a dialog or arrow ends)
 * advances it by one, and GoToStage jumps to a given step. EndTutorialModule marks the stage
 * consumed and returns control to Tutorial.EndModule.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class TutorialConsumableStage : ScriptableObject
{
    public int CurrentStage { get; protected set; }

    /// <summary>
    /// Not serialized, so the index of the next dialog to show exists only at runtime and is not
    /// kept in the asset.
    /// </summary>
    [NonSerialized]
    public int dialogIndex;

    public DialogBundle[] dialogs;

    [HideInInspector]
    public Tutorial myManager;

    [HideInInspector]
    public bool consumed;
    [HideInInspector]
    public bool hasAddedResources;

    public virtual void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        myManager = _t;
        consumed = _savedData.consumed;
        hasAddedResources = _savedData.hasAddedResources;
    }

    public virtual void StartTutorial(bool _skipQueue = false)
    {
        if (!consumed)
        {
            myManager.TryStartModule(this, _skipQueue);
        }
    }

    public virtual void TutorialBegin()
    {
        EventTracker.Instance.TutorialStartEvent(GetType().ToString());
        CurrentStage = 0;
        // Saving stays off while a lesson runs and is turned back on only in Tutorial.EndModule,
        // so a mid-lesson state is never written; it is turned off before the first step, which
        // may already end the lesson.
        SaveGameManager.Instance.ToggleSaving(false);
        UpdateStages();
    }

    protected abstract void UpdateStages();

    public virtual void Resume()
    {
        CurrentStage++;
        UpdateStages();
    }

    protected void Skip()
    {
        EndTutorialModule(true, true);
    }

    public void ShowDialog(int _forceIndex = -1, bool _updateIndex = true)
    {
        if (_forceIndex == -1)
        {
            _forceIndex = dialogIndex;
        }

        // Out-of-range indices are clamped to the last dialog; for example, index 5 with 3 dialogs
        // shows dialog 2.
        if (_forceIndex < 0 || _forceIndex >= dialogs.Length)
        {
            string error = string.Format("Tutorial {0} Dialog index {1} is out of range, max: {2}", this.name, _forceIndex, dialogs.Length);
            _forceIndex = dialogs.Length - 1;
        }

        // A window prefab takes precedence over isOnlyText, and only plain dialogs and windows
        // pass this stage along for a later Resume.
        if (dialogs[_forceIndex].tutorialWindow != null)
        {
            GameFSM.tutorialHelper.ShowTutorialWindow(dialogs[_forceIndex].tutorialWindow, dialogs[_forceIndex].sprite, this);
        }
        else if (dialogs[_forceIndex].isOnlyText)
        {
            GameFSM.tutorialHelper.ShowTutorialText(dialogs[_forceIndex].key);
        }
        else
        {
            GameFSM.tutorialHelper.ShowTutorialDialog(dialogs[_forceIndex].key, dialogs[_forceIndex].sprite, this);
        }

        // The counter moves past the dialog just shown, so a later call with no index shows the
        // following one.
        if (_updateIndex)
        {
            dialogIndex = _forceIndex;
            dialogIndex++;
        }
    }

    protected void RaiseEvent(int _index)
    {
        EventTracker.Instance.TutorialStepEvent(GetType().ToString(), _index, false);
    }

    protected void GoToStage(int _stage)
    {
        CurrentStage = _stage;
        UpdateStages();
    }

    /// <summary>
    /// Only resources that are short get topped up, and the negated GetResourceDiff value is the
    /// amount added.
    /// </summary>
    protected void AddNeededResources(params FENLAREXResourcesCollection[] _resources)
    {
        for (int i = 0; i < _resources.Length; i++)
        {
            if (!FENLAREXResourcesManager.Instance.HasEnoughResource(_resources[i].type, _resources[i].quantity))
            {
                ResourceTypes resType = _resources[i].type;
                int missingInt = FENLAREXResourcesManager.Instance.GetResourceDiff(_resources[i].type, _resources[i].quantity);

                FENLAREXResourcesManager.Instance.TryAdd(resType, -missingInt, null, false, false);
            }
        }
    }


    /// <summary>
    /// Grants resources only once per stage. The local flag is loaded by Init, and persisting it
    /// goes through Tutorial.AddedResources or EndModule.
    /// </summary>
    protected void AddResourcesOnce(params FENLAREXResourcesCollection[] _resources)
    {
        if(!hasAddedResources)
        {
            foreach (FENLAREXResourcesCollection _res in _resources)
            {
                GameFSM.Instance.prefabs.resourcesManager.TryAdd(_res.type, _res.quantity, null, false, true);
            }
            hasAddedResources = true;
        }
    }

    /// <summary>
    /// EndModule uses the second argument to decide whether to mark this stage consumed in save
    /// data and then save. consumed is always set on the asset itself.
    /// </summary>
    public virtual void EndTutorialModule(bool _holdQueue = false, bool _shouldSave = true, params Type[] _finishAditionalModules)
    {

            consumed = true;

        EventTracker.Instance.TutorialEndEvent(GetType().ToString(), CurrentStage);
        myManager.EndModule(this, _holdQueue, _shouldSave, _finishAditionalModules);
    }

    [Serializable]
    public class DialogBundle
    {
        public string key;
        public Sprite sprite;

        public bool isOnlyText = false;

        public FENLAREXWindow tutorialWindow;
    }
}
