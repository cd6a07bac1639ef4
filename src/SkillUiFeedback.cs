using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A skill or condition running on a fighter, shown over it: the icon and the effect (turns
/// left or amount, as a percentage for fractions), green when positive, red when negative.
/// Hidden when nothing is left.
/// </summary>
public class SkillUiFeedback : MonoBehaviour
{
    public Image icon;
    public Text valueLabel;
    public Color positiveColor = Color.green;
    public Color negativeColor = Color.red;

    public string Id { get; private set; }

    public bool IsInitialized()
    {
        return !string.IsNullOrEmpty(this.Id);
    }

    public void Initialize(string _id, Sprite _icon)
    {
        this.Id = _id;
        this.icon.sprite = _icon;
    }

    public void Refresh(float _value, bool _positive)
    {
        this.Refresh(_value, _positive, false);
    }

    /// <summary>
    /// With _isPassive a value below 1 is a share and shows as a percentage.
    /// </summary>
    public void Refresh(float _value, bool _positive, bool _isPassive)
    {
        if (_value <= 0f && !_positive)
        {
            this.gameObject.SetActive(false);
            return;
        }
        this.gameObject.SetActive(true);
        this.valueLabel.text = _isPassive && _value < 1f ? Mathf.RoundToInt(_value * 100f) + "%" : Mathf.RoundToInt(_value).ToString();
        this.valueLabel.color = _positive ? this.positiveColor : this.negativeColor;
    }
}
