/*
 * Scene transition driven by a clouds animator. Enter and Exit store the callback and the
 * direction, and only the animation-end hook matching the current direction invokes it.
 * EndLoadingScreen plays the exit sound and fires the animator's Exit trigger.
 */
using UnityEngine;

public class CloudsTransition : SceneTransition
{
	public Animator cloudsAnimator;

	System.Action cachedCalback;
	bool entering = true;

	public override void Enter(System.Action _callback, string[] _levels)
	{
		base.Enter(_callback, _levels);

		entering = true;
		cachedCalback = _callback;
	}

	public void EnterAnimationEnds()
	{
		if (entering)
		{
			cachedCalback();
		}
	}

	public void ExitAnimationEnds()
	{
		if (!entering)
		{
			cachedCalback();
		}
	}

	public override void Exit(System.Action _callback)
	{
		cachedCalback = _callback;
		entering = false;
		if (exitOnLoaded)
		{
			EndLoadingScreen();
		}
	}

	public override void EndLoadingScreen()
	{
		base.EndLoadingScreen();
		cloudsAnimator.SetTrigger("Exit");
	}
}
