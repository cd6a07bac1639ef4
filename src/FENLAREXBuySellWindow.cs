using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Confirms a purchase or a sale of a price; the callback gets the answer and the hard coins spent.
/// </summary>
public class FENLAREXBuySellWindow : FENLAREXWindow
{
    public static FENLAREXBuySellWindow Instance { get; private set; }

    public Text titleText;
    public Text messageText;
    public FENLAREXResourceIconPair priceIcon;
    public RebornButton acceptButton;

    private Action<bool, int> callback;
    private FENLAREXResourcesCollection price;
    private string context;
    private bool isPurchase;

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
        this.acceptButton.OnClickEvent += this.HandleAccept;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void Open(string _title, string _message, string _context, FENLAREXResourcesCollection _price, Action<bool, int> _callback)
    {
        this.Open(_title, _message, _context, _price, _callback, false);
    }

    /// <summary>
    /// _isPurchase: the player pays _price (otherwise _price is what the player gets).
    /// </summary>
    public void Open(string _title, string _message, string _context, FENLAREXResourcesCollection _price, Action<bool, int> _callback, bool _isPurchase)
    {
        this.callback = _callback;
        this.price = _price;
        this.context = _context;
        this.isPurchase = _isPurchase;
        this.titleText.text = _title;
        this.titleText.ArabicFix();
        this.messageText.text = _message;
        this.messageText.ArabicFix();
        if (this.priceIcon != null && _price != null)
        {
            this.priceIcon.SetWithQuantityCheck(_price, FENLAREXResourcesManager.Instance.GetResourceIcon(_price.type).sprite);
        }
        base.Open();
    }

    public override void Close(bool _withAnimation = true)
    {
        bool wasOpened = this.IsOpened;
        base.Close(_withAnimation);
        if (wasOpened)
        {
            this.Answer(false, 0);
        }
    }

    /// <summary>
    /// A hard-coin price is charged here. For another resource, what the player lacks is bought
    /// with hard coins first (the caller then pays the price); the callback gets the hard coins
    /// spent. Short of hard coins, the shop opens and the answer is no.
    /// </summary>
    private void HandleAccept(GameObject _source)
    {
        int hardCoins = 0;
        if (this.isPurchase && this.price != null)
        {
            FENLAREXResourcesManager resources = FENLAREXResourcesManager.Instance;
            int missing = this.price.type == ResourceTypes.HARD_COIN ? this.price.quantity : this.price.quantity - resources.GetResource(this.price.type);
            if (missing > 0)
            {
                hardCoins = this.price.type == ResourceTypes.HARD_COIN ? missing :
                    resources.ConvertToHardCoin(this.price.type, missing);
                int rest = resources.TrySubstract(new FENLAREXResourcesCollection(ResourceTypes.HARD_COIN, hardCoins), this.acceptButton.transform).quantity;
                if (rest < 0)
                {
                    base.Close(false);
                    this.Answer(false, 0);
                    GladiatorShopWindows.Instance.Open(this.context, true);
                    return;
                }
                if (this.price.type != ResourceTypes.HARD_COIN)
                {
                    resources.TryAdd(this.price.type, missing, this.acceptButton.transform);
                }
            }
        }
        else if (this.price != null)
        {
            // A sale: the player gets the price here (CityManager.SellGladiator only redraws the bar).
            hardCoins = this.price.quantity;
            FENLAREXResourcesManager.Instance.TryAdd(this.price.type, this.price.quantity, this.acceptButton.transform);
        }
        base.Close(true);
        this.Answer(true, hardCoins);
    }

    private void Answer(bool _accepted, int _hardCoins)
    {
        Action<bool, int> answer = this.callback;
        this.callback = null;
        if (answer != null)
        {
            answer(_accepted, _hardCoins);
        }
    }
}
