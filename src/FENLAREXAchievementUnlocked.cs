/*
 * Slides an achievement-unlocked banner in under the given parent, plays a sound on arrival, then
 * slides it out and hides it.
 */
using DG.Tweening;
using UnityEngine;

public class FENLAREXAchievementUnlocked : MonoBehaviour
{
	public AudioClip sound;

	private RectTransform myRectTransform;

	private void Awake()
	{
		this.myRectTransform = base.GetComponent<RectTransform>();
		base.gameObject.SetActive(false);
	}

	public void Initialize(Transform _parent)
	{
		if (!DOTween.IsTweening(this.myRectTransform))
		{
			this.myRectTransform.SetParent(_parent, false);
			base.gameObject.SetActive(true);
			// Both tweens start together. The second waits 1.4 s, so the banner rests 0.6 s at y
			// -400 and the run ends after 2.2 s. While these tweens are alive, further calls are
			// ignored.
			this.myRectTransform.DOAnchorPos(new Vector2(0f, -400f), 0.8f, false).SetEase(Ease.InOutSine).OnComplete(delegate
			{
				SoundManager.Instance.Play2DSound(this.sound, SoundManager.SoundMangerAudiomixers.FXSound);
			});
			this.myRectTransform.DOAnchorPos(new Vector2(0f, 400f), 0.8f, false).SetEase(Ease.InOutSine).SetDelay(1.4f).OnComplete(delegate
			{
				base.gameObject.SetActive(false);
			});
		}
	}
}
