/*
 * Builds a text list of guaranteed chest rewards under a title, cloning a hidden template Text
 * once per reward line. SetGuaranteeItems is the only entry point: it destroys the rows from the
 * previous call, then walks each chest's hard coins, resources and item lists in a fixed order.
 * AddRows collapses one item list into a single summed row, and AddRow turns a kind and quantity
 * into a localized line. Calling it again replaces the list rather than appending to it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A list of rewards sure to be won (the guaranteed part of one or more chests), under a title:
/// one row per kind of reward with its quantity.
/// </summary>
public class GuaranteeRewardsModule : MonoBehaviour
{
    /// <summary>
    /// Prefix for localization keys, so a kind such as "STATUE" is looked up as GUARANTEE_STATUE.
    /// </summary>
    private static readonly string GUARANTEE_KEY = "GUARANTEE_";

    public Text moduleTitle;
    public Text itemTemplate;

    private readonly List<GameObject> rows = new List<GameObject>();

    public void SetGuaranteeItems(string _title, ChestReward.ChestRewardInfo[] _rewards)
    {
        this.moduleTitle.text = _title;
        this.moduleTitle.ArabicFix();

        // Rows from an earlier call are destroyed first, so repeated calls never stack duplicate
        // lists.
        foreach (GameObject row in this.rows)
        {
            Destroy(row);
        }
        this.rows.Clear();
        // The template only serves as the blueprint for clones and stays hidden itself.
        this.itemTemplate.gameObject.SetActive(false);

        // Each chest adds its own rows, so two chests that both give coins produce two coin rows
        // rather than one merged row; a null _rewards array throws here.
        foreach (ChestReward.ChestRewardInfo reward in _rewards)
        {
            if (reward == null)
            {
                continue;
            }
            // A chest with no hard coins produces no row, because AddRow drops quantities of zero
            // or less.
            this.AddRow("HARD_COIN", reward.hardCoinsContent);
            foreach (ChestReward.ResourceAndQuantity resource in reward.guaranteeResources)
            {
                this.AddRow(resource.reward, resource.quantity);
            }
            this.AddRows("EQUIPABLE", reward.guaranteeEquipable);
            this.AddRows("STATUE", reward.guaranteeStatues);
            this.AddRows("FORGE_STONE", reward.guaranteeForgeStone);
            this.AddRows("CONSUMABLE", reward.guaranteeConsumables);
            this.AddRows("BOOSTER", reward.guaranteeBoosters);
        }
    }

    /// <summary>
    /// Sums quantityOrRolls over the list, so items with 1 and 2 become a single "x3" row for that
    /// kind, and an empty list gives 0 and no row.
    /// </summary>
    private void AddRows(string _kind, List<ChestReward.ItemOrLootTable> _items)
    {
        int quantity = 0;
        foreach (ChestReward.ItemOrLootTable item in _items)
        {
            quantity += item.quantityOrRolls;
        }
        this.AddRow(_kind, quantity);
    }

    private void AddRow(string _kind, int _quantity)
    {
        if (_quantity <= 0)
        {
            return;
        }
        Text row = Instantiate(this.itemTemplate);
        // Passing false keeps the clone's local layout values, placing it beside the template in
        // the same container.
        row.transform.SetParent(this.itemTemplate.transform.parent, false);
        row.text = string.Format("x{0} {1}", _quantity, RebornLocalization.Get(GUARANTEE_KEY + _kind));
        row.ArabicFix();
        row.gameObject.SetActive(true);
        this.rows.Add(row.gameObject);
    }
}
