/*
 * Pending-rewards window that also shows the registry's gift message, set after the base Open.
 */
using UnityEngine;
using UnityEngine.UI;

public class PendingGiftRewardsWindow : PendingRewardsWindow {
	public Text giftMsg;

	public override void Open(RewardsRegistry _rewardsRegistry) {
		base.Open(_rewardsRegistry);

		giftMsg.text = _rewardsRegistry.msg;
		giftMsg.ArabicFix();
	}
}
