using System;
using System.Collections.Generic;

/// <summary>
/// State of the clan war the player's clan takes part in, as read by ClanWarsGetDetails. The
/// detailed part (teams, arenas) is only filled when the server sends it (isDetailed).
/// </summary>
public class ClanWarDetails
{
    public int yourScore;
    public int enemyScore;
    public int xp;
    public int fame;
    public TimeSpan timeLeft;
    public DateTime lastHeartbeat;
    public bool isDetailed;
    public bool isParticipant;
    public ExtraData extraData;

    /// <summary>
    /// War-wide settings and the teams and arenas of the war.
    /// </summary>
    public class ExtraData
    {
        public string ownerTeamId;
        public DateTime warStartedAt;
        public DateTime endDate;
        public long lastEventEpoch;
        public int deadZone;
        public int clamp;
        public int compatVersion;
        public int tier;
        public int yourXP;
        public int yourFame;
        public int maxXP;
        public int maxFame;
        public List<WarTeamData> teams = new List<WarTeamData>();
        public List<WarArenaData> arenas = new List<WarArenaData>();
    }

    /// <summary>
    /// One clan of the war with the orders its members gave.
    /// </summary>
    public class WarTeamData
    {
        public string teamId;
        public string teamName;
        public string bannerBase64;
        public int warPoints;
        public int totalRank;
        public int totalPrestige;
        public int memberCount;
        public int xp;
        public List<WarOrder> orders = new List<WarOrder>();
    }

    /// <summary>
    /// One arena (capture point): its score, multipliers, clamps, dead zones and heat for each
    /// side, and the players who attacked it.
    /// </summary>
    public class WarArenaData
    {
        public int score;
        public float multiplier;
        public DateTime nextAttack;
        public DateTime lastStateChange;
        public float multiplier1;
        public float multiplier2;
        public int clamp1;
        public int clamp2;
        public int deadZone1;
        public int deadZone2;
        public float heat1;
        public float heat2;
        public int fame;
        public int fame1;
        public int fame2;
        public long lastEventSeen;
        public List<WarAttackerEntry> attackers = new List<WarAttackerEntry>();
    }

    /// <summary>
    /// A player's attacks in the war; state 0 entries are left out of the arena lists.
    /// </summary>
    public class WarAttackerEntry
    {
        public string id;
        public string name;
        public int score;
        public int attackCount;
        public int state;
        public bool isYourTeam;
    }

    /// <summary>
    /// An order a clan member gave to the clan (order type, target arena, free text).
    /// </summary>
    public class WarOrder
    {
        public string playerId;
        public int orderType;
        public int targetIndex;
        public string extraData;
        public DateTime time;
    }

    /// <summary>
    /// An enemy player that can be attacked, with his power.
    /// </summary>
    public class WarPlayer
    {
        public string id;
        public int playerPower;
    }
}
