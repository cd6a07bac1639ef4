/*
 * Runs the shop window as a singleton that persists across scene loads. Opening it chooses a
 * blurred or a black backdrop, takes over the tooltip canvas, and refreshes the special-offer
 * columns and every item button. Closing it restores the tooltip canvas, raises the close event,
 * and tears down the backdrop and any sub-windows. The window also hosts the subscription
 * confirmation dialog and the offer window that item buttons and offer columns open. Close
 * restores the canvas saved by Open, so each Close is meant to follow an Open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GladiatorShopWindows : MonoBehaviour
{
	public delegate void ShopClosedHandler();

	public delegate void ShopOpenHandler(string _context, bool _auto);

	private const string CONFIRM_SUBSCRIPTION_TITLE_KEY = "CONFIRM_SUBSCRIPTION_TITLE";

	private const string CONFIRM_SUBSCRIPTION_BODY_ITUNES_KEY = "CONFIRM_SUBSCRIPTION_BODY_ITUNES";

	private const string CONFIRM_SUBSCRIPTION_BODY_GOOGLE_KEY = "CONFIRM_SUBSCRIPTION_BODY_GOOGLE";

	private const string SUBSCRIBE_KEY = "_SUBSCRIBE";

	private const string CANCEL_KEY = "_CANCEL";

	private const string WARNING_WINDOW_TITLE = "WARNING_WINDOW_TITLE";

	private const string WARNING_WINDOW_BODY = "WARNING_WINDOW_BODY";

	public YesNoWindow subscriptionInfoWindow;

	public GameOfferWindow offerWindow;

	public YesNoWindow offerBoughtWarning;

	/// <summary>
	/// Cleared in OnDestroy so that Instance searches the scene again.
	/// </summary>
	private static GladiatorShopWindows instance;

	public List<NorrizaShopItemButton> shopItemsBtn;

	public Transform shopGrp;

	public RebornButton closeBtn;

	public RebornButton backgroundButton;

	public GameObject shopCamera;

	public bool autoClose;

	public RebornButton restoreButton;

	public GameOfferInsideShopColumn starterPackColumn;

	public GameOfferInsideShopColumn specialOfferColumn;

	/// <summary>
	/// Tooltip canvas saved in Open and put back in Close.
	/// </summary>
	private Canvas tooltipManagerTempCanvas;

	public RenderTextureBackground background;

	public GameObject backgroundBlack;

	private Texture reclycling;

	public static GladiatorShopWindows Instance
	{
		get
		{
			// FindObjectOfType skips inactive objects, so after Init hides the window, only the
			// field assigned in Init keeps Instance resolvable.
			if (instance == null)
			{
				instance = (UnityEngine.Object.FindObjectOfType(typeof(GladiatorShopWindows)) as GladiatorShopWindows);
			}
			return instance;
		}
		private set
		{
			instance = value;
		}
	}

	public string ContextWhereOpened
	{
		get;
		private set;
	}

	public event ShopClosedHandler OnShopCloseEvent;

	public event ShopOpenHandler OnShopOpen;

	/// <summary>
	/// Only the first caller becomes the instance. The window then hides itself and its item grid
	/// until Open is called.
	/// </summary>
	public void Init()
	{
		if (instance == null)
		{
			Instance = this;
		}
		UnityEngine.Object.DontDestroyOnLoad(this);
		base.gameObject.SetActive(false);
		if (shopGrp != null)
		{
			shopGrp.gameObject.SetActive(false);
		}
	}

	private void OnEnable()
	{
		// The background must carry a RebornButton; every one of these hooks closes the shop.
		background.GetComponent<RebornButton>().OnClickEvent += Close;
		backgroundButton.OnClickEvent += Close;
		closeBtn.OnClickEvent += Close;
	}

	private void OnDisable()
	{
		background.GetComponent<RebornButton>().OnClickEvent -= Close;
		backgroundButton.OnClickEvent -= Close;
		closeBtn.OnClickEvent -= Close;
	}

	private void OnDestroy()
	{
		instance = null;
	}

	public virtual void Open(string _menuWhereOpened, bool _showItems = true)
	{
		base.gameObject.SetActive(true);
		// With no other windows open, the shop draws a blurred render-texture background;
		// otherwise it uses a plain black backdrop over the existing windows.
		if (FENLAREXWindow.GetOpenedWindows() == 0)
		{
			OpenWithBlurBackground();
		}
		else
		{
			background.gameObject.SetActive(false);
			backgroundBlack.gameObject.SetActive(true);
		}
		shopCamera.gameObject.SetActive(true);
		tooltipManagerTempCanvas = ToolTipManager.Instance.canvas;
		// The current tooltip canvas is saved before it is replaced, so Close can hand it back.
		ToolTipManager.Instance.canvas = GetComponent<Canvas>();
		ContextWhereOpened = _menuWhereOpened;
		EventTracker.Instance.ShopEntered(_menuWhereOpened);
		// The special columns are re-evaluated on every open, and every item button is
		// re-initialized. Passing false for _showItems leaves the item grid hidden.
		InitializeSpecialsColumns();
		if (shopGrp != null && _showItems)
		{
			shopGrp.gameObject.SetActive(true);
		}
		foreach (NorrizaShopItemButton item in shopItemsBtn)
		{
			item.Init();
		}
		if (this.OnShopOpen != null)
		{
			// Listeners always receive true for the auto flag from this path.
			this.OnShopOpen(_menuWhereOpened, _auto: true);
		}
	}

	public virtual void Close(GameObject _target = null)
	{
		shopCamera.gameObject.SetActive(false);
		ToolTipManager.Instance.canvas = tooltipManagerTempCanvas;
		shopGrp.gameObject.SetActive(false);
		if (this.OnShopCloseEvent != null)
		{
			this.OnShopCloseEvent();
		}
		// The subscription dialog and the offer window are shut as well, so no sub-window stays up
		// after the shop closes.
		subscriptionInfoWindow.Close(false);
		CloseBlurbakcground();
		offerWindow.gameObject.SetActive(false);
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// The store's localized price is inserted into the localized body text. The button labels are
	/// re-keyed on every call because the YesNoWindow is shared. The item is bought only if the
	/// player confirms.
	/// </summary>
	public void OpenSubscriptionInfoWindow(NorrizaShopItem _item)
	{
		string titleText = "CONFIRM_SUBSCRIPTION_TITLE";
		string productId = _item.GetProductId(ShopManager.Instance.GetStorePlatform());
		UnityEngine.Purchasing.Product shopInfoProductById = ShopManager.Instance.GetShopInfoProductById(productId);
		string msg = RebornLocalization.Get("CONFIRM_SUBSCRIPTION_BODY_GOOGLE", shopInfoProductById.metadata.localizedPriceString);
		// The window is still closed (inactive) here, so its labels are looked up among inactive children.
		CustomLocalization yesLabel = subscriptionInfoWindow.yesButton.GetComponentInChildren<CustomLocalization>(true);
		yesLabel.SetKey("_SUBSCRIBE");
		CustomLocalization noLabel = subscriptionInfoWindow.noButton.GetComponentInChildren<CustomLocalization>(true);
		noLabel.SetKey("_CANCEL");
		subscriptionInfoWindow.Open(delegate(bool _subscribe)
		{
			if (_subscribe)
			{
				_item.Buy();
			}
		}, titleText, msg);
	}

	/// <summary>
	/// Used from inside an open shop: it hides the item grid and opens the offer window with the
	/// from-store flag set to true.
	/// </summary>
	public void OpenOffersWindow(string _menuWhereOpened, GameOffer _offer, string _titleKey)
	{
		shopGrp.gameObject.SetActive(false);
		offerWindow.gameObject.SetActive(true);
		offerWindow.Open(_offer, _titleKey, _openFromStore: true);
	}

	/// <summary>
	/// Used from outside the shop: it opens the whole shop first, then replaces the grid with the
	/// offer window and passes false for the from-store flag.
	/// </summary>
	public void OpenOffersWindowFromOutside(string _menuWhereOpened, GameOffer _offer, string _titleKey)
	{
		Open(_menuWhereOpened);
		shopGrp.gameObject.SetActive(false);
		offerWindow.gameObject.SetActive(true);
		offerWindow.Open(_offer, _titleKey, _openFromStore: false);
	}

	/// <summary>
	/// Reruns the column checks so a now-consumed offer can disappear, then shows the item grid
	/// again.
	/// </summary>
	public void CloseOfferWindow()
	{
		InitializeSpecialsColumns();
		shopGrp.gameObject.SetActive(true);
	}

	public void OpenWarningMessageWindow()
	{
	}

	private void OnWarningWindowClose(bool _bool)
	{
		Instance.Close();
	}

	private void OpenWithBlurBackground()
	{
		backgroundBlack.gameObject.SetActive(false);
		background.gameObject.SetActive(true);
		// The game camera is switched off while the blurred background is shown, and
		// CloseBlurbakcground switches it back on.
		CameraBehaviour instance = CameraBehaviour.Instance;
		if (instance != null)
		{
			instance.ToggleCamera(on: false);
		}
		reclycling = background.imageRT.texture;
		background.WindowOpened(null);
	}

	private void CloseBlurbakcground()
	{
		background.DisableRenderTexture();
		CameraBehaviour instance = CameraBehaviour.Instance;
		if (instance != null)
		{
			instance.ToggleCamera(on: true);
		}
	}

	private void InitializeSpecialsColumns()
	{
		// The starter column shows when a pack exists and either multiple purchases are allowed or
		// it is not yet consumed. For example, a consumed pack without multiple purchases is
		// hidden.
		if (ShopOffersManager.Instance.ThereIsAStarterPack())
		{
			GameOffer starterPack = ShopOffersManager.Instance.GetStarterPack();
			if (starterPack.properties.allowMultiplePurchases || !GameFSM.gameData.isStarterPackConsumed)
			{
				starterPackColumn.gameObject.SetActive(true);
				starterPackColumn.Initialize(ShopOffersManager.Instance.GetStarterPack());
			}
			else
			{
				starterPackColumn.gameObject.SetActive(false);
			}
		}
		else
		{
			starterPackColumn.gameObject.SetActive(false);
		}
		if (ShopOffersManager.Instance.ThereIsASpecialOffer())
		{
			GameOffer specialOffer = ShopOffersManager.Instance.GetSpecialOffer();
			// Special offers count as consumed when their consumeId appears in the saved list of
			// consumed campaigns; allowMultiplePurchases keeps the column visible even after that.
			bool alreadyConsumed = GameFSM.gameData.specialOffersCampaingsIdConsumed.Contains(specialOffer.properties.consumeId);
			if (!alreadyConsumed || specialOffer.properties.allowMultiplePurchases)
			{
				specialOfferColumn.gameObject.SetActive(true);
				specialOfferColumn.Initialize(specialOffer);
			}
			else
			{
				specialOfferColumn.gameObject.SetActive(false);
			}
		}
		else
		{
			specialOfferColumn.gameObject.SetActive(false);
		}
	}
}
