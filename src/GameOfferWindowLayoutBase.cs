using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using Reborn.TaskManaging;

#if UNITY_STORE
public class GameOfferWindowLayoutBase : MonoBehaviour
{
    [SerializeField] ChestRewardGenerator rewardGenerator;

    [SerializeField] Text titleText;
    [SerializeField] Text timerText;
    [SerializeField] GameObject timer;
    [SerializeField] GladiatorHeroesShopItemButton buyButton;
    [SerializeField] RebornButton closeButton;

    protected RewardsRegistry reward = new RewardsRegistry();
    protected ChestReward.ChestRewardInfo offerContent = new ChestReward.ChestRewardInfo();
    protected List<ChestReward.ItemOrLootTable> itemsShown = new List<ChestReward.ItemOrLootTable>();

    bool openFromStore;
    protected GameOffer currentOffer;

    //manage the event itself
    public delegate void OnClose();
    public event OnClose OnCloseWindow;

    protected virtual void OnEnable()
    {
        buyButton.buyButton.OnClickEvent += OnClickBuyButton;
        closeButton.OnClickEvent += OnCliCkCloseButton;
        buyButton.OnPurchaseSuccesfull += OnPurchaseSuccesfull;
    }

    protected virtual void OnDisable()
    {
        buyButton.buyButton.OnClickEvent -= OnClickBuyButton;
        closeButton.OnClickEvent -= OnCliCkCloseButton;
        buyButton.OnPurchaseSuccesfull -= OnPurchaseSuccesfull;
    }

    public virtual void Open(GameOffer _offer, string _titleKey, bool _openFromStore = false)
    {
        gameObject.SetActive(true);

        currentOffer = _offer;
        offerContent = new ChestReward.ChestRewardInfo();
        offerContent = currentOffer.content.offer1;

        //Always
        buyButton.shopItem = ShopManager.Instance.GetItemFromId(currentOffer.properties.inApp1Id);
        buyButton.Init();
        titleText.text = RebornLocalization.Get(_titleKey);
        RebornLocalizationExt.ArabicFix(titleText);
        openFromStore = _openFromStore;

        InvokeRepeating("SetTimer", 0.0f, 1.0f);

        reward = CreateReward();
        if (currentOffer.properties.showDuration)
        {

            timer.SetActive(true);
        }
        else
        {
            timer.SetActive(false);
        }
    }

    public virtual void Close(bool _withAnimation = true)
    {
        gameObject.SetActive(false);
        itemsShown.Clear();
        CancelInvoke("SetTimer");

        if (!openFromStore)
        {
            GladiatorShopWindows.Instance.Close();
        }
        else if (GladiatorShopWindows.Instance != null)
        {
            GladiatorShopWindows.Instance.CloseOfferWindow();
        }

        if (OnCloseWindow != null)
            OnCloseWindow();
    }

    public RewardsRegistry CreateReward()
    {
        RewardsRegistry _reward = new RewardsRegistry();
        int _level = 0;
        if (GameFSM.gameData != null)
        {
            _level = GameFSM.gameData.GetFightersTweakedMetalevel();
        }
        else
        {
            _level = 50;
        }

        string _chestPath = "MerchantChest/Merchant_SpecialOffer_Chest_Prefab";
        RewardsRegistry _shopOffer = new RewardsRegistry();
        _shopOffer = rewardGenerator.GenerateReward(currentOffer.content.offer1, _level, _chestPath, _storeReward: false);
        _shopOffer.isAGift = true;

        _reward.isAGift = true;
        _reward.chestPath = _chestPath;
        _reward.Merge(_shopOffer);
        _reward.sendAnalitycs = true;
        _reward.analitycsId = currentOffer.properties.id;
        _reward.isPayment = true;

        return _reward;
    }

    protected int GetBetterStatueIndexAndAddedToProcessList()
    {
        int _equipedIndex = 0;
        int _equipedIndexTemp = 0;
        int _bestIndex = 0;
        for (int i = 0; i < offerContent.guaranteeStatues.Count; i++)
        {
            switch (offerContent.guaranteeStatues[i].itemOrPath)
            {
                case "Statues/Fighter_Statue_Equiped":
                    _equipedIndex = 6;
                    break;
                case "Statues/Fighter_Statue_Gold":
                    _equipedIndex = 5;
                    break;
                case "Statues/Fighter_Statue_Silver":
                    _equipedIndex = 4;
                    break;
                case "Statues/Fighter_Statue_Marble":
                    _equipedIndex = 3;
                    break;
                case "Statues/Fighter_Statue_Wood":
                    _equipedIndex = 2;
                    break;
            }

            if(_equipedIndex > _equipedIndexTemp)
            {
                _equipedIndexTemp = _equipedIndex;
                _bestIndex = i;
            }
        }

        //Adding this to the list for being processed
        if (!itemsShown.Contains(offerContent.guaranteeStatues[_bestIndex]))
        {
            itemsShown.Add(offerContent.guaranteeStatues[_bestIndex]);
        }

        return _bestIndex;
    }

