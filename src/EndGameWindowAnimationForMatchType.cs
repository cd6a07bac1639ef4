/*
 * Subclasses build a DOTween Sequence for a match result; the object deactivates itself on Awake.
 */
using UnityEngine;
using DG.Tweening;


public abstract class EndGameWindowAnimationForMatchType : MonoBehaviour
{
    public abstract Sequence CustomAnimation(MatchResult _result);

    void Awake()
    {
        gameObject.SetActive(false);
    }
}
