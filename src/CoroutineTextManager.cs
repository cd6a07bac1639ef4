using UnityEngine;

/// <summary>
/// The persistent service object that hosts text coroutines across scene loads.
/// </summary>
public class CoroutineTextManager : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }
}
