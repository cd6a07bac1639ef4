/*
 * Shows a text that drifts by displacement2D over lifeTime plus fadeTime, fades out during the
 * last fadeTime, and then deactivates itself. Setup must run before Open, because Open resets the
 * color to the one saved in Setup. For example, with lifeTime 1 and fadeTime 0.2, the text moves
 * for 1.2 seconds and starts fading at 1.0.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class FloatingText : GFFUIFloat
{
    public float lifeTime = 1f;

    public float fadeTime = 0.2f;

    public Vector2 displacement2D = new Vector2(0, 2f);

    private Color initialColor;

    private Text txt;

    protected override void Awake()
    {
        base.Awake();
        txt = GetComponent<Text>();
    }

    public override void Open(Transform _target)
    {
        base.Open(_target);

        offset2D = Vector2.zero;
        txt.color = initialColor;
        Color hiddenColor = initialColor;
        hiddenColor.a = 0;

        // The sequence is tagged with this component so that Close can kill it by id, including
        // when Close is called early.
        Sequence s = DOTween.Sequence().SetId(this);
        s.Insert(0, DOTween.To(()=> offset2D, x=> offset2D = x, displacement2D, lifeTime + fadeTime).SetEase(Ease.Linear).OnComplete(() =>
        {
            Close();
        }));
        s.Insert(lifeTime, txt.DOColor(hiddenColor, fadeTime));
        s.Play();
    }

    public override void Close()
    {
        DOTween.Kill(this);
        gameObject.SetActive(false);
    }

    public void Setup(string _txt, Color _col)
    {
        txt.color = _col;
        txt.text = _txt;
        initialColor = txt.color;
    }
}
