using System;

/// <summary>
/// What the offer campaign says about an offer: its id, until when it runs, whether the window
/// shows the countdown, the in-app products it sells and the id it is consumed under.
/// </summary>
[Serializable]
public class GameOfferProperties
{
    public string id;
    public DateTime expireDate;
    public bool showDuration;
    public string inApp1Id;
    public string inApp2Id;
    public string inApp3Id;
    public bool allowMultiplePurchases;
    public string consumeId;
}
