/*
 * Lets the player pick up to four secondary items to forge into a main item. It keeps the item
 * data in selectedItems and the grid entries in selectedItemsForged. Each click adds or removes a
 * pick, refuses an extra pick that would make the forge reach its maximum level, then refreshes or
 * hides the info bar. The bar's next button runs the back handler, which passes selectedItems to
 * OnClickBackInForgedWindow. CleanGrid empties only selectedItems, so the first Open overload
 * restores earlier picks by item id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FENLAREXForgeSecondaryItemsWindow : FENLAREXForgeItemBaseWindow
{
    public delegate void OnBackClicDelegate(List<EquipableItemData> _forgedItems);
    public event OnBackClicDelegate OnClickBackInForgedWindow; 

    public static event Action OnMaxWeaponLevelReached;

    public List<EquipableItemData> selectedItems = new List<EquipableItemData>();
    public EquipableItemData mainItem;
    public List<FENLAREXForgeSecondaryItem> selectedItemsForged = new List<FENLAREXForgeSecondaryItem>();
    public FENLAREXForgeItemForgedWindowInfoBar bar;

    private Forge forgeBuilding;

    public void Open(List<EquipableItemData> _items, FENLAREXForgeWindow _source, List<CityFighter> _fighters, EquipableItemData _mainItem)
    {
        CleanGrid();
        base.Open(_items, _source, _fighters, false, false, new EquipableItemData[] { _mainItem });
        // With no earlier picks the bar stays hidden; otherwise the kept entries are marked again
        // in the new grid.
        if (selectedItemsForged.Count == 0)
        {
            bar.HideInfoBar();
        }
        else
        {
            SelectItemsPreviouslySelected(selectedItemsForged);
        }
        // Close removes this handler, so repeated Opens do not stack it on the event.
        bar.nextButton.OnClickEvent += OnBackButtonClickedHandler;
        mainItem = _mainItem;
        forgeBuilding = _source.forgeBuilding;
    }

    public void Open(List<EquipableItemData> _items, FENLAREXForgeWindow _source, List<CityFighter> _fighters, EquipableItemData _mainItem, EquipableItemData[] _tutorialSecondary)
    {
        CleanGrid();
        // The tutorial items go into the grid before base.Open runs. This overload does not
        // restore earlier picks.
        for (int i = 0; i < _tutorialSecondary.Length; i++)
        {
            InsertItemsInGrid(_tutorialSecondary[i], true, true, false, false, null);
        }
        base.Open(_items, _source, _fighters, false, false, new EquipableItemData[] { _mainItem });
        if (selectedItemsForged.Count == 0)
        {
            bar.HideInfoBar();
        }
        bar.nextButton.OnClickEvent += OnBackButtonClickedHandler;
        mainItem = _mainItem;
        forgeBuilding = _source.forgeBuilding;
    }

    public override void Close(bool _withAnimation = true)
    {        
        base.Close(_withAnimation);
        backButton.OnClickEvent -= OnBackButtonClickedHandler;
        closeAllButton.OnClickEvent -= OnCloseAllClickHadler;
        bar.nextButton.OnClickEvent -= OnBackButtonClickedHandler;
    }

    public override void OnSelectedItemClick(FENLAREXForgeItemBase _item, EquipableItemData _itemData)
    {
        var _forgeItem = _item.gameObject.GetComponent<FENLAREXForgeSecondaryItem>();

        // With four picked, a click on an unpicked item changes nothing, and a click on a picked
        // one removes it.
        if (selectedItems.Count < 4)
        {
            if (!selectedItems.Contains(_itemData))
            {
                selectedItems.Add(_itemData);

                // The pick is added first so WillForgeAtMaxLevel sees the full set. If that set
                // reaches the max level and holds more than one item, the pick is undone and the
                // event and error are raised, so a lone first pick is always kept.
                if (forgeBuilding.WillForgeAtMaxLevel(mainItem, selectedItems) && selectedItems.Count > 1)
                {
                    selectedItems.Remove(_itemData);
                    if (OnMaxWeaponLevelReached != null)
                    {
                        OnMaxWeaponLevelReached();
                    }
                    ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("FORGE_MAX_LEVEL_WITH_SELECTED_WEAPONS"), false);
                }
                else
                {
                    selectedItemsForged.Add(_forgeItem);
                    _forgeItem.selected.SetActive(true);
                }
            }
            else
            {
                RemoveForgeItemFromList(_forgeItem, _itemData);
            }
        }
        else
        {
            if (selectedItems.Contains(_itemData))
            {
                RemoveForgeItemFromList(_forgeItem, _itemData);
            }
        }

        bar.UpdateInfoBar(mainItem, selectedItems, forgeBuilding);

        // For example, removing the only pick leaves the bar hidden.
        if (selectedItems.Count == 0)
        {
            bar.HideInfoBar();
        }
    }

    protected override void OnBackButtonClickedHandler(GameObject _target)
    {
        base.OnBackButtonClickedHandler(_target);
        OnClickBackInForgedWindow(selectedItems);
    }

    public void RemoveForgeItemFromList(FENLAREXForgeSecondaryItem _item, EquipableItemData _itemData)
    {
        selectedItemsForged.Remove(_item);
        // After the removal by reference, the first remaining entry whose Item equals _itemData is
        // also dropped. This catches an entry from an earlier grid that is a different object for
        // the same data.
        for (int i = 0; i < selectedItemsForged.Count; i++)
        {
            if (selectedItemsForged[i].Item == _itemData)
            {
                selectedItemsForged.Remove(selectedItemsForged[i]);
                break;
            }
        }
        selectedItems.Remove(_itemData);
        _item.selected.SetActive(false);
    }

    public override void CleanGrid()
    {
        base.CleanGrid();
        selectedItems.Clear();
    }

    protected override ItemForgeStatus CheckForgeStatus(EquipableItemData _item, out EquipableItemPrefab _loadedPrefab, params EquipableItemData[] _otherItems)
    {
        ItemForgeStatus _result = base.CheckForgeStatus(_item, out _loadedPrefab, _otherItems);

        // Only the first element is compared: an item equal to it gets DISCARD even if locked, any
        // other locked item gets LOCKED, and the rest keep the base status.
        if (_item == _otherItems[0])
        {
            _result = ItemForgeStatus.DISCARD;
        }
        else if(_item.locked)
        {
            _result = ItemForgeStatus.LOCKED;
        }

        return _result;
    }

    public void SelectItemsPreviouslySelected(List<FENLAREXForgeSecondaryItem> _selectedItems)
    {
        // For each kept entry, the first garbage object with the same item id is marked and its
        // data re-added to selectedItems.
        for (int i = 0; i < selectedItemsForged.Count; i++)
        {
            for (int j = 0; j < garbage.Count; j++)
            {
                var garbageComponent = garbage[j].GetComponent<FENLAREXForgeSecondaryItem>();
                if (garbageComponent.Item.id == selectedItemsForged[i].Item.id)                
                {
                    selectedItems.Add(garbageComponent.Item);
                    garbageComponent.selected.SetActive(true);
                    break;
                }
            }
        }
    }
}
