using UnityEngine;
using UnityEngine.UI;

public class SyncWindow : MonoBehaviour
{
    public Text title;
    public Text msg;
    void Awake()
    {
        // Hidden at startup, so the window only appears once Open is called.
        gameObject.SetActive(false);
    }

    void OnDisable()
    {
        // Close deactivates the object, which runs this, so both handlers are dropped each time
        // the window hides.
        GameFSM.OnOnlineInitialized -= GameFSM_OnOnlineInitialized;
        if (GameFSM.Instance != null)
        {
            GameFSM.Instance.fsm.OnStateChange -= GameFSM_Instance_fsm_OnStateChange;
        }
    }

    public void Open(string _titleKey, string _msgKey)
    {
        gameObject.SetActive(true);
        title.text = _titleKey;
        title.ArabicFix();
        msg.text = _msgKey;
        msg.ArabicFix();
        // Removing before adding keeps a second Open call from subscribing the handler twice.
        GameFSM.OnOnlineInitialized -= GameFSM_OnOnlineInitialized;
        GameFSM.OnOnlineInitialized += GameFSM_OnOnlineInitialized;
        GameFSM.Instance.fsm.OnStateChange -= GameFSM_Instance_fsm_OnStateChange;
        GameFSM.Instance.fsm.OnStateChange += GameFSM_Instance_fsm_OnStateChange;
    }
    void GameFSM_Instance_fsm_OnStateChange(FSM.FSMState _oldState, FSM.FSMState _newState)
    {
        // Casting to object compares references, so it closes only on that exact loading state
        // instance and skips any overloaded equality.
        if ((object)_newState == (object)GameFSM.Instance.loadingState)
        {
            Close();
        }
    }
    void GameFSM_OnOnlineInitialized()
    {
        Close();
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
