/*
 * Shows one equipment slot of the fighter detail view and reports touches on it. Initialize sets
 * the lock state, the empty mark and the rarity border, then starts an async load of the item
 * whose result is snapshotted into the icon. itemCoroutine holds that pending load, and
 * Initialize, Close and OnDestroy each kill it first, so a late callback cannot draw the previous
 * item. Select only toggles the highlight, and Close also turns it off.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An equipment slot of the fighter detail view: the equipped item's icon and rarity colour, or
/// the empty look, or locked with the level that unlocks it. Touching an unlocked slot raises
/// onSlotTouch with its slot type.
/// </summary>
public class FighterDetailSlot : MonoBehaviour
{
    public static event Action<SlotType> onSlotTouch;

    public SlotType slotType;
    public RebornButton btn;
    public Thumbnail icon;
    public Image border;
    public GameObject emptyMark;
    public GameObject lockedGroup;
    public Text unlockLevelTxt;
    public GameObject selectedMark;

    /// <summary>
    /// Starts true, so a slot that was never initialized still raises touches.
    /// </summary>
    private bool unlocked = true;
    private EquipableItemData item;
    private SmartCoroutine itemCoroutine;

    private void Awake()
    {
        this.btn.OnClickEvent += this.OnClick;
    }

    private void OnDestroy()
    {
        this.btn.OnClickEvent -= this.OnClick;
        this.RemoveCoroutine();
    }

    private void OnClick(GameObject _source)
    {
        // A locked slot swallows the click and raises nothing.
        if (this.unlocked && onSlotTouch != null)
        {
            onSlotTouch(this.slotType);
        }
    }

    public void Initialize(EquipableItemData _item)
    {
        // Passing -1 as the level with unlocked true leaves the unlock text empty.
        this.Initialize(_item, -1, true);
    }

    /// <summary>
    /// Shows the item (null: the empty slot). A locked slot shows the metalevel that unlocks it.
    /// </summary>
    public void Initialize(EquipableItemData _item, int _unlockMetaLevel, bool _unlocked)
    {
        this.RemoveCoroutine();
        this.item = _item;
        this.unlocked = _unlocked;

        if (this.lockedGroup != null)
        {
            this.lockedGroup.SetActive(!_unlocked);
        }
        if (this.unlockLevelTxt != null)
        {
            // Text appears only for a locked slot with a real level. For example, (item, 5, false)
            // shows level 5's readable rank, while (item, -1, false) shows nothing.
            this.unlockLevelTxt.text = !_unlocked && _unlockMetaLevel >= 0 ? FighterManager.Instance.GetReadableRankAndMetaLevel(_unlockMetaLevel) : string.Empty;
        }

        // An item whose prefab cannot be found is shown like an empty slot: empty mark on, white
        // border and no icon.
        EquipableItemPrefab prefab = _item != null ? FENLAREXEquipableItemManager.Instance.GetItemPrefabObjectData(_item.objPath) : null;
        if (this.emptyMark != null)
        {
            this.emptyMark.SetActive(prefab == null);
        }
        if (this.border != null)
        {
            this.border.color = prefab != null ? FENLAREXEquipableItemManager.Instance.GetColorForRarity(prefab.equipmentInfo.rarity) : Color.white;
        }

        // Clears the old snapshot before any new load, so the icon stays blank while it loads.
        this.icon.Remove(false);
        if (prefab != null)
        {
            this.ShowIcon();
        }
    }

    private void ShowIcon()
    {
        // Captured so that the snapshot key names the item this load was started for.
        EquipableItemData shownItem = this.item;
        this.itemCoroutine = FENLAREXEquipableItemManager.Instance.CreateItemAsync(shownItem, delegate (EquipableItem _obj)
        {
            // Cleared first, so a later RemoveCoroutine does not kill a finished load. A null
            // object leaves the icon blank.
            this.itemCoroutine = null;
            if (_obj == null)
            {
                return;
            }
            if (_obj.itemPrefab.equipmentInfo.is2D)
            {
                this.icon.TakeSnapshot(_obj.GetComponent<SpriteRenderer>().sprite.texture, 1f);
                // A 2D item only lends its sprite texture, so the created object is destroyed at
                // once.
                Destroy(_obj.gameObject);
            }
            else
            {
                this.icon.TakeSnapshot(shownItem.objPath + "_Inventory", _obj.gameObject, "DEFAULT", false, default(Vector2), false);
            }
        });
    }

    private void RemoveCoroutine()
    {
        if (this.itemCoroutine != null)
        {
            this.itemCoroutine.Kill();
            this.itemCoroutine = null;
        }
    }

    /// <summary>
    /// Empties the slot.
    /// </summary>
    public void Close()
    {
        this.RemoveCoroutine();
        // Close leaves the border colour and the lock group as they were; the next Initialize sets
        // them.
        this.item = null;
        this.icon.Remove(false);
        if (this.emptyMark != null)
        {
            this.emptyMark.SetActive(true);
        }
        this.Select(false);
    }

    /// <summary>
    /// Marks the slot whose items are being picked.
    /// </summary>
    public void Select(bool _selected)
    {
        if (this.selectedMark != null)
        {
            this.selectedMark.SetActive(_selected);
        }
    }
}
