using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tooltip of an enemy fighter in combat: name and power of the fighter whose label or life
/// bar was touched.
/// </summary>
public class FighterTooltip : FENLAREXTooltip
{
    public override Tooltip Show(RectTransform _target, Vector2 _offset, ToolTipManager.TOOLTIP_POSITION _toolTipPosition, Action _doAnimation)
    {
        Tooltip shown = base.Show(_target, _offset, _toolTipPosition, _doAnimation);
        LifeBar lifeBar = _target.GetComponentInParent<LifeBar>();
        FighterNameInfo nameInfo = _target.GetComponentInParent<FighterNameInfo>();
        AbstractFighter fighter = lifeBar != null ? lifeBar.Fighter : (nameInfo != null ? nameInfo.Fighter : null);
        if (fighter != null)
        {
            this.title.text = fighter.HasData() ? fighter.Data.name : fighter.name;
            this.title.ArabicFix();
            this.description.text = string.Format("{0}: {1}", RebornLocalization.Get("POWER"), fighter.MyStats.GetPower(false));
        }
        return shown;
    }
}
