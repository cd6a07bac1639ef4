/*
 * Animates one error text with DOTween: Show fades it in, holds for _lifeTime and scales it to
 * zero, then Hide deactivates it and kills the tweens on its transform and text.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Error message.
/// </summary>
[RequireComponent(typeof(Text))]
public class ErrorMessage : MonoBehaviour {
	private Text txt;

	void Awake() {
		txt = GetComponent<Text>();
	}

	public void Show(string _message, float _yPos, float _animTime, float _lifeTime) {
		txt.text = _message;
		txt.ArabicFix();
		transform.SetLocalPositionY(_yPos / 2);
		txt.Alpha(0);
		// This reset is needed because the previous showing ended at zero scale.
		transform.localScale = Vector3.one;
		
		Sequence seq = DOTween.Sequence()
		.Append(txt.DOFade(1, _animTime))
		.Append(transform.DOScale(Vector3.one, _animTime))
		.SetId(txt)
		.SetEase(Ease.OutCubic);

		seq.AppendInterval(_lifeTime);

		seq.Append(txt.transform.DOScale(Vector3.zero, _animTime))
		.OnComplete(Hide);

		seq.Play();
	}

	public void Hide(){
		gameObject.SetActive(false);
		transform.DOKill(false);

		txt.DOKill(false);
	}
}
