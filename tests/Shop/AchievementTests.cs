/*
 * Checks the achievements window against the mission manager. Two basic achievement rows appear,
 * raising a counter to its tier shows a reclaim button, and two clicks pay the reward only once.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>SHOP-10: the achievements window lists the basic achievements (Resources/Missions), a completed tier
    /// offers its reward, and claiming applies it once.</summary>
    public class AchievementTests : ShopTestBase
    {
        [Fact]
        public void AchievementsAreListedProgressAndTheirRewardIsClaimedOnce()
        {
            this.BootStore();
            FENLAREXAchievementWindow window = Object.Instantiate(Host.Scenes.Prefab("AchievementWindow", "FENLAREXAchievementWindow")).GetComponent<FENLAREXAchievementWindow>();
            EngineLoop.Step();
            window.Open();
            // Only active direct children of the window count, so inactive or nested ones are left
            // out.
            FENLAREXAchievementInfo[] rows = window.GetComponentsInChildren<FENLAREXAchievementInfo>().Where(r => r.transform.parent == window.transform && r.gameObject.activeSelf).ToArray();
            Assert.Equal(2, rows.Length);
            Assert.DoesNotContain(rows, r => r.btnReclaim.gameObject.activeSelf);
            int coins = HardCoins();

            // 3 wins fall short of the tier; 2 more, 5 in all, complete it.
            NorrizaMissionManager.Instance.IncreaseValue("Achievement_WinCombats", 3);
            Assert.DoesNotContain(rows, r => r.btnReclaim.gameObject.activeSelf);
            NorrizaMissionManager.Instance.IncreaseValue("Achievement_WinCombats", 2);
            FENLAREXAchievementInfo completed = rows.Single(r => r.btnReclaim.gameObject.activeSelf);

            Click(completed.btnReclaim);
            // The second click must add nothing, so the coins rise by 10 only once.
            Click(completed.btnReclaim);

            Assert.Equal(coins + 10, HardCoins());
            Assert.False(completed.btnReclaim.gameObject.activeSelf);
        }
    }
}
