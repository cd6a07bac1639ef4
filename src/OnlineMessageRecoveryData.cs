using System;
using System.Collections.Generic;

/// <summary>
/// One stored snapshot of a player's game, for the recovery tool. The short fields are the stored
/// form; the properties give them their names.
/// </summary>
[Serializable]
public class OnlineMessageRecoveryData
{
    public string PlayerID;
    /// <summary>
    /// HQ level.
    /// </summary>
    public int l;
    /// <summary>
    /// Time of the snapshot, milliseconds since the Unix epoch.
    /// </summary>
    public long t;
    /// <summary>
    /// Fame.
    /// </summary>
    public int f;
    /// <summary>
    /// Prestige.
    /// </summary>
    public int a;
    /// <summary>
    /// Power.
    /// </summary>
    public int b;
    /// <summary>
    /// Progress.
    /// </summary>
    public int c;
    /// <summary>
    /// Game data, base64.
    /// </summary>
    public string d;
    /// <summary>
    /// City level.
    /// </summary>
    public int e;

    /// <summary>
    /// Edits made with the recovery tool; not stored on the server.
    /// </summary>
    public List<string> ChangeLog = new List<string>();
    public bool WasSent;

    public int HqLevel { get { return this.l; } set { this.l = value; } }
    public int Fame { get { return this.f; } set { this.f = value; } }
    public int Prestige { get { return this.a; } set { this.a = value; } }
    public int Power { get { return this.b; } set { this.b = value; } }
    public int Progress { get { return this.c; } set { this.c = value; } }
    public int CityLevel { get { return this.e; } set { this.e = value; } }
    public long Timestamp { get { return this.t; } set { this.t = value; } }
    public string Base64 { get { return this.d; } set { this.d = value; } }

    public bool HasChanges
    {
        get { return this.ChangeLog != null && this.ChangeLog.Count > 0; }
    }

    public override string ToString()
    {
        return string.Format("Player: {0}\nHQ level: {1}  City level: {2}\nFame: {3}  Prestige: {4}  Power: {5}  Progress: {6}\nDate: {7}",
            this.PlayerID, this.l, this.e, this.f, this.a, this.b, this.c, GameSparksManager.EpochToDateTime(this.t).ToLocalTime());
    }
}
