/*
 * Picks the badge for a division index, clamped into the sprite array, and shows the localized
 * division name.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a league division's badge and name.
/// </summary>
public class DivisionLogo : MonoBehaviour
{
    public Image logo;
    public Text divisionName;
    public Sprite[] divisionSprites;

    public void Initialize(LeagueEvent _league, int _division)
    {
        if (this.divisionSprites.Length > 0)
        {
            // An index past either end takes the nearest sprite: with 4 sprites, division 7 shows
            // sprite 3 and -1 shows sprite 0.
            this.logo.sprite = this.divisionSprites[Mathf.Clamp(_division, 0, this.divisionSprites.Length - 1)];
        }
        if (this.divisionName != null)
        {
            this.divisionName.text = RebornLocalization.Get("DIVISION_" + _division);
            this.divisionName.ArabicFix();
        }
    }
}
