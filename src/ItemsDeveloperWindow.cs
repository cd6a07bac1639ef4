/*
 * Developer tool that lists items for one equipment slot of a FighterData. Open destroys the old
 * buttons and clones a template button into the template's parent for each item. Each click adds a
 * new EquipableItemData, built from the item's infoPrefabPath, to the slot. Equipping and removing
 * both close the window and then call FighterDeveloperWindow.Reset.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Developer picker of an item for one slot of a fighter: one button per item of the list; the
/// chosen item is equipped (a new instance) and the fighter window rebuilt.
/// </summary>
public class ItemsDeveloperWindow : MonoBehaviour
{
    public Button itemButtonTemplate;
    public Button removeItemButton;
    public Button closeButton;

    /// <summary>
    /// Clones made by Open; Clear destroys them, so reopening never stacks old buttons.
    /// </summary>
    private List<Button> buttons = new List<Button>();
    private FighterData fighter;
    private SlotType slot;

    private void Awake()
    {
        this.closeButton.onClick.AddListener(this.Close);
        this.removeItemButton.onClick.AddListener(this.RemoveItem);
    }

    public void Open(FighterData _fighter, SlotType _slot, List<EquipableItemPrefab> _items)
    {
        this.Clear();
        this.fighter = _fighter;
        this.slot = _slot;
        this.gameObject.SetActive(true);

        // The template is active only while cloning, so the clones start active. It is hidden
        // again afterwards so it never shows as a choice.
        this.itemButtonTemplate.gameObject.SetActive(true);
        foreach (EquipableItemPrefab item in _items)
        {
            // Copy per iteration, captured by the click lambda.
            EquipableItemPrefab chosen = item;
            Button button = Instantiate(this.itemButtonTemplate, this.itemButtonTemplate.transform.parent, false);
            // Rarity is shown shifted by one, so the enum value 0 reads R1. The loot metalevel
            // follows it.
            button.GetComponentInChildren<Text>().text = string.Format("{0} R{1} Mt{2}", item.name, (int)item.equipmentInfo.rarity + 1, item.equipmentInfo.lootMetalevel);
            button.onClick.AddListener(() => this.Equip(chosen));
            this.buttons.Add(button);
        }
        this.itemButtonTemplate.gameObject.SetActive(false);
    }

    private void Equip(EquipableItemPrefab _item)
    {
        this.fighter.AddItem(new EquipableItemData(_item.infoPrefabPath), this.slot);
        this.Close();
        FighterDeveloperWindow.Reset();
    }

    private void RemoveItem()
    {
        // An empty slot removes nothing, but the window still closes and resets.
        EquipableItemData current = this.fighter.GetItem(this.slot);
        if (current != null)
        {
            this.fighter.RemoveItem(current);
        }
        this.Close();
        FighterDeveloperWindow.Reset();
    }

    public void Close()
    {
        this.Clear();
        this.gameObject.SetActive(false);
    }

    private void Clear()
    {
        foreach (Button button in this.buttons)
        {
            Destroy(button.gameObject);
        }
        this.buttons.Clear();
    }
}
