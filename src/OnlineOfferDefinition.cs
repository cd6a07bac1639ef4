/// <summary>
/// An event offer of the server, asked for by tier of player.
/// </summary>
public class OnlineOfferDefinition : CollectionEntry
{
    public enum TierCategory
    {
        LOW,
        MEDIUM,
        HIGH
    }

    public string titleKey;
    public string startDate;
    public string endDate;
}
