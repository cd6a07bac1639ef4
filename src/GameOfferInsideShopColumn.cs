using UnityEngine;
using UnityEngine.UI;

#if UNITY_STORE
/// <summary>
/// The column of the shop advertising an offer (starter pack or special offer), with its
/// countdown; a click opens the offer window inside the shop.
/// </summary>
public class GameOfferInsideShopColumn : MonoBehaviour
{
    [SerializeField] RebornButton openButton;
    [SerializeField] Text timerText;
    [SerializeField] GameObject timer;
    [SerializeField] string titleKey;

    GameOffer offer;

    void OnEnable()
    {
        openButton.OnClickEvent += OnClickOpenButton;
    }

    void OnDisable()
    {
        openButton.OnClickEvent -= OnClickOpenButton;
        CancelInvoke("SetTimer");
    }

    public void Initialize(GameOffer _offer)
    {
        offer = _offer;
        CancelInvoke("SetTimer");
        timer.SetActive(offer.properties.showDuration);
        if (offer.properties.showDuration)
            InvokeRepeating("SetTimer", 0f, 1f);
    }

    void SetTimer()
    {
        System.TimeSpan _remaining = offer.properties.expireDate - TimeManager.Instance.GetServerTime();
        if (_remaining.TotalSeconds > 0)
        {
            timerText.text = Reborn.TaskManaging.Task<ResourceTypes>.GetSpecialFormatedTime((float)_remaining.TotalSeconds);
        }
        else
        {
            CancelInvoke("SetTimer");
            gameObject.SetActive(false);
        }
    }

    void OnClickOpenButton(GameObject _source)
    {
        GladiatorShopWindows.Instance.OpenOffersWindow("Shop", offer, titleKey);
    }
}
#endif
