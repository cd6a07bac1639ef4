/*
 * Chest reward entry for statue rewards. It shows the statue's localized name, shows an "x" count
 * only when more than one statue is given, and builds the thumbnail from a snapshot of the
 * statue's 3D model.
 */
using UnityEngine;
using UnityEngine.UI;


public class StatueRewardInfo : ChestRewardInfo {

    public override void Initialize (RewardCollection _reward, bool _showThumbnailOnInitialize, bool _checkForErrors) {
        base.Initialize(_reward, _showThumbnailOnInitialize, _checkForErrors);

        StatueSO statue = (StatueSO)_reward.rewardType;
        this.nameTxt.text = RebornLocalization.Get(statue.key);
        this.nameTxt.ArabicFix();

        // Customization
        if(this.value != null) {
            // A quantity of 3 reads "x3", while a single statue hides the value.
            if (_reward.quantity > 1) {
                this.value.text = "x" + _reward.quantity.ToString();
            } else {
                this.value.gameObject.SetActive(false);
            }
        }
    }

    protected override void SetThumbnail() {
        base.SetThumbnail();

        StatueSO statue = (StatueSO)this.Reward.rewardType;
        GameObject item3DModel = statue.InstantiateModel();
        Animator statueAnimator = item3DModel.GetComponent<Animator>();
        // The snapshot is taken with the model's animator disabled.
        statueAnimator.enabled = false;
        this.thumbnail.TakeSnapshot(statue.id, item3DModel, "STATUE", false);
    }
}
