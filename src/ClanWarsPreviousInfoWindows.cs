/*
 * Open reads the war details ClanWarsManager holds and fills the three texts before the base
 * window opens; when no details were read yet, the texts keep whatever they showed before.
 */
using UnityEngine.UI;

/// <summary>
/// The result of the clan war that just ended: both scores and what the player earned.
/// </summary>
public class ClanWarsPreviousInfoWindows : FENLAREXWindow
{
    public Text resultText;
    public Text scoreText;
    public Text rewardsText;

    public override void Open()
    {
        ClanWarDetails details = ClanWarsManager.Instance.Details;
        if (details != null)
        {
            // Ties count as a draw, so 3 - 3 gives CLAN_WAR_DRAW, 4 - 3 CLAN_WAR_WON and 2 - 3
            // CLAN_WAR_LOST.
            string result = details.yourScore > details.enemyScore ? "CLAN_WAR_WON" : (details.yourScore == details.enemyScore ? "CLAN_WAR_DRAW" : "CLAN_WAR_LOST");
            this.resultText.text = RebornLocalization.Get(result);
            this.resultText.ArabicFix();
            this.scoreText.text = string.Format("{0} - {1}", details.yourScore, details.enemyScore);
            this.rewardsText.text = RebornLocalization.Get("CLAN_WAR_REWARDS", details.xp.ToString(), details.fame.ToString());
            this.rewardsText.ArabicFix();
        }
        // Runs whether or not details exist, so the window always opens.
        base.Open();
    }
}
