using UnityEngine;

/// <summary>
/// Shows what the chest won in the combat holds, once it has been opened in the arena; closing
/// it claims the rewards and leaves the combat.
/// </summary>
public class CombatChestRewardsWindow : MonoBehaviour
{
    private static readonly string ANALYTICS_ID = "CombatChest";

    public ChestRewardsWindow rewardsWindow;
    public string titleKey = "COMBAT_CHEST_TITLE";

    private RewardsRegistry rewards;

    public void Open(MatchResult _result)
    {
        this.gameObject.SetActive(true);
        this.rewards = _result.randomRewardsRegistry.LoadRegistry();
        this.rewardsWindow.OnClose -= this.HandleOnClose;
        this.rewardsWindow.OnClose += this.HandleOnClose;
        this.rewardsWindow.OpenAndShowAll(this.rewards, RebornLocalization.Get(this.titleKey));
    }

    private void HandleOnClose()
    {
        this.rewardsWindow.OnClose -= this.HandleOnClose;
        if (this.rewards != null)
        {
            this.rewards.TryToClaimAllRewards(ANALYTICS_ID);
            this.rewards = null;
        }
        this.gameObject.SetActive(false);
        CombatManager.Instance.Exit(CombatManager.EXIT_REASON.MATCH_ENDED);
    }
}
