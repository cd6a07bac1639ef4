/*
 * Turns combat events into floating labels. Each public method chooses the text, colour, duration
 * and icon, then hands them to FloatingLabelManager through one private Show. Pending images for
 * the next damage or life label are kept per fighter Transform in two dictionaries:
 * SetNextImageForLabel stores one, and the next label of that kind over that fighter takes and
 * removes it. A single instance is exposed through Instance, set in Awake and cleared on destroy
 * only if it is still this one.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The combat's floating labels over the fighters: damage (coloured by kind of attack, bigger
/// for criticals), healing, immunity, interruption and skill icons. A skill can hang its icon
/// on the next damage or life label shown over a fighter.
/// </summary>
public class FENLAREXLabelManager : MonoBehaviour
{
    public enum NextLabelImageType
    {
        DAMAGE,
        LIFE
    }

    private static readonly string DODGE_KEY = "DODGE_LABEL";
    private static readonly string BLOCK_KEY = "BLOCK_LABEL";
    private static readonly string IMMUNE_KEY = "IMMUNE_LABEL";
    private static readonly string INTERRUPTED_KEY = "INTERRUPTED_LABEL";

    public static FENLAREXLabelManager Instance { get; private set; }

    public Color damageColor = Color.red;
    public Color criticalColor = new Color(1f, 0.5f, 0f);
    public Color conditionDamageColor = new Color(0.6f, 0f, 0.6f);
    public Color lifeColor = Color.green;
    public Color neutralColor = Color.white;
    public float labelTime = 1f;
    public float criticalLabelTime = 1.5f;

    /// <summary>
    /// At most one pending image exists per target and kind. Setting it again replaces the old one,
    /// and each image is used only once.
    /// </summary>
    private Dictionary<Transform, Sprite> nextDamageImages = new Dictionary<Transform, Sprite>();
    private Dictionary<Transform, Sprite> nextLifeImages = new Dictionary<Transform, Sprite>();

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        // The check keeps a newer instance from being cleared when an older one is destroyed.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void SetNextImageForLabel(Transform _target, Sprite _image, NextLabelImageType _type)
    {
        Dictionary<Transform, Sprite> images = _type == NextLabelImageType.DAMAGE ? this.nextDamageImages : this.nextLifeImages;
        images[_target] = _image;
    }

    public void ShowDamageLabel(Transform _target, float _damage, AttackTypes _type, bool _critical)
    {
        // Without a damage type, the colour depends only on the attack type and the critical flag.
        this.ShowDamageLabel(_target, _damage, _type, _critical, DamageTypes.NONE);
    }

    /// <summary>
    /// A damage label: the amount (negative for damage), or the word for a dodge or a block when
    /// nothing got through.
    /// </summary>
    public void ShowDamageLabel(Transform _target, float _damage, AttackTypes _type, bool _critical, DamageTypes _damageType)
    {
        string text;
        Color color;
        // A zero-damage dodge or block shows the word instead of 0; any other zero amount shows 0.
        if (_damage == 0f && (_type == AttackTypes.DODGE || _type == AttackTypes.BLOCK))
        {
            text = RebornLocalization.Get(_type == AttackTypes.DODGE ? DODGE_KEY : BLOCK_KEY);
            color = this.neutralColor;
        }
        else
        {
            // The amount is rounded to the nearest integer, so -12.6 shows -13, or -13! when
            // critical.
            text = Mathf.RoundToInt(_damage).ToString();
            if (_critical)
            {
                text += "!";
            }
            // Critical wins over every other colour. Otherwise a condition attack type or any
            // damage type gives the condition colour, and everything else gets the plain damage
            // colour.
            color = _critical ? this.criticalColor : (_type == AttackTypes.DAMAGE_CONDITION || _damageType != DamageTypes.NONE ? this.conditionDamageColor : this.damageColor);
        }

        // The pending damage image is taken before Show runs, so it is used up even when no label
        // can be shown.
        FloatingLabel label = this.Show(text, color, _target, _critical ? this.criticalLabelTime : this.labelTime, this.TakeImage(this.nextDamageImages, _target));
        if (label != null)
        {
            // Only damage labels get direction -1; other labels keep whatever ShowLabel gave them.
            label.direction = -1;
        }
    }

    public void ShowLifeLabel(Transform _target, float _life)
    {
        // Life is rounded and prefixed with +, so 7.4 shows +7; a pending life image is taken for
        // it.
        this.Show("+" + Mathf.RoundToInt(_life), this.lifeColor, _target, this.labelTime, this.TakeImage(this.nextLifeImages, _target));
    }

    public void ShowIcon(Transform _target, Sprite _icon)
    {
        this.Show(string.Empty, this.neutralColor, _target, this.labelTime, _icon);
    }

    /// <summary>
    /// The fighter resisted a condition (with its icon); by its modifiers it is immune to it.
    /// </summary>
    public void ShowInmuneLabel(Transform _target, DamageCondition.DamageConditionSerializable _condition, bool _byModifiers)
    {
        Sprite icon = _condition != null && _condition.damageCondition != null ? _condition.damageCondition.icon : null;
        // The label uses the neutral colour when the fighter is immune by modifiers and the life
        // colour otherwise. The icon is null when the condition or its definition is missing.
        this.Show(RebornLocalization.Get(IMMUNE_KEY), _byModifiers ? this.neutralColor : this.lifeColor, _target, this.labelTime, icon);
    }

    public void ShowInterrumptedLabel(Transform _target)
    {
        this.Show(RebornLocalization.Get(INTERRUPTED_KEY), this.neutralColor, _target, this.labelTime, null);
    }

    private Sprite TakeImage(Dictionary<Transform, Sprite> _images, Transform _target)
    {
        Sprite image;
        if (_images.TryGetValue(_target, out image))
        {
            _images.Remove(_target);
        }
        // image is null when nothing was pending, since TryGetValue leaves its default.
        return image;
    }

    private FloatingLabel Show(string _text, Color _color, Transform _target, float _time, Sprite _icon)
    {
        // No label is made without a label manager or a target, and callers get null.
        if (FloatingLabelManager.Instance == null || _target == null)
        {
            return null;
        }
        FloatingLabel label = FloatingLabelManager.Instance.ShowLabel(_text, _target, _time, false, _icon);
        // The colour is set after ShowLabel returns, overriding whatever colour it started with.
        label.myLabel.color = _color;
        return label;
    }
}
