/*
 * Binds one shop item to a buy button and its price, name, reward and offer-badge UI. OnEnable
 * wires the button click to Buy and listens for the shop manager's purchase-success event. Init
 * checks whether the item can be bought, subscribes to the item's status changes and fills the
 * labels. Buy sends subscriptions to the confirmation window in GladiatorShopWindows and buys
 * other items directly. Purchase results matching this item by inGameItemName are re-raised as
 * OnPurchaseSuccesfull.
 */
using UnityEngine;

public class GladiatorHeroesShopItemButton : MonoBehaviour
{
	public NorrizaShopItem shopItem;

	public RebornButton buyButton;

	/// <summary>
	/// When set, Active leaves the object hidden once the item reports it is purchased.
	/// </summary>
	public bool disabledIfBuyed = false;

	/// <summary>
	/// When set and the item is a subscription, Initialize deactivates the whole button and skips
	/// the rest of its setup.
	/// </summary>
	public bool disabledSubscriptionsInAndroid;

	public UnityEngine.UI.Text priceText;

	public UnityEngine.UI.Text nameText;

	public UnityEngine.UI.Text rewardText;

	[SerializeField]
	protected UnityEngine.UI.Image offerSp;

	public delegate void PurchaseSuccesfull();

	/// <summary>
	/// Raised by ItemPurchase only when the purchased item's inGameItemName matches this button's
	/// item; the validity flag and receipt data are not consulted.
	/// </summary>
	public event PurchaseSuccesfull OnPurchaseSuccesfull;

	public virtual void Init()
	{
		Initialize();
	}

	protected virtual void OnEnable()
	{
		buyButton.OnClickEvent += Buy;
		// If ShopManager.Instance is null at enable time, the purchase listener stays detached
		// until the next enable.
		if (ShopManager.Instance != null)
		{
			ShopManager.Instance.OnGHPurchaseSuccesfull += ItemPurchase;
		}
	}

	private void OnDisable()
	{
		buyButton.OnClickEvent -= Buy;
		if (ShopManager.Instance != null)
		{
			ShopManager.Instance.OnGHPurchaseSuccesfull -= ItemPurchase;
			if (shopItem != null)
			{
				// The status subscription is added in Initialize rather than OnEnable, so it is
				// removed here but only re-added by a later Init or ChangeItem.
				shopItem.OnStatusChangeEvent -= ShopItemStatusChange;
			}
		}
	}

	private void SetShopItem()
	{
		NorrizaShopItem.ShopItemStore storePlatform = ShopManager.Instance.GetStorePlatform();
		string productId = shopItem.GetProductId(ShopManager.Instance.GetStorePlatform());
		shopItem = ShopManager.Instance.SearchItem(productId, storePlatform);
	}

	private void Initialize()
	{
		if (disabledSubscriptionsInAndroid && shopItem.isSubcription)
		{
			base.gameObject.SetActive(false);
			return;
		}
		if (shopItem == null)
		{
			return;
		}
		// The button state here reflects CanBePurchased at init time; later changes arrive through
		// ShopItemStatusChange.
		if (shopItem.CanBePurchased())
		{
			buyButton.enabled = true;
		}
		else
		{
			buyButton.enabled = false;
		}
		shopItem.OnStatusChangeEvent += ShopItemStatusChange;
		SetPriceAndText();
	}

	/// <summary>
	/// The GameObject parameter matches the button's OnClickEvent signature and is not used.
	/// </summary>
	public virtual void Buy(GameObject _source)
	{
		if (shopItem.isSubcription)
		{
			GladiatorShopWindows.Instance.OpenSubscriptionInfoWindow(shopItem);
		}
		else
		{
			shopItem.Buy();
		}
	}

	/// <summary>
	/// A false status only disables the button and leaves the labels as they were; a true status
	/// re-enables it and refreshes the labels.
	/// </summary>
	private void ShopItemStatusChange(bool _status)
	{
		buyButton.enabled = _status;
		if (_status)
		{
			SetPriceAndText();
		}
	}

	public virtual void ItemPurchase(NorrizaShopItem _item, bool _isValid, string _receipt, string _signature, string _transactionId)
	{
		if (_item.inGameItemName == shopItem.inGameItemName && this.OnPurchaseSuccesfull != null)
		{
			this.OnPurchaseSuccesfull();
		}
	}

	/// <summary>
	/// Swaps in a new item and reruns the full setup for it, including the status subscription and
	/// label refresh.
	/// </summary>
	public void ChangeItem(NorrizaShopItem _item)
	{
		shopItem = _item;
		Initialize();
	}

	public bool CanBePurchased()
	{
		return shopItem.CanBePurchased();
	}

	public virtual bool IsPurchased()
	{
		return shopItem.IsPurchased();
	}

	public void Active()
	{
		// Shows the object when disabledIfBuyed is off, or when it is on and the item is not
		// purchased; this method never hides it.
		if (!disabledIfBuyed || (disabledIfBuyed && !IsPurchased()))
		{
			base.gameObject.SetActive(true);
		}
	}

	private void SetPriceAndText()
	{
		// Without a price label nothing is written at all, including the name, reward and offer
		// badge.
		if (!(priceText != null) || !(shopItem != null))
		{
			return;
		}
		string productId = shopItem.GetProductId(ShopManager.Instance.GetStorePlatform());
		UnityEngine.Purchasing.Product shopInfoProductById = ShopManager.Instance.GetShopInfoProductById(productId);
		// "---" is shown when the shop manager has no store product for this platform's product
		// id.
		if (shopInfoProductById == null)
		{
			priceText.text = "---";
		}
		else
		{
			priceText.text = shopInfoProductById.metadata.localizedPriceString;
			RebornLocalizationExt.ArabicFix(priceText);
		}
		if (shopItem.isSubcription)
		{
			// The localized month word is appended after the price, for example "<price> /
			// <month>", and the Arabic fix is applied again to the combined string.
			priceText.text = $"{priceText.text} / {RebornLocalization.Get("_MONTH")}";
			RebornLocalizationExt.ArabicFix(priceText);
		}
		if (nameText != null)
		{
			nameText.text = RebornLocalization.Get(shopItem.inGameItemName);
			RebornLocalizationExt.ArabicFix(nameText);
		}
		// The reward quantity is looked up by inGameItemName and is shown only for
		// non-subscription items.
		if (rewardText != null && !shopItem.isSubcription)
		{
			rewardText.text = ShopManager.Instance.GetQuantityByID(shopItem.inGameItemName).ToString();
		}
		if (offerSp != null)
		{
			// The badge is hidden first so that it only shows for items currently flagged as
			// offers.
			offerSp.gameObject.SetActive(false);
			if (shopItem.isOffer)
			{
				offerSp.gameObject.SetActive(true);
			}
		}
	}
}
