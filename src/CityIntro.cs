using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The intro played over a new city (its animation, or introDuration seconds without one); when it
/// ends the callback runs and the intro object goes away.
/// </summary>
public class CityIntro : MonoBehaviour
{
    [SerializeField] private Animation introAnimation;
    [SerializeField] private float introDuration = 3f;

    public void Initialize(Action _onFinished)
    {
        float duration = this.introDuration;
        if (this.introAnimation != null && this.introAnimation.clip != null)
        {
            this.introAnimation.Play();
            duration = this.introAnimation.clip.length;
        }
        this.StartCoroutine(this.WaitIntro(duration, _onFinished));
    }

    private IEnumerator WaitIntro(float _duration, Action _onFinished)
    {
        yield return new WaitForSeconds(_duration);
        if (_onFinished != null)
        {
            _onFinished();
        }
        Destroy(this.gameObject);
    }
}
