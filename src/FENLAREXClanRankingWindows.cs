/*
 * Fills the clan panel from Clan.Current each time it opens. Without a clan it shows the localized
 * no-clan text and leaves level, fame and ranking blank.
 */
using UnityEngine.UI;

/// <summary>
/// The player's clan standing: its name, level, fame and ranking.
/// </summary>
public class FENLAREXClanRankingWindows : FENLAREXWindow
{
    public Text clanNameText;
    public Text levelText;
    public Text fameText;
    public Text rankingText;

    public override void Open()
    {
        Clan clan = Clan.Current;
        bool hasClan = clan != null;
        this.clanNameText.text = hasClan ? clan.teamName : RebornLocalization.Get("NO_CLAN");
        this.clanNameText.ArabicFix();
        this.levelText.text = hasClan ? clan.level.ToString() : string.Empty;
        this.fameText.text = hasClan ? clan.clanFame.ToString() : string.Empty;
        this.rankingText.text = hasClan ? clan.ranking.ToString() : string.Empty;
        base.Open();
    }
}
