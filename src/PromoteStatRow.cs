using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A stat row of the promote view: icon, name, the value now and at the next level.
/// </summary>
public class PromoteStatRow : MonoBehaviour
{
    public Image icon;
    public Text statName;
    public Text value;
    public Text nextValue;
    public Image background;

    public void Initialize(Sprite _sprite, string _statName, int _value, int _nextValue, bool _background)
    {
        this.icon.sprite = _sprite;
        this.statName.text = RebornLocalization.Get("STAT_" + _statName);
        this.statName.ArabicFix();
        this.value.text = _value.ToString();
        this.nextValue.text = _nextValue.ToString();
        if (this.background != null)
        {
            this.background.enabled = _background;
        }
    }

    /// <summary>
    /// Counts the value up from _from to _to (the level-up), the next value hidden meanwhile.
    /// </summary>
    public Tween RowAnimation(int _from, int _to)
    {
        this.nextValue.gameObject.SetActive(false);
        this.value.text = _from.ToString();
        int shown = _from;
        return DOTween.To(() => shown, x => { shown = x; this.value.text = x.ToString(); }, _to, 0.5f);
    }
}
