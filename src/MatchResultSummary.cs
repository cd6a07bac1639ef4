/*
 * Builds a serializable summary of a multiplayer match from a GSData record. Top-level fields are
 * read directly, and each player's fields come from keys that start with "attacker" or "defender".
 * Numbers stored as strings parse to 0 when they are unreadable, missing long values become 0, and
 * an unreadable difficulty keeps the enum's default. LoadBaseMatch turns the event id into a
 * Resources path and loads the event asset from it.
 */
using System;
using GameSparks.Core;
using UnityEngine;

/// <summary>
/// The record the game server keeps of a multiplayer match: both players (level, fame, power,
/// life left), the winner, the event and difficulty, the uploaded replay and whether revenge
/// was taken or the reward claimed. Used to list past defences and to take revenge.
/// </summary>
[Serializable]
public class MatchResultSummary
{
    /// <summary>
    /// Resources folder of the event assets; the event id is appended as the asset name.
    /// </summary>
    public static readonly string MULTIPLAYER_EVENTS_FOLDER = "Matches/MultiplayerEvents/";

    [Serializable]
    public class PlayerSummary
    {
        public string playerId;
        public string name;
        public int cityLevel;
        public int fame;
        public int metalevel;
        public float remainingLifePercentage;
        public int totalPower;
        public long playerPower;
        public long combatPowerMean;

        /// <summary>
        /// Each key is the prefix followed by the field name. Example: the prefix "attacker" reads
        /// "attackerId", "attackerName" and "attackerCityLevel".
        /// </summary>
        public static PlayerSummary Read(GSData _data, string _prefix)
        {
            PlayerSummary summary = new PlayerSummary();
            summary.playerId = _data.GetString(_prefix + "Id");
            summary.name = _data.GetString(_prefix + "Name");
            // Read as strings and parsed; a missing or non-numeric value gives 0.
            summary.cityLevel = ParseInt(_data.GetString(_prefix + "CityLevel"));
            summary.fame = ParseInt(_data.GetString(_prefix + "Fame"));
            summary.metalevel = ParseInt(_data.GetString(_prefix + "Metalevel"));
            summary.remainingLifePercentage = ParseFloat(_data.GetString(_prefix + "RemainingLifePercentage"));
            summary.totalPower = ParseInt(_data.GetString(_prefix + "TotalPower"));
            // Read as longs; a missing key gives 0 through the null coalescing.
            summary.playerPower = _data.GetLong(_prefix + "PlayerPower") ?? 0;
            summary.combatPowerMean = _data.GetLong(_prefix + "CombatPowerMean") ?? 0;
            return summary;
        }
    }

    public string id;
    /// <summary>
    /// Created up front so a summary made without CreateInstance still has both players.
    /// </summary>
    public PlayerSummary attacker = new PlayerSummary();
    public PlayerSummary defender = new PlayerSummary();
    public string winnerId;
    public string eventId;
    public string uploadId;
    public string matchSnapshotId;
    public MatchDifficulties difficulty;
    public long attackerFameDiff;
    public long revengeTaken;
    public bool rewardClaimed;
    public string gameVersion;
    public long compatibilityVersion;

    /// <summary>
    /// Reads a match result as the server returns it (the same fields the game saved).
    /// </summary>
    public static MatchResultSummary CreateInstance(GSData _data)
    {
        MatchResultSummary summary = new MatchResultSummary();
        summary.id = _data.GetString("id");
        summary.attacker = PlayerSummary.Read(_data, "attacker");
        summary.defender = PlayerSummary.Read(_data, "defender");
        summary.winnerId = _data.GetString("winnerId");
        summary.eventId = _data.GetString("eventId");
        summary.uploadId = _data.GetString("uploadId");
        summary.matchSnapshotId = _data.GetString("matchSnapshotId");
        MatchDifficulties difficulty;
        // On failure to parse, difficulty keeps its default value.
        if (Enum.TryParse(_data.GetString("matchDifficulty"), out difficulty))
        {
            summary.difficulty = difficulty;
        }
        summary.attackerFameDiff = _data.GetLong("attackerFameDiff") ?? 0;
        summary.revengeTaken = _data.GetLong("revengeTaken") ?? 0;
        // Any non-zero value means claimed, and a missing key means not claimed.
        summary.rewardClaimed = (_data.GetLong("rewardClaimed") ?? 0) != 0;
        summary.gameVersion = _data.GetString("gameVersion");
        summary.compatibilityVersion = _data.GetLong("compatibilityVersion") ?? 0;
        return summary;
    }

    public string GetId()
    {
        return this.id;
    }

    /// <summary>
    /// The multiplayer event the match was played in.
    /// </summary>
    public T LoadBaseMatch<T>() where T : BaseMatch
    {
        // Without an event id nothing is loaded and null is returned.
        if (string.IsNullOrEmpty(this.eventId))
        {
            return null;
        }
        // Resources.Load returns null when no asset of type T is at that path.
        return Resources.Load<T>(MULTIPLAYER_EVENTS_FOLDER + this.eventId);
    }

    private static int ParseInt(string _value)
    {
        int result;
        // The TryParse result is ignored: on failure result is 0, so null, empty or non-numeric
        // text yields 0.
        int.TryParse(_value, out result);
        return result;
    }

    private static float ParseFloat(string _value)
    {
        float result;
        // Invariant culture makes "0.5" parse the same on every device locale; a failure gives 0.
        float.TryParse(_value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out result);
        return result;
    }
}
