using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The "tactic view" caption shown while time is slowed down to aim a skill; it fades in and
/// out.
/// </summary>
public class TacticTextController : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    public float fadeSpeed = 4f;

    private float targetAlpha;

    public void Toggle(bool _show)
    {
        this.targetAlpha = _show ? 1f : 0f;
    }

    private void Update()
    {
        if (this.canvasGroup == null)
        {
            return;
        }
        this.canvasGroup.alpha = Mathf.MoveTowards(this.canvasGroup.alpha, this.targetAlpha, this.fadeSpeed * Time.unscaledDeltaTime);
        if (this.canvasGroup.alpha == 0f && this.targetAlpha == 0f)
        {
            this.gameObject.SetActive(false);
        }
    }
}
