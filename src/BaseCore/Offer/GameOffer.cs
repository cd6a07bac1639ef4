namespace BaseCore.Offer
{
    /// <summary>
    /// The offer window layouts under their former names.
    /// </summary>
    public static class GameOffer
    {
        public static class GameOfferWindowLayout
        {
            public const GameOfferContent.GameOffersWindowLayout Statue = GameOfferContent.GameOffersWindowLayout.STATUE;
        }
    }
}
