/*
 * Sets the look of one round marker from the current round. The current round shows its indicator
 * and number, later rounds show only the number, and earlier rounds show a check. When the round
 * advances past 0, the current marker pulses and the marker just completed pulses its check. Both
 * animations raise OnTweenFinished when they end.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpinRoundComponent : MonoBehaviour
{

    /// <summary>
    /// Static, so it is shared by all markers. Advancing to round 2 raises it twice, once from
    /// marker 2 and once from marker 1.
    /// </summary>
    public static event Action OnTweenFinished;

    public Image checkImage, indicator;
    public Text roundNumber;

    /// <summary>
    /// Zero-based; the number shown is roundIndex + 1.
    /// </summary>
    public int roundIndex;
    

    public void ConfigureComponent(int currentRound)
    {
        if (roundIndex == currentRound)
        {
            if (indicator != null)
            {
                indicator.gameObject.SetActive(true);
            }

            if (checkImage != null)
            {
                checkImage.gameObject.SetActive(false);
            }

            roundNumber.text = (roundIndex + 1).ToString();
            roundNumber.gameObject.SetActive(true);

            // Round 0 plays no animation, so no event is raised for it.
            if (currentRound != 0)
            {
                StartCoroutine("CurrentRoundEffects");
            }
        }
        else if (roundIndex > currentRound)
        {
            if (indicator != null)
            {
                indicator.gameObject.SetActive(false);
            }

            if (checkImage != null)
            {
                checkImage.gameObject.SetActive(false);
            }

            roundNumber.text = (roundIndex + 1).ToString();
            roundNumber.gameObject.SetActive(true);

        }
        else if (roundIndex < currentRound)
        {
            if (indicator != null)
            {
                indicator.gameObject.SetActive(false);
            }

            if (checkImage != null)
            {
                checkImage.gameObject.SetActive(true);
            }

            roundNumber.gameObject.SetActive(false);

            // Only the round just before the current one animates its check.
            if (roundIndex == currentRound - 1 && currentRound != 0)
            {
                StartCoroutine("PreviousRoundEffects");
            }
        }

    }

    IEnumerator CurrentRoundEffects()
    {
        Sequence s = DOTween.Sequence();

        // Grows to 1.3 over 1 s, then returns to 1.0 over 0.5 s.
        Tweener imageScaleTween = transform.DOScale(1.3f, 1.0f);
        s.Append(imageScaleTween);

        Tweener imageScaleNomalTween = transform.DOScale(1.0f, 0.5f);
        s.Append(imageScaleNomalTween);
        s.Play();
        s.OnComplete(() =>
        {
            OnTweenFinished?.Invoke();
        });
        yield return null;
    }

    IEnumerator PreviousRoundEffects()
    {
        Sequence s = DOTween.Sequence();

        Tweener checkScaleTween = checkImage.transform.DOScale(1.2f, 1.0f);
        s.Append(checkScaleTween);

        // The check settles at 0.8, not at 1.
        Tweener checkScaleNomalTween = checkImage.transform.DOScale(0.8f, 0.5f);
        s.Append(checkScaleNomalTween);
        s.Play();
        s.OnComplete(() =>
        {
            OnTweenFinished?.Invoke();
        });
        yield return null;

    }

}
