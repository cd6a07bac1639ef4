using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Admin tool rows of items for a gift: each row is an item path and a quantity.
/// </summary>
public class OfferEntryBoosterConfigurator : MonoBehaviour
{
    [SerializeField]
    private InputField[] itemPaths = new InputField[0];
    [SerializeField]
    private InputField[] quantities = new InputField[0];

    /// <summary>
    /// The rows with a path and a positive quantity.
    /// </summary>
    public List<ChestReward.ItemOrLootTable> GetItems()
    {
        List<ChestReward.ItemOrLootTable> items = new List<ChestReward.ItemOrLootTable>();
        for (int i = 0; i < this.itemPaths.Length && i < this.quantities.Length; i++)
        {
            int quantity = 0;
            int.TryParse(this.quantities[i].text, out quantity);
            if (!string.IsNullOrEmpty(this.itemPaths[i].text) && quantity > 0)
            {
                ChestReward.ItemOrLootTable item = new ChestReward.ItemOrLootTable();
                item.itemOrPath = this.itemPaths[i].text;
                item.quantityOrRolls = quantity;
                items.Add(item);
            }
        }
        return items;
    }

    public void ClearTemplates()
    {
        for (int i = 0; i < this.itemPaths.Length; i++)
        {
            this.itemPaths[i].text = string.Empty;
        }
        for (int i = 0; i < this.quantities.Length; i++)
        {
            this.quantities[i].text = string.Empty;
        }
    }
}
