/// <summary>
/// A random challenge of the world map. Winning it counts towards the harder challenges and marks
/// it to be removed from the map on the next entry.
/// </summary>
public class ChallengeMatch : BaseMatch
{
    public ChallengeMatch()
    {
        this.type = MatchTypes.CHALLENGE;
    }

    public override void DoSaveGameOperationsBeforeExit(MatchResult _result)
    {
        if (_result == null || !_result.IAmTheWinner())
        {
            return;
        }
        GameFSM.gameData.progress.AddChallengeWon(_result.matchSnapshot.difficulty);
        RandomMatchSnapshot snapshot = _result.matchSnapshot as RandomMatchSnapshot;
        if (snapshot != null)
        {
            GameFSM.gameData.progress.SetPendingChallengeIdToRemoveItLater(snapshot.id);
        }
    }
}
