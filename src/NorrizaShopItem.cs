/*
 * Holds one purchasable product: its per-store product ids, its kind flags and the store metadata
 * properties. Ownership of a non-consumable is recorded as a PlayerPrefs key equal to its Google
 * product id. IsPurchased, SetAsBuyedIfNotConsumable and Buy all use that Google id whatever the
 * store, and Buy hands it to the ShopManager.
 */
using UnityEngine;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using UnityEngine.Purchasing;

public class NorrizaShopItem : MonoBehaviour
{
	public string premiumItunesProductId = "";
	public string premiumAndroidProductId = "";
	public string premiumAmazonProductId = "";
	public string premiumBazaarProductId = "";
	public bool consumable = true;
	public bool isSubcription;
	public string inGameItemName;
	public bool isOffer;
	public bool isHardCoinsPayment;
	public bool isOnlineOffer;

	public enum ShopItemStore
	{
		ITUNES,
		GOOGLE,
		AMAZON,
		BAZAAR
	}

	public string StoreTitle { get; private set; }

	public string StoreDescription { get; private set; }

	public string Price { get; private set; }

	public long CorrectAndroidPrice { get; private set; }

	public string Currency { get; private set; }

	public string CurrencyCode { get; private set; }
	
	public string FormattedPrice { get; private set; }

	public bool FirstTimeBuyed { get; set; }

	public int RewardQuantity { get; private set; }

	public delegate void OnStatusChangeHandler(bool _status);

	public event OnStatusChangeHandler OnStatusChangeEvent;
	
	private bool canBePurchased = true;

	private GladiatorShopWindows shop;

	private void OnEnable()
	{
	}

	private void OnDisable()
	{
	}

	public string GetProductId (ShopItemStore _store)
	{
		if (_store == ShopItemStore.ITUNES)
			return premiumItunesProductId;
		if (_store == ShopItemStore.GOOGLE)
			return premiumAndroidProductId;
		if (_store == ShopItemStore.AMAZON)
			return premiumAmazonProductId;
		if (_store == ShopItemStore.BAZAAR)
			return premiumBazaarProductId;

		// This is reached only for values outside the four defined stores.
		return null;
	}

	public bool IsPurchased ()
	{
		// Consumables, and subscriptions while the player is VIP, always report as not purchased.
		if (consumable || (isSubcription && GameFSM.gameData.GetImVIP(false)))
			return false;
		
		string productID = string.Empty;
		productID = GetProductId (ShopItemStore.GOOGLE);

		return PlayerPrefs.HasKey (productID);
	}

	public bool CanBePurchased ()
	{
		return(canBePurchased);
	}

	public void SetAsBuyedIfNotConsumable()
	{
		if (consumable || (isSubcription && GameFSM.gameData.GetImVIP(false)))
			return;

		string productID = string.Empty;
		productID = GetProductId (ShopItemStore.GOOGLE);

		// FirstTimeBuyed is set only when the key is first written, so repeated calls leave it
		// unchanged.
		if (!PlayerPrefs.HasKey (productID)) 
		{
			FirstTimeBuyed = true;
			PlayerPrefs.SetString (productID, productID);
			PlayerPrefs.Save ();
		} 
	}

	public void Buy ()
	{		
		string productId = string.Empty;

		productId = GetProductId (ShopItemStore.GOOGLE);
		
		// The view event is logged before the purchase request is sent.
		EventTracker.Instance.ProductViewed(this);
		ShopManager.Instance.BuyProduct(productId, inGameItemName);
	}
}
