/*
 * Shows the end-of-intro logo. It stays hidden until Open is called, then fades in and reports
 * through HasEnded when the player may continue.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class IntroEndsLogo : MonoBehaviour
{
    public Image background;

    public Image logo;

    public AudioClip jingle;

    public Text introSentence;

    public Text touchToContinue;

    public bool HasEnded { get; private set; }

    private void Awake()
    {
        introSentence.gameObject.SetActive(value: false);
        touchToContinue.gameObject.SetActive(value: false);
        // The whole object is hidden on Awake, so it shows nothing until Open.
        base.gameObject.SetActive(value: false);
    }

    public void Open()
    {
        base.gameObject.SetActive(value: true);
        background.DOFade(0f, 1f).From();
        // With From, both images fade up from alpha 0, the logo starting 0.2 s after the
        // background. When the logo's fade completes, the sentence appears, HasEnded turns true
        // and the pulsing prompt follows 0.6 s later.
        logo.DOFade(0f, 1f).From().SetDelay(0.2f)
            .OnComplete(delegate
            {
                introSentence.gameObject.SetActive(value: true);
                Invoke("TouchToContinue", 0.6f);
                HasEnded = true;
            });
    }

    private void TouchToContinue()
    {
        touchToContinue.gameObject.SetActive(value: true);
        float final = 0f;
        float length = 1.5f;
        DOTween.ToAlpha(() => touchToContinue.color, delegate (Color x)
        {
            touchToContinue.color = x;
        }, final, length).SetLoops(-1, LoopType.Yoyo).From();
    }
}
