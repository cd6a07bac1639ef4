/*
 * Shows one milestone on a fighter's unlock track. A rank-up shows the rank number and the
 * fighter's class sprite. Any other unlock shows localized level and rank texts and an icon. Once
 * the fighter has reached the milestone, that icon is the fighter's own skill icon with the glow
 * on; before that it is the generic unlock icon. A slider and an indicator show progress toward
 * the next unlock. Init resets visibility before ConfigureComponent fills the values.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIFighterUnlockItemComponent : MonoBehaviour
{
    public Image UnlockeableImage;
	public Text LevelText;
	public Text RankText;
	public Slider ProgressSlider;
    public GameObject Glow;
    public GameObject Indicator;


    [Header("Rank Up base")]
    public Text RankUPRankText;
    public Image TypeGladidatorImage;



    /// <summary>
    /// Makes the image and texts visible and hides the indicator. ConfigureComponent may turn the
    /// indicator back on through GetSliderValue.
    /// </summary>
    public void Init()
    {
        if (UnlockeableImage != null)
            UnlockeableImage.gameObject.SetActive(true);

        if (LevelText != null)
            LevelText.gameObject.SetActive(true);

        if (RankText != null)
            RankText.gameObject.SetActive(true);

        if(Indicator!=null)
            Indicator.SetActive(false);
    }

	public void ConfigureComponent(int itemMetaLevel, UnlockTypes unlockType, FighterData fighter, int nextUnlockMetalevel)
	{
        int fighterMetalevel = fighter.GetMetaLevel();
        if (unlockType == UnlockTypes.RankUp)
        {

            if (RankUPRankText != null)
            {
                // Shows the zero-based rank plus 1 as a bare number, with no label.
                RankUPRankText.text = (FighterManager.Instance.GetLevelDataFromMetaLevel(itemMetaLevel).rank + 1).ToString();
            }

            if (TypeGladidatorImage != null)
            {
                TypeGladidatorImage.overrideSprite = FighterManager.Instance.GetClassSprite(fighter.type);
            }
        }
        else
        {
            //set level
            if (LevelText != null)
            {
                LevelText.text = RebornLocalization.Get("_LEVEL") + " " + (FighterManager.Instance.GetLevelDataFromMetaLevel(itemMetaLevel).lvl + 1);
                LevelText.ArabicFix();
            }

            //set rank
            if (RankText != null)
            {
                RankText.text = RebornLocalization.Get("_RANK") + " " + (FighterManager.Instance.GetLevelDataFromMetaLevel(itemMetaLevel).rank + 1);
                RankText.ArabicFix();
            }

            if (UnlockeableImage != null)
            {
                // A milestone counts as reached when its meta level is at or below the fighter's:
                // a fighter at 10 sees an item at 10 as reached, with glow.
                if (itemMetaLevel <= fighterMetalevel)
                {
                    UnlockeableImage.overrideSprite = GetActiveSkillSprite(unlockType, fighter);
                    Glow.SetActive(true);
                }
                else
                {
                    Glow.SetActive(false);
                    UnlockeableImage.overrideSprite = FighterManager.Instance.GetUnlockTypeIcon(unlockType);
                }
			}
        }

        // Only milestones strictly behind the fighter show progress. Item 5, fighter 8 and next
        // unlock 12 give 8/12 ≈ 0.667 with the indicator on. A milestone at or ahead of the
        // fighter shows 0 with the indicator off.
        if (ProgressSlider != null)
        {
            if (itemMetaLevel < fighterMetalevel)
            {
                ProgressSlider.value = GetSliderValue(fighterMetalevel, nextUnlockMetalevel);
            }
            else if (itemMetaLevel >= fighterMetalevel)
            {
                ProgressSlider.value = 0.0f;
                Indicator.SetActive(false);
            }
        }
    }

    #region protected methods


    /// <summary>
    /// Returns the progress ratio and also sets the indicator. If the fighter is past the next
    /// unlock (15 &gt; 12), it returns 1 and hides the indicator. If they are equal (12/12), it
    /// returns 1 with the indicator shown.
    /// </summary>
    protected float GetSliderValue(int initLevel, int finalLevel)
    {
        float result = 0.0f;
		if (initLevel > finalLevel)
        {
            result = 1.0f;
			Indicator.SetActive(false);
        }
        else
        {
            // decimal.Divide keeps the integer division from truncating to 0 before the cast to
            // float.
            result = (float)decimal.Divide(initLevel, finalLevel);
            Indicator.SetActive(true);
        }

        return result;
    }

    /// <summary>
    /// Starts from the generic unlock icon and swaps in a skill icon only when a skill fills the
    /// requested slot. Skills load from GetSkillList(false) as active and GetSkillList(true) as
    /// passive, and null loads are skipped. A slot is the position in that load order: ActiveSkill2
    /// uses the second loaded active skill. If there are too few skills, the generic icon stays.
    /// </summary>
    protected Sprite GetActiveSkillSprite(UnlockTypes unlockType, FighterData fighter)
    {
        Sprite result = FighterManager.Instance.GetUnlockTypeIcon(unlockType);

        List<SkillScriptableObject> activeSkills = new List<SkillScriptableObject>();
        List<SkillScriptableObject> passiveSkills = new List<SkillScriptableObject>();

        foreach (var pair in fighter.GetSkillList(false))
        {
            SkillScriptableObject skill = FighterManager.Instance.LoadSkill(pair.Key, false);

            if (skill != null)
            {
                activeSkills.Add(skill);
            }
        }

        foreach (var pair in fighter.GetSkillList(true))
        {
            SkillScriptableObject skill = FighterManager.Instance.LoadSkill(pair.Key, true);

            if (skill != null)
            {
                passiveSkills.Add(skill);
            }
        }

        // Only the two active slot values are handled here. Passive slot values fall through to
        // the next switch unchanged.
        if (activeSkills.Count > 0)
        {
            switch (unlockType)
            {
                case UnlockTypes.ActiveSkill1:
                    if (activeSkills[0] != null)
                    {
                        result = activeSkills[0].spriteIcon;
                    }
                    break;

                case UnlockTypes.ActiveSkill2:
                    if (activeSkills.Count > 1)
                    {
                        if (activeSkills[1] != null)
                        {
                            result = activeSkills[1].spriteIcon;
                        }
                    }
                    break;

            }
        }

        if (passiveSkills.Count > 0)
        {
            switch (unlockType)
            {
                case UnlockTypes.PassiveSkill1:
                    if (passiveSkills[0] != null)
                    {
                        result = passiveSkills[0].spriteIcon;
                    }
                    break;
                case UnlockTypes.PassiveSkill2:
                    if (passiveSkills.Count > 1)
                    {
                        if (passiveSkills[1] != null)
                        {
                            result = passiveSkills[1].spriteIcon;
                        }
                    }
                    break;
                case UnlockTypes.PassiveSkill3:
                    if (passiveSkills.Count > 2)
                    {
                        if (passiveSkills[2] != null)
                        {
                            result = passiveSkills[2].spriteIcon;
                        }
                    }
                    break;
            }
        }

        return result;
    }
    #endregion
}
