/*
 * Fills two icon and description slots from the active skills of the target button's fighter. Only
 * the first two skills that load are used, and a skill that fails to load takes no slot.
 * Visibility follows the count: with 0 skills only a "no skills" text shows in the first
 * description, with 1 the second slot is hidden, and with 2 or more both slots show.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class TwoSkillTooltip : FENLAREXTooltip
{
	public Image skill1;
	public Text descr1;
	public Image skill2;
	public Text descr2;

	public override Tooltip Show (RectTransform _target, Vector2 _offset, ToolTipManager.TOOLTIP_POSITION _toolTipPosition, Action _doAnimation)
	{
		Tooltip toolTipResult = base.Show(_target, _offset, _toolTipPosition, _doAnimation);
		
		TwoSkillTooltipButton tooltipButton = _target.GetComponent<TwoSkillTooltipButton>();
		// A target without a TwoSkillTooltipButton gets the base tooltip unchanged.
		if(tooltipButton != null)
		{
			int skillCount = 0;
			foreach(var skillInfo in tooltipButton.fighterData.activeSkills)
			{
				SkillScriptableObject skill = FighterManager.Instance.LoadSkill(skillInfo.Key, false);
				if(skill == null)
					continue;

				// The third and later skills match neither branch and are ignored.
				if(skillCount == 0)
				{
					skill1.sprite = skill.spriteIcon;
					descr1.text = skill.GetLocalizedDescriptionWithValues(skillInfo.Value);
					descr1.text += RebornLocalization.Get ("ACTIVE_SKILL_TOOLTIP");
					descr1.ArabicFix();
					skillCount++;
				}
				else if(skillCount == 1)
				{
					skill2.sprite = skill.spriteIcon;
					descr2.text = skill.GetLocalizedDescriptionWithValues(skillInfo.Value);
					descr2.text += RebornLocalization.Get ("ACTIVE_SKILL_TOOLTIP");
					descr2.ArabicFix();
					skillCount++;
				}
				
			}

			if(skillCount == 0)
			{
				descr1.gameObject.SetActive (true);
				descr1.text = RebornLocalization.Get ("NO_SKILLS_YET_TOOLTIP");
				descr1.ArabicFix();
				skill1.gameObject.SetActive(false);
				skill2.gameObject.SetActive(false);
				descr2.gameObject.SetActive(false);
			}
			else if(skillCount == 1)
			{
				skill1.gameObject.SetActive(true);
				descr1.gameObject.SetActive (true);
				skill2.gameObject.SetActive(false);
				descr2.gameObject.SetActive(false);
			}
			else
			{
				skill1.gameObject.SetActive(true);
				descr1.gameObject.SetActive (true);
				skill2.gameObject.SetActive(true);
				descr2.gameObject.SetActive(true);
			}
		}

		return toolTipResult;
	}

}
