using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads scenes one at a time behind a transition prefab (Resources path by name). LoadScene
/// returns at once; the load runs on the persistent "LoadingScene" object: the transition enters,
/// OnPreSceneLoaded, the scene loads, OnSceneLoaded, and the transition is told to exit (it ends
/// when the game calls EndLoadingScreen or on its own).
/// </summary>
public class SceneLoader : MonoBehaviour
{
    private const string RUNNER_NAME = "LoadingScene";
    private const string DEFAULT_TRANSITION = "DefaultTransition";

    private static SceneLoader runner;

    public static bool AlreadyLoading { get; private set; }

    public static Action OnPreSceneLoaded;
    public static Action OnSceneLoaded;

    public static bool CanLoad()
    {
        return !AlreadyLoading;
    }

    /// <summary>
    /// Lets the next LoadScene start even if a load did not finish (after an interruption).
    /// </summary>
    public static void ForceCanLoad()
    {
        AlreadyLoading = false;
    }

    public static bool LoadScene(string _sceneName)
    {
        return LoadScene(_sceneName, false, null);
    }

    public static bool LoadScene(string _sceneName, bool _additive, string _transitionName)
    {
        if (AlreadyLoading || string.IsNullOrEmpty(_sceneName))
        {
            return false;
        }

        AlreadyLoading = true;
        GetRunner().StartCoroutine(LoadSceneCoroutine(_sceneName, _additive, _transitionName ?? DEFAULT_TRANSITION));
        return true;
    }

    private static SceneLoader GetRunner()
    {
        if (runner == null)
        {
            GameObject go = new GameObject(RUNNER_NAME);
            DontDestroyOnLoad(go);
            runner = go.AddComponent<SceneLoader>();
        }
        return runner;
    }

    private static IEnumerator LoadSceneCoroutine(string _sceneName, bool _additive, string _transitionName)
    {
        // The caller switches to its loading state first.
        yield return null;

        SceneTransition transition = null;
        GameObject transitionPrefab = Resources.Load<GameObject>(_transitionName);
        if (transitionPrefab != null)
        {
            GameObject transitionObject = Instantiate(transitionPrefab);
            DontDestroyOnLoad(transitionObject);
            transition = transitionObject.GetComponent<SceneTransition>();
        }

        if (transition != null)
        {
            bool entered = false;
            transition.Enter(() => { entered = true; }, new string[] { _sceneName });
            while (!entered)
            {
                yield return null;
            }
        }

        if (OnPreSceneLoaded != null)
        {
            OnPreSceneLoaded();
        }

        AsyncOperation operation = SceneManager.LoadSceneAsync(_sceneName, _additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
        while (operation != null && !operation.isDone)
        {
            if (transition != null)
            {
                transition.SetProgress(operation.progress);
            }
            yield return null;
        }

        AlreadyLoading = false;
        if (OnSceneLoaded != null)
        {
            OnSceneLoaded();
        }

        if (transition != null)
        {
            SceneTransition finished = transition;
            transition.Exit(() =>
            {
                if (finished != null)
                {
                    Destroy(finished.gameObject);
                }
            });
        }
    }

    private void OnDestroy()
    {
        if (runner == this)
        {
            runner = null;
        }
    }
}
