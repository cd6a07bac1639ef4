/*
 * Name prompt opened by the new-message window. Accept hides it, passes the typed name to that
 * window's CreateAndSaveMessage, then clears the field.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineMessagesSceneMessageNameWindow : MonoBehaviour {

    public InputField messageName;
    public RebornButton acceptButton;

    private OnlineMessageSceneNewMessageWindow caller;

    public void OnEnable()
    {
        acceptButton.OnClickEvent += Close;
        messageName.onValueChanged.AddListener(OnNameChange);
    }

    public void OnDisable()
    {
        acceptButton.OnClickEvent -= Close;
        messageName.onValueChanged.RemoveListener(OnNameChange);
    }

    public void Open(OnlineMessageSceneNewMessageWindow _caller)
    {
        gameObject.SetActive(true);
        caller = _caller;
    }

    public void Close(GameObject _source)
    {
        gameObject.SetActive(false);
        caller.CreateAndSaveMessage(messageName.text);
        messageName.text = string.Empty;
        // The handler was detached when the window deactivated above, so clearing the text raised
        // no event. This direct call hides Accept for the next opening.
        OnNameChange(messageName.text);
    }

    /// <summary>
    /// Accept shows only while the name is non-empty. Clearing the text hides it again through this
    /// handler.
    /// </summary>
    void OnNameChange(string _s)
    {
        acceptButton.gameObject.SetActive(!string.IsNullOrEmpty(_s));
    }

}
