using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A stat bonus the match gives the player's fighters, in the lineup panel: stat name and
/// percentage.
/// </summary>
public class FighterStatBonus : MonoBehaviour
{
    public Text statLabel;
    public Text valueLabel;

    public void Initialize(FighterStatSO _stat, float _bonus)
    {
        this.statLabel.text = RebornLocalization.Get("STAT_" + _stat.statType.ToString());
        this.statLabel.ArabicFix();
        this.valueLabel.text = string.Format("{0}{1}%", _bonus > 0f ? "+" : string.Empty, Mathf.RoundToInt(_bonus * 100f));
    }
}
