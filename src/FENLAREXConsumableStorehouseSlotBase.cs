/*
 * Storehouse slot UI for a stored consumable. Initialize resolves the item's prefab, wires
 * thumbnail callbacks and lets ConfigureSlot choose between the booster and ordinary button sets,
 * in recovery mode or not. Button handlers sell the item for hard coin, recover it for the same
 * price, or use a booster. Using a booster whose type is already active raises a conflict event
 * and waits for the conflict window's close callback before consuming. Static events report a
 * sale, use or recovery, and the slot then hides itself.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class FENLAREXConsumableStorehouseSlotBase : FENLAREXSlotUI
{
    /// <summary>
    /// Localization key for the message shown when the try-use button is pressed.
    /// </summary>
    public const string ERROR_TRY_USE_CONSUMABLE = "_ERROR_TRY_USECONSUMABLE";

    /// <summary>
    /// These static events are shared by every slot instance, so listeners receive the slot or
    /// booster prefab to know which one acted.
    /// </summary>
    public static event Action<ConsumableBoosterPrefab> OnBoosterConflictSelected;
    /// <summary>
    /// Raised after a sale and also after a booster is used, in both cases after the item is
    /// removed from game data.
    /// </summary>
    public static event Action<FENLAREXSlotUI> OnConsumableSold;
    public static event Action<FENLAREXSlotUI> OnConsumableRecovered;

    public Text value;
    public Text level;
    public Image background;
    public Image border;
    public Thumbnail icon;
    public RebornButton infoButton;
    public Material blackAndWhiteMaterial;
    public MaskableGraphic[] imagesToChangeMaterial;

    public GameObject content;

    public Sprite emptySlot;
    public Sprite itemSelectedBorder;
    
    public GameObject[] gameObjectsToDeactivateWhenNoMainStat;
    public bool showThumbnailAlways = false;

    public RebornButton useButton;
    public RebornButton sellButton;
    public RebornButton sellBoosterButton;
    public RebornButton tryUseConsumableButton;
    public Image consumableTypeSprite;
    public Image boosterBackGroundImage;
    public Text cosumanbleAmount;
    public Text cosumanblePrice;
    public Text cosumanbleBoosterPrice;
    public GameObject BoosterTimeSection;
    public GameObject BoosterButtonSection;
    public GameObject ConsumableButtonSection;
    public Text boosterTime;
    
    /// <summary>
    /// Set by Initialize; when true, the sell buttons recover the item instead of selling it.
    /// </summary>
    protected bool isRecovery = false;    

    protected ConsumableItemPrefab itemInfoPrefab;

    /// <summary>
    /// Marks the slot whose booster started a conflict, so the conflict window's close callback
    /// acts only on that slot.
    /// </summary>
    protected bool IsSelected = false;

    private SmartCoroutine itemCoroutine;
    public ConsumableItemData Item { get; protected set; }

    private void OnEnable()
    {
        // Each handler added here is removed in OnDisable, so a disabled slot ignores button
        // clicks and conflict-window closes.
        infoButton.OnClickEvent += HandleInfoButtonClicked;
        useButton.OnClickEvent += UseButton_OnClickEvent;
        sellButton.OnClickEvent += SellButton_OnClickEvent;
        sellBoosterButton.OnClickEvent += SellBoosterButton_OnClickEvent;
        tryUseConsumableButton.OnClickEvent += TryUseConsumableButton_OnClickEvent;
        FENLAREXStorehouseConflictWindow.OnConflictWindowClosed += CheckIfItemIsSelected;
    }

    private void OnDisable()
    {
        infoButton.OnClickEvent -= HandleInfoButtonClicked;
        useButton.OnClickEvent -= UseButton_OnClickEvent;
        sellButton.OnClickEvent -= SellButton_OnClickEvent;
        sellBoosterButton.OnClickEvent -= SellBoosterButton_OnClickEvent;
        tryUseConsumableButton.OnClickEvent -= TryUseConsumableButton_OnClickEvent;
        FENLAREXStorehouseConflictWindow.OnConflictWindowClosed -= CheckIfItemIsSelected;
    }

    /// <summary>
    /// Both sell buttons share this branch; ConfigureSlot decides which one is visible.
    /// </summary>
    private void SellBoosterButton_OnClickEvent(GameObject _source)
    {
        if (!isRecovery)
        {
            SellConsumible();
        }
        else
        {
            RecoverConsumible();
        }
    }

    private void SellButton_OnClickEvent(GameObject _source)
    {
        if (!isRecovery)
        {
            SellConsumible();
        }
        else
        {
            RecoverConsumible();
        }
    }

    private void TryUseConsumableButton_OnClickEvent(GameObject _source)
    {
        // Pressing try-use never consumes the item; it only shows the localized error.
        ErrorMessageManager.Instance.ShowError(RebornLocalization.Get(ERROR_TRY_USE_CONSUMABLE), true);
    }

    /// <summary>
    /// Called on conflict-window close for every enabled slot. If the booster was used and this
    /// slot started the conflict, the item is removed from game data, reported through
    /// OnConsumableSold and the slot is hidden. Any other close clears the selection.
    /// </summary>
    private void CheckIfItemIsSelected(bool boosterUse)
    {
        if(boosterUse && IsSelected)
        {
            GameFSM.gameData.RemoveConsumableItem(Item, false);

            if(OnConsumableSold != null)
            {
                OnConsumableSold(this);
            }

            gameObject.SetActive(false);
        }
        else
        {
            IsSelected = false;
        }
    }

    /// <summary>
    /// An objPath with no prefab hides the slot and skips ConfigureSlot, though Item stays set.
    /// </summary>
    public virtual void Initialize(ConsumableItemData _item, bool _isRecovery)
    {
        content.SetActive(true);
        isRecovery = _isRecovery;
        border.sprite = itemSelectedBorder;

        Item = _item;
        itemInfoPrefab = FENLAREXConsumableItemManager.Instance.GetItemPrefabObjectData(_item.objPath);

        if (itemInfoPrefab == null)
        {
            gameObject.SetActive(false);
            return;
        }

        if (icon.GetComponent<ScrollAutoHideElement>() != null)
        {
            icon.GetComponent<ScrollAutoHideElement>().ForceRefresh();
        }

        // Removing before adding keeps one subscription of each handler across repeated Initialize
        // calls.
        icon.onShow -= ShowIcon;
        icon.onHide -= RemoveCoroutine;
        icon.onShow += ShowIcon;
        icon.onHide += RemoveCoroutine;

        ConfigureSlot(_isRecovery);
    }

    public virtual void HandleInfoButtonClicked(GameObject _source)
    {
        // Opens the shared item detail window for this slot's item.
        CityHud.Instance.itemDetailInfoWindow.Open(Item);
    }

    private void OnDestroy()
    {
        icon.onShow -= ShowIcon;
        icon.onHide -= RemoveCoroutine;
    }

    public void ShowIcon()
    {
        // Kills any earlier creation, then builds the item. 2D items are snapshotted from their
        // sprite texture and destroyed; 3D items are snapshotted live under objPath +
        // "_Inventory".
        RemoveCoroutine();
        itemCoroutine = FENLAREXConsumableItemManager.Instance.CreateItemAsync(Item,
            (obj) =>
            {
                if (obj != null)
                {
                    if(obj.itemPrefab.GetConsumableItemDefinition().is2D)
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
    
    public void RemoveCoroutine()
    {
        // Can be called with nothing running and always leaves the field null.
        if(itemCoroutine != null)
        {
            itemCoroutine.Kill();
        }

        itemCoroutine = null;
    }

    /// <summary>
    /// The parameter shadows the field of the same name; Initialize passes the same value to both.
    /// </summary>
    protected void ConfigureSlot(bool isRecovery)
    {
        // The border and info button take the rarity color, which also tints the booster
        // background below.
        Color quality = FENLAREXConsumableItemManager.Instance.GetColorForRarity(itemInfoPrefab.GetConsumableItemDefinition().rarity);
        border.color = quality;
        infoButton.GetComponent<Image>().color = quality;

        ConsumableItemDefinition consumableDef = itemInfoPrefab.GetConsumableItemDefinition();

        // Boosters show the booster buttons for selling, or the ordinary section in recovery mode,
        // plus a duration label. Other types show the ordinary section and the try-use button.
        if (consumableDef.type == ConsumableType.BOOSTER)
        {
            ConsumableBoosterPrefab boosterPrefab = FENLAREXConsumableItemManager.Instance.GetConsumablePrefab<ConsumableBoosterPrefab>(itemInfoPrefab.infoPrefabPath);          
            if (!isRecovery)
            {
                BoosterButtonSection.SetActive(true);
                ConsumableButtonSection.SetActive(false);             
            }
            else
            {
                BoosterButtonSection.SetActive(false);
                ConsumableButtonSection.SetActive(true);
            }

            boosterBackGroundImage.gameObject.SetActive(true);
            // Uses the rarity color at 35% alpha; for example, a pure red rarity gives (1, 0, 0,
            // 0.35).
            boosterBackGroundImage.GetComponentInChildren<Image>().color = new Color(quality.r,quality.g,quality.b,0.35f);
            BoosterTimeSection.SetActive(true);
            BoosterTimeSection.SetActive(true);
            tryUseConsumableButton.gameObject.SetActive(false);
            boosterTime.text = string.Format("{0}{1}", boosterPrefab.GetBoosterItemDefinition().GetFormmatedDuration(), "H");           
        }
        else
        {
            boosterBackGroundImage.gameObject.SetActive(false);
            ConsumableButtonSection.SetActive(true);
            BoosterButtonSection.SetActive(false);
            tryUseConsumableButton.gameObject.SetActive(true);
            BoosterTimeSection.SetActive(false);
        }

        // Both price labels show the same value; only one of the two sections is visible at a
        // time.
        cosumanbleBoosterPrice.text = FENLAREXConsumableItemManager.Instance.GetCosumablePrice(Item).ToString();
        cosumanblePrice.text = FENLAREXConsumableItemManager.Instance.GetCosumablePrice(Item).ToString();
        {
            Color valueColor = consumableDef.valueColor;
            cosumanbleAmount.text = consumableDef.GetFormattedValue();
            cosumanbleAmount.color = valueColor;

            consumableTypeSprite.overrideSprite = GetConsumableTypeSprite();

            // Spectators lose the sell and try-use buttons. This runs after the branch above, so
            // it overrides what that branch enabled.
            if (GameFSM.Instance.isSpectator)
            {
                sellButton.gameObject.SetActive(false);
                sellBoosterButton.gameObject.SetActive(false);
                tryUseConsumableButton.gameObject.SetActive(false);
            }
        }
    }

    private void UseButton_OnClickEvent(GameObject _source)
    {
        UseBooster();
    }
    
    protected Sprite GetConsumableTypeSprite()
    {
        return itemInfoPrefab.consumableIcon;
    }

    /// <summary>
    /// If a booster of the same type is already active, the slot is marked selected and the
    /// conflict event is raised, and consumption waits for CheckIfItemIsSelected. Otherwise the
    /// booster is used with no fighter, removed, reported as sold and the slot is hidden.
    /// </summary>
    protected virtual void UseBooster()
    {
        ConsumableBoosterPrefab boosterPrefab = FENLAREXConsumableItemManager.Instance.GetConsumablePrefab<ConsumableBoosterPrefab>(itemInfoPrefab.infoPrefabPath);

        if (BoosterManager.Instance.CheckIfBoostersAreActive(boosterPrefab.consumableDef.boosterType))
        {
            IsSelected = true;

            if (OnBoosterConflictSelected != null)
            {
                OnBoosterConflictSelected(boosterPrefab);
            }           

        }
        else
        {
            boosterPrefab.UseConsumable(null);
            GameFSM.gameData.RemoveConsumableItem(Item, false);

            if(OnConsumableSold != null)
            {
                OnConsumableSold(this);
            }

            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only swaps materials to black-and-white; unlike the inventory slot, there is no error text
    /// here.
    /// </summary>
    public virtual void DisableConsumable(string _error, Color _color)
    {
        foreach(MaskableGraphic _M in imagesToChangeMaterial)
        {
            _M.material = blackAndWhiteMaterial;
        }        
    }

    public void CleanItem()
    {
        Color _c = Color.white;
        border.color = _c;
        
        infoButton.GetComponent<Image>().color = _c;

        content.SetActive(false);
        border.sprite = emptySlot;

        Item = null;
        itemInfoPrefab = null;
    }

    /// <summary>
    /// Credits the price in hard coin, removes the item and tracks the resource gain and the
    /// action. It then raises OnConsumableSold before hiding the slot.
    /// </summary>
    protected void SellConsumible()
    {
        int consumablePrice = FENLAREXConsumableItemManager.Instance.GetCosumablePrice(Item);
        // This local shadows the field and is looked up by Item.objPath; it only feeds the
        // tracking call.
        ConsumableItemPrefab itemInfoPrefab = FENLAREXConsumableItemManager.Instance.GetConsumablePrefab<ConsumableItemPrefab>(Item.objPath);
        FENLAREXResourcesManager.Instance.TryAdd(ResourceTypes.HARD_COIN, consumablePrice, null, true, true);
        GameFSM.gameData.RemoveConsumableItem(Item, true);
        EventTracker.Instance.AddResource(ResourceTypes.HARD_COIN, consumablePrice, EventTracker.ResourcesEventsTypes.Sell, "Consumable");
        EventTracker.Instance.ItemActioned("Storehouse", itemInfoPrefab.GetConsumableItemDefinition().itemName, itemInfoPrefab.GetConsumableItemDefinition().type.ToString());

        if (OnConsumableSold != null)
        {
            OnConsumableSold(this);
        }

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Recovery charges the same hard-coin amount that a sale credits; a player who cannot pay
    /// recovers nothing. The slot is hidden before
    /// OnConsumableRecovered fires, while selling raises its event first.
    /// </summary>
    protected void RecoverConsumible()
    {
        int consumablePrice = FENLAREXConsumableItemManager.Instance.GetCosumablePrice(Item);
        // The check is on the result's quantity; only a negative value stops the recovery.
        if (FENLAREXResourcesManager.Instance.TrySubstract(new FENLAREXResourcesCollection(ResourceTypes.HARD_COIN, consumablePrice), null).quantity < 0)
        {
            return;
        }
        // Recovery is keyed by the item's id, while selling and using remove the item object
        // itself.
        GameFSM.gameData.RecoverConsumableItem(Item.id);
       
        gameObject.SetActive(false);

        if (OnConsumableRecovered != null)
        {
            OnConsumableRecovered(this);
        }
    }
}
