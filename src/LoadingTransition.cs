/*
 * Loading screen that fades in and then slides its background image into place, and when leaving
 * slides it back and fades out. Exit stores the callback. EndLoadingScreen runs the leaving
 * animation with that callback, either straight from Exit when exitOnLoaded is set or from a later
 * call.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class LoadingTransition : SceneTransition
{
	public Image backGround;
	public CanvasGroup canvasGr;

	System.Action cachedCallback;

	private Vector3 startingPos = Vector3.zero;
	void Awake()
	{
		canvasGr = GetComponent<CanvasGroup>();
		canvasGr.alpha = 0f;
		startingPos = backGround.rectTransform.localPosition;
	}

	public override void Enter(System.Action _callback, string[] _levels)
	{
		base.Enter(_callback, _levels);

		// Vector3.zero marks a position that has not yet been captured.
		if (startingPos == Vector3.zero)
			startingPos = backGround.rectTransform.localPosition;

		if (canvasGr.alpha != 1)
		{
			StartCoroutine(FallAnimation(true, _callback));
		}
		else
		{
			_callback();
		}
	}

	IEnumerator FallAnimation(bool _entering, System.Action _callback)
	{
		if (_entering)
		{
			canvasGr.alpha = 0f;
			canvasGr.DOFade(1f, 0.5f);
			yield return new WaitForSeconds(0.55f);

		}
		// sign scales the stored y: entering moves the background to (x, 0, z), and leaving moves
		// it back to startingPos, so a start of (0, 600, 0) goes to (0, 0, 0) and back.
		int sign = 0;
		if (!_entering)
		{
			sign = 1;
		}
		var aux = backGround.rectTransform.DOLocalMove((new Vector3(startingPos.x, startingPos.y * sign, startingPos.z)), 0.5f)
			.OnComplete(() =>
			{
				if (_entering && _callback != null)
				{
					_callback();
				}

			});

		if (_entering)
		{
			aux.SetEase(Ease.OutCubic);
		}
		else
		{
			aux.SetEase(Ease.InCubic);
			yield return new WaitForSeconds(0.1f);
			canvasGr.alpha = 1;
			canvasGr.DOFade(0f, 0.5f);
			yield return new WaitForSeconds(0.55f);
			if (_callback != null)
				_callback();
		}
	}

	public override void Exit(System.Action _callback)
	{
		cachedCallback = _callback;
		if (exitOnLoaded)
		{
			EndLoadingScreen();
		}
	}

	public override void EndLoadingScreen()
	{
		base.EndLoadingScreen();
		StartCoroutine(FallAnimation(false, cachedCallback));
	}
}
