/*
 * Rebuilds the storehouse list each time the window opens. It clears old slots, clones the slot
 * template once per stored consumable and once per sold one, then shows the stored count over
 * capacity and raises OnStorehouseWindowOpen. The template is switched on only while cloning, so
 * clones start active, and is hidden again afterwards. Both Open and Close destroy the clones, so
 * reopening never doubles the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Lists the consumables kept in the storehouse, with the used and total slots, and the sold ones that can be
/// recovered.
/// </summary>
public class FENLAREXStorehouseWindow : FENLAREXWindow
{
    public FENLAREXConsumableStorehouseSlotBase slotTemplate;
    public Text capacityText;
    /// <summary>
    /// Holds every clone made by Open, stored and recovery slots alike; ClearSlots destroys them
    /// all and empties the list.
    /// </summary>
    public List<FENLAREXSlotUI> slots = new List<FENLAREXSlotUI>();

    public event Action OnStorehouseWindowOpen;

    public void Open(Storehouse _storehouse)
    {
        base.Open();
        this.ClearSlots();
        this.slotTemplate.gameObject.SetActive(true);
        List<ConsumableItemData> items = GameFSM.gameData.inventoryConsumable.GetAllItems();
        foreach (ConsumableItemData item in items)
        {
            FENLAREXConsumableStorehouseSlotBase slot = Instantiate(this.slotTemplate, this.slotTemplate.transform.parent, false);
            slot.Initialize(item, false);
            this.slots.Add(slot);
        }
        // Sold consumables follow as recovery slots: their sell button buys them back.
        foreach (ConsumableItemData item in GameFSM.gameData.removedConsumables.Values)
        {
            FENLAREXConsumableStorehouseSlotBase slot = Instantiate(this.slotTemplate, this.slotTemplate.transform.parent, false);
            slot.Initialize(item, true);
            this.slots.Add(slot);
        }
        this.slotTemplate.gameObject.SetActive(false);

        ArmoryTaskProperty storage = _storehouse.buildTaskProperty as ArmoryTaskProperty;
        // When the building's task property is an ArmoryTaskProperty, capacity comes from its
        // level. Otherwise the total equals the stored count, so 7 items read 7/7.
        int total = (storage != null) ? storage.GetTotalSlotsForLevel(_storehouse.GetLevel()) : items.Count;
        // Only stored items count toward the used figure; sold ones shown as recovery slots are
        // left out.
        this.capacityText.text = string.Format("{0}/{1}", items.Count, total);

        if (this.OnStorehouseWindowOpen != null)
        {
            this.OnStorehouseWindowOpen();
        }
    }

    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);
        this.ClearSlots();
    }

    private void ClearSlots()
    {
        foreach (FENLAREXSlotUI slot in this.slots)
        {
            Destroy(slot.gameObject);
        }
        this.slots.Clear();
    }
}
