/*
 * Builds one skill row per active skill of a fighter by cloning a template row, and always builds
 * at least MIN_SKILLS rows. For example, a fighter with one skill gets two rows: one bound to the
 * skill and one initialized with the fighter alone. A fighter with no skills hides the panel and
 * makes Initialize return false. StopAll forwards to every clone.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class FighterSkillsInfo : MonoBehaviour
{
    public Text fighterName;
    public SkillCombatInfo skillCombatInfo;
    List<SkillCombatInfo> skillCombatInfoCopies = new List<SkillCombatInfo>();

    static readonly int MIN_SKILLS = 2;

    public bool Initialize(AbstractFighter _fighter)
    {
        if (_fighter.activeSkills.Count == 0)
        {
            gameObject.SetActive(false);
            return false;
        }

        // This takes the larger of the skill count and MIN_SKILLS, so 1 skill gives 2 rows and 5
        // skills give 5.
        int maxSkillsCount = _fighter.activeSkills.Count >= MIN_SKILLS ? _fighter.activeSkills.Count : MIN_SKILLS;

        for (int i = 0; i < maxSkillsCount; i++)
        {
            ActiveSkillSO activeSkillSO = null;
            if (i < _fighter.activeSkills.Count)
            {
                activeSkillSO = _fighter.activeSkills[i];
            }

            var copy = Instantiate(skillCombatInfo);
            // Passing false keeps the clone's local layout values under the template's parent
            // instead of its world position.
            copy.transform.SetParent(skillCombatInfo.transform.parent, false);
            if (activeSkillSO != null)
            {
                copy.Initialize(activeSkillSO, _fighter);
            }
            else
            {
                copy.Initialize(_fighter);
            }
            skillCombatInfoCopies.Add(copy);
        }

        // The template is hidden only after cloning, so each clone copies its original active
        // state.
        skillCombatInfo.gameObject.SetActive(false);
        fighterName.text = _fighter.GetFighterName();
        fighterName.ArabicFix();
        return true;
    }

    public void StopAll()
    {
        for (int i = 0; i < skillCombatInfoCopies.Count; i++)
        {
            skillCombatInfoCopies[i].StopAll();
        }
    }
}
