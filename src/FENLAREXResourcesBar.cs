/*
 * Shows one resource type's quantity as a label and an optional fill bar measured against the
 * manager's capacity, with a short scale punch on increases and a sound on any animated change.
 * Callers push each new quantity through ManualUpdate.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FENLAREXResourcesBar : MonoBehaviour
{
	public ResourceTypes type;

	public Image icon;

	public Text label;

	public Slider bar;

	public AudioClip increaseStep;

	[HideInInspector]
	public int currentQuantity;

	private Tweener tweener;

	private Tweener textTweener;

	public virtual void ManualUpdate(int _quantity, bool _instantaneous = false)
	{
		int previousQuantity = currentQuantity;
		currentQuantity = _quantity;
		label.text = _quantity.ToString();
		if (SceneLoader.AlreadyLoading)
		{
			tweener.Kill(complete: false);
			tweener = null;
		}
		if (_quantity >= previousQuantity)
		{
			if (bar != null)
			{
				bar.value = GetProgress();
			}
			if (!SceneLoader.AlreadyLoading)
			{
				if (tweener != null)
				{
					// Finishing the running punch first returns the scale to its rest value, so a
					// new 1.2x punch does not start from an already enlarged scale.
					tweener.Complete(withCallbacks: false);
				}
				if (!_instantaneous)
				{
					tweener = base.transform.DOScale(base.transform.localScale * 1.2f, 0.15f).SetLoops(2, LoopType.Yoyo);
				}
			}
		}
		else if (!SceneLoader.AlreadyLoading)
		{
			if (tweener != null)
			{
				tweener.Complete(withCallbacks: false);
			}
			if (!_instantaneous)
			{
				// The decrease tween writes currentQuantity on each step, and
				// OnTweenUpdateForDecrease redraws the label and bar from it.
				tweener = DOTween.To(() => currentQuantity, delegate(int x)
				{
					currentQuantity = x;
				}, _quantity, 0.15f).OnUpdate(OnTweenUpdateForDecrease);
			}
		}
		if (!_instantaneous)
		{
			SoundManager.Instance.Play2DSound(increaseStep, UnityEngine.Random.Range(0.9f, 1.1f), SoundManager.SoundMangerAudiomixers.UI);
		}
	}

	private void OnTweenUpdateForDecrease()
	{
		label.text = currentQuantity.ToString();
		if (bar != null)
		{
			bar.value = GetProgress();
		}
	}

	protected virtual float GetProgress()
	{
		// Fill fraction of capacity, e.g. 50 of 200 gives 0.25.
		return (float)currentQuantity / (float)FENLAREXResourcesManager.Instance.GetMaxCapacity(type);
	}
}
