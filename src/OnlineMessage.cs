using System;

/// <summary>
/// A message for the player's inbox (info, gift, url, season end, clan action...). It travels
/// serialized in the "extra" field of the server message; the server message id replaces id on
/// arrival.
/// </summary>
[Serializable]
public class OnlineMessage
{
    public string id;
    public string titleKey;
    public string descriptionKey;
    /// <summary>
    /// Payload of the message type (gift JSON, url, clan action JSON...).
    /// </summary>
    public string body;
    public string source;
    public OnlineMessageType messageType;
    public OnlineMessageTarget messageTarget;
    /// <summary>
    /// Player ids the message goes to (TARGET_INDIVIDUAL).
    /// </summary>
    public string targetPlayerIds;
    public string targetGroupId;
    public string customTargetQuery;
    public bool isScheduled;
    /// <summary>
    /// UTC.
    /// </summary>
    public DateTime deliveryDate;
    /// <summary>
    /// UTC.
    /// </summary>
    public DateTime dateOfExpiry;
    public bool hasToPushNotifications;
    public bool hasToShowAutomatically;
    public string chestModelPath;
    public bool seen;
    /// <summary>
    /// True once the message was consumed (gift claimed...).
    /// </summary>
    public bool actionPerformed;
}
