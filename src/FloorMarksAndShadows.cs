/*
 * Drives the fighter's shadow renderers: Initialize drops them to a fixed floor height, and
 * FadeInShadows or FadeOutShadows animate their material alpha to 1 or 0 over fadeTime. A new fade
 * always stops the one still running, so only one coroutine writes alpha at a time.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// The fighter's blob shadow and floor marks: fitted under the fighter when it is set up for
/// combat, faded in when it enters the arena and out when it leaves.
/// </summary>
public class FloorMarksAndShadows : MonoBehaviour
{
    [SerializeField]
    private Renderer[] shadows = new Renderer[0];
    [SerializeField]
    private float fadeTime = 0.5f;
    [SerializeField]
    private float floorHeight = 0.02f;

    private Coroutine fadeCoroutine;

    public void Initialize()
    {
        foreach (Renderer shadow in this.shadows)
        {
            if (shadow != null)
            {
                Vector3 position = shadow.transform.position;
                // Only the world y changes, so each shadow stays under the fighter in x and z.
                position.y = this.floorHeight;
                shadow.transform.position = position;
            }
        }
    }

    public void FadeInShadows()
    {
        this.Fade(1f);
    }

    public void FadeOutShadows()
    {
        this.Fade(0f);
    }

    private void Fade(float _alpha)
    {
        // Stopping the running fade first keeps an old fade-in from fighting a new fade-out over
        // the same materials.
        if (this.fadeCoroutine != null)
        {
            this.StopCoroutine(this.fadeCoroutine);
        }
        // Coroutines cannot start on an inactive object, so while inactive no fade runs and the
        // alpha stays where it was.
        if (this.gameObject.activeInHierarchy)
        {
            this.fadeCoroutine = this.StartCoroutine(this.FadeCoroutine(_alpha));
        }
    }

    private IEnumerator FadeCoroutine(float _alpha)
    {
        float time = 0f;
        // The fade starts from the first shadow's current alpha, so a reversed fade resumes where
        // the last one stopped; with no usable first shadow it assumes the opposite end, for
        // example 1 when fading to 0.
        float start = this.shadows.Length > 0 && this.shadows[0] != null ? this.shadows[0].material.color.a : 1f - _alpha;
        while (time < this.fadeTime)
        {
            time += Time.deltaTime;
            // With fadeTime 0.5 and frames of 0.1 s, the ratio goes 0.2, 0.4, … 1.0, and Lerp
            // clamps anything above 1.
            this.SetAlpha(Mathf.Lerp(start, _alpha, time / this.fadeTime));
            yield return null;
        }
        // Sets the exact target after the loop, whatever the last frame's ratio was.
        this.SetAlpha(_alpha);
        this.fadeCoroutine = null;
    }

    private void SetAlpha(float _alpha)
    {
        foreach (Renderer shadow in this.shadows)
        {
            if (shadow != null)
            {
                Color color = shadow.material.color;
                color.a = _alpha;
                shadow.material.color = color;
            }
        }
    }
}
