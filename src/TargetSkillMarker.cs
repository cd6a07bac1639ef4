using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The marker a marking skill puts on an enemy or a cell: shows the steps the mark still lasts
/// (nothing for -1, a mark with no countdown) and pulses while its owner is playing.
/// </summary>
public class TargetSkillMarker : MonoBehaviour
{
    [SerializeField]
    private Text stepsText;
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private string animationBoolName = "animate";

    public void UpdateText(int _steps)
    {
        if (this.stepsText == null)
        {
            return;
        }
        this.stepsText.gameObject.SetActive(_steps >= 0);
        this.stepsText.text = _steps >= 0 ? _steps.ToString() : string.Empty;
    }

    public void ToggleAnimation(bool _animate)
    {
        if (this.animator != null)
        {
            this.animator.SetBool(this.animationBoolName, _animate);
        }
    }
}
