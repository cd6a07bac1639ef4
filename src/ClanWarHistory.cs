using System;
using System.Collections.Generic;

/// <summary>
/// One finished clan war of the clan, as read by ClanWarsGetMatchHistory.
/// </summary>
public class ClanWarHistory
{
    public int fame;
    public int xp;
    public int maxFame;
    public int maxXP;
    public DateTime time;
    public DateTime startDate;
    public List<ClanWarDetails.WarTeamData> teams = new List<ClanWarDetails.WarTeamData>();
    public List<ClanWarDetails.WarAttackerEntry> attackers = new List<ClanWarDetails.WarAttackerEntry>();
}
