/// <summary>
/// The league: the main multiplayer event, whose divisions follow the player's fame.
/// </summary>
public class LeagueEvent : MultiplayerEvent
{
    private static readonly string LOOT_QUALITY_KEY = "LOOT_QUALITY_";

    /// <summary>
    /// Fame needed for each division, lowest division first.
    /// </summary>
    public int[] divisionsFame = new int[0];

    /// <summary>
    /// The division the fame gives (the highest whose fame is reached).
    /// </summary>
    public void CheckDivisionChange(int _fame, int _currentDivision, out int _newDivision)
    {
        _newDivision = 0;
        for (int i = 0; i < this.divisionsFame.Length; i++)
        {
            if (_fame >= this.divisionsFame[i])
            {
                _newDivision = i;
            }
        }
    }

    /// <summary>
    /// Localised quality of the match's loot against what the player's fighters usually get:
    /// LOW, NORMAL or HIGH.
    /// </summary>
    public string GetLootMetaLevelQuality(MatchSnapshot _snapshot)
    {
        int reference = MatchsFactory.Instance.GetCombatLootMetalevelBasedOnUserFighters(0f);
        string quality = _snapshot.lootMetaLevel < reference ? "LOW" : _snapshot.lootMetaLevel > reference ? "HIGH" : "NORMAL";
        return RebornLocalization.Get(LOOT_QUALITY_KEY + quality);
    }
}
