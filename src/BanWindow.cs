using UnityEngine.UI;

/// <summary>
/// Tells a banned player why and for how long; it cannot be closed by the player.
/// </summary>
public class BanWindow : FENLAREXWindow
{
    public Text titleText;
    public Text messageText;
    public Text bodyText;

    protected override void Awake()
    {
        base.Awake();
        this.closeIfBackgroundIsClicked = false;
    }

    public void Open(string _title, string _message, string _body)
    {
        this.titleText.text = _title;
        this.titleText.ArabicFix();
        this.messageText.text = _message;
        this.messageText.ArabicFix();
        this.bodyText.text = _body;
        this.bodyText.ArabicFix();
        base.Open();
    }

    public void Close()
    {
        base.Close(false);
    }
}
