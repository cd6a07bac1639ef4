using UnityEngine;

/// <summary>
/// A button to the current starter pack or special offer, shown only while there is one; it opens
/// the offer in the shop.
/// </summary>
public class GameOffersButton : MonoBehaviour
{
    public bool isStarterPack;
    public string titleKey;
    public RebornButton button;

    private GameOffer offer;

    private void Awake()
    {
        this.button.OnClickEvent += this.OnButtonTouch;
    }

    public void Initialize()
    {
        ShopOffersManager offers = ShopOffersManager.Instance;
        this.offer = null;
        if (offers != null)
        {
            if (this.isStarterPack)
            {
                this.offer = offers.ThereIsAStarterPack() ? offers.GetStarterPack() : null;
            }
            else
            {
                this.offer = offers.ThereIsASpecialOffer() ? offers.GetSpecialOffer() : null;
            }
        }
        this.gameObject.SetActive(this.offer != null);
    }

    private void OnButtonTouch(GameObject _source)
    {
        EventTracker.Instance.UIInteraction("Button", this.isStarterPack ? "StarterPack" : "SpecialOffer", "Offer");
        GladiatorShopWindows.Instance.OpenOffersWindowFromOutside(this.name, this.offer, this.titleKey);
    }
}
