/*
 * Fills the detail window from a statue building and then opens it. The bonus line is shown only
 * for a statue above level zero.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A statue's detail window: its name, what its bonus does and the value it rolled.
/// </summary>
public class FENLAREXSculptorStatueSelectedWindow : FENLAREXWindow
{
    public Text titleText;
    public Text descriptionText;
    public Text bonusText;
    public Image orbIcon;

    public void Open(Building _building)
    {
        SculptorStatue statue = _building as SculptorStatue;
        this.titleText.text = RebornLocalization.Get(statue.nameKey);
        this.titleText.ArabicFix();
        this.descriptionText.text = RebornLocalization.Get(statue.descriptionKey);
        this.descriptionText.ArabicFix();
        bool built = statue.GetLevel() > 0;
        this.bonusText.gameObject.SetActive(built);
        if (built)
        {
            // GetBonusValue is multiplied by 100 and rounded to a whole number for the _BONUS
            // text, so 0.25 shows as 25.
            this.bonusText.text = RebornLocalization.Get("_BONUS", new string[] { Mathf.RoundToInt(statue.GetBonusValue() * 100).ToString() });
            this.bonusText.ArabicFix();
        }
        this.orbIcon.sprite = OrbManager.Instance.GetSprite(statue.orbColor, statue.orbSize);
        // Opening comes last, so the window appears with its texts and icon already set.
        base.Open();
    }
}
