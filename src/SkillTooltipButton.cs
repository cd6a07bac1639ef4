using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A skill's icon whose tooltip gives the skill's name and its description at the fighter's level.
/// </summary>
public class SkillTooltipButton : FENLAREXTooltipButton
{
    public Image icon;

    private SkillScriptableObject skill;
    private int level;

    public void Initialize(SkillScriptableObject _skill, int _level)
    {
        this.skill = _skill;
        this.level = _level;
        if (this.icon != null)
        {
            this.icon.sprite = _skill.spriteIcon;
        }
    }

    public override string GetTitle()
    {
        return this.skill != null ? RebornLocalization.Get(this.skill.nameKey) : null;
    }

    public override string GetDescription()
    {
        return this.skill != null ? this.skill.GetLocalizedDescriptionWithValues(this.level) : null;
    }
}
