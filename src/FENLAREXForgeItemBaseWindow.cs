/*
 * Base for forge item picker windows. Open collects the candidate items, optionally adding those
 * equipped by fighters, sorts them by weapon quality and fills a grid through InsertItemsInGrid,
 * grouped by forge status. Each entry is a clone of template and is tracked in garbage until
 * CleanGrid destroys it; clicks come back through the abstract OnSelectedItemClick.
 * CheckForgeStatus decides each item's group and can be overridden, and it reads the forge
 * building from forgeWindow, which Open sets. Close unhooks the buttons hooked in Open and resets
 * the thumbnail counter.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class FENLAREXForgeItemBaseWindow : FENLAREXWindow
{
    public enum ItemForgeStatus
    {
        CAN_BE_FORGED,
        ITEM_MAX_LEVEL,
        NOT_ENOUGH_FORGE_LEVEL,
        LOCKED,
        DISCARD
    }

    public FENLAREXForgeItemBase template;
    public RebornButton backButton;
    public RebornButton closeAllButton;

    public FENLAREXForgeWindow forgeWindow;
    /// <summary>
    /// Number of entries placed in the forgeable group by the last Open, max-level items included.
    /// </summary>
    public int avaibleWeapons;

    public List<GameObject> garbage = new List<GameObject>();

    public List<EquipableItemData> fightersItems = new List<EquipableItemData>();

    public Transform scrollRect;

    public int itemsToShowThumbnailInOpen;
    /// <summary>
    /// Counts the entries whose thumbnail was loaded at once since the last Close; capped by
    /// itemsToShowThumbnailInOpen.
    /// </summary>
    private int cont = 0;

    protected virtual void Open(List<EquipableItemData> _items, FENLAREXForgeWindow _source, List<CityFighter> _fighters, bool _selectFightersWeapons, bool _lockedItemsCanForge, params EquipableItemData[] _otherItems)
    {
        base.Open();


        if (backButton != null)
        {
            backButton.OnClickEvent += OnBackButtonClickedHandler;
        }

        closeAllButton.OnClickEvent += OnCloseAllClickHadler;

        scrollRect.localPosition = new Vector3(0, 0, 0);

        forgeWindow = _source;

        // Gathers the equipped items of all fighters into a local list. It is used to mark entries
        // as equipped and, when _selectFightersWeapons is set, its items are added to the caller's
        // _items list.
        List<EquipableItemData> fightersItems = new List<EquipableItemData>();
        foreach (var item in _fighters)
        {
            List<EquipableItemData> equipedItems = new List<EquipableItemData>();
            equipedItems = item.Data.GetAllItems();
            foreach (var equipedItem in equipedItems)
            {
                fightersItems.Add(equipedItem);
            }
        }
        if (fightersItems.Count > 0)
        {
            for (int i = 0; i < fightersItems.Count; i++)
            {
                if (_selectFightersWeapons == true)
                    _items.Add(fightersItems[i]);
            }
        }


        // When fighter items are not selectable they are shown later in their own group, so they
        // are sorted here separately.
        if(!_selectFightersWeapons)
           fightersItems = GetListSort(fightersItems);

        // GetListSort reorders _items in place and returns the same list.
        _items = GetListSort(_items);

        List<EquipableItemData> canBeForgedItems = new List<EquipableItemData>();

        List<EquipableItemData> incorrentLevelItems = new List<EquipableItemData>();
        List<EquipableItemData> lockedItems = new List<EquipableItemData>();

        for (int i = 0; i < _items.Count; i++)
        {
            EquipableItemPrefab tmpPrefab = null;
            switch (CheckForgeStatus(_items[i], out tmpPrefab, _otherItems))
            {
                case ItemForgeStatus.CAN_BE_FORGED:
                    canBeForgedItems.Add(_items[i]);
                    break;

                case ItemForgeStatus.DISCARD:
                    break;

                // Max-level items are grouped and shown with the forgeable ones.
                case ItemForgeStatus.ITEM_MAX_LEVEL:
                    canBeForgedItems.Add(_items[i]);
                    break;

                case ItemForgeStatus.LOCKED:
                    lockedItems.Add(_items[i]);
                    break;

                case ItemForgeStatus.NOT_ENOUGH_FORGE_LEVEL:
                    incorrentLevelItems.Add(_items[i]);
                    break;

                default:
                    break;
            }
        }

        avaibleWeapons = canBeForgedItems.Count;

        // Grid order is: forgeable items, with equipped ones carrying their owner's name; then,
        // when fighter items are not selectable, those items as disabled equipped entries; then
        // locked items; then items the forge level is too low for.
        foreach (var item in canBeForgedItems)
        {
            if(fightersItems.Contains(item))
                InsertItemsInGrid(item, true, true, true, false, GetNameOfOwner(item, _fighters));
            else
                InsertItemsInGrid(item, true,  true, false, false);

        }
        if (!_selectFightersWeapons)
        {
            foreach (var item in fightersItems)
            {
                InsertItemsInGrid(item, true, false, true, false, GetNameOfOwner(item, _fighters));
            }
        }

        foreach (var item in lockedItems)
        {
            InsertItemsInGrid(item, true, false, false, true, "_LOCKED_ITEM_ERROR");
        }

        foreach (var item in incorrentLevelItems)
        {
            InsertItemsInGrid(item, true, false, false, false, "FORGE_LEVEL_ERROR_ITEM");
        }
        fightersItems.Clear();
    }


    /// <summary>
    /// Returns the name of the first fighter whose items contain _item, or "none" if no fighter has
    /// it.
    /// </summary>
    public string GetNameOfOwner(EquipableItemData _item, List<CityFighter> _fighters)
    {
        foreach (var fighters in _fighters)
        {
            List<EquipableItemData> equipedItems = new List<EquipableItemData>();
            equipedItems = fighters.Data.GetAllItems();
            if (equipedItems.Contains(_item))
            {
                return fighters.Data.name;
            }
        }
        return "none";
    }

    public bool checkItemInsideList(EquipableItemData item, List<FENLAREXItemSlotBase> listOfItems)
    {
        for (int i = 0; i < listOfItems.Count; i++)
        {
            if (listOfItems[i].Item == item)
                return true; 
        }
        return false;
    }

    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);
        if (backButton != null)
        {
            backButton.OnClickEvent -= OnBackButtonClickedHandler;
        }

        cont = 0;

        closeAllButton.OnClickEvent -= OnCloseAllClickHadler;
    }

    protected virtual void OnCloseAllClickHadler(GameObject _target)
    {
        forgeWindow.Close(true);
        CloseAll();
    }

    protected virtual void OnBackButtonClickedHandler(GameObject _target)
    {
        Close();
    }

    public virtual void CleanGrid()
    {
        for (int i = 0; i < garbage.Count; i++)
        {
            Destroy(garbage[i].gameObject);
        }
        garbage.Clear();
    }

    public abstract void OnSelectedItemClick(FENLAREXForgeItemBase _item, EquipableItemData _itemData);

    /// <summary>
    /// Sorts the given list in place with the highest weapon quality at the current forge level
    /// first, by swapping each later item of higher quality into position i. Pairs where either
    /// prefab cannot be found are left unswapped, so those items get no definite place. Returns the
    /// same list object.
    /// </summary>
    public List<EquipableItemData> GetListSort(List<EquipableItemData> _list) 
    {
        List<EquipableItemData> listToGive = new List<EquipableItemData>();
        listToGive = _list;


        for (int i = 0; i < listToGive.Count; i++) {
            for (int j = i + 1; j < listToGive.Count; j++) {

                EquipableItemData itemDataA = listToGive[i];
                EquipableItemData itemDataB = listToGive[j];
                EquipableItemPrefab itemA = FENLAREXEquipableItemManager.Instance.GetItemPrefabObjectData(itemDataA.objPath);
                EquipableItemPrefab itemB = FENLAREXEquipableItemManager.Instance.GetItemPrefabObjectData(itemDataB.objPath);

                if (itemA == null || itemB == null)
                    continue;

                if(itemB.equipmentInfo.GetWeaponQuality(itemDataB.GetForgeLevel())>itemA.equipmentInfo.GetWeaponQuality(itemDataA.GetForgeLevel()))
                {
                    EquipableItemData tmp = itemDataA;
                    listToGive[i] = listToGive[j];
                    listToGive[j] = tmp;
                }

            }
        }
        return listToGive;
    }
		public void InsertItemsInGrid(EquipableItemData _item, bool _canSelected, bool _canForge, bool _equiped, bool _showLockedStyle, string _error = null)
    {    
        template.gameObject.SetActive(true);
        FENLAREXForgeItemBase newEntry = Instantiate(template);
        newEntry.transform.SetParent(template.transform.parent, false);

        newEntry.Initialize(_item, this, _canForge, _canSelected, _equiped, _showLockedStyle, _error);

        // Only the first itemsToShowThumbnailInOpen entries since the last Close load their icon
        // here.
        if(cont < itemsToShowThumbnailInOpen)
        {
            cont++;
            if (newEntry.icon.enabled)
            {
                newEntry.ShowIcon();
            }
        }

        template.gameObject.SetActive(false);

        garbage.Add(newEntry.gameObject);
    }


    public void DeActivateBackground()
    {
        instancedBackground.GetComponent<RebornButton>().interactable = false;
    }

    public void ActivateBackground()
    {
        instancedBackground.GetComponent<RebornButton>().interactable = true;
    }

    /// <summary>
    /// Returns DISCARD when no prefab data exists for the item. If the forge max level is below 50,
    /// an item whose lootMetalevel exceeds it is NOT_ENOUGH_FORGE_LEVEL (forge 30, item 40). From
    /// 50 on that check is skipped, and an item at or above its maxForgeLevel is ITEM_MAX_LEVEL.
    /// This version never returns LOCKED.
    /// </summary>
    protected virtual ItemForgeStatus CheckForgeStatus(EquipableItemData _item, out EquipableItemPrefab _loadedPrefab, params EquipableItemData[] _otherItems)
    {
        ItemForgeStatus status = ItemForgeStatus.CAN_BE_FORGED;
        EquipableItemPrefab tmp = FENLAREXEquipableItemManager.Instance.GetItemPrefabObjectData(_item.objPath);
        _loadedPrefab = tmp;

        if (tmp == null)
        {
            return ItemForgeStatus.DISCARD;
        }

        int forgeLevel = forgeWindow.forgeBuilding.GetForgeMaxLevel();

        if (forgeLevel < 50)
        {
            int itemLootLevel = tmp.equipmentInfo.lootMetalevel;

            if (itemLootLevel > forgeLevel)
            {
                status = ItemForgeStatus.NOT_ENOUGH_FORGE_LEVEL;
            }
        }
        else if (_item.GetForgeLevel() >= tmp.equipmentInfo.maxForgeLevel)
        {
            status = ItemForgeStatus.ITEM_MAX_LEVEL;
        }

        return status;
    }
}
