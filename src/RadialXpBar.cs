using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A round bar filled with the progress inside the current level, with the level number.
/// </summary>
public class RadialXpBar : MonoBehaviour
{
    public Image fill;
    public Text levelText;

    public void Initialize(ExperienceModuleGeneric _module, int _xp)
    {
        this.fill.fillAmount = _module.GetLevelProgress(_xp);
        if (this.levelText != null)
        {
            this.levelText.text = _module.GetLevel(_xp).ToString();
        }
    }
}
