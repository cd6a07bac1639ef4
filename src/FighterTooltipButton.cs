/*
 * Builds the tooltip text for a fighter card from fields the caller sets before showing it. The
 * title is the fighter's name, or null without data. The description gives the power followed by
 * one line per nonzero stat bonus; fighterStats is not read here.
 */
using System.Collections.Generic;
using System.Text;

/// <summary>
/// A fighter card's tooltip button: the fighter's name, power and the stat bonuses the match
/// gives the player's fighters.
/// </summary>
public class FighterTooltipButton : FENLAREXTooltipButton
{
    private static readonly string POWER_KEY = "POWER";

    public FighterData fighterData;
    public int power;
    /// <summary>
    /// Bonuses are fractions of a stat; a null dictionary shows the power alone.
    /// </summary>
    public Dictionary<StatType, float> fighterStatBonus;
    public FighterStats fighterStats;

    public override string GetTitle()
    {
        return this.fighterData != null ? this.fighterData.name : null;
    }

    public override string GetDescription()
    {
        StringBuilder text = new StringBuilder();
        text.AppendFormat("{0}: {1}", RebornLocalization.Get(POWER_KEY), this.power);
        if (this.fighterStatBonus != null)
        {
            foreach (KeyValuePair<StatType, float> bonus in this.fighterStatBonus)
            {
                if (bonus.Value != 0f)
                {
                    // The label's localization key is "STAT_" followed by the enum name, and a
                    // bonus of 0.15 is shown as "+15%".
                    text.AppendFormat("\n{0} +{1}%", RebornLocalization.Get("STAT_" + bonus.Key), UnityEngine.Mathf.RoundToInt(bonus.Value * 100f));
                }
            }
        }
        return text.ToString();
    }
}
