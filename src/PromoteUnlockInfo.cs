using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An unlock of the next level in the promote view: its icon (the skill's when the fighter holds
/// it) and its name with its value.
/// </summary>
public class PromoteUnlockInfo : MonoBehaviour
{
    public Image icon;
    public Text unlockName;
    public Text unlockValue;

    public FighterManager.UnlockInfo.UnlockEntry UnlockEntry { get; private set; }

    public void Initialize(FighterData _fighter, FighterManager.UnlockInfo.UnlockEntry _entry)
    {
        this.UnlockEntry = _entry;
        this.icon.sprite = this.GetIcon(_fighter, _entry.unlockType);
        this.unlockName.text = RebornLocalization.Get("UNLOCK_" + _entry.unlockType.ToString().ToUpperInvariant());
        this.unlockName.ArabicFix();
        if (this.unlockValue != null)
        {
            this.unlockValue.text = (_entry.value + 1).ToString();
        }
    }

    /// <summary>
    /// The icon of the skill in the unlock's slot, or the unlock type's icon.
    /// </summary>
    private Sprite GetIcon(FighterData _fighter, UnlockTypes _type)
    {
        int index = -1;
        bool passive = false;
        switch (_type)
        {
            case UnlockTypes.ActiveSkill1: index = 0; break;
            case UnlockTypes.ActiveSkill2: index = 1; break;
            case UnlockTypes.PassiveSkill1: index = 0; passive = true; break;
            case UnlockTypes.PassiveSkill2: index = 1; passive = true; break;
            case UnlockTypes.PassiveSkill3: index = 2; passive = true; break;
        }
        if (index >= 0)
        {
            string skillId = _fighter.GetSkillAtIndex(index, passive);
            SkillScriptableObject skill = string.IsNullOrEmpty(skillId) ? null : FighterManager.Instance.LoadSkill(skillId, passive);
            if (skill != null)
            {
                return skill.spriteIcon;
            }
        }
        return FighterManager.Instance.GetUnlockTypeIcon(_type);
    }
}
