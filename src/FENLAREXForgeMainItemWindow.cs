/*
 * Shows the equipment a player can choose as the main item to forge, sends the chosen item to
 * OnClickMainItem subscribers and then closes. Both Open overloads first empty the grid. The
 * tutorial overload also puts the given item into the grid before the base window opens with the
 * items, the fighters and the items already chosen. CheckForgeStatus narrows the base status:
 * scrap gets DISCARD, and an item already among the chosen ones gets LOCKED or DISCARD.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FENLAREXForgeMainItemWindow : FENLAREXForgeItemBaseWindow
{
    public delegate void OnItemClicDelegate(EquipableItemData _itemData);
    public event OnItemClicDelegate OnClickMainItem;

    EquipableItemData selectedItemData;

    public void Open(List<EquipableItemData> _items, FENLAREXForgeWindow _source, EquipableItemData[] _forgedItemsSelected, List<CityFighter> _fighters)
    {
        CleanGrid();
        base.Open(_items, _source, _fighters, true, true, _forgedItemsSelected);
    }

    public void Open(List<EquipableItemData> _items, FENLAREXForgeWindow _source, EquipableItemData[] _forgedItemsSelected, List<CityFighter> _fighters, EquipableItemData _tutorialItem)
    {
        CleanGrid();
        InsertItemsInGrid(_tutorialItem, true, true, false, false, null);
        base.Open(_items, _source, _fighters, true, true, _forgedItemsSelected);
    }

    public override void OnSelectedItemClick(FENLAREXForgeItemBase _item, EquipableItemData _itemData)
    {
        selectedItemData = _itemData;
        OnClickMainItem(selectedItemData);
        
        Close(true);
    }

    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);
        // Each += on an event adds another call, so detaching the close-all handler here keeps a
        // later subscription from running it twice.
        closeAllButton.OnClickEvent -= OnCloseAllClickHadler;
    }

    public override void CleanGrid()
    {
        base.CleanGrid();
        // The remembered pick is cleared, then every object held in garbage is destroyed so old
        // entries do not stay in the scene.
        selectedItemData = null;

        for (int i = 0; i < garbage.Count; i++)
        {
            Destroy(garbage[i].gameObject);
        }
    }

    protected override ItemForgeStatus CheckForgeStatus(EquipableItemData _item, out EquipableItemPrefab _loadedPrefab, params EquipableItemData[] _otherItems)
    {
        EquipableItemPrefab _loadedPrefab2 = null;
        ItemForgeStatus _result = base.CheckForgeStatus(_item, out _loadedPrefab, _otherItems);

        // With no loaded prefab the equipment type cannot be read, so the base status is returned
        // unchanged.
        if (_loadedPrefab == null)
        {
            return _result;
        }

        _loadedPrefab2 = (EquipableItemPrefab)_loadedPrefab;

        if (_loadedPrefab2.equipmentInfo.type == EquipableType.SCRAP)
        {
            _result = ItemForgeStatus.DISCARD;
        }
        else
        {
            // An item equal to any of _otherItems gets LOCKED if locked, otherwise DISCARD; for
            // example, an unlocked item also passed in _otherItems ends as DISCARD whatever the
            // base returned.
            for (int i = 0; i < _otherItems.Length; i++)
            {
                if (_item == _otherItems[i])
                {
                    if (_item.locked)
                    {
                        _result = ItemForgeStatus.LOCKED;
                    }
                    else
                    {
                        _result = ItemForgeStatus.DISCARD;
                    }
                }
            }
        }        

        return _result;
    }
}
