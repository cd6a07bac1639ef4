using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

#if UNITY_STORE
public class GameOfferWindowContentWithScroll : MonoBehaviour
{
    [SerializeField] Transform contentScrollParent;
    [SerializeField] Sprite[] contentStatuesSprites;
    [SerializeField] Text contentGemsValue;
    [SerializeField] ShopOfferRewardsModule equipableReward;
    [SerializeField] ShopOfferRewardsModule statueReward;
    [SerializeField] ShopOfferRewardsModule forgeStoneReward;
    [SerializeField] ShopOfferRewardsModule consumableReward;
    [SerializeField] ShopOfferRewardsModule boosterReward;

    List<GameObject> garbage = new List<GameObject>();
    
    public void Initialize(ChestReward.ChestRewardInfo _content, List<ChestReward.ItemOrLootTable> _exceptions)
    {
        for(int i = 0; i < _content.guaranteeEquipable.Count; i++)
        {
            if (_exceptions.Contains(_content.guaranteeEquipable[i]))
                continue;

            ShopOfferRewardsModule _goElm = Instantiate(equipableReward);
            _goElm.Initialize(_content.guaranteeEquipable[i].quantityOrRolls,
                _content.guaranteeEquipable[i].rarity,
                string.Empty);
            _goElm.transform.SetParent(contentScrollParent);
            _goElm.transform.localScale = Vector3.one;

            garbage.Add(_goElm.gameObject);
        }

        if(contentGemsValue != null)
           contentGemsValue.text = _content.hardCoinsContent.ToString();

        for(int i =0; i< _content.guaranteeStatues.Count; i++)
        {
            if (_exceptions.Contains(_content.guaranteeStatues[i]))
                continue;

            ShopOfferRewardsModule _goElm = Instantiate(statueReward);
            _goElm.Initialize(_content.guaranteeStatues[i].quantityOrRolls,
               _content.guaranteeStatues[i].rarity,
                string.Empty);
            _goElm.rewardImage.sprite = contentStatuesSprites[(int)_content.guaranteeStatues[i].rarity - 1];
            _goElm.transform.SetParent(contentScrollParent);
            _goElm.transform.localScale = Vector3.one;

            garbage.Add(_goElm.gameObject);
        }

        if(_content.guaranteeForgeStone.Count > 0 && !_exceptions.Contains(_content.guaranteeForgeStone[0]))
        {
            ShopOfferRewardsModule _goElm = Instantiate(forgeStoneReward);
            _goElm.numberOfItems.text = _content.guaranteeForgeStone[0].quantityOrRolls.ToString();
            _goElm.transform.SetParent(contentScrollParent);
            _goElm.transform.localScale = Vector3.one;

            garbage.Add(_goElm.gameObject);
        }

        int _numOfConsumablesAdded = 0;
        for (int i = 0; i < _content.guaranteeConsumables.Count; i++)
        {
            if (_exceptions.Contains(_content.guaranteeConsumables[i]))
                continue;

            _numOfConsumablesAdded += _content.guaranteeConsumables[i].quantityOrRolls;
        }
        if (_numOfConsumablesAdded > 0)
        {
            ShopOfferRewardsModule _goElm = Instantiate(consumableReward);
            _goElm.transform.SetParent(contentScrollParent);
            _goElm.transform.localScale = Vector3.one;
            _goElm.numberOfItems.text = string.Format("x{0}", _numOfConsumablesAdded.ToString());
            garbage.Add(_goElm.gameObject);
        }

        int _numOfBoostersAdded = 0;
        for (int i = 0; i < _content.guaranteeBoosters.Count; i++)
        {
            if (_exceptions.Contains(_content.guaranteeBoosters[i]))
                continue;
            _numOfBoostersAdded += _content.guaranteeBoosters[i].quantityOrRolls;
        }
        if (_numOfBoostersAdded > 0)
        {
            ShopOfferRewardsModule _goElm = Instantiate(boosterReward);
            _goElm.transform.SetParent(contentScrollParent);
            _goElm.transform.localScale = Vector3.one;
            _goElm.numberOfItems.text = string.Format("x{0}", _numOfBoostersAdded.ToString());
            garbage.Add(_goElm.gameObject);
        }

    }

    public void Close()
    {
        for(int i =0; i<garbage.Count; i++)
        {
            DestroyImmediate(garbage[i]);
        }

        garbage.Clear();
    }
}
#endif
