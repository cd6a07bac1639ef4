using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The consumables of the fighter detail view: every consumable the player owns that is used on a
/// fighter (boosters are used from the storehouse).
/// </summary>
public class FighterDetailConsumablesOverlay : MonoBehaviour
{
    public static event Action onOpenClose;

    public FighterDetailConsumableSelect itemTemplate;
    // The list's content; its parent holds the ScrollRect.
    public Transform scrollRect;

    public List<FighterDetailConsumableSelect> itemsList = new List<FighterDetailConsumableSelect>();

    /// <summary>
    /// Shows the consumables for the fighter and returns whether the overlay is shown. Opened
    /// again without _refresh it closes instead (the button toggles it); with _refresh it is
    /// refilled for the fighter. With no consumables it stays closed.
    /// </summary>
    public bool Open(CityFighter _fighter, bool _refresh)
    {
        if (this.gameObject.activeSelf && !_refresh)
        {
            this.Close();
            return false;
        }

        this.Clear();
        List<ConsumableItemData> items = new List<ConsumableItemData>();
        foreach (ConsumableItemData item in GameFSM.gameData.inventoryConsumable.GetAllItems(false))
        {
            ConsumableItemPrefab prefab = FENLAREXConsumableItemManager.Instance.GetItemPrefabObjectData(item.objPath);
            if (prefab != null && prefab.GetConsumableItemDefinition().type != ConsumableType.BOOSTER)
            {
                items.Add(item);
            }
        }

        if (items.Count == 0)
        {
            if (this.gameObject.activeSelf)
            {
                this.Close();
            }
            return false;
        }

        this.gameObject.SetActive(true);
        this.itemTemplate.gameObject.SetActive(true);
        foreach (ConsumableItemData item in items)
        {
            FighterDetailConsumableSelect entry = Instantiate(this.itemTemplate, this.scrollRect, false);
            entry.Initialize(item, _fighter, this.OnConsumableUsed);
            this.itemsList.Add(entry);
        }
        this.itemTemplate.gameObject.SetActive(false);
        return true;
    }

    private void OnConsumableUsed(FighterDetailConsumableSelect _entry)
    {
        this.itemsList.Remove(_entry);
        Destroy(_entry.gameObject);
        if (this.itemsList.Count == 0)
        {
            this.Close();
        }
    }

    private void Clear()
    {
        foreach (FighterDetailConsumableSelect entry in this.itemsList)
        {
            Destroy(entry.gameObject);
        }
        this.itemsList.Clear();
    }

    public void Close()
    {
        bool wasOpen = this.gameObject.activeSelf;
        this.Clear();
        this.gameObject.SetActive(false);
        if (wasOpen && onOpenClose != null)
        {
            onOpenClose();
        }
    }
}
