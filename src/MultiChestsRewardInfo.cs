/*
 * Plays a card-flip reveal on a reward: it grows from zero scale, turns to 270 degrees on Y, where
 * the back image is hidden and the border switched on, and then turns back to zero. When the
 * sequence ends, the appear effects play if the ChestRewardInfo has an appear animation.
 */
using DG.Tweening;
using UnityEngine;

public class MultiChestsRewardInfo : MonoBehaviour
{
    // FLIP
    public void FlipAnimation()
    {
        ChestRewardInfo chestRewardInfo = GetComponent<ChestRewardInfo>();
        Sequence seq = DOTween.Sequence();
        Vector3 scale = transform.localScale;
        Tweener tween_1 = transform.DOScale(0, 0.15f).From().SetEase(Ease.OutCubic);
        Tweener tween_2 = transform.DORotate(Vector3.up * 270, 0.2f).OnComplete(() =>
        {
            chestRewardInfo.backImage.gameObject.SetActive(false);
            chestRewardInfo.border.enabled = true;
        });
        Tweener tween_3 = transform.DORotate(Vector3.zero, 0.2f);
        seq.Append(tween_1);
        seq.Append(tween_2);
        seq.Append(tween_3);
        seq.Play();
        seq.OnComplete(() =>
        {
            if (chestRewardInfo.HasAppearAnimation())
            {
                chestRewardInfo.AppearEndsFxs(true, true, true);
            }

        });
    }
}
