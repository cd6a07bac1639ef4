using UnityEngine;

/// <summary>
/// Reminds the player that signing in with Facebook keeps the progress safe; the button starts
/// the sign-in.
/// </summary>
public class FacebookReminderWindow : FENLAREXWindow
{
    public RebornButton connectButton;

    protected override void OnEnable()
    {
        base.OnEnable();
        this.connectButton.OnClickEvent += this.OnConnect;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        this.connectButton.OnClickEvent -= this.OnConnect;
    }

    private void OnConnect(GameObject _source)
    {
        EventTracker.Instance.UIInteraction("Connect", "Facebook", "Window");
        GameFSM.Instance.LoginWithFacebook(delegate (bool _logged)
        {
            this.Close(true);
        });
    }
}
