using UnityEngine;

#if UNITY_STORE
public class GameOfferWindow : MonoBehaviour
{
    public GameOfferWindowStatueLayout statueLayout;
    public GameOfferWindowItemsScrollLayout specialOffer;
    public GameOfferWindowThreeOffersLayout threeOffersLayout;

    //manage the event itself
    public delegate void OnClose();
    public event OnClose OnCloseWindow;

    public void Open(GameOffer _offer, string _titleKey, bool _openFromStore = false)
    {
        statueLayout.OnCloseWindow += OnCloseOtherWindow;
        specialOffer.OnCloseWindow += OnCloseOtherWindow;
        threeOffersLayout.OnCloseWindow += OnCloseOtherWindow;

        if(_offer.content.windowLayout == GameOfferContent.GameOffersWindowLayout.ITEMSSCROOL ||
            _offer.content.windowLayout == GameOfferContent.GameOffersWindowLayout.ITEMSSCROLLWITHBOOSTER)
        {
            specialOffer.Open(_offer, _titleKey, _openFromStore);
        }
        else if(_offer.content.windowLayout == GameOfferContent.GameOffersWindowLayout.THREEOFFERS)
        {
            threeOffersLayout.Open(_offer, _titleKey, _openFromStore);
        }
        else
        {
            statueLayout.Open(_offer, _titleKey, _openFromStore);
        }

    }

    void OnCloseOtherWindow()
    {
        if (OnCloseWindow != null)
            OnCloseWindow();
    }

    public void Close()
    {
        //deregister event
        statueLayout.OnCloseWindow -= OnCloseOtherWindow;
        specialOffer.OnCloseWindow -= OnCloseOtherWindow;
        threeOffersLayout.OnCloseWindow -= OnCloseOtherWindow;

        specialOffer.Close(true);
        threeOffersLayout.Close(true);
        statueLayout.Close(true);

        //invoke event
        if (OnCloseWindow != null)
            OnCloseWindow();
    }
}
#endif
