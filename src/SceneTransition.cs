/*
 * Base for scene transitions: Enter plays the enter clip and EndLoadingScreen plays the exit clip,
 * each after its own delay, so overrides keep the sounds only by calling the base. Exit is left to
 * subclasses, which end the loading screen from Exit itself when exitOnLoaded is set.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public abstract class SceneTransition : MonoBehaviour
{
	public Image filledProgress;
	public bool exitOnLoaded = false;

	public AudioClip soundClipEnter;
	public AudioClip soundClipExit;

	public float soundDelayOn = 0f;
	public float soundDelayOff = 0f;

	public virtual void Enter(System.Action _callback, string[] _levels)
	{
		StartCoroutine(DelayedSoundPlay(soundClipEnter, soundDelayOn));
	}

	public abstract void Exit(System.Action _callback);

	public virtual void EndLoadingScreen()
	{
		StartCoroutine(DelayedSoundPlay(soundClipExit, soundDelayOff));
	}

	public void SetProgress(float _progress)
	{
		if (filledProgress != null)
		{
		}
	}

	IEnumerator DelayedSoundPlay(AudioClip _clip, float _delay)
	{
		yield return new WaitForSeconds(_delay);
		if (_clip != null)
		{
			SoundManager.Instance.Play2DSound(_clip, false, 1f, 1f, SoundManager.SoundMangerAudiomixers.STINGER);
		}
	}
}
