/*
 * Fades a CanvasGroup to full opacity over half a second before calling the enter callback, or
 * calls it at once if already opaque. Ending the loading screen hides it instantly. Base Enter and
 * EndLoadingScreen are not called, so no transition sounds play.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FadeSceneTransition : SceneTransition
{
	public Image backGround;
	public CanvasGroup canvasGr;
	static bool firstTime = true;

	void Awake()
	{
		this.canvasGr = this.GetComponent<CanvasGroup>();
		if (firstTime)
		{
			firstTime = false;
		}
	}

	public override void Enter(System.Action _callback, string[] _levels)
	{
		if (canvasGr.alpha != 1)
		{
			canvasGr.alpha = 0;
			canvasGr.DOFade(1f, 0.5f).OnComplete(() =>
			{
				_callback();
			});
		}
		else
		{
			_callback();
		}
	}

	public override void Exit(System.Action _callback)
	{
		if (exitOnLoaded)
		{
			EndLoadingScreen();
		}
	}

	public override void EndLoadingScreen()
	{
		canvasGr.alpha = 0;
	}
}
