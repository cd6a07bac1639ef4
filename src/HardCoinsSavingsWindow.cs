using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The hard-coin savings box: shows what has been saved and sells it through the store; a
/// successful purchase hands the savings over as a gift chest.
/// </summary>
public class HardCoinsSavingsWindow : FENLAREXWindow
{
    public Text savingsText;
    public RebornButton buyButton;
    public string productId;
    public string productInGameName;

    protected override void OnEnable()
    {
        base.OnEnable();
        this.buyButton.OnClickEvent += this.OnBuyClicked;
        ShopManager.Instance.OnGHPurchaseSuccesfull += this.OnPurchase;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        this.buyButton.OnClickEvent -= this.OnBuyClicked;
        if (ShopManager.Instance != null)
        {
            ShopManager.Instance.OnGHPurchaseSuccesfull -= this.OnPurchase;
        }
    }

    public override void Open()
    {
        this.savingsText.text = HardCoinsSavingsController.Instance.GetSavings().ToString();
        base.Open();
    }

    private void OnBuyClicked(GameObject _source)
    {
        ShopManager.Instance.BuyProduct(this.productId, this.productInGameName);
    }

    private void OnPurchase(NorrizaShopItem _item, bool _isValid, string _receipt, string _signature, string _transactionId)
    {
        if (!_isValid || _item == null || _item.inGameItemName != this.productInGameName)
        {
            return;
        }
        RewardsRegistry savings = HardCoinsSavingsController.Instance.GetSavingsRegistry(true);
        HardCoinsSavingsController.Instance.ConsumeTheHardCoinsSavings();
        this.Close(false);
        // Outside the city the chest waits in the save until the city shows pending rewards.
        if (CityHud.Instance != null)
        {
            CityHud.Instance.OpenPendingGiftsRewardsWindow(savings);
        }
        else
        {
            GameFSM.gameData.StorePendingReward(savings);
        }
    }
}
