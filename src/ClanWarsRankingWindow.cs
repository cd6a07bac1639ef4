using UnityEngine.UI;

/// <summary>
/// The standing of the player's clan in the running clan war.
/// </summary>
public class ClanWarsRankingWindow : FENLAREXWindow
{
    public Text clanText;
    public Text scoreText;

    public override void Open()
    {
        this.clanText.text = (Clan.Current != null) ? Clan.Current.teamName : string.Empty;
        ClanWarDetails details = ClanWarsManager.Instance.Details;
        this.scoreText.text = (details != null) ? this.GetScoreText(details) : string.Empty;
        base.Open();
    }

    protected virtual string GetScoreText(ClanWarDetails _details)
    {
        return _details.yourScore.ToString();
    }
}
