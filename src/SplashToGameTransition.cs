/*
 * Enter calls back at once. Exit keeps the callback, which runs after EndLoadingScreen has faded
 * this object's CanvasGroup to transparent over half a second.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class SplashToGameTransition : SceneTransition
{
	System.Action cachedCallback;

	public override void Enter(System.Action _callback, string[] _levels)
	{
		_callback();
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
		CanvasGroup canvas = GetComponent<CanvasGroup>();
		DOTween.To(() => canvas.alpha, x => canvas.alpha = x, 0f, 0.5f)
			.OnComplete(() =>
			{
				cachedCallback();
			});

	}
}
