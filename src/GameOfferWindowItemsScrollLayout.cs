using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

#if UNITY_STORE
public class GameOfferWindowItemsScrollLayout : GameOfferWindowLayoutBase
{
    [SerializeField] GameObject helmetImage;
    [SerializeField] GameObject plus;
    [SerializeField] Text hardCoinsQuantity;
    [SerializeField] GameOfferItemsCounter guaranteeItems;
    [SerializeField] GameOfferItemsScroll infinityScroll;
    [SerializeField] GameOfferWindowContentWithScroll content;
    [SerializeField] GameOfferWindowContentWithScroll contenWithGems;
    [SerializeField] GameOfferHighlightedStatueWindowBooster highlightedBooster;
    [SerializeField] GameOfferWindowHighlightedStatueCentralStatue highlightedStatue;
    [SerializeField] GameObject guaranteeContent;
    [SerializeField] GameObject scrollWithGems;
    [SerializeField] GameObject scrollWithoutGems;

    public List<GameObject> garbage = new List<GameObject>();

    public void Open(GameOffer _offer, string _titleKey, bool _openFromStore)
    {
        base.Open(_offer, _titleKey, _openFromStore);
        //Always
        guaranteeItems.Initialize(offerContent);
        infinityScroll.Initialize(offerContent);
        for(int i = 0; i < offerContent.guaranteeEquipable.Count; i++)
        {
            itemsShown.Add(offerContent.guaranteeEquipable[i]);
        }

        if(offerContent.guaranteeStatues.Count > 0)
        {
            highlightedBooster.gameObject.SetActive(false);
            guaranteeContent.SetActive(true);
            SetHighlightedStatue();
            hardCoinsQuantity.text = string.Format("+{0}", offerContent.hardCoinsContent.ToString());
            if (GetContentNumOfItems(offerContent, itemsShown) > 0)
            {
                content.gameObject.SetActive(true);
                plus.SetActive(true);
                contenWithGems.gameObject.SetActive(false);
                helmetImage.gameObject.SetActive(false);
                content.Initialize(offerContent, itemsShown);
            }
            else
            {
                helmetImage.gameObject.SetActive(true);
                plus.SetActive(false);
                content.gameObject.SetActive(false);
                contenWithGems.gameObject.SetActive(false);
            }

        }
        else
        {
            highlightedBooster.gameObject.SetActive(offerContent.guaranteeBoosters.Count > 0);
            guaranteeContent.SetActive(false);
            if (offerContent.guaranteeBoosters.Count > 0)
                SetHighlightedBooster();
            if (offerContent.hardCoinsContent > 0 || GetContentNumOfItems(offerContent, itemsShown)> 0)
            {
                contenWithGems.gameObject.SetActive(true);
                content.gameObject.SetActive(false);
                helmetImage.gameObject.SetActive(false);
                plus.SetActive(true);
                contenWithGems.Initialize(offerContent, itemsShown);
            }
            else
            {
                helmetImage.gameObject.SetActive(true);
                plus.SetActive(false);
                content.gameObject.SetActive(false);
                contenWithGems.gameObject.SetActive(false);
            }
        }
    }

    public override void Close(bool _withAnimation = true)
    {
        base.Close(true);

        for(int i =0; i < garbage.Count; i++)
        {
            DestroyImmediate(garbage[i]);
        }

        garbage.Clear();
        guaranteeItems.Close();
        content.Close();
        contenWithGems.Close();
        infinityScroll.Close();
    }

    void SetHighlightedStatue()
    {
        highlightedStatue.Initialize(currentOffer.content.offer1.guaranteeStatues[GetBetterStatueIndexAndAddedToProcessList()]);
    }

    void SetHighlightedBooster()
    {
        ChestReward.ChestRewardInfo _boosterCarrier = new ChestReward.ChestRewardInfo();
        _boosterCarrier.guaranteeBoosters.Add(GetBetterBoosterAndRemoveFromList(offerContent.guaranteeBoosters));
        highlightedBooster.Initialize(_boosterCarrier);
    }

    int GetContentNumOfItems(ChestReward.ChestRewardInfo _content, List<ChestReward.ItemOrLootTable> _exceptions)
    {
        int _addContent = 0;
        for (int i = 0; i < _content.guaranteeStatues.Count; i++)
        {
            if (_exceptions.Contains(_content.guaranteeStatues[i]))
                continue;

            _addContent++;
        }

        for (int i = 0; i < _content.guaranteeForgeStone.Count; i++)
        {
            if (_exceptions.Contains(_content.guaranteeForgeStone[i]))
                continue;

            _addContent++;
        }

        for (int i = 0; i < _content.guaranteeBoosters.Count; i++)
        {
            if (_exceptions.Contains(_content.guaranteeBoosters[i]))
                continue;

            _addContent++;
        }

        for (int i = 0; i < _content.guaranteeConsumables.Count; i++)
        {
            if (_exceptions.Contains(_content.guaranteeConsumables[i]))
                continue;

            _addContent++;
        }
        return _addContent;
    }
}
#endif
