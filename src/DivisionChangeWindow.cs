using UnityEngine.UI;

/// <summary>
/// Announces that the player moved from one league division to another.
/// </summary>
public class DivisionChangeWindow : FENLAREXWindow
{
    public DivisionLogo oldDivisionLogo;
    public DivisionLogo newDivisionLogo;
    public Text messageText;

    public void Open(int _currentDivision, int _newDivision)
    {
        LeagueEvent league = CityManager.Instance.leagueEvent;
        this.oldDivisionLogo.Initialize(league, _currentDivision);
        this.newDivisionLogo.Initialize(league, _newDivision);
        // A lower number is a better division.
        this.messageText.text = RebornLocalization.Get(_newDivision < _currentDivision ? "DIVISION_PROMOTED" : "DIVISION_RELEGATED");
        this.messageText.ArabicFix();
        base.Open();
    }
}
