/*
 * Base asset for online messages: it holds the keys, flags, type and target shared by every
 * subclass, and each subclass must supply GenerateJson.
 */
using UnityEngine;

public abstract class OnlineMessagesSO : ScriptableObject {

    //Common data
    public string titleKey;
    public string messageKey;
    public string sourceKey;
    public bool hasToPushNotifications;
    public bool hasToShowAuto;
    public OnlineMessageType messageType;
    public OnlineMessageTarget messageTarget;

    public abstract string GenerateJson();

}
