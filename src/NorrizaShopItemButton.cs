/*
 * A UI button bound to one NorrizaShopItem. Initialization enables the button from the item's
 * CanBePurchased and subscribes to its status changes. It then fills the price, name, reward and
 * offer badge, using store product metadata for the price. While the button is enabled, it listens
 * to the ShopManager's purchase-success event and hides itself after its item is bought when
 * disabledIfBuyed is set. Buy opens the subscription info window for subscriptions; for other
 * items it starts the purchase. ChangeItem swaps the item and runs initialization again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class NorrizaShopItemButton : MonoBehaviour 
{
	public NorrizaShopItem shopItem;
	public RebornButton buyButton;
	public bool disabledIfBuyed;
	public bool disabledSubscriptionsInAndroid;
	public Text priceText;
	public Text nameText;
	public Text rewardText;
	public bool sendAnalitycsWhenTryToBuy;
	[SerializeField]
	protected Image offerSp;

	public virtual void Init()
	{
		Initialize ();
	}

	protected virtual void OnEnable()
	{
		if(ShopManager.Instance != null)
		{
			// The purchase listener is attached only if the ShopManager already exists when this
			// object is enabled.
			ShopManager.Instance.OnGHPurchaseSuccesfull += ItemPurchase;
		}
	}

	private void OnDisable()
	{
		if(ShopManager.Instance != null)
		{
			ShopManager.Instance.OnGHPurchaseSuccesfull -= ItemPurchase;
		
			if(shopItem != null)
			{
				shopItem.OnStatusChangeEvent -= ShopItemStatusChange;
			}
		}
	}

	private void SetShopItem()
	{
		NorrizaShopItem.ShopItemStore store = ShopManager.Instance.GetStorePlatform();
		string id = shopItem.GetProductId (ShopManager.Instance.GetStorePlatform ());
		
		shopItem = ShopManager.Instance.SearchItem(id, store);
	}

	private void Initialize()
	{
		// Subscriptions are hidden when the flag is set, and this is checked before the null check
		// on the item.
		if(disabledSubscriptionsInAndroid && shopItem != null && shopItem.isSubcription)
		{
			gameObject.SetActive(false);
			return;
		}

		if(shopItem == null)
		{
			return;
		}
		
		if(shopItem.CanBePurchased() == true)
		{
			buyButton.enabled = true;
		}
		else
		{
			buyButton.enabled = false;
		}

		// The handler keeps buyButton.enabled in step with later availability changes; OnDisable
		// removes it.
		shopItem.OnStatusChangeEvent += ShopItemStatusChange;
		
		SetPriceAndText ();
	}

	public virtual void Buy()
	{
		if(shopItem.isSubcription)
		{
			GladiatorShopWindows.Instance.OpenSubscriptionInfoWindow(shopItem);
		}
		else 
		{
			if(sendAnalitycsWhenTryToBuy)
			{
				EventTracker.Instance.TryingToBuyInApp(shopItem.inGameItemName);
			}

			shopItem.Buy ();
		}
	}

	private void ShopItemStatusChange(bool _status)
	{
		// A status of true also refreshes the price and texts, since store data may have arrived
		// since the last refresh.
		buyButton.enabled = _status;
		if(_status == true)
		{
			SetPriceAndText ();
		}
	}

	private void ItemPurchase (NorrizaShopItem _item, bool _isValid, string _receipt, string _signature, string _transactionID)
	{
		if (_item == shopItem && disabledIfBuyed == true) 
		{
			gameObject.SetActive (false);
		}
	}
	
	#region Interface con la vieja shop
	
	public void ChangeItem(NorrizaShopItem _item)
	{
		shopItem = _item;
		Initialize ();
	}

	public bool CanBePurchased()
	{
		return shopItem.CanBePurchased ();
	}

	public bool IsPurchased()
	{
		return shopItem.IsPurchased ();
	}

	public void Active()
	{
		// The button is reactivated unless it hides when bought and the item is already purchased.
		if(disabledIfBuyed == false || (disabledIfBuyed == true && IsPurchased() == false))
		{
			gameObject.SetActive(true);
		}
	}

	#endregion Interface con la vieja shop

	private void SetPriceAndText()
	{
		if(priceText != null && shopItem != null)
		{
			string id = shopItem.GetProductId (ShopManager.Instance.GetStorePlatform ());
			Product product = ShopManager.Instance.GetShopInfoProductById(id);

			if(product == null)
			{
				// The price shows "---" when the store has no product info for this id.
				priceText.text = "---";
			}
			else
			{
				priceText.text = product.metadata.localizedPriceString;
				priceText.ArabicFix();	
			}

			if(shopItem.isSubcription == true)
			{
				string month = RebornLocalization.Get ("_MONTH").ArabicFix();
				// A subscription price becomes "{price} / {localized month}".
				priceText.text = string.Format("{0} / {1}", priceText.text, month);	
			}

			if(nameText != null)
			{
				nameText.text = RebornLocalization.Get(shopItem.inGameItemName);
				nameText.ArabicFix();
			}

			if(rewardText != null && shopItem.isSubcription == false)
			{
				// The reward text is "+ N", where N is the coin quantity the ShopManager maps to
				// the item name.
				rewardText.text = string.Format("+ {0}", ShopManager.Instance.GetQuantityByID(shopItem.inGameItemName).ToString());
			}

			if(offerSp != null)
			{
				// The badge is hidden first and shown again only for offers.
				offerSp.gameObject.SetActive(false);
				if(shopItem.isOffer)
				{
					offerSp.gameObject.SetActive(true);	
				}
			}
		}
	}																
}
