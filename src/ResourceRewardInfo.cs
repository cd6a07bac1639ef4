/*
 * Specialises a chest reward entry for resource rewards. The name comes from a localization key
 * built from the resource type, and the value shows a plus-prefixed quantity. The thumbnail is a
 * texture snapshot, and the appear sound is swapped for the resource's own before the base effects
 * run.
 */
using UnityEngine;
using UnityEngine.UI;


public class ResourceRewardInfo : ChestRewardInfo {

    public override void Initialize (RewardCollection _reward, bool _showThumbnailOnInitialize, bool _checkForErrors) {
        base.Initialize(_reward, _showThumbnailOnInitialize, _checkForErrors);

        ResourceReward reward = this.Reward.rewardType as ResourceReward;
        // The key is an underscore followed by the resource type's string form.
        this.nameTxt.text = RebornLocalization.Get("_" + reward.resourceType);
        this.nameTxt.ArabicFix();
        // A quantity of 250 shows as "+250".
        this.value.text = "+" + _reward.quantity.ToString();
	}

    protected override void SetThumbnail() {
        base.SetThumbnail();

        ResourceReward reward = this.Reward.rewardType as ResourceReward;
        FENLAREXResourcesIcons resourcesIcons = FENLAREXResourcesManager.Instance.GetResourceIcon(reward.resourceType);
        Texture2D iconTexture = resourcesIcons.LoadResourcePackTexture();
        // With no texture the thumbnail keeps whatever the base method set.
        if(iconTexture != null) {
            this.thumbnail.TakeSnapshot(iconTexture, 1f);
        }
    }

    public override void AppearEndsFxs(bool _playRaritySound, bool _playRewardSound, bool _playParticles = true) {
        ResourceReward reward = this.Reward.rewardType as ResourceReward;
        AudioClip sound = FENLAREXResourcesManager.Instance.GetResourceOption(reward.resourceType).sound;
        // Assigned before the base call, which runs the shared appear effects.
        this.appearSound = sound;

        base.AppearEndsFxs(_playRaritySound, _playRewardSound, _playParticles);
	}
}
