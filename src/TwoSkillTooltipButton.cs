/*
 * A tooltip button carrying the FighterData whose active skills TwoSkillTooltip lists.
 */
using UnityEngine;

public class TwoSkillTooltipButton : FENLAREXTooltipButton {

	public FighterData fighterData;
}
