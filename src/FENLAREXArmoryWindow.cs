/*
 * Fills the armory window with one slot per stored equipment item, each cloned from a template
 * slot, and shows a used/total count. The clones are kept in a list that both Open and Close
 * empty, so slots never pile up across openings.
 */
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Lists the equipment kept in the armory, with the used and total slots.
/// </summary>
public class FENLAREXArmoryWindow : FENLAREXWindow
{
    public FENLAREXItemSlotBase slotTemplate;
    public Text capacityText;

    private readonly List<FENLAREXItemSlotBase> slots = new List<FENLAREXItemSlotBase>();

    public void Open(Building _armory)
    {
        base.Open();
        this.ClearSlots();
        // The template is switched on only while cloning, so the copies start active. It is then
        // hidden again so it never shows as an item itself.
        this.slotTemplate.gameObject.SetActive(true);
        List<EquipableItemData> items = GameFSM.gameData.armory.GetAllItems(false);
        foreach (EquipableItemData item in items)
        {
            FENLAREXItemSlotBase slot = Instantiate(this.slotTemplate, this.slotTemplate.transform.parent, false);
            slot.Initialize(item);
            this.slots.Add(slot);
        }
        this.slotTemplate.gameObject.SetActive(false);

        ArmoryTaskProperty storage = _armory.buildTaskProperty as ArmoryTaskProperty;
        // Without an ArmoryTaskProperty the total falls back to the item count, so 7 stored items
        // show as 7/7.
        int total = (storage != null) ? storage.GetTotalSlotsForLevel(_armory.GetLevel()) : items.Count;
        this.capacityText.text = string.Format("{0}/{1}", items.Count, total);
    }

    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);
        this.ClearSlots();
    }

    private void ClearSlots()
    {
        foreach (FENLAREXItemSlotBase slot in this.slots)
        {
            Destroy(slot.gameObject);
        }
        this.slots.Clear();
    }
}
