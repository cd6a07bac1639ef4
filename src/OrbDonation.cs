using System;

/// <summary>
/// Orbs donated to this player by a clan mate, as read from a live ORBS_DONATED message or from
/// the stored player messages.
/// </summary>
[Serializable]
public class OrbDonation
{
    /// <summary>
    /// Message id on the server; empty for live messages, which are consumed by timestamp.
    /// </summary>
    public string id;
    public int amount;
    public OrbManager.OrbColor orbColor;
    /// <summary>
    /// Milliseconds since the Unix epoch.
    /// </summary>
    public long timestamp;
}
