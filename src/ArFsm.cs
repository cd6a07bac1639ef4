using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts the augmented-reality mode where the device supports it: in a combat the battle is
/// played in AR; elsewhere the AR scene is opened on top, showing what customSceneOperations
/// (the scene's setup, a gladiator for example) describes.
/// </summary>
public class ArFsm : MonoBehaviour
{
    public static ArFsm Instance { get; private set; }

    public string arSceneName = "AR";

    /// <summary>
    /// The setup the AR scene reads (ARFighterCustomSceneOperations for a gladiator).
    /// </summary>
    public MonoBehaviour customSceneOperations;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void StartAr()
    {
        if (!ElmeNex.ARController.IsSupported())
        {
            Debug.LogWarning("[ArFsm] AR is not supported on this device");
            return;
        }

        if (CombatManager.Instance != null)
        {
            CombatManager.Instance.StartCombatInARMode();
            return;
        }

        if (this.customSceneOperations != null)
        {
            this.customSceneOperations.transform.SetParent(null, true);
            DontDestroyOnLoad(this.customSceneOperations.gameObject);
        }
        SceneManager.LoadScene(this.arSceneName, LoadSceneMode.Additive);
    }
}
