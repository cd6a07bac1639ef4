/*
 * Fills a reward info card for an orb reward: the localized name comes from the orb's color and
 * size, the value shows "+" and the quantity, and the thumbnail is a snapshot of the orb pack
 * texture.
 */
using UnityEngine;
using UnityEngine.UI;

public class OrbRewardInfo : ChestRewardInfo {
	public override void Initialize(RewardCollection _reward, bool _showThumbnailOnInitialize, bool _checkForErrors) {
		base.Initialize(_reward, _showThumbnailOnInitialize, _checkForErrors);
		OrbReward orb = Reward.rewardType as OrbReward;
		string orbName = OrbManager.Instance.orbsDefinition.GetLocalizedName(orb.orbColor, orb.orbSize);
		nameTxt.text = orbName;
		nameTxt.ArabicFix();
		value.text = "+" + _reward.quantity;
	}

	protected override void SetThumbnail() {
		base.SetThumbnail();
		OrbReward orb = Reward.rewardType as OrbReward;
		Texture2D orbTex = OrbManager.Instance.orbsDefinition.LoadPackTexture(orb.orbColor, orb.orbSize);
		// When no texture loads, the thumbnail keeps what base.SetThumbnail set.
		if (orbTex != null) {
			thumbnail.TakeSnapshot(orbTex);
		}
	}
}
