/// <summary>
/// The season event's merchant building; selecting it opens the season merchant window.
/// </summary>
public class SeasonEventMerchant : Building
{
}
