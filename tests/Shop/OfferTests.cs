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
            offer.properties = new GameOfferProperties { id = "offer_test", inApp1Id = "offer_pack_1", consumeId = "campaign_1", expireDate = System.DateTime.UtcNow.AddDays(2) };
            offer.content = new GameOfferContent();
            offer.content.windowLayout = _layout;
            offer.content.offer1.hardCoinsContent = 800;
            offer.content.offer1.guaranteeStatues.Add(new ChestReward.ItemOrLootTable { itemOrPath = "Statues/Fighter_Statue_Gold", quantityOrRolls = 1 });
            offer.content.offer1.ramdomContent.Add(new ChestReward.ItemOrLootTable { itemOrPath = "LootTables/InitialTable/StartTable", quantityOrRolls = 1 });
            return offer;
        }

        [Fact]
        public void SHOP3_SpecialOfferOpensItsWindowAndAnUnpaidPurchaseLeavesItOffered()
        {
            FENLAREXShopManager shop = this.BootStore();
            LoadArena();
            List<string> failures = new List<string>();
            shop.OnGHPurchaseFailed += (_product, _log) => failures.Add(_product.definition.id);
            int coins = HardCoins();
            GameOffer offer = Offer(GameOfferContent.GameOffersWindowLayout.ITEMSSCROOL, false);

            GladiatorShopWindows.Instance.OpenOffersWindowFromOutside("Test", offer, "SPECIAL_OFFER_TITLE");
            GameOfferWindowItemsScrollLayout layout = GladiatorShopWindows.Instance.offerWindow.specialOffer;
            Assert.True(layout.gameObject.activeSelf);
            Assert.Equal("offer_pack_1", layout.GetComponentInChildren<GladiatorHeroesShopItemButton>(true).shopItem.premiumAndroidProductId);

            Click(layout.GetComponentInChildren<GladiatorHeroesShopItemButton>(true).buyButton);

            Assert.Equal("offer_test", ShopOffersManager.Instance.GetBoughtOfferId());
            Assert.Equal(new[] { "offer_pack_1" }, failures);
            Assert.DoesNotContain("campaign_1", GameFSM.gameData.specialOffersCampaingsIdConsumed);
            Assert.Equal(coins, HardCoins());
        }
    }
}
