/*
 * Fills the clan war window from ClanWarsManager when it opens. The state text is localized from a
 * key built from the manager's ClanWarState. Scores and time left are shown only when details
 * exist.
 */
using UnityEngine.UI;

/// <summary>
/// The running clan war: its state, the scores and the time left.
/// </summary>
public class ClanWarsInfoWindow : FENLAREXWindow
{
    public Text stateText;
    public Text scoreText;
    public Text timeLeftText;

    public override void Open()
    {
        ClanWarsManager manager = ClanWarsManager.Instance;
        this.stateText.text = RebornLocalization.Get("CLAN_WAR_STATE_" + manager.ClanWarState);
        this.stateText.ArabicFix();
        ClanWarDetails details = manager.Details;
        // Without details the score and time texts are not touched and keep what they showed
        // before.
        if (details != null)
        {
            this.scoreText.text = string.Format("{0} - {1}", details.yourScore, details.enemyScore);
            this.timeLeftText.text = Reborn.TaskManaging.Task<TaskTypes>.GetFormatedDate((float)details.timeLeft.TotalSeconds);
        }
        base.Open();
    }
}
