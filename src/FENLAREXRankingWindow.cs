/*
 * Reads the player's UserInfo from the local save each time it opens. It shows the custom
 * username, fame, prestige and a division logo built from the city's league event and the player's
 * division.
 */
using UnityEngine.UI;

/// <summary>
/// The player's standing: name, fame, prestige and league division.
/// </summary>
public class FENLAREXRankingWindow : FENLAREXWindow
{
    public Text nameText;
    public Text fameText;
    public Text prestigeText;
    public DivisionLogo divisionLogo;

    public override void Open()
    {
        UserInfo user = GameFSM.userSaveGame.GetUserInfo();
        this.nameText.text = user.customUsername;
        this.nameText.ArabicFix();
        this.fameText.text = user.GetFame().ToString();
        this.prestigeText.text = user.GetPrestige().ToString();
        this.divisionLogo.Initialize(CityManager.Instance.leagueEvent, user.GetDivision());
        base.Open();
    }
}
