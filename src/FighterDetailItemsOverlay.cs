/*
 * Shows the equip picker for one slot of a fighter. Open filters the armory to items whose prefab
 * fits the slot and the fighter, ranks them by power change, clones one entry per item and raises
 * onOpenClose. Picking an entry raises FighterDetailItemSelect.onSelectItem, which this overlay
 * hears and answers by closing. The unequip button sends the same selection with a null item.
 * Close destroys the entries, fades or hides the overlay, and reports the close only if the
 * overlay was open.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The armory picker of the fighter detail view: the armory items that fit the touched slot and
/// the fighter, best power change first, plus taking the current item off.
/// </summary>
public class FighterDetailItemsOverlay : MonoBehaviour
{
    /// <summary>
    /// Static, so listeners hear every overlay instance: true with the slot on open, false with the
    /// last slot on close.
    /// </summary>
    public static event Action<bool, SlotType> onOpenClose;

    public FighterDetailItemSelect itemTemplate;
    public RebornButton unequipButton;
    public GameObject emptyListMark;
    public CanvasGroup canvasGroup;
    public float fadeTime = 0.25f;

    public List<FighterDetailItemSelect> itemsList = new List<FighterDetailItemSelect>();

    private SlotType slot;
    /// <summary>
    /// Makes Open close a previous listing first, makes selections close only an open overlay, and
    /// keeps Close from reporting twice.
    /// </summary>
    private bool opened;

    private void Awake()
    {
        if (this.unequipButton != null)
        {
            this.unequipButton.OnClickEvent += this.OnUnequip;
        }
        // The static event keeps a reference to this overlay, so OnDestroy must remove it again.
        FighterDetailItemSelect.onSelectItem += this.OnItemSelected;
    }

    private void OnDestroy()
    {
        FighterDetailItemSelect.onSelectItem -= this.OnItemSelected;
    }

    /// <summary>
    /// Lists the armory items for the slot; _power is the fighter's power now.
    /// </summary>
    public void Open(FighterTypes _type, SlotType _slot, EquipableItemData _current, FighterStats _stats, FighterData _data, float _power)
    {
        if (this.opened)
        {
            // Closing without animation removes the old entries before new ones are built and
            // reports the close of the previous slot.
            this.Close(false);
        }
        this.slot = _slot;
        this.opened = true;
        this.gameObject.SetActive(true);
        if (this.canvasGroup != null)
        {
            // Stops a fade-out still running, whose completion would otherwise deactivate the
            // freshly opened overlay.
            this.canvasGroup.DOKill();
            this.canvasGroup.alpha = 1f;
        }

        List<KeyValuePair<EquipableItemData, int>> candidates = new List<KeyValuePair<EquipableItemData, int>>();
        foreach (EquipableItemData item in GameFSM.gameData.armory.GetAllItems(false))
        {
            EquipableItemPrefab prefab = FENLAREXEquipableItemManager.Instance.GetItemPrefabObjectData(item.objPath);
            // Skips items with no prefab, items for another slot, and items this fighter cannot
            // equip.
            if (prefab == null || prefab.equipmentInfo.slotType != _slot || !_data.CanEquip(prefab))
            {
                continue;
            }
            int powerDifference = FighterManager.Instance.GetPowerChangeIfEquipped(_data, _stats, prefab.equipmentInfo, item);
            candidates.Add(new KeyValuePair<EquipableItemData, int>(item, powerDifference));
        }
        // Sorts in descending order, so changes of +12, +3 and -5 are listed in that order.
        candidates.Sort((a, b) => b.Value.CompareTo(a.Value));

        this.itemTemplate.gameObject.SetActive(true);
        foreach (KeyValuePair<EquipableItemData, int> candidate in candidates)
        {
            FighterDetailItemSelect entry = Instantiate(this.itemTemplate, this.itemTemplate.transform.parent, false);
            entry.Initialize(candidate.Key, _slot, candidate.Value);
            this.itemsList.Add(entry);
        }
        this.itemTemplate.gameObject.SetActive(false);

        if (this.emptyListMark != null)
        {
            this.emptyListMark.SetActive(candidates.Count == 0);
        }
        if (this.unequipButton != null)
        {
            // Unequip is offered only when something is equipped in the slot.
            this.unequipButton.gameObject.SetActive(_current != null);
        }

        if (onOpenClose != null)
        {
            onOpenClose(true, _slot);
        }
    }

    private void OnUnequip(GameObject _source)
    {
        // A null item means take off what is in the slot recorded by Open; the resulting selection
        // event then closes this overlay.
        FighterDetailItemSelect.Select(null, this.slot);
    }

    private void OnItemSelected(EquipableItemData _item, SlotType _slot)
    {
        if (this.opened)
        {
            this.Close(true);
        }
    }

    public void Close(bool _withAnimation)
    {
        bool wasOpened = this.opened;
        this.opened = false;
        foreach (FighterDetailItemSelect entry in this.itemsList)
        {
            Destroy(entry.gameObject);
        }
        this.itemsList.Clear();

        // Fades out only when animation is asked for and the overlay is visible; otherwise it
        // hides at once.
        if (_withAnimation && this.canvasGroup != null && this.gameObject.activeInHierarchy)
        {
            this.canvasGroup.DOKill();
            this.canvasGroup.DOFade(0f, this.fadeTime).OnComplete(() => this.gameObject.SetActive(false));
        }
        else
        {
            this.gameObject.SetActive(false);
        }

        // An overlay that was already closed reports nothing.
        if (wasOpened && onOpenClose != null)
        {
            onOpenClose(false, this.slot);
        }
    }
}
