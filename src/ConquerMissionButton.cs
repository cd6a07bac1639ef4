/// <summary>
/// Base of the map buttons for missions against another player's city or resources base; they
/// are set up and clicked like any mission button.
/// </summary>
public abstract class ConquerMissionButton : AbstractMissionButton
{
}
