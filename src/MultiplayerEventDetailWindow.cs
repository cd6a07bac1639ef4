using UnityEngine.UI;

/// <summary>
/// Details of a multiplayer event: its name and rules.
/// </summary>
public class MultiplayerEventDetailWindow : FENLAREXWindow
{
    public Text titleText;
    public Text descriptionText;

    public void Open(MultiplayerEvent _event)
    {
        this.titleText.text = RebornLocalization.Get(_event.name);
        this.titleText.ArabicFix();
        this.descriptionText.text = RebornLocalization.Get(_event.name + "_DESCRIPTION");
        this.descriptionText.ArabicFix();
        base.Open();
    }
}
