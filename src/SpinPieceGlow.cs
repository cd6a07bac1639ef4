/*
 * Shows the glow piece and plays a one-shot effect with DOTween. The piece scales up to 2.5 over
 * 0.75 s with an OutBack ease, then fades out over 0.5 s.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SpinPieceGlow : MonoBehaviour
{

    public Image GlowImage;

    public void PlayGlowEffect()
    {
        gameObject.SetActive(true);
        // The coroutine only builds and starts the sequence, and DOTween runs the tweens after the
        // coroutine ends.
        StartCoroutine("GlowAnimationCoroutine");
    }

    IEnumerator GlowAnimationCoroutine() {
        Sequence s = DOTween.Sequence();

        Tweener glowScaleTween = transform.DOScale(2.5f, 0.75f).SetEase(Ease.OutBack);
        s.Append(glowScaleTween);

        Tweener glowFadeOut = GlowImage.DOFade(0, 0.5f);
        s.Append(glowFadeOut);
        s.Play();
        yield return null;
    }

}
