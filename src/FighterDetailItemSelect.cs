using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An armory item offered for a slot in the fighter detail view, with the power change equipping
/// it brings. Its button picks it (onSelectItem); its info button asks for its details
/// (onItemInfo).
/// </summary>
public class FighterDetailItemSelect : FENLAREXItemSlotBase
{
    public static event Action<EquipableItemData, SlotType> onSelectItem;
    public static event Action<EquipableItemData> onItemInfo;

    public RebornButton btn;
    public Text powerDifferenceTxt;

    private SlotType slot;

    private void Awake()
    {
        this.btn.OnClickEvent += this.OnSelect;
    }

    public void Initialize(EquipableItemData _item, SlotType _slot, int _powerDifference)
    {
        this.slot = _slot;
        base.Initialize(_item);
        if (this.powerDifferenceTxt != null)
        {
            this.powerDifferenceTxt.text = _powerDifference > 0 ? "+" + _powerDifference : _powerDifference.ToString();
            this.powerDifferenceTxt.color = _powerDifference > 0 ? Color.green : (_powerDifference < 0 ? Color.red : Color.white);
        }
    }

    private void OnSelect(GameObject _source)
    {
        Select(this.Item, this.slot);
    }

    /// <summary>
    /// Picks an item for the slot (null takes the slot's item off).
    /// </summary>
    public static void Select(EquipableItemData _item, SlotType _slot)
    {
        if (onSelectItem != null)
        {
            onSelectItem(_item, _slot);
        }
    }

    public override void HandleInfoButtonClicked(GameObject _source)
    {
        if (onItemInfo != null)
        {
            onItemInfo(this.Item);
        }
    }
}
