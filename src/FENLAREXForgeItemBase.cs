/*
 * Grid entry for one item in a forge selection window. Initialize picks the entry's look and click
 * handler from the flags that the window's InsertItemsInGrid passes. Clicks on a usable entry go
 * back to the window's OnSelectedItemClick. Locked items are marked again on enable and ignored on
 * click while the secondary item window is open.
 */
using UnityEngine;
using UnityEngine.UI;

public class FENLAREXForgeItemBase : FENLAREXItemSlotBase
{
    public RebornButton btn;
    public GameObject notSelectable;
    public GameObject forgeError;


    protected FENLAREXForgeItemBaseWindow window;

    public void Initialize(EquipableItemData _item,FENLAREXForgeItemBaseWindow _window, bool canBeForged, bool _isSelectable, bool _isEquiped, bool _isLockedByUser, string _error)
    {
        base.Initialize(_item);

        window = _window;

        if(!_isSelectable)
        {
            notSelectable.SetActive(true);
            btn.interactable = false;
        }

        // A forgeable equipped item keeps its normal click, but shows _error in the notSelectable
        // text with the localization component turned off; the window fills _error with the
        // owner's name.
        if(_isSelectable)
        {
            if(_isEquiped)
            {
                if (canBeForged)
                {
                    notSelectable.SetActive(true);
                    notSelectable.GetComponent<CustomLocalization>().enabled = false;
                    Text errorText = notSelectable.GetComponent<Text>();
                    errorText.text = _error;
                    errorText.ArabicFix();
                }
            }
        }

        // The order of these checks matters: equipped wins over locked, and locked items get no
        // click handler. For example, a locked entry (canBeForged false, locked true) fails the
        // second branch and takes the LOCKED one.
        if (_isEquiped && _error != null && !canBeForged)
        {
            DisableWeapon(_error, Color.white, "EQUIPPED");
            btn.OnClickEvent += OnClickItemEquiped;
        } else if (!canBeForged && !_isLockedByUser)
        {
            btn.OnClickEvent += OnClikItemError;
            DisableWeapon(_error, Color.red, "FORGE");
        }
        else if (_isLockedByUser)
        {
            DisableWeapon("_LOCKEDITEM", Color.white, "LOCKED");
        }
        else
            btn.OnClickEvent += OnClickItem;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        if (Item != null && Item.locked == true && CityHud.Instance.forgeSecondaryItemWindow.IsOpened)
        {
            DisableWeapon("_LOCKEDITEM", Color.white, "LOCKED");
        }
    }

    public void DisableWeapon(string _error, Color _color, string type)
    {
        base.DisableWeapon(_error, _color);

        switch (type)
        {
            case "EQUIPPED":
                notSelectable.SetActive(true);
                break;
            case "FORGE":
                forgeError.SetActive(true);
                break;
            default:
                break;
        }

    }

    public virtual void OnClickItem(GameObject _source)
    {
        if (Item.locked == true && CityHud.Instance.forgeSecondaryItemWindow.IsOpened)
            return;
        else
            window.OnSelectedItemClick(this, Item);
    }
    /// <summary>
    /// Removes all three handlers because only one of them was added; removing a handler that is
    /// not present leaves the event unchanged.
    /// </summary>
    public void OnDestroy()
    {
        btn.OnClickEvent -= OnClickItem;
        btn.OnClickEvent -= OnClikItemError;
        btn.OnClickEvent -= OnClickItemEquiped;
    }
}
