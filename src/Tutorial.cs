/*
 * Runs tutorial stages one at a time through a first-in, first-out queue and keeps each stage's
 * consumed and resources flags in GameFSM.gameData. Init must be called first: it finds the scene
 * instance, hides it when tutorials are disabled, and otherwise creates the queue and loads or
 * creates save info for every stage. Stages call TryStartModule to enqueue themselves and
 * EndModule when they finish. EndModule dequeues the head, saves, and starts the next queued
 * stage. The active stage stays at the head of the queue until it ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Tutorial : MonoBehaviour
{
    public TutorialConsumableStage[] stages;
    private Queue<TutorialConsumableStage> queue;
    public TutorialConsumableStage ActiveStage { get; private set; }

    public static Tutorial Instance { get; private set; }


    public delegate void TutorialCompleteDelegate(System.Type _stage);
    public event TutorialCompleteDelegate OnTutorialComplete;

    /// <summary>
    /// Returns null when no Tutorial exists in the scene. When tutorials are disabled, the queue is
    /// never created.
    /// </summary>
    public static Tutorial Init()
    {
        Instance = FindObjectOfType<Tutorial>();
        if (Instance != null)
        {
            if (!GameFSM.Instance.enableTutorial)
            {
                Instance.gameObject.SetActive(false);
            }
            else
            {
                // initializing the save info if not done
                Instance.queue = new Queue<TutorialConsumableStage>();

                foreach (TutorialConsumableStage stage in Instance.stages)
                {
                    if (!GameFSM.gameData.tutorialStages.ContainsKey(stage.GetType()))
                    {
                        GameFSM.gameData.AddTutorialStage(stage.GetType(), new TutorialSaveInfo());
                    }
                    stage.Init(GameFSM.gameData.tutorialStages[stage.GetType()], Instance);
                }
            }
        }
        return Instance;
    }

    public static void StartCoroutineTutorial(IEnumerator _routine)
    {
        Instance.StartCoroutine(_routine);
    }

    /// <summary>
    /// Queued stages wait until ActiveStage is null; for example, if A is active and B is enqueued,
    /// B begins only when A's EndModule runs StartNextModule. With skipQueue the stage starts at
    /// once, replacing ActiveStage without touching the queue.
    /// </summary>
    public void TryStartModule(TutorialConsumableStage _stage, bool skipQueue = false)
    {
        if (!skipQueue)
        {
            queue.Enqueue(_stage);
            if(ActiveStage == null)
            {
                StartNextModule();
            }
        }
        else
        {
            ActiveStage = _stage;
            ActiveStage.TutorialBegin();
        }
    }

    public void AddedResources(TutorialConsumableStage _stage)
    {
        GameFSM.gameData.MarkTutorialStageAddedResources(_stage.GetType());
        SaveGameManager.Instance.SaveGame();
    }

    public void EndModule(TutorialConsumableStage _stage, bool _holdQueue, bool _shouldEndThisStage, params Type[] _aditionalEndStages)
    {
        SaveGameManager.Instance.ToggleSaving(true);

        // The head is the stage that just ran, because StartNextModule only peeks; holding the
        // queue leaves that entry in place.
        if (!_holdQueue && queue.Count > 0)
        {
            queue.Dequeue();
        }
        ActiveStage = null;

        if (_shouldEndThisStage)
        {
            GameFSM.gameData.MarkTutorialStageAddedResources(_stage.GetType());
            GameFSM.gameData.MarkTutorialStageConsumed(_stage.GetType());
        }

        // Extra stage types are created in save data if absent, so they can be marked consumed
        // even when they are not in the stages array.
        if (_aditionalEndStages != null)
        {
            foreach (Type _st in _aditionalEndStages)
            {
                if (!GameFSM.gameData.tutorialStages.ContainsKey(_st))
                {
                    GameFSM.gameData.AddTutorialStage(_st, new TutorialSaveInfo());
                }
                GameFSM.gameData.MarkTutorialStageConsumed(_st);
            }
        }

        if (_shouldEndThisStage || _aditionalEndStages != null)
        {
            SaveGameManager.Instance.SaveGame();
        }

        // No next stage starts while the game is exiting, and the queue keeps its entries.
        if (!_holdQueue && !GameFSM.Instance.IsExitting)
        {
            StartNextModule();
        }

        if(OnTutorialComplete != null)
        {
            OnTutorialComplete(_stage.GetType());
        }

    }


    public bool isTutorialDone<T>() where T : TutorialConsumableStage
    {
        bool _exists = GameFSM.gameData.tutorialStages.ContainsKey(typeof(T));
        bool _done = _exists && GameFSM.gameData.tutorialStages[typeof(T)].consumed;

        return _exists && _done;
    }


    /// <summary>
    /// Matches the exact runtime type only, so subclasses of T are not found; with duplicates the
    /// last match wins, and the result is null if none match.
    /// </summary>
    public T FindStage<T>() where T : TutorialConsumableStage
    {
        T res = null;
        foreach (TutorialConsumableStage _st in stages)
        {
            if (_st.GetType() == typeof(T))
            {
                res = (T)_st;
            }
        }

        return res;
    }

    private void StartNextModule()
    {
        if (queue.Count > 0)
        {
            ActiveStage = queue.Peek();
            if (!GameFSM.Instance.IsExitting)
            {
                ActiveStage.TutorialBegin();
            }
        }
    }


    public bool IsSomeTutorialActive()
    {
        bool _isActive = false;
        foreach(TutorialConsumableStage _st in stages)
        {
            if(_st == ActiveStage)
            {
                _isActive = true;
                break;
            }
        }

        return _isActive;
    }

    public bool IsActive()
    {
        return gameObject.activeSelf;
    }


    [Serializable]
    public class TutorialSaveInfo
    {
        public bool consumed;
        public bool hasAddedResources;
    }
}
