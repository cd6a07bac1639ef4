using UnityEngine;

/// <summary>
/// An item button of the shop window's grid (GladiatorShopWindows.shopItemsBtn): a tap on its buy
/// button buys its item, or asks first for a subscription (NorrizaShopItemButton.Buy).
/// </summary>
public class GladiatorShopItemButton : NorrizaShopItemButton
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
