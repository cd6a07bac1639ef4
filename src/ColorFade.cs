/*
 * Sets this renderer's material to initialColor, then tweens its alpha to endAlpha over time
 * seconds and back, looping forever. Disabling kills every tween on that material.
 */
using UnityEngine;
using DG.Tweening;

public class ColorFade : MonoBehaviour {

    Material cachedMaterial;
    public Color initialColor = Color.white;
    public float endAlpha = 0.2f;
    public float time = 3;

    // Use this for initialization
    void Start() {
        cachedMaterial = GetComponent<Renderer>().material;
        cachedMaterial.color = initialColor;
        cachedMaterial.DOFade(endAlpha, time).SetLoops(-1, LoopType.Yoyo);
    }

    void OnDisable() {
        DOTween.Kill(cachedMaterial);
    }

}
