/*
 * Lazily provides one CoroutineManager: Instance reuses one found in the scene or creates a new
 * GameObject holding it.
 */
using UnityEngine;

public class CoroutineManager : MonoBehaviour {

    private static CoroutineManager instance;

    public static CoroutineManager Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType<CoroutineManager>();

                if (instance == null) {
                    var coroutineManagerObject = new GameObject("Coroutine Manager");
                    instance = coroutineManagerObject.AddComponent<CoroutineManager>();
                }
            }

            return instance;
        }
    }
   
	/// <summary>
	/// Clearing the static reference lets the next Instance call find or create a fresh one.
	/// </summary>
	private void OnDestroy() {
        instance = null;
    }
    
    
} /* COMPONENT */
