using GameSparks.Core;

/// <summary>
/// A match in progress against this player, as stored on the server by SaveOngoingMatch. The
/// snapshot itself is downloaded afterwards from its upload id.
/// </summary>
public class OngoingMatch
{
    public string matchSnapshotUploadId;
    public MatchSnapshot matchSnapshot;

    /// <summary>
    /// Reads one entry of the "ongoingMatches" list; the snapshot stays null until downloaded.
    /// </summary>
    public static OngoingMatch CreateInstance(GSData _data)
    {
        OngoingMatch ongoingMatch = new OngoingMatch();
        ongoingMatch.matchSnapshotUploadId = _data.GetString("matchSnapshotUploadId");
        return ongoingMatch;
    }
}
