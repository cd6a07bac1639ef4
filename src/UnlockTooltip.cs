/*
 * Fills the tooltip's title and description from the Building on the target's
 * BuildingTooltipButton. The title text is optional. The button component and the description text
 * are used without null checks.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UnlockTooltip : FENLAREXTooltip 
{
	public Text infoTitle;
	public Text infoDesc;

	public override Tooltip Show (RectTransform _target, Vector2 _offset, ToolTipManager.TOOLTIP_POSITION _toolTipPosition, Action _doAnimation)
	{
		Tooltip tooltip = base.Show(_target, _offset, _toolTipPosition, _doAnimation);

		BuildingTooltipButton buildingButton = _target.GetComponent <BuildingTooltipButton>();
		Building building = buildingButton.building;

		if(infoTitle != null)
		{
			infoTitle.text = RebornLocalization.Get(building.nameKey);
			infoTitle.ArabicFix();
		}

		infoDesc.text = RebornLocalization.Get(building.descriptionKey);
		infoDesc.ArabicFix();
		return tooltip;
	}
}
