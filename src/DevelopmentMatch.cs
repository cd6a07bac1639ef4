using UnityEngine;

/// <summary>
/// The match the developer tools play (MatchsFactory.defaultDevelopmentMatch); like any match
/// asset it only carries its settings and keeps no progress.
/// </summary>
[CreateAssetMenu(menuName = "Matches/DevelopmentMatch")]
public class DevelopmentMatch : ChallengeMatch
{
}
