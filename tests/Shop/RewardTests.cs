/*
 * Tests for chest rewards, loot-table weighting, hard-coin savings, paying in hard coins and
 * claiming gift or merchant chests. Each test first boots the store through BootStore. It then
 * drives the game through its managers, or by clicking its buttons and stepping the engine loop
 * between UI actions. Chest describes a chest, ChestRewardGenerator.GenerateReward turns it into a
 * RewardsRegistry, and Rolls reads the registry back as a roll count. TapUntilClaimed is shared
 * with the spin tests to open and claim a rewards window.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>SHOP-4 (savings), SHOP-5 (paying in hard coins), SHOP-6 (chest rewards from the loot tables) and
    /// SHOP-7 (opening and claiming a pending gift chest, revealing merchant prizes).</summary>
    public class RewardTests : ShopTestBase
    {
        private const string START_TABLE = "LootTables/InitialTable/StartTable";

        /// <summary>
        /// Builds a chest with a fixed hard-coin amount and a single random entry, which names a
        /// loot-table path and how many times to roll it.
        /// </summary>
        private static ChestReward.ChestRewardInfo Chest(int _hardCoins, string _table, int _rolls)
        {
            ChestReward.ChestRewardInfo info = new ChestReward.ChestRewardInfo();
            info.hardCoinsContent = _hardCoins;
            info.ramdomContent.Add(new ChestReward.ItemOrLootTable { itemOrPath = _table, quantityOrRolls = _rolls });
            return info;
        }

        /// <summary>How many loot-table rolls a registry holds (StartTable: 250 gold or 1 forge stone a roll).</summary>
        private static int Rolls(RewardsRegistry _registry)
        {
            // The hard-coin entry is left out. A gold entry counts one roll per 250 gold (integer
            // division), and a forge-stone entry counts one roll per stone; for example, 500 gold
            // plus 1 forge stone gives 2 + 1 = 3 rolls.
            return _registry.GetAllRewardsInOrder().Where(r => r.rewardType.name != "Hard Reward")
                .Sum(r => r.rewardType.name == "Gold Reward" ? r.quantity / 250 : r.quantity);
        }

        [Fact]
        public void ChestGetsItsHardCoinsAndItsRollsFromTheLootTableAndIsStoredPending()
        {
            this.BootStore();
            ChestRewardGenerator generator = Object.FindObjectOfType<ChestRewardGenerator>();
            // A fixed seed makes the loot-table draws repeat from run to run.
            Random.InitState(3);

            // With the chest path and the true flag, the registry is expected among the pending
            // rewards; the next test calls without them and expects the opposite.
            RewardsRegistry chest = generator.GenerateReward(Chest(100, START_TABLE, 3), 1, "Gift_Chest", true);

            RewardCollection coins = chest.GetAllRewardsInOrder().Single(r => r.rewardType.name == "Hard Reward");
            Assert.Equal(100, coins.quantity);
            Assert.Equal(Rarity.R5, coins.rarity);
            Assert.All(chest.GetAllRewardsInOrder(), r => Assert.Contains(r.rewardType.name, new[] { "Hard Reward", "Gold Reward", "Forgestone Reward" }));
            // Three rolls; equal rolls merge into one entry, and a chest holding fewer entries than it promises is
            // topped up once from the start table.
            Assert.InRange(Rolls(chest), 3, 4);
            Assert.Contains(chest, GameFSM.gameData.pendingRewards);
        }

        [Fact]
        public void ChestWhoseTableGivesNothingIsToppedUpFromTheStartTable()
        {
            this.BootStore();
            ChestRewardGenerator generator = Object.FindObjectOfType<ChestRewardGenerator>();

            // The path names no loot table, so none of the 2 rolls come from it; the test expects
            // all of them to be filled from the start table.
            RewardsRegistry chest = generator.GenerateReward(Chest(0, "LootTables/NoSuchTable", 2), 1);

            Assert.Equal(2, Rolls(chest));
            Assert.DoesNotContain(chest, GameFSM.gameData.pendingRewards);
        }

        [Fact]
        public void LootTableDrawsEntriesByWeight()
        {
            this.BootStore();
            Rewards.GenericLootTable<StaticLootItem> table = Resources.Load<StaticLootTable>(START_TABLE);
            Random.InitState(7);

            // The seeded 2000 draws should give gold between 1400 and 1600 times, that is, a 70%
            // to 80% share.
            int gold = Enumerable.Range(0, 2000).Count(i => table.RandomItem().ID == "Gold");

            Assert.InRange(gold / 2000f, 0.70f, 0.80f);
        }

        [Fact]
        public void SavingsFillOnceSwitchedOnAndPayOutAsAGiftOfHardCoins()
        {
            this.BootStore();
            HardCoinsSavingsController savings = HardCoinsSavingsController.Instance;
            // The extra 100 coins make each of the spends below affordable.
            FENLAREXResourcesManager.Instance.TryAdd(ResourceTypes.HARD_COIN, 100, null, true);
            int coins = HardCoins();

            // Savings are still switched off here, so this 20-coin spend must leave them at 0.
            FENLAREXResourcesManager.Instance.TrySubstract(new FENLAREXResourcesCollection(ResourceTypes.HARD_COIN, 20));
            Assert.Equal(0, savings.GetSavings());

            // Passing true switches savings on; from here on, spends feed them.
            savings.DataReceivedFromDelta(true);
            FENLAREXResourcesManager.Instance.TrySubstract(new FENLAREXResourcesCollection(ResourceTypes.HARD_COIN, 50));
            FENLAREXResourcesManager.Instance.TrySubstract(new FENLAREXResourcesCollection(ResourceTypes.HARD_COIN, 5));
            // The two spends after switching on, 55 coins in all, leave 6 coins in savings.
            Assert.Equal(6, savings.GetSavings());
            // A spend the player cannot afford is refused and feeds nothing.
            FENLAREXResourcesManager.Instance.TrySubstract(new FENLAREXResourcesCollection(ResourceTypes.HARD_COIN, HardCoins() + 100));
            Assert.Equal(6, savings.GetSavings());

            // The payout takes the form of a gift chest registry, which is claimed and then
            // emptied from savings.
            RewardsRegistry payout = savings.GetSavingsRegistry(true);
            Assert.Equal("Gift_Chest", payout.chestPath);
            payout.TryToClaimAllRewards("Savings");
            savings.ConsumeTheHardCoinsSavings();

            // 20 + 50 + 5 = 75 coins were spent and the 6 saved coins came back; the refused spend
            // changed nothing.
            Assert.Equal(coins - 75 + 6, HardCoins());
            Assert.Equal(0, savings.GetSavings());
        }

        private static FENLAREXBuyHardButton BuyHardButton(System.Action<bool> _callback, int _price)
        {
            // The button comes from the host's prefab, and one engine step runs before Initialize
            // sets its key, label, callback and price.
            FENLAREXBuyHardButton button = Object.Instantiate(Host.Scenes.Prefab("BuyHardButton", "FENLAREXBuyHardButton")).GetComponent<FENLAREXBuyHardButton>();
            EngineLoop.Step();
            button.Initialize("GET_MORE_KEYS", "Test", _callback, _price);
            return button;
        }

        [Fact]
        public void HardCoinPriceIsSpentWhenHeld()
        {
            this.BootStore();
            LoadArena();
            FENLAREXResourcesManager.Instance.TryAdd(ResourceTypes.HARD_COIN, 20, null, true);
            int coins = HardCoins();
            // The nullable flag tells a callback that never ran (null) apart from one that
            // reported false.
            bool? paid = null;
            FENLAREXBuyHardButton button = BuyHardButton(_paid => paid = _paid, 15);

            Click(button.buyHardButton);

            Assert.True(paid);
            Assert.Equal(coins - 15, HardCoins());
        }

        [Fact]
        public void PaymentIsRefusedWhenShortAndTheShopOpens()
        {
            this.BootStore();
            LoadArena();
            FENLAREXResourcesManager.Instance.TryAdd(ResourceTypes.HARD_COIN, 10, null, true);
            int coins = HardCoins();
            // The boot may leave a few coins of its own; this range keeps the total below the
            // price of 15, so the purchase must fail.
            Assert.InRange(coins, 10, 14);
            bool? paid = null;
            FENLAREXBuyHardButton button = BuyHardButton(_paid => paid = _paid, 15);

            Click(button.buyHardButton);

            // When the player is short, the callback is never called; instead the shop window
            // opens and the balance stays as it was.
            Assert.Null(paid);
            Assert.Equal(coins, HardCoins());
            Assert.True(GladiatorShopWindows.Instance.gameObject.activeSelf);
        }

        /// <summary>Taps the chest area until the rewards window offers its close button, then closes it (the claim).</summary>
        internal static void TapUntilClaimed(RebornButton _chestArea, ChestRewardsWindow _rewards)
        {
            // The loop stops once the close button is shown, or after 20 rounds of 45 steps each.
            // The chest area is tapped only while it is visible, so taps are skipped while the
            // window is animating.
            for (int tap = 0; tap < 20 && !_rewards.closeButton.gameObject.activeInHierarchy; tap++)
            {
                if (_chestArea.gameObject.activeInHierarchy)
                {
                    Click(_chestArea);
                }
                EngineLoop.Step(45);
            }
            // The close button is clicked even if the loop ran out; in that case the asserts that
            // follow fail.
            Click(_rewards.closeButton);
        }

        [Fact]
        public void PurchasedCoinsComeAsAPendingGiftChestOpenedAndClaimedInTheCity()
        {
            FENLAREXShopManager shop = this.BootStore();
            GoToCityScene();
            int coins = HardCoins();

            // The purchase does not add coins right away; it queues a single pending gift chest
            // and opens the pending rewards window.
            shop.DoInGamePurchaseActions(Item("hardCoinPack1"), "Passed");
            PendingRewardsWindow window = CityHud.Instance.pendingGiftRewardsWindow;
            Assert.True(window.IsOpened);
            Assert.Single(GameFSM.gameData.pendingRewards);
            Assert.Equal(coins, HardCoins());
            // These steps let the window settle before the chest area is tapped.
            EngineLoop.Step(10);

            TapUntilClaimed(window.areaToClickAndOpenChest, window.GetComponentInChildren<ChestRewardsWindow>(true));

            // Claiming the chest adds the pack's 1200 coins and empties the pending list, which
            // closes the window.
            Assert.Equal(coins + 1200, HardCoins());
            Assert.Empty(GameFSM.gameData.pendingRewards);
            Assert.False(window.IsOpened);
        }

        [Fact]
        public void MerchantPrizesAreRevealedOneByOneThenClaimed()
        {
            this.BootStore();
            GoToCityScene();
            // The chest is generated without the pending flag, so it is claimed only through the
            // merchant window.
            RewardsRegistry prizes = Object.FindObjectOfType<ChestRewardGenerator>().GenerateReward(Chest(50, START_TABLE, 2), 1);
            int coins = HardCoins();
            int gold = FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.GOLD);
            // The gold prize is summed before claiming, so the balance afterwards can be checked
            // against it.
            int goldPrize = prizes.GetAllRewardsInOrder().Where(r => r.rewardType.name == "Gold Reward").Sum(r => r.quantity);

            CityHud.Instance.OpenMerchantsRewardsWindow(prizes, "Gift_Chest");
            MerchantRewardsWindow window = CityHud.Instance.merchantRewardsWindow;
            Assert.True(window.IsOpened);
            EngineLoop.Step(10);
            TapUntilClaimed(window.areaToClickAndOpenChest, window.GetComponentInChildren<ChestRewardsWindow>(true));

            Assert.Equal(coins + 50, HardCoins());
            Assert.Equal(gold + goldPrize, FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.GOLD));
            Assert.False(window.IsOpened);
        }
    }
}
