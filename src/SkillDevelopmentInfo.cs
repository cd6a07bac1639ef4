/*
 * Fills one developer-panel slot with the fighter skill chosen by unlockType, and wires its
 * controls to edit that skill on the FighterData. Initialize picks the slot's skill id by its
 * position in the active or passive skill dictionary and loads the skill through FighterManager.
 * On success it fills the icon, name, description and level dropdown; if loading fails it shows an
 * error name and a button that strips the id and reopens the window. Initialize adds listeners
 * every time it runs and only Close removes them, so Close must run before the row is initialized
 * again or the handlers stack.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SkillDevelopmentInfo : MonoBehaviour
{
    /// <summary>
    /// Chooses the slot this row shows: the first or second active skill, or the first, second or
    /// third passive skill; any other value leaves the row on its placeholder text.
    /// </summary>
    public UnlockTypes unlockType;
    public Image skillIcon;
    public Text nameLabel;
    public Text descriptionLabel;
    public Dropdown levelDropdown;
    
    public Button selectSkillButton;
    public Button cleanSkill;

    public void Initialize(FighterData _fighter, FighterDeveloperWindow _developerWindow)
    {
        bool passive = false;
        string skillId = null;
        // The key arrays are sized before the null checks below; a null activeSkills or
        // passiveSkills dictionary gives an empty array.
        string[] activeSkillKeys = new string[_fighter.activeSkills != null ? _fighter.activeSkills.Keys.Count : 0];
        string[] passiveSkillKeys = new string[_fighter.passiveSkills != null ? _fighter.passiveSkills.Keys.Count : 0];
        if (_fighter.activeSkills != null)
        {
            _fighter.activeSkills.Keys.CopyTo(activeSkillKeys, 0);
        }

        if (_fighter.passiveSkills != null)
        {
            _fighter.passiveSkills.Keys.CopyTo(passiveSkillKeys, 0);
        }
        
        // The slot is chosen by position, as the Nth key in the dictionary's key order. Example:
        // with two active skills, ActiveSkill2 takes activeSkillKeys[1]; with only one, skillId
        // stays null and the placeholder branch runs.
        if (unlockType == UnlockTypes.ActiveSkill1)
        {
            if (_fighter.activeSkills != null && _fighter.activeSkills.Count > 0)
            {
                skillId = activeSkillKeys[0];
            }
        }
        else if (unlockType == UnlockTypes.ActiveSkill2)
        {
            if (_fighter.activeSkills != null && _fighter.activeSkills.Count > 1)
            {
                skillId = activeSkillKeys[1];
            }
        }
        else if (unlockType == UnlockTypes.PassiveSkill1)
        {
            if (_fighter.passiveSkills != null && _fighter.passiveSkills.Count > 0)
            {
                skillId = passiveSkillKeys[0];
            }
            // passive is set even when the slot is empty, so the select button below still opens
            // the passive skill list for this slot.
            passive = true;
        }
        else if (unlockType == UnlockTypes.PassiveSkill2)
        {
            if (_fighter.passiveSkills != null && _fighter.passiveSkills.Count > 1)
            {
                skillId = passiveSkillKeys[1];
            }
            passive = true;
        }
        else if (unlockType == UnlockTypes.PassiveSkill3)
        {
            if (_fighter.passiveSkills != null && _fighter.passiveSkills.Count > 2)
            {
                skillId = passiveSkillKeys[2];
            }
            passive = true;
        }

        SkillScriptableObject skill = null;
        int skillLevel = 0;
        if (!string.IsNullOrEmpty(skillId))
        {
            skill = FighterManager.Instance.LoadSkill(skillId, passive);
            if (skill != null)
            {
                // The level comes from the fighter's own record for this id, and it drives both
                // the description values and the dropdown's starting index.
                skillLevel = _fighter.GetSkillLevel(skillId, passive, false);
                skillIcon.sprite = skill.spriteIcon;
                nameLabel.text = RebornLocalization.Get(skill.nameKey);
                descriptionLabel.text = skill.GetLocalizedDescriptionWithValues(skillLevel);
                // Setting value before AddListener means this first assignment cannot reach the
                // LevelUpSkill handler.
                levelDropdown.value = skillLevel;
                levelDropdown.onValueChanged.AddListener(arg0 =>
                {
                    // The dropdown index is passed as the new level, and
                    // FighterDeveloperWindow.Reset is called afterward.
                    _fighter.LevelUpSkill(skillId, passive, levelDropdown.value);
                    FighterDeveloperWindow.Reset();
                });

                cleanSkill.gameObject.SetActive(false);
            }
            else
            {
                cleanSkill.gameObject.SetActive(true);
                nameLabel.text = "<color=red>ERROR LOADING SKILL: " + skillId + "</color>";
                cleanSkill.onClick.AddListener(() =>
                {
                    // Removing the id from both the passive and the active list clears it
                    // whichever list holds it; the window is then closed and reopened with its own
                    // fighter and menu so every row is rebuilt.
                    _fighter.RemoveSkill(skillId, passive);
                    _fighter.RemoveSkill(skillId, !passive);
                    _developerWindow.Close();
                    _developerWindow.Open(_developerWindow.MyFighterData, _developerWindow.MyDeveloperMenu);
                });
            }
        }
        else
        {
            skillIcon.sprite = null;
            nameLabel.text = unlockType.ToString();
            descriptionLabel.text = unlockType.ToString() + " Description";
            // With no skill, level 0 is shown and no dropdown listener is attached, so changing
            // the level here has no effect.
            levelDropdown.value = 0;
        }

        // skill and skillLevel are captured as they are now: null and 0 for an empty or failed
        // slot. The selection window receives them as the current skill to replace.
        selectSkillButton.onClick.AddListener(() =>
        {
            _developerWindow.skillsWindow.Open(_fighter, skill, skillLevel, passive);
        });

    }

    /// <summary>
    /// Detaches every listener that Initialize added; this must run before the row is reused.
    /// </summary>
    public void Close()
    {
        selectSkillButton.onClick.RemoveAllListeners();
        levelDropdown.onValueChanged.RemoveAllListeners();      
        cleanSkill.onClick.RemoveAllListeners();      
    }
}
