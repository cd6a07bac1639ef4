using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;

/// <summary>
/// One leaderboard entry returned by the matchmaking leaderboard request.
/// </summary>
public class LeaderboardPlayerInfo
{
    public string userId;
    public string username;
    public int score1;
    public int score2;
    public bool isOnline;
    public string gameDataUploadId;

    /// <summary>
    /// Reads the entries the server lists under the leaderboard's short code in the script data;
    /// null when there is no such list. Entries without a user id are skipped.
    /// </summary>
    public static List<LeaderboardPlayerInfo> GetPlayers(string _leaderboardCode, LogEventResponse _response)
    {
        if (_response == null || _response.ScriptData == null)
        {
            return null;
        }

        List<GSData> entries = _response.ScriptData.GetGSDataList(_leaderboardCode);
        if (entries == null)
        {
            return null;
        }

        List<LeaderboardPlayerInfo> players = new List<LeaderboardPlayerInfo>();
        for (int i = 0; i < entries.Count; i++)
        {
            GSData entry = entries[i];
            string userId = entry.GetString("userId");
            if (string.IsNullOrEmpty(userId))
            {
                continue;
            }
            LeaderboardPlayerInfo player = new LeaderboardPlayerInfo();
            player.userId = userId;
            player.username = entry.GetString("userName");
            player.score1 = entry.GetInt("SCORE1") ?? 0;
            player.score2 = entry.GetInt("SCORE2") ?? 0;
            player.isOnline = entry.GetBoolean("online") ?? false;
            player.gameDataUploadId = entry.GetString("gameDataUploadId");
            players.Add(player);
        }
        return players;
    }
}
