using System;
using System.Collections.Generic;

/// <summary>
/// Set-up of one arena sent with ClanWarsSetupMatch, keyed there by arenaIndex.
/// </summary>
[Serializable]
public class ClanWarArenaConfig
{
    /// <summary>
    /// A negative index makes the arena take its position in the list.
    /// </summary>
    public int arenaIndex = -1;
    public float multiplier = 1f;
    public int clamp = 50;
    public int deadZone = 10;
    public int fame = 65;

    /// <summary>
    /// The arena as the attributes of the CLAN_WARS_SETUP_ARENAS "arenas" object.
    /// </summary>
    public Dictionary<string, object> ConvertToDictionary()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("arenaIndex", this.arenaIndex);
        data.Add("multiplier", this.multiplier);
        data.Add("clamp", this.clamp);
        data.Add("deadZone", this.deadZone);
        data.Add("fame", this.fame);
        return data;
    }
}
