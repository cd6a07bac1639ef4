/// <summary>
/// A UI element whose tooltip describes a building (UnlockTooltip reads it).
/// </summary>
public class BuildingTooltipButton : FENLAREXTooltipButton
{
    public Building building;
}
