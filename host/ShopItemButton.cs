// The host's part of the shop window's item buttons (GladiatorShopWindows.shopItemsBtn): the listener the button prefab's
// inspector binds from its buy button to NorrizaShopItemButton.Buy (the engine stand-in models no inspector listeners).
using UnityEngine;

namespace Host
{
    public class ShopItemButton : NorrizaShopItemButton
    {
        protected override void OnEnable()
        {
            base.OnEnable();
            // Removed first so the handler is added once however often the shop opens.
            this.buyButton.OnClickEvent -= this.HandleBuyClicked;
            this.buyButton.OnClickEvent += this.HandleBuyClicked;
        }

        private void HandleBuyClicked(GameObject _source)
        {
            this.Buy();
        }
    }
}