    protected ChestReward.ItemOrLootTable GetBetterBoosterAndRemoveFromList(List<ChestReward.ItemOrLootTable> _boosters)
    {
        ChestReward.ItemOrLootTable _booster = new ChestReward.ItemOrLootTable();
        Rarity _rarity = Rarity.R1;
        Rarity _tempRarity = Rarity.R1;
        float _lootWeight = float.MaxValue;
        int _index = 0;

        //chequear si tienen el mismo rarity se selecciona la de baseLootWeight mas bajo
        for(int i = 0; i < _boosters.Count; i++)
        {
            ConsumableBoosterPrefab _prefab = FENLAREXConsumableItemManager.Instance.GetConsumablePrefab<ConsumableBoosterPrefab>(_boosters[i].itemOrPath);
            _rarity = _prefab.GetRarity();
            if (_rarity >= _tempRarity)
            {
                if (_prefab.GetComponent<AutoDynamicLootItem>().baseLootWeight < _lootWeight)
                {
                    _tempRarity = _rarity;
                    _index = i;
                    _lootWeight = _prefab.GetComponent<AutoDynamicLootItem>().baseLootWeight;
                }
            }
        }

        //Returns the winner booster
        _booster = _boosters[_index];

        itemsShown.Add(_booster);

        return _booster;
    }

    void SetTimer()
    {
        System.DateTime CurrentTime = TimeManager.Instance.GetServerTime();
        System.TimeSpan RemainingTime = currentOffer.properties.expireDate - CurrentTime;
        if (RemainingTime.TotalSeconds > 0)
        {
            timerText.text = Reborn.TaskManaging.Task<ResourceTypes>.GetSpecialFormatedTime((float)RemainingTime.TotalSeconds);
        }
        else
        {
            Close(true);
        }
    }

    void OnCliCkCloseButton(GameObject _source)
    {
        Close(true);
    }

    void OnClickBuyButton(GameObject _source)
    {
        //Who was bought
        ShopOffersManager.Instance.SetBoughtOfferId(currentOffer.properties.id);

        //Store the reward 
        ShopOffersManager.Instance.SetBoughtOfferContent(currentOffer.content.offer1);

        //Which offer will be removed
        ShopOffersManager.Instance.SetConsumeOfferId(currentOffer.properties.consumeId);

        //Contest the tracking
        EventTracker.Instance.TryingToBuyInApp(currentOffer.properties.id);
    }

    void OnPurchaseSuccesfull()
    {
        GameFSM.GameStates _currentState = GameFSM.Instance.ActualGameState();

        //Flag offer as used
        if (currentOffer.isStarterPack)
        {
            GameFSM.gameData.isStarterPackConsumed = true;
        }
        else
        {
            GameFSM.gameData.AddOfferToConsumedOffer(currentOffer.properties.consumeId);
        }

        Close();

        if (_currentState == GameFSM.GameStates.City)
        {
            if(FENLAREXWindow.GetOpenedWindows() > 0 && FENLAREXWindow.GetCurrentOpenedWindow().GetComponent<GladiatorPresentationWindow>() != null)
            {
                AddHardCoinsAndStoreTheReward();
            }
            else
            {
                GladiatorShopWindows.Instance.Close();
                CityHud.Instance.OpenPendingRewardsWindow(reward);
            }
        }
        else if (_currentState == GameFSM.GameStates.WorldMap)
        {
            GladiatorShopWindows.Instance.Close();
            MapHud.Instance.worldMapRewardsWindow.Open(reward);
        }
        else
        {
            AddHardCoinsAndStoreTheReward();
        }
    }

    void OnPurchaseEditorSuccesfull(NorrizaShopItem _item)
    {
        GameFSM.GameStates _currentState = GameFSM.Instance.ActualGameState();

        //Flag offer as used
        if (currentOffer.isStarterPack)
        {
            GameFSM.gameData.isStarterPackConsumed = true;
        }
        else
        {
            GameFSM.gameData.AddOfferToConsumedOffer(currentOffer.properties.consumeId);
        }

        Close();

        if (_currentState == GameFSM.GameStates.City)
        {
            if (FENLAREXWindow.GetOpenedWindows() > 0 && FENLAREXWindow.GetCurrentOpenedWindow().GetComponent<GladiatorPresentationWindow>() != null)
            {
                AddHardCoinsAndStoreTheReward();
            }
            else
            {
                GladiatorShopWindows.Instance.Close();
                CityHud.Instance.OpenPendingRewardsWindow(reward);
            }
        }
        else if (_currentState == GameFSM.GameStates.WorldMap)
        {
            GladiatorShopWindows.Instance.Close();
            MapHud.Instance.worldMapRewardsWindow.Open(reward);
        }
        else
        {
            AddHardCoinsAndStoreTheReward();
        }
    }

    void AddHardCoinsAndStoreTheReward()
    {
        int _hardCoins = reward.GetNumberOfHardCoinsAndRemoveFromReward();
        FENLAREXResourcesManager.Instance.TryAdd(ResourceTypes.HARD_COIN, _hardCoins);
        GameFSM.gameData.StorePendingReward(reward);
        GladiatorShopWindows.Instance.Close();
    }
}
#endif
