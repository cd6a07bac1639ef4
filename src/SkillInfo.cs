/*
 * Fills a skill card from a skill asset and a zero-based level, setting the icon, the localised
 * name, an optional level label and the description, and running ArabicFix on each text after it
 * is set.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A skill card of the skill choice: icon, name, level and description, with its select button.
/// </summary>
public class SkillInfo : MonoBehaviour
{
    public Image skillImage;
    public Text skillName;
    public Text skillLevel;
    public Text skillDescription;
    public RebornButton selectButton;

    public SkillScriptableObject Skill { get; private set; }

    public void Initialize(SkillScriptableObject _skill, int _level)
    {
        this.Skill = _skill;
        this.skillImage.sprite = _skill.spriteIcon;
        this.skillName.text = RebornLocalization.Get(_skill.nameKey);
        this.skillName.ArabicFix();
        if (this.skillLevel != null)
        {
            // The label is one-based, so _level 0 shows the "_LEVEL" text followed by 1.
            this.skillLevel.text = RebornLocalization.Get("_LEVEL") + " " + (_level + 1);
            this.skillLevel.ArabicFix();
        }
        // A level past the skill's last entry shows the last entry's values.
        this.skillDescription.text = _skill.GetLocalizedDescriptionWithValues(_level);
        this.skillDescription.ArabicFix();
    }
}
