using UnityEngine.UI;

/// <summary>
/// The results of the player's multiplayer matches fought while away; with new ones it says so.
/// </summary>
public class MultiplayerResultsWindow : FENLAREXWindow
{
    public Text titleText;

    public void Open(bool _newOnes)
    {
        this.titleText.text = RebornLocalization.Get(_newOnes ? "MULTIPLAYER_NEW_RESULTS" : "MULTIPLAYER_RESULTS");
        this.titleText.ArabicFix();
        base.Open();
        EventTracker.Instance.UIInteraction("View", this.name, _newOnes ? "New" : "All");
    }
}
