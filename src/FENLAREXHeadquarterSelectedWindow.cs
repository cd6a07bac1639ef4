using UnityEngine.UI;

/// <summary>
/// The headquarters' detail window: like any building's, plus the buildings its next level
/// unlocks.
/// </summary>
public class FENLAREXHeadquarterSelectedWindow : FENLAREXBuildingSelectedWindow
{
    public Text unlocksText;

    public override void Open(Building _building)
    {
        Building[] unlocked = CityManager.Instance.GetUnlockedBuildings(_building.GetLevel() + 1);
        string[] names = new string[unlocked.Length];
        for (int i = 0; i < unlocked.Length; i++)
        {
            names[i] = RebornLocalization.Get(unlocked[i].nameKey);
        }
        this.unlocksText.text = string.Join(", ", names);
        this.unlocksText.ArabicFix();
        base.Open(_building);
    }
}
