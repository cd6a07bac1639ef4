/*
 * Rebuilds the info window's reward list each time ConfigureRewards runs. Old fixed-reward icons
 * are destroyed, and one icon is cloned from the template for each resource reward in the
 * snapshot's registry. The chest module is shown only when the match has a win chest.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What a mission on the map gives, in its info window: the resources won for sure and the
/// contents of the chest of a victory.
/// </summary>
public class RewardsModuleWorldMapMission : MonoBehaviour
{
    public FENLAREXResourceIconPair fixedRewardTemplate;
    public GuaranteeRewardsModule chestRewardsModule;
    public string chestTitleKey = "MISSION_CHEST_REWARDS";

    private List<FENLAREXResourceIconPair> fixedRewards = new List<FENLAREXResourceIconPair>();

    public void ConfigureRewards(BaseMatch _match, MatchDifficulties _difficulty, MatchSnapshot _snapshot)
    {
        this.CleanRewards();

        if (_snapshot != null && _snapshot.fixedRewardsRegistry != null)
        {
            // The template is activated only while cloning so the clones come out active, then it
            // is hidden again below.
            this.fixedRewardTemplate.gameObject.SetActive(true);
            // Only the ResourceReward entries of the registry are listed; other reward types are
            // left out.
            foreach (KeyValuePair<ResourceReward, RewardCollection> reward in _snapshot.fixedRewardsRegistry.LoadRegistry().GetRegisteredRewardIfExist<ResourceReward>())
            {
                FENLAREXResourceIconPair icon = Instantiate(this.fixedRewardTemplate, this.fixedRewardTemplate.transform.parent, false);
                icon.Initialize();
                icon.SetReward(reward.Value);
                this.fixedRewards.Add(icon);
            }
        }
        // This also runs when there is no snapshot, so the template never shows as an extra icon.
        this.fixedRewardTemplate.gameObject.SetActive(false);

        bool hasChest = _match != null && _match.winChest != null;
        this.chestRewardsModule.gameObject.SetActive(hasChest);
        if (hasChest)
        {
            this.chestRewardsModule.SetGuaranteeItems(RebornLocalization.Get(this.chestTitleKey), new ChestReward.ChestRewardInfo[] { _match.winChest });
        }
    }

    public void CleanRewards()
    {
        foreach (FENLAREXResourceIconPair icon in this.fixedRewards)
        {
            // Icons already destroyed elsewhere test as null and are skipped.
            if (icon != null)
            {
                Destroy(icon.gameObject);
            }
        }
        this.fixedRewards.Clear();
    }
}
