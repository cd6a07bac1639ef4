using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A skill slot on a fighter card in the lineup panel: the skill's icon and level, with its
/// tooltip.
/// </summary>
public class SkillPreviewInfo : MonoBehaviour
{
    public Image icon;
    public Text levelLabel;
    public SkillTooltipButton tooltipButton;

    public void Initialize(ActiveSkillSO _skill, FighterData _fighter)
    {
        if (_skill == null)
        {
            this.ToggleOff();
            return;
        }
        this.gameObject.SetActive(true);
        int level = _fighter.GetSkillLevel(_skill.ID());
        this.icon.sprite = _skill.spriteIcon;
        if (this.levelLabel != null)
        {
            this.levelLabel.text = (level + 1).ToString();
        }
        if (this.tooltipButton != null)
        {
            this.tooltipButton.Initialize(_skill, level);
        }
    }

    public void ToggleOff()
    {
        this.gameObject.SetActive(false);
    }
}
