/*
 * Shows the banner object, plays its optional sound and animator trigger, and after duration
 * seconds hides it again and calls the callback, so whatever starts the battle waits for the
 * banner to finish.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The "fight!" banner played when the battle starts; the battle begins when it is over.
/// </summary>
public class CombatStartAnimation : MonoBehaviour
{
    public AudioClip battleStart;
    public Animator animator;
    public string animationTrigger = "start";
    public float duration = 1.5f;

    public void DoAnimation(Action _onFinished)
    {
        this.gameObject.SetActive(true);
        if (this.battleStart != null)
        {
            SoundManager.Instance.Play2DSound(this.battleStart);
        }
        if (this.animator != null)
        {
            this.animator.SetTrigger(this.animationTrigger);
        }
        this.StartCoroutine(this.WaitAndFinish(_onFinished));
    }

    private IEnumerator WaitAndFinish(Action _onFinished)
    {
        // WaitForSeconds uses scaled game time, so while Time.timeScale is 0 the banner never
        // finishes.
        yield return new WaitForSeconds(this.duration);
        this.gameObject.SetActive(false);
        if (_onFinished != null)
        {
            _onFinished();
        }
    }
}
