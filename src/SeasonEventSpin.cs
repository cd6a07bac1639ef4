/// <summary>
/// The season event's spin building; selecting it opens the spin minigame window.
/// </summary>
public class SeasonEventSpin : Building
{
}
