using System.Collections.Generic;
using UnityEngine;

#if UNITY_STORE
/// <summary>
/// One column of the three-offers window: its chest content and its own in-app product. Once the
/// store reports the product paid, the offer is marked consumed and its chest is shown (City or
/// World Map) or stored pending with its hard coins added.
/// </summary>
public class GameOfferThreeOfferColumn : MonoBehaviour
{
    private const string CHEST_PATH = "MerchantChest/Merchant_SpecialOffer_Chest_Prefab";

    [SerializeField] ChestRewardGenerator rewardGenerator;
    [SerializeField] GladiatorHeroesShopItemButton buyButton;
    [SerializeField] GameOfferWindowContentWithScroll content;

    ChestReward.ChestRewardInfo offerContent;
    string purchaseId;
    string consumeId;
    bool isStarterPack;

    void OnEnable()
    {
        buyButton.buyButton.OnClickEvent += OnClickBuyButton;
        buyButton.OnPurchaseSuccesfull += OnPurchaseSuccesfull;
    }

    void OnDisable()
    {
        buyButton.buyButton.OnClickEvent -= OnClickBuyButton;
        buyButton.OnPurchaseSuccesfull -= OnPurchaseSuccesfull;
    }

    public void Initialize(ChestReward.ChestRewardInfo _content, string _inAppId, string _purchaseId, string _consumeId, bool _isStarterPack)
    {
        offerContent = _content;
        purchaseId = _purchaseId;
        consumeId = _consumeId;
        isStarterPack = _isStarterPack;

        buyButton.shopItem = ShopManager.Instance.GetItemFromId(_inAppId);
        buyButton.Init();
        content.Initialize(_content, new List<ChestReward.ItemOrLootTable>());
    }

    public void Close()
    {
        content.Close();
    }

    void OnClickBuyButton(GameObject _source)
    {
        ShopOffersManager.Instance.SetBoughtOfferId(purchaseId);
        ShopOffersManager.Instance.SetBoughtOfferContent(offerContent);
        ShopOffersManager.Instance.SetConsumeOfferId(consumeId);
        EventTracker.Instance.TryingToBuyInApp(purchaseId);
    }

    void OnPurchaseSuccesfull()
    {
        GameFSM.GameStates _currentState = GameFSM.Instance.ActualGameState();

        if (isStarterPack)
            GameFSM.gameData.isStarterPackConsumed = true;
        else
            GameFSM.gameData.AddOfferToConsumedOffer(consumeId);

        RewardsRegistry _reward = CreateReward();
        if (_currentState == GameFSM.GameStates.City)
        {
            GladiatorShopWindows.Instance.Close();
            CityHud.Instance.OpenPendingRewardsWindow(_reward);
        }
        else if (_currentState == GameFSM.GameStates.WorldMap)
        {
            GladiatorShopWindows.Instance.Close();
            MapHud.Instance.worldMapRewardsWindow.Open(_reward);
        }
        else
        {
            int _hardCoins = _reward.GetNumberOfHardCoinsAndRemoveFromReward();
            FENLAREXResourcesManager.Instance.TryAdd(ResourceTypes.HARD_COIN, _hardCoins);
            GameFSM.gameData.StorePendingReward(_reward);
            GladiatorShopWindows.Instance.Close();
        }
    }

    RewardsRegistry CreateReward()
    {
        int _level = GameFSM.gameData.GetFightersTweakedMetalevel();
        RewardsRegistry _reward = rewardGenerator.GenerateReward(offerContent, _level, CHEST_PATH, false);
        _reward.isAGift = true;
        _reward.isPayment = true;
        _reward.sendAnalitycs = true;
        _reward.analitycsId = purchaseId;
        return _reward;
    }
}
#endif
