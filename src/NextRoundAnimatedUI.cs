/*
 * Shows a round banner: it activates itself, fills a localized title and the round number, and
 * plays an animator state. A DOTween sequence that only waits hides the banner again after
 * ANIM_LENGTH seconds.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class NextRoundAnimatedUI : MonoBehaviour
{
	private static readonly string NEXT_ROUND_KEY = "_ROUND";
	private static readonly string ANIM_STATE = "NextRoundAnimState";
	private static readonly float ANIM_LENGTH = 2.25f;
	public RectTransform animatedParent;
	public Text roundTitle;
	public Text roundValue;
	
	public Animator myAnimator;
	
	public void Toggle(bool _toggle)
	{
		gameObject.SetActive(_toggle);
	}
	
	public void NextRoundAnimation(int _round)
	{
		Toggle(true);
		
		roundTitle.text = RebornLocalization.Get(NEXT_ROUND_KEY);
		roundTitle.ArabicFix();
		
		// Shows _round + 1, so round index 0 is displayed as 1.
		roundValue.text = (_round + 1).ToString();
		
		myAnimator.Play(ANIM_STATE);

		var _s = DOTween.Sequence();
		_s.AppendInterval(ANIM_LENGTH);
		_s.OnComplete(() =>
		{
			Toggle(false);

		});

	}
}
