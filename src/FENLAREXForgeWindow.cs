/*
 * Runs the forge flow. Open binds to the Forge component and resets the selection. The main-item
 * button opens the main-item picker, and the secondary button opens the sacrifice picker only once
 * a main item is set. Both pickers report back through CityHud window events. Every change of
 * sacrifices goes through SetSecondaryItems, which stores the list, fills the slots and reprices
 * the forge; choosing a new main item clears the sacrifices. Forging hands the main item and the
 * sacrifices to the Forge and then opens the item detail window on the main item. Tutorial flags
 * swap preset items into the pickers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The forge: pick the main weapon and up to four items to sacrifice, see the cost, and forge.
/// Picking goes through the main-item and secondary-items windows.
/// </summary>
public class FENLAREXForgeWindow : FENLAREXWindow
{
    /// <summary>
    /// The step of choosing the items to sacrifice, with the price of forging them.
    /// </summary>
    [Serializable]
    public class SelectSecondaryItemState
    {
        /// <summary>
        /// Replaced as a whole by SetSecondaryItems rather than edited in place.
        /// </summary>
        public List<EquipableItemData> secondaryItems = new List<EquipableItemData>();
        /// <summary>
        /// Empty whenever forging is not ready; otherwise it holds the price GetCostToForgeWeapon
        /// gave for the current main item and list.
        /// </summary>
        public FENLAREXResourcesCollection[] costForForge = new FENLAREXResourcesCollection[0];
    }

    public RebornButton mainItemButton;
    public RebornButton forgedItem1Button;
    public FENLAREXForgeItemSlot mainItemSlot;
    public FENLAREXForgeItemSlot[] forgedItems;
    public FENLAREXMultiResourceButton forgeButton;

    public SelectSecondaryItemState selectSecondaryItemState = new SelectSecondaryItemState();

    [HideInInspector] public Forge forgeBuilding;
    [HideInInspector] public EquipableItemData mainItemData;
    /// <summary>
    /// isTutorial selects the preset sacrifices and is copied to the Forge before forging, while
    /// useTutorialMainItem selects the preset main item.
    /// </summary>
    [HideInInspector] public bool isTutorial;
    [HideInInspector] public bool useTutorialMainItem;
    [HideInInspector] public EquipableItemData tutorialMainItem;
    [HideInInspector] public EquipableItemData[] tutorialSecondaryItems;

    /// <summary>
    /// Raised at the end of Open, after the window has been reset and opened.
    /// </summary>
    public event Action OnOpen;

    protected override void OnEnable()
    {
        base.OnEnable();
        this.mainItemButton.OnClickEvent += this.OnMainItemClicked;
        this.forgedItem1Button.OnClickEvent += this.OnSecondaryItemsClicked;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        this.mainItemButton.OnClickEvent -= this.OnMainItemClicked;
        this.forgedItem1Button.OnClickEvent -= this.OnSecondaryItemsClicked;
    }

    /// <summary>
    /// The picker subscriptions are made in Open rather than OnEnable, so they are only undone
    /// here. The CityHud check skips this when the HUD is already gone.
    /// </summary>
    private void OnDestroy()
    {
        if (CityHud.Instance != null)
        {
            CityHud.Instance.forgeMainItemWindow.OnClickMainItem -= this.OnMainItemChosen;
            CityHud.Instance.forgeSecondaryItemWindow.OnClickBackInForgedWindow -= this.OnSecondaryItemsChosen;
        }
    }

    public void Open(Building _building)
    {
        this.forgeBuilding = _building.GetComponent<Forge>();
        // The item windows are listened to from here: they may not exist yet when this enables.
        CityHud.Instance.forgeMainItemWindow.OnClickMainItem -= this.OnMainItemChosen;
        // Removing then adding keeps a single subscription no matter how often Open runs.
        CityHud.Instance.forgeMainItemWindow.OnClickMainItem += this.OnMainItemChosen;
        CityHud.Instance.forgeSecondaryItemWindow.OnClickBackInForgedWindow -= this.OnSecondaryItemsChosen;
        CityHud.Instance.forgeSecondaryItemWindow.OnClickBackInForgedWindow += this.OnSecondaryItemsChosen;
        this.mainItemData = null;
        // With mainItemData null, clearing the sacrifices also hides the forge button and empties
        // the cost.
        this.SetSecondaryItems(new List<EquipableItemData>());
        this.mainItemSlot.CleanItem();
        base.Open();
        if (this.OnOpen != null)
        {
            this.OnOpen();
        }
    }

    private void OnMainItemClicked(GameObject _source)
    {
        // The forge building is asked with true here, and with false for the sacrifice candidates
        // below.
        List<EquipableItemData> items = this.forgeBuilding.GetItemListForForgeItems(true);
        EquipableItemData[] chosen = this.selectSecondaryItemState.secondaryItems.ToArray();
        if (this.useTutorialMainItem && this.tutorialMainItem != null)
        {
            CityHud.Instance.forgeMainItemWindow.Open(items, this, chosen, this.forgeBuilding.GetAllFighters(), this.tutorialMainItem);
        }
        else
        {
            CityHud.Instance.forgeMainItemWindow.Open(items, this, chosen, this.forgeBuilding.GetAllFighters());
        }
    }

    private void OnMainItemChosen(EquipableItemData _item)
    {
        this.mainItemData = _item;
        this.mainItemSlot.Initialize(_item);
        // A new main item starts with no sacrifices, both in the picker's own selections and in
        // this window.
        CityHud.Instance.forgeSecondaryItemWindow.selectedItems.Clear();
        CityHud.Instance.forgeSecondaryItemWindow.selectedItemsForged.Clear();
        this.SetSecondaryItems(new List<EquipableItemData>());
    }

    private void OnSecondaryItemsClicked(GameObject _source)
    {
        // Sacrifices cannot be picked before a main item; the click only shows an error.
        if (this.mainItemData == null)
        {
            ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("FORGE_SELECT_MAIN_ITEM_ERROR"));
            return;
        }
        List<EquipableItemData> items = this.forgeBuilding.GetItemListForForgeItems(false);
        if (this.isTutorial && this.tutorialSecondaryItems != null)
        {
            CityHud.Instance.forgeSecondaryItemWindow.Open(items, this, this.forgeBuilding.GetAllFighters(), this.mainItemData, this.tutorialSecondaryItems);
        }
        else
        {
            CityHud.Instance.forgeSecondaryItemWindow.Open(items, this, this.forgeBuilding.GetAllFighters(), this.mainItemData);
        }
    }

    private void OnSecondaryItemsChosen(List<EquipableItemData> _items)
    {
        // The list is copied, so later changes to the picker's list do not alter the forge
        // selection.
        this.SetSecondaryItems(new List<EquipableItemData>(_items));
    }

    /// <summary>
    /// Shows the items to sacrifice and prices the forging of them.
    /// </summary>
    private void SetSecondaryItems(List<EquipableItemData> _items)
    {
        this.selectSecondaryItemState.secondaryItems = _items;
        // Slots beyond the list are emptied. Items beyond the slot count are not shown, but they
        // stay in the list and are still priced.
        for (int i = 0; i < this.forgedItems.Length; i++)
        {
            if (i < _items.Count)
            {
                this.forgedItems[i].Initialize(_items[i]);
            }
            else
            {
                this.forgedItems[i].CleanItem();
            }
        }

        // Forging needs a main item and at least one sacrifice. A main item with no sacrifices
        // hides the button and resets the cost to an empty array.
        bool ready = this.mainItemData != null && _items.Count > 0;
        this.forgeButton.gameObject.SetActive(ready);
        if (ready)
        {
            this.selectSecondaryItemState.costForForge = this.forgeBuilding.GetCostToForgeWeapon(this.mainItemData, _items);
            this.forgeButton.Initialize(this.selectSecondaryItemState.costForForge, 0f, this.OnForgeClicked, "FORGE", null);
        }
        else
        {
            this.selectSecondaryItemState.costForForge = new FENLAREXResourcesCollection[0];
        }
    }

    private void OnForgeClicked(bool _affordable)
    {
        // The button reports whether the cost is affordable; an unaffordable click only shows an
        // error and changes nothing.
        if (!_affordable)
        {
            ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("NOT_ENOUGH_RESOURCES"));
            return;
        }
        // The tutorial flag is copied to the Forge just before ForgeWeapon is called.
        this.forgeBuilding.isTutorial = this.isTutorial;
        this.forgeBuilding.ForgeWeapon(this.mainItemData, this.selectSecondaryItemState.secondaryItems);
        // After forging, the sacrifices are cleared in the picker and here. The main item stays
        // selected and its slot is refreshed.
        CityHud.Instance.forgeSecondaryItemWindow.selectedItemsForged.Clear();
        this.mainItemSlot.Initialize(this.mainItemData);
        this.SetSecondaryItems(new List<EquipableItemData>());
        // The forged weapon is shown in the item detail window (the forge tutorial ends its forge mode when it closes).
        CityHud.Instance.itemDetailInfoWindow.Open(this.mainItemData);
    }
}
