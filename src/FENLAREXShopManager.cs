/*
 * Turns completed store purchases into in-game rewards and records them. For hard-coin packs,
 * DoInGamePurchaseActions gets the coin amount from the item name and logs it. It then closes the
 * shop window and, depending on the current game state, either adds the coins at once or wraps
 * them in a gift reward that the city or world-map rewards window shows. Every purchase path ends
 * in SaveAndRegisterPurchase, which registers the item, forwards any verification message and
 * starts a save with upload. CreateReward builds the gift from the fighters' metalevel and stores
 * it as pending.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FENLAREXShopManager : ShopManager 
{
	private const string PURCHASE_THANKS_MESSAGE = "PURCHASE_THANKS_MESSAGE";

	public override void DoInGamePurchaseActions(NorrizaShopItem _item, string _verificationMsg)
	{
		// The state is read once, before the shop window closes, and that value picks the delivery
		// path below.
		GameFSM.GameStates state = GameFSM.Instance.ActualGameState();
		EventTracker.Instance.AddResource(ResourceTypes.HARD_COIN, GetQuantityByID(_item.inGameItemName),EventTracker.ResourcesEventsTypes.Purchase,_item.inGameItemName);
		
		GladiatorShopWindows.Instance.Close(null);

		if (state == GameFSM.GameStates.City)
		{
			// In the city, while a minigame is running or the gladiator presentation window is
			// open, the coins are added directly instead of opening a rewards window.
			if(CityManager.Instance.Fsm.GetCurrentState() == CityManager.Instance.minigameState || CityHud.Instance.gladiatorPresentationWindow.IsOpened)
			{
				EventTracker.Instance.InAppReceived(_item.inGameItemName);	
				FENLAREXResourcesManager.Instance.TryAdd (ResourceTypes.HARD_COIN, GetQuantityByID(_item.inGameItemName), null, false, true);
			}
			else
			{
				// Otherwise the coin amount is wrapped in a chest offer, so the city's
				// pending-gifts window can show it.
				ShopOffer offer = new ShopOffer();
				offer.chestReward.hardCoinsContent = GetQuantityByID(_item.inGameItemName);
				SaveInGamePurchase(offer, state, _item, true);
			}
		}
		else if(state == GameFSM.GameStates.WorldMap)
		{
			ShopOffer offer = new ShopOffer();
			offer.chestReward.hardCoinsContent = GetQuantityByID(_item.inGameItemName);
			SaveInGamePurchase(offer, state, _item, true);
		}
		else 
		{
			// In any state other than City or WorldMap, the coins are added straight to resources.
			EventTracker.Instance.InAppReceived(_item.inGameItemName);	
			FENLAREXResourcesManager.Instance.TryAdd (ResourceTypes.HARD_COIN, GetQuantityByID(_item.inGameItemName), null, false, true);
		}

		// Registration and saving run after all three delivery paths.
		SaveAndRegisterPurchase(_item, _verificationMsg);
	}

	public override void DoSpecialOfferPurchaseActions(NorrizaShopItem _item, string _verificationMsg)
	{
		SaveAndRegisterPurchase(_item, _verificationMsg);
	}

	public override void DoSuscriptionPurchaseActions(NorrizaShopItem _item, string _verificationMsg, System.DateTime _expirationDate, bool isRestored)
	{
		bool bdUpdateResult = false;
		if(isRestored == false)
		{
			bdUpdateResult = GameFSM.gameData.UpdateSubscriptionExpirationDate(_expirationDate);
		}
		else
		{
			bdUpdateResult = GameFSM.gameData.UpdateSubscriptionExpirationDate(_expirationDate);
		}

		// The purchase is registered and saved only when the expiration date update reports
		// success.
		if(bdUpdateResult)
		{
			SaveAndRegisterPurchase(_item, _verificationMsg);
		}
	}

	protected void SaveAndRegisterPurchase(NorrizaShopItem _item, string _verificationMsg)
	{
		// A null item does nothing, and no save is started.
		if(_item != null)
		{
			GameFSM.gameData.RegisterPurchase(_item.inGameItemName);
		
			// The verification message is forwarded only when it is non-empty.
			if (!string.IsNullOrEmpty(_verificationMsg))
			{
				EventTracker.Instance.purchaseVerification(_verificationMsg);
			}
			
			SaveGameManager.Instance.SaveGameSoftWithUpload("purchase_complete");
		}
	}

	public override int GetQuantityByID (string id)
	{
		int hcRew = 0;
		// An unknown id matches no case and returns 0, the same as vipSubscription.
		switch (id) {
		case "hardCoinPack0":
			hcRew = 500;
			break;
		case "hardCoinPack1":
			hcRew = 1200;
			break;
		case "hardCoinPack2":
			hcRew = 2500;
			break;
		case "hardCoinPack3":
			hcRew = 6500;
			break;
		case "hardCoinPack4":
			hcRew = 14000;
			break;
		case "vipSubscription":
			hcRew = 0;
			break;
		}

		return hcRew;
	}

	public void SaveInGamePurchase(ShopOffer _offer, GameFSM.GameStates _state, NorrizaShopItem _item = null, bool _sendAnalitycs = false)
	{
		if(_offer != null)
		{
			RewardsRegistry aRew = CreateReward(_offer.chestReward, "Gift_Chest");

			// When _sendAnalitycs is true, _item is dereferenced and must not be null.
			if(_sendAnalitycs)
			{
				aRew.sendAnalitycs = true;
				aRew.analitycsId = _item.inGameItemName;
			}
			
			if(_state == GameFSM.GameStates.City)
			{
				CityHud.Instance.OpenPendingGiftsRewardsWindow(aRew);
			}
			else if(_state == GameFSM.GameStates.WorldMap)
			{
				MapHud.Instance.worldMapRewardsWindow.Open(aRew);
			}
			else
			{
				// This is the fallback for states without a rewards window: coins are added
				// directly, and analytics are sent here because no window will do it.
				FENLAREXResourcesManager.Instance.TryAdd (ResourceTypes.HARD_COIN, _offer.chestReward.hardCoinsContent, null, false, true);
				if(_sendAnalitycs)
				{
					EventTracker.Instance.InAppReceived(_item.inGameItemName);	
				}
			}
		}
	}
	
	public RewardsRegistry CreateReward (ChestReward.ChestRewardInfo _chestReward, string _chestModelPath)
	{
		RewardsRegistry aRew = new RewardsRegistry ();
		
		int metalevel = GameFSM.gameData.GetFightersTweakedMetalevel();
		// The RewardsRegistry created above is replaced by the generated one.
		aRew = rewardGenerator.GenerateReward (_chestReward, metalevel, _chestModelPath, false, true);
		aRew.isAGift = true;
		aRew.isPayment = true;
		aRew.msg = RebornLocalization.Get(PURCHASE_THANKS_MESSAGE);
		
		// The reward is stored as pending before it is returned to the caller, which opens the
		// window that displays it.
		aRew.StoreInPendingRewards();

		return aRew;
	}
}
