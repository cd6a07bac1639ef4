/*
 * Resolves an equipment or consumable item to its prefab definition through the item managers,
 * then shows the name, a description line and an icon through one shared Show. When no definition
 * is found, the item's objPath becomes the name and the description is empty.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an item's details: name, then rarity and kind (equipment) or kind and value
/// (consumable), with the consumable's icon. Closing it
/// raises OnCloseItemWindow.
/// </summary>
public class FENLAREXItemWindow : FENLAREXWindow
{
    public Text nameText;
    public Text descriptionText;
    public Image icon;

    public event Action<GameObject> OnCloseItemWindow;

    public void Open(EquipableItemData _item)
    {
        EquipableItemPrefab prefab = FENLAREXEquipableItemManager.Instance.GetItemPrefabObjectData(_item.objPath);
        EquipableItemDefinition definition = prefab != null ? prefab.equipmentInfo : null;
        // Equipment never shows an icon: null is passed, which hides the image.
        this.Show(definition != null ? definition.GetLocalizedName() : _item.objPath,
                  definition != null ? RebornLocalization.Get(definition.rarity.ToString()) + " " + RebornLocalization.Get(definition.type.ToString()) : string.Empty,
                  null);
    }

    public void Open(ConsumableItemData _item)
    {
        ConsumableItemPrefab prefab = FENLAREXConsumableItemManager.Instance.GetItemPrefabObjectData(_item.objPath);
        ConsumableItemDefinition definition = prefab != null ? prefab.GetConsumableItemDefinition() : null;
        // The consumable line joins the localized type and the raw value, so a value of 50 reads
        // as the localized type followed by 50.
        this.Show(definition != null ? RebornLocalization.Get(definition.itemKey) : _item.objPath,
                  definition != null ? RebornLocalization.Get(definition.type.ToString()) + " " + definition.value : string.Empty,
                  prefab != null ? prefab.consumableIcon : null);
    }

    public override void Close(bool _withAnimation = true)
    {
        // IsOpened is read before closing, so the event fires only when an open window is actually
        // closed, not on a repeated Close.
        bool wasOpened = this.IsOpened;
        base.Close(_withAnimation);
        if (wasOpened && this.OnCloseItemWindow != null)
        {
            this.OnCloseItemWindow(this.gameObject);
        }
    }

    private void Show(string _name, string _description, Sprite _icon)
    {
        this.nameText.text = _name;
        this.nameText.ArabicFix();
        this.descriptionText.text = _description;
        this.descriptionText.ArabicFix();
        // The icon is optional on this window; when present, it is hidden for a null sprite.
        if (this.icon != null)
        {
            this.icon.gameObject.SetActive(_icon != null);
            this.icon.sprite = _icon;
        }
        base.Open();
    }
}
