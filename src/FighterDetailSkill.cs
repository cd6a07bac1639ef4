/*
 * Fills a skill slot either with a skill (Initialize) or as empty (EmptySkill). The two methods
 * switch the same parts in opposite ways, so one slot can be reused. The name, level and empty
 * mark are optional and skipped when unassigned; the icon must be set.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A skill slot of a fighter's panel: the skill's icon, name and level, or the empty look.
/// </summary>
public class FighterDetailSkill : MonoBehaviour
{
    public Image icon;
    public Text skillName;
    public Text skillLevel;
    public GameObject emptyMark;

    public void Initialize(SkillScriptableObject _skill, int _level)
    {
        this.icon.gameObject.SetActive(true);
        this.icon.sprite = _skill.spriteIcon;
        if (this.skillName != null)
        {
            this.skillName.text = RebornLocalization.Get(_skill.nameKey);
            this.skillName.ArabicFix();
        }
        if (this.skillLevel != null)
        {
            this.skillLevel.gameObject.SetActive(true);
            // _level is zero-based, so level 0 is shown as "1".
            this.skillLevel.text = (_level + 1).ToString();
        }
        if (this.emptyMark != null)
        {
            this.emptyMark.SetActive(false);
        }
    }

    public void EmptySkill()
    {
        this.icon.gameObject.SetActive(false);
        if (this.skillName != null)
        {
            this.skillName.text = string.Empty;
        }
        if (this.skillLevel != null)
        {
            this.skillLevel.gameObject.SetActive(false);
        }
        if (this.emptyMark != null)
        {
            this.emptyMark.SetActive(true);
        }
    }
}
