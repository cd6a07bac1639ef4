using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>After a combat, the multi-chest key game: each chest costs a key; more keys cost hard coins, 15 then
    /// 20 (the last price for every later pack); a rewarded video finds no ad.</summary>
    public class MultiChestTests : ShopTestBase
    {
        [Fact]
        public void MultiChestKeysOpenChestsThenKeyPacksCostHardCoins()
        {
            this.BootStore();
            LoadArena();
            MultiChestsController controller = MatchsFactory.Instance.multiChestController;
            controller.InitializeRandomRewards(1, new RandomReward(), new RewardsRegistry(), null, 9);
            ChestController[] chests = Enumerable.Range(0, 9).Select(i => Object.Instantiate(Resources.Load<ChestController>("Gift_Chest"))).ToArray();
            foreach (ChestController chest in chests)
            {
                // As the combat lays them out: a chest opens only when the game spends a key on it.
                chest.openAutomatically = false;
            }
            controller.SetChests(chests);
            MultiChestsRewardsWindow window = Object.FindObjectOfType<NewCombatHud>().multiChestsRewardsWindow;
            window.Open(new MatchResult(), controller);
            EngineLoop.Step(90);

            foreach (ChestController chest in chests.Take(4))
            {
                chest.SendMessage("OnMouseUpAsButton");
                EngineLoop.Step(60);
            }
            Assert.Equal(3, controller.UsedKeys);
            Assert.Equal(0, controller.AvailableKeys);
            Assert.False(chests[3].IsAlreadyOpen);

            FENLAREXResourcesManager.Instance.TryAdd(ResourceTypes.HARD_COIN, 100, null, true);
            int coins = HardCoins();
            for (int pack = 0; pack < 3; pack++)
            {
                int errors = EngineLoop.exceptionCount;
                Click(window.buyMoreKeys.buyHardButton);
                Assert.True(errors == EngineLoop.exceptionCount || !EngineLoop.lastException.ToString().Contains("MultiChestsRewardsWindow"), EngineLoop.lastException + "");
            }

            Assert.Equal(coins - 15 - 20 - 20, HardCoins());
            Assert.Equal(9, controller.AvailableKeys);
            Assert.False(window.watchVideo.interactable);
        }
    }
}
