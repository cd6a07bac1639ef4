/*
 * Slides the shop message panel in from x = -2000 to 0 when it opens, and out to x = 2000 when it
 * closes, each over 0.5 s with exponential easing, and hides the popup once the slide-out ends.
 */
using UnityEngine;
using DG.Tweening;


public class FENLAREXShopMessagePopup : NorrizaShopMessagePopup
{
	private const float ANIM_TIME = 0.5f;
	public Transform messageTr;

	public override void Open(string _message)
	{
		base.Open(_message);

		Vector3 pos = messageTr.localPosition;
		pos.x = -2000f;
		messageTr.localPosition = pos;
			
		messageTr.DOLocalMoveX(0f, ANIM_TIME).SetEase(Ease.OutExpo);
	}
	
	public override void Close(string _message, float _delay)
	{

		if(!string.IsNullOrEmpty(_message))
		{
			// Closing a hidden popup with a message first opens it and adds ANIM_TIME to the
			// delay, so the slide-in finishes first; for example, a 1 s delay becomes 1.5 s.
			if(gameObject.activeSelf == false)
			{
				Open(_message);
				_delay += ANIM_TIME;
			}
			else
			{
				LocalizeMessage(_message);
			}
		}

		if(gameObject.activeSelf)
		{
			messageTr.DOLocalMoveX(2000f, ANIM_TIME)
				.SetDelay(_delay)
				.SetEase(Ease.InExpo)
				.OnComplete(Hide);
		}
	}
}
