using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A fighter's line in the results window: name, health left and the experience won, with a
/// level-up notice (OnLevelUp, with the fighter's id) when the experience raises its level.
/// </summary>
public class EndGameFighterInfo : MonoBehaviour
{
    public static event Action<string> OnLevelUp;

    public Text nameLabel;
    public Slider healthBar;
    public Text experienceLabel;
    public GameObject levelUpParent;

    public void Initialize(FighterData _data, float _normalizedHealth, int _experience, bool _levelUp)
    {
        this.nameLabel.text = _data.name;
        this.healthBar.value = _normalizedHealth;
        this.experienceLabel.text = "+" + _experience;
        this.levelUpParent.SetActive(_levelUp);
        if (_levelUp && OnLevelUp != null)
        {
            OnLevelUp(_data.id);
        }
    }
}
