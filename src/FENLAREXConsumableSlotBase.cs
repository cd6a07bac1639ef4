/*
 * Inventory slot UI for a consumable. Initialize looks up the item's prefab, colors the slot by
 * rarity and hooks the thumbnail's show and hide callbacks. ShowIcon then builds the item
 * asynchronously and snapshots it, while RemoveCoroutine stops that work when the icon hides.
 * DisableConsumable greys the slot out with optional error text, and CleanItem returns it to an
 * empty slot showing the cross.
 */
using UnityEngine;
using UnityEngine.UI;

public class FENLAREXConsumableSlotBase : FENLAREXSlotUI
{
    public Text value;
    public Text level;
    public Text rang;
    public Text disabledText;
    public Image isEspecial;
    public Image statImg;
    public Image background;
    public Image border;
    public Image cross;
    public Image typeCircle;
    public Image type;
    public Image levelBox;
    public Thumbnail icon;
    public RebornButton infoButton;
    public Material blackAndWhiteMaterial;
    public MaskableGraphic[] imagesToChangeMaterial;

    public GameObject content;

    public Sprite emptySlot;
    public Sprite itemSelectedBorder;    

    public GameObject[] gameObjectsToDeactivateWhenNoMainStat;

    public bool showThumbnailAlways = false;

    /// <summary>
    /// Prefab resolved from Item.objPath in Initialize; CleanItem sets both back to null.
    /// </summary>
    protected ConsumableItemPrefab itemInfoPrefab;    

    /// <summary>
    /// Running async item creation for the thumbnail, at most one per slot; null when idle.
    /// </summary>
    private SmartCoroutine itemCoroutine;
    public ConsumableItemData Item { get; protected set; }
        
    private void OnEnable()
    {

    }

    public virtual void Initialize(ConsumableItemData _item)
    {        
        content.SetActive(true);

        if(cross != null)
        {
            cross.gameObject.SetActive(false);
        }
           
        border.sprite = itemSelectedBorder;

        Item = _item;
        itemInfoPrefab = FENLAREXConsumableItemManager.Instance.GetItemPrefabObjectData(_item.objPath);               

        // An objPath with no prefab hides the whole slot; Item has already been assigned at this
        // point.
        if (itemInfoPrefab == null)
        {
            gameObject.SetActive(false);
            return;
        }                                
        
        Color c = FENLAREXConsumableItemManager.Instance.GetColorForRarity(itemInfoPrefab.GetConsumableItemDefinition().rarity);
        border.color = c;
        typeCircle.color = c;
        levelBox.color = c;
        infoButton.GetComponent<Image>().color = c;

        
        if (icon.GetComponent<ScrollAutoHideElement>() != null)
        {
            icon.GetComponent<ScrollAutoHideElement>().ForceRefresh();
        }

        // Normally the icon is drawn only when onShow fires; this flag draws it at once if the
        // icon is enabled.
        if(showThumbnailAlways && icon.enabled)
        {
            ShowIcon();
        }        
        
        // Removing before adding keeps a single subscription of each handler when Initialize runs
        // again on a reused slot.
        icon.onShow -= ShowIcon;
        icon.onHide -= RemoveCoroutine;
        icon.onShow += ShowIcon;
        icon.onHide += RemoveCoroutine;      
    }

    public virtual void HandleInfoButtonClicked(GameObject _source)
    {        
       
    }

    private void OnDisable()
    {
        
    }

    private void OnDestroy()
    {        
        icon.onShow -= ShowIcon;
        icon.onHide -= RemoveCoroutine;
    }

    public void ShowIcon()
    {
        // Stops any earlier creation first, so only one runs per slot.
        RemoveCoroutine();
        itemCoroutine = FENLAREXConsumableItemManager.Instance.CreateItemAsync(Item,
            (obj) =>
            {
                if (obj != null)
                {
                    // 2D items are captured from their sprite texture, and the temporary object is
                    // destroyed. 3D items are snapshotted from the live object under the key
                    // objPath + "_Inventory".
                    if (obj.itemPrefab.GetConsumableItemDefinition().is2D)
                    {
                        icon.TakeSnapshot(obj.GetComponent<SpriteRenderer>().sprite.texture, 1.0f);
                        Destroy(obj.gameObject);
                    }
                    else
                    {
                        icon.TakeSnapshot(Item.objPath + "_Inventory", obj.gameObject, "DEFAULT", false, default(Vector2), false);
                    }                    
                }
            }, true, string.Empty);
    }
    
    /// <summary>
    /// Can be called with nothing running; it always leaves the field null.
    /// </summary>
    public void RemoveCoroutine()
    {
        if (itemCoroutine != null)
        {
            itemCoroutine.Kill();
        }

        itemCoroutine = null;
    }

    public virtual void DisableConsumable(string _error, Color _color)
    {
        // Swaps every listed graphic to the black-and-white material.
        foreach(MaskableGraphic _M in imagesToChangeMaterial)
        {
            _M.material = blackAndWhiteMaterial;
        }        

        value.color = _color;        
        statImg.color = Color.gray;
        isEspecial.gameObject.SetActive(false);
        level.gameObject.SetActive(false);

        // The error is a localization key. With null or empty input the slot is still greyed, but
        // no text is shown.
        if(string.IsNullOrEmpty(_error) == false)
        {
            disabledText.gameObject.SetActive(true);
            disabledText.color = _color;
            disabledText.GetComponent<CustomLocalization>().SetKey(_error);
        }        
    }

    /// <summary>
    /// Empties the slot visuals and clears Item and the prefab; materials set by DisableConsumable
    /// are left as they are.
    /// </summary>
    public void CleanItem()
    {
        statImg.sprite = null;
        value.text = string.Empty;        
        isEspecial.gameObject.SetActive(false);        

        Color c = Color.white;
        border.color = c;
        
        infoButton.GetComponent<Image>().color = c;

        content.SetActive(false);
        cross.gameObject.SetActive(true);
        border.sprite = emptySlot;

        Item = null;
        itemInfoPrefab = null;
    }

    public void OnClikItemError(GameObject _source)
    {
        
    }
    

    public void OnClickItemEquiped(GameObject _source)
    {

    }

    public string GetStatToShow(ConsumableItemData _item, FighterStatModifierSO.SerializableFighterStatModifier _stat, bool _showPercentage)
    {
        string result = string.Empty;      

        return result;
    }
}
