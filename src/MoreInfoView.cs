/*
 * Stats page inside a fighter window. Open stores the fighter and the optional hiring costs and
 * shows the view. ReOpen destroys the previous rows and builds one row per base stat from the
 * fighter's current stats. It adds a comma-separated cost line only when there are hiring costs.
 * Close destroys the rows and hides the view.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The fighter window's full stats page: one row per stat of the fighter (total value), and the
/// hiring costs when the fighter is being hired.
/// </summary>
public class MoreInfoView : MonoBehaviour
{
    public StatDetail statRowTemplate;
    public GameObject hiringCostsGroup;
    public Text hiringCostsTxt;

    private FighterWindow parent;
    private CityFighter fighter;
    private FENLAREXResourcesCollection[] hiringCosts;
    private List<StatDetail> rows = new List<StatDetail>();

    public void Setup(FighterWindow _parent)
    {
        this.parent = _parent;
    }

    public void Open(CityFighter _fighter, FENLAREXResourcesCollection[] _hiringCosts)
    {
        this.fighter = _fighter;
        this.hiringCosts = _hiringCosts;
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// Rebuilds the rows from the fighter's current stats.
    /// </summary>
    public void ReOpen()
    {
        // Old rows are destroyed first, so repeated calls never duplicate rows.
        this.ClearRows();
        // Before any Open there is no fighter, and the page stays empty.
        if (this.fighter == null)
        {
            return;
        }

        FighterStats stats = this.fighter.GladiatorStats;
        // The template is active only while cloning, so the copies are active; it is hidden again
        // afterwards.
        this.statRowTemplate.gameObject.SetActive(true);
        foreach (FighterStatSO.SerializableFighterStat baseStat in stats.baseStats)
        {
            // Each base stat is looked up by its type; a type with no entry gets no row.
            FighterStats.StatEntry entry = stats.GetStat(baseStat.stat.statType);
            if (entry == null)
            {
                continue;
            }
            StatDetail row = Instantiate(this.statRowTemplate, this.statRowTemplate.transform.parent, false);
            // The row shows the stat's total value.
            row.Initialize(entry.Stat.sprite, entry.Stat.statType, entry.GetTotalValue(), false);
            this.rows.Add(row);
        }
        this.statRowTemplate.gameObject.SetActive(false);

        // Null and empty costs both mean the fighter is not being hired.
        bool hiring = this.hiringCosts != null && this.hiringCosts.Length > 0;
        if (this.hiringCostsGroup != null)
        {
            this.hiringCostsGroup.SetActive(hiring);
        }
        if (hiring && this.hiringCostsTxt != null)
        {
            List<string> costs = new List<string>();
            foreach (FENLAREXResourcesCollection cost in this.hiringCosts)
            {
                // Example: a cost of 500 renders as "500 " followed by the localized type name,
                // and entries are joined with ", ".
                costs.Add(string.Format("{0} {1}", cost.quantity, RebornLocalization.Get(cost.type.ToString())));
            }
            this.hiringCostsTxt.text = string.Join(", ", costs.ToArray());
            this.hiringCostsTxt.ArabicFix();
        }
    }

    public void Close()
    {
        this.ClearRows();
        this.gameObject.SetActive(false);
    }

    private void ClearRows()
    {
        foreach (StatDetail row in this.rows)
        {
            Destroy(row.gameObject);
        }
        this.rows.Clear();
    }
}
