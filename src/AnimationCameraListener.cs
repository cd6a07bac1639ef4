/*
 * Relays animation events: it forwards field-of-view values to subscribers, and it tweens
 * Time.timeScale toward a target over timeScaleChangeLength seconds.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class AnimationCameraListener : MonoBehaviour
{
    public event Action<float> OnChangeFovEvent;

    public float timeScaleChangeLength = .15f;

    public void ChangeFovEvent(float _newFov)
    {
        if (OnChangeFovEvent != null)
        {
            OnChangeFovEvent(_newFov);
        }
    }

    public void TimeScaleEvent(float _newTimeScale)
    {
        DOTween.To(() => Time.timeScale, x => Time.timeScale = x, _newTimeScale, timeScaleChangeLength);
    }
}
