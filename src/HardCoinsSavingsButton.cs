/*
 * Shows the player's hard-coin savings, and stays visible only while the stored savings are above
 * zero and the controller's activatedFromDelta flag is set. It listens to a static savings-change
 * event from Awake to OnDestroy, so it keeps receiving updates while hidden and can show itself
 * again. Each increase punches the button's scale and floats a "+gain" label down, then fades it
 * out.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HardCoinsSavingsButton : MonoBehaviour
{
	public RebornButton button;

	[SerializeField]
	private Text quantity;

	[SerializeField]
	private Text labelInfo;

	private int currentQuantity;

	private Tweener tweener;

	private Tweener labelMoveTweener;

	private Tweener labelAlphaTweener;

	private void Awake()
	{
		// Moving the label to the button's parent keeps it out of the scale punch, and the label
		// is not hidden when the button hides itself.
		labelInfo.transform.parent = base.transform.parent;
		if (HardCoinsSavingsController.Instance != null)
		{
			HardCoinsSavingsController.Instance.onDataRecivedFromDelta += OnDataReceivedFromDelta;
		}
		HardCoinsSavingsController.OnSavingsChangeValue += UpdateSavings;
		TryToEnableButton();
	}

	public void OnEnable()
	{
		currentQuantity = HardCoinsSavingsController.Instance.GetSavings();
		quantity.text = currentQuantity.ToString();
	}

	private void OnDestroy()
	{
		if (HardCoinsSavingsController.Instance != null)
		{
			HardCoinsSavingsController.Instance.onDataRecivedFromDelta -= OnDataReceivedFromDelta;
		}
		HardCoinsSavingsController.OnSavingsChangeValue -= UpdateSavings;
	}

	public void UpdateSavings(int _quantity)
	{
		int previousQuantity = currentQuantity;
		// Example: savings going from 40 to 55 give a gain of 15 and the label "+15"; decreases
		// only update the text.
		int gain = _quantity - currentQuantity;
		currentQuantity = _quantity;
		TryToEnableButton();
		quantity.text = _quantity.ToString();
		if (currentQuantity > previousQuantity && !SceneLoader.AlreadyLoading)
		{
			if (tweener != null)
			{
				tweener.Complete(withCallbacks: false);
			}
			// The scale is captured after the previous punch is finished and is restored on
			// completion, so repeated punches do not drift.
			Vector3 scaleAux = base.transform.localScale;
			tweener = base.transform.DOScale(base.transform.localScale * 1.2f, 0.15f).SetLoops(2, LoopType.Yoyo).OnComplete(delegate
			{
				base.transform.localScale = scaleAux;
			});
			if (labelMoveTweener != null)
			{
				labelMoveTweener.Complete(withCallbacks: false);
			}
			// Completing the fade with callbacks runs its reset, which returns the label to its
			// saved position and color before they are captured again.
			if (labelAlphaTweener != null)
			{
				labelAlphaTweener.Complete(withCallbacks: true);
			}
			Vector3 positionAux = labelInfo.transform.position;
			Color colorAux = labelInfo.color;
			labelInfo.text = "+" + gain;
			labelInfo.gameObject.SetActive(value: true);
			// The label moves 0.2 units down from where it starts over half a second, then fades
			// over half a second, then hides and gets its position and color back.
			labelMoveTweener = labelInfo.transform.DOMove(Vector3.down * 0.2f, 0.5f).SetRelative().SetEase(Ease.OutQuint)
				.OnComplete(delegate
				{
					labelAlphaTweener = labelInfo.DOFade(0f, 0.5f).SetEase(Ease.OutCubic).OnComplete(delegate
					{
						labelInfo.gameObject.SetActive(value: false);
						labelInfo.transform.position = positionAux;
						labelInfo.color = colorAux;
					});
				});
		}
	}

	private void OnDataReceivedFromDelta(bool _active)
	{
		TryToEnableButton();
	}

	public void TryToEnableButton()
	{
		bool activatedFromDelta = HardCoinsSavingsController.Instance.activatedFromDelta;
		base.gameObject.SetActive(GameFSM.gameData.hardCoinsSavings > 0 && activatedFromDelta);
	}
}
