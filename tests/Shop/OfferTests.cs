/*
 * Checks offers and the starter pack through the shop. Offer builds a fixed local offer for the
 * window tests. ServeOffers answers as the offer campaign and the server's shopOffers collection,
 * so a boot after it downloads offers at the given decision points. Tests then either go to the
 * city and use its HUD buttons, or open an offer window directly and buy through the store, where
 * the purchase goes unpaid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>SHOP-3: an offer (or the starter pack) opens its window from its definition and is bought through the
    /// store; unpaid, it stays offered.</summary>
    public class OfferTests : ShopTestBase
    {
        private static GameOffer Offer(GameOfferContent.GameOffersWindowLayout _layout, bool _starterPack)
        {
            GameOffer offer = new GameOffer();
            offer.isStarterPack = _starterPack;
            // The offer expires two days from now; consumeId is the campaign it would be consumed
            // under.
            offer.properties = new GameOfferProperties { id = "offer_test", inApp1Id = "offer_pack_1", consumeId = "campaign_1", expireDate = System.DateTime.UtcNow.AddDays(2) };
            offer.content = new GameOfferContent();
            offer.content.windowLayout = _layout;
            offer.content.offer1.hardCoinsContent = 800;
            // A guaranteed statue and a random loot table come beside the 800 hard coins.
            offer.content.offer1.guaranteeStatues.Add(new ChestReward.ItemOrLootTable { itemOrPath = "Statues/Fighter_Statue_Gold", quantityOrRolls = 1 });
            offer.content.offer1.ramdomContent.Add(new ChestReward.ItemOrLootTable { itemOrPath = "LootTables/InitialTable/StartTable", quantityOrRolls = 1 });
            return offer;
        }

        /// <summary>The offer campaign (DeltaDNA) decides an offer at a decision point: its id, duration and product,
        /// and the campaign it is consumed under; its content is the server's "shopOffers" entry of that id.</summary>
        private void ServeOffers(params string[] _decisionPoints)
        {
            this.ServeOnline();
            // Decision points not listed get no engagement (null). Listed ones get an offer id and
            // a campaign name built from the point's name.
            DeltaDNA.DDNA.EngagementHandler = _engagement => Array.IndexOf(_decisionPoints, _engagement.DecisionPoint) < 0 ? null : new Dictionary<string, object>
            {
                { "parameters", new Dictionary<string, object> { { "offerInfoId", _engagement.DecisionPoint + "_offer" }, { "offerInfoDuration", "2d5h" }, { "offerInfoInApp1Id", "offer_pack_1" } } },
                { "eventParams", new Dictionary<string, object> { { "responseEngagementName", _engagement.DecisionPoint + "_campaign" } } },
            };
            // Every entry id gets the same body: a statue layout, 300 hard coins and a gold
            // statue.
            this.answers["GET_COLLECTION_ENTRY"] = _r => Json("{'scriptData': {'result': {'_id': {'$oid': '" + _r.GetString("entryId") + "'}, 'body': "
                + "{'windowLayout': 'STATUE', 'offer1': {'hardCoinsContent': 300, 'guaranteeStatues': [{'itemOrPath': 'Statues/Fighter_Statue_Gold', 'quantityOrRolls': 1}]}}}}}");
        }

        [Fact]
        public void DownloadedStarterPackShowsItsCityButtonWhichOpensItsWindow()
        {
            this.ServeOffers("StarterPack");
            this.BootStore();
            GoToCityScene();

            GameOffersButton button = CityHud.Instance.starterPackButton;
            Assert.True(button.gameObject.activeSelf);
            Assert.False(CityHud.Instance.specialOfferButton.gameObject.activeSelf);
            GameOffer pack = ShopOffersManager.Instance.GetStarterPack();
            // consumeId is taken from the campaign's responseEngagementName.
            Assert.Equal("StarterPack_campaign", pack.properties.consumeId);
            // The duration 2d5h is 53 hours; the time since download brings it down to between
            // 52.5 and 53.
            Assert.InRange((pack.properties.expireDate - TimeManager.Instance.GetServerTime()).TotalHours, 52.5, 53);

            Click(button.button);

            GameOfferWindowStatueLayout layout = GladiatorShopWindows.Instance.offerWindow.statueLayout;
            Assert.True(layout.gameObject.activeInHierarchy);
            // The window's buy button carries the campaign's in-app product.
            Assert.Equal("offer_pack_1", layout.GetComponentInChildren<GladiatorHeroesShopItemButton>(true).shopItem.premiumAndroidProductId);
        }

        [Fact]
        public void StarterPackWhoseContentTheServerLacksIsNotShown()
        {
            this.ServeOffers("StarterPack");
            // An empty result leaves the offer with no content.
            this.answers["GET_COLLECTION_ENTRY"] = _r => Json("{'scriptData': {'result': {}}}");
            this.BootStore();
            GoToCityScene();

            // The campaign's properties are kept even though the pack has no content to show.
            Assert.NotNull(GameFSM.gameData.GetStarterPackProperties());
            Assert.False(ShopOffersManager.Instance.ThereIsAStarterPack());
            Assert.False(CityHud.Instance.starterPackButton.gameObject.activeSelf);
        }

        [Fact]
        public void AttributionGiftBecomesAPendingGiftChestOnlyOnce()
        {
            // The Trophit decision point yields the attribution gift, whose content is the 300
            // hard coins from the collection answer.
            this.ServeOffers("Trophit");
            this.BootStore();

            RewardsRegistry gift = Assert.Single(GameFSM.gameData.pendingRewards, r => r.isAGift);
            Assert.Contains(gift.GetAllRewardsInOrder(), r => r.rewardType.name == "Hard Reward" && r.quantity == 300);
            Assert.True(GameFSM.gameData.isClaimedAttributionGift);

            // The next launch's download asks no more.
            ShopOffersManager.Instance.DownloadAtributtionGift(null);
            EngineLoop.Step(2);
            // There is still exactly one gift chest after the second download.
            Assert.Single(GameFSM.gameData.pendingRewards, r => r.isAGift);
        }

        [Fact]
        public void SpecialOfferOpensItsWindowAndAnUnpaidPurchaseLeavesItOffered()
        {
            FENLAREXShopManager shop = this.BootStore();
            LoadArena();
            List<string> failures = new List<string>();
            // Every failed purchase records its product id.
            shop.OnGHPurchaseFailed += (_product, _log) => failures.Add(_product.definition.id);
            int coins = HardCoins();
            GameOffer offer = Offer(GameOfferContent.GameOffersWindowLayout.ITEMSSCROOL, false);

            GladiatorShopWindows.Instance.OpenOffersWindowFromOutside("Test", offer, "SPECIAL_OFFER_TITLE");
            GameOfferWindowItemsScrollLayout layout = GladiatorShopWindows.Instance.offerWindow.specialOffer;
            Assert.True(layout.gameObject.activeSelf);
            Assert.Equal("offer_pack_1", layout.GetComponentInChildren<GladiatorHeroesShopItemButton>(true).shopItem.premiumAndroidProductId);

            Click(layout.GetComponentInChildren<GladiatorHeroesShopItemButton>(true).buyButton);

            // The offer is remembered as bought even though payment failed.
            Assert.Equal("offer_test", ShopOffersManager.Instance.GetBoughtOfferId());
            Assert.Equal(new[] { "offer_pack_1" }, failures);
            // Its campaign is not consumed, so the offer stays offered, and no coins are granted.
            Assert.DoesNotContain("campaign_1", GameFSM.gameData.specialOffersCampaingsIdConsumed);
            Assert.Equal(coins, HardCoins());
        }

        [Fact]
        public void SpecialOfferWithoutStatueOrBoosterOpensItsWindow()
        {
            this.BootStore();
            LoadArena();
            GameOffer offer = Offer(GameOfferContent.GameOffersWindowLayout.ITEMSSCROOL, false);
            // With no guaranteed statue, the offer still has its coins and a loot table.
            offer.content.offer1.guaranteeStatues.Clear();

            GladiatorShopWindows.Instance.OpenOffersWindowFromOutside("Test", offer, "SPECIAL_OFFER_TITLE");

            GameOfferWindowItemsScrollLayout layout = GladiatorShopWindows.Instance.offerWindow.specialOffer;
            Assert.True(layout.gameObject.activeSelf);
            Assert.Equal("offer_pack_1", layout.GetComponentInChildren<GladiatorHeroesShopItemButton>(true).shopItem.premiumAndroidProductId);
        }
    }
}
