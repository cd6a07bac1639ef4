using System;
using GameSparks.Api.Responses;

/// <summary>
/// An offer (starter pack or special offer): its campaign properties and its content, fetched
/// from the server collection "shopOffers" under the offer id.
/// </summary>
public class GameOffer
{
    public GameOfferProperties properties;
    public GameOfferContent content;
    public bool isStarterPack;

    /// <summary>
    /// Fetches the content; the callback says whether it came. Offline it answers false at once.
    /// </summary>
    public void Initialize(Action<bool> _onComplete)
    {
        if (this.properties == null || FENLAREXOnlineManager.Instance == null || !FENLAREXOnlineManager.Instance.IsReady())
        {
            _onComplete(false);
            return;
        }
        FENLAREXOnlineManager.Instance.GetCollectionEntry(OnlineMessagesAdminMenu.SHOP_OFFERS_COLLECTION_NAME, this.properties.id, (LogEventResponse _response, GameOfferContent _content) =>
        {
            bool success = !_response.HasErrors && _content != null;
            if (success)
            {
                this.content = _content;
            }
            _onComplete(success);
        });
    }
}
