using System;

/// <summary>
/// The content of an offer, an entry of the server collection "shopOffers": the chests it sells
/// (offer2 and offer3 only in the three-offers layout), the window layout, and what the window
/// shows.
/// </summary>
[Serializable]
public class GameOfferContent : CollectionEntry
{
    public enum GameOffersWindowLayout
    {
        STATUE,
        STATUEWITHBOOSTER,
        ITEMSSCROOL,
        ITEMSSCROLLWITHBOOSTER,
        THREEOFFERS
    }

    public GameOffersWindowLayout windowLayout;
    public ChestReward.ChestRewardInfo offer1 = new ChestReward.ChestRewardInfo();
    public ChestReward.ChestRewardInfo offer2 = new ChestReward.ChestRewardInfo();
    public ChestReward.ChestRewardInfo offer3 = new ChestReward.ChestRewardInfo();
    public string backgroundImagePath;
    public int percentageOfSavings;
}
