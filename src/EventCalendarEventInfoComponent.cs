using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of the events calendar's detail panel: the title and id of an event or offer, its dates
/// and the developers' notes.
/// </summary>
public class EventCalendarEventInfoComponent : MonoBehaviour
{
    public Text titleLabel;
    public Text datesLabel;
    public Text notesLabel;

    public void ConfigureEventInfo(SerializableSinglePlayerEvent _event)
    {
        this.titleLabel.text = string.Format("{0} ({1})", RebornLocalization.Get(_event.titleKey), _event.GetId());
        this.datesLabel.text = string.Format("{0} / {1} / {2}", _event.previewDateString, _event.startDateString, _event.endDateString);
        this.notesLabel.text = _event.developerNotes;
    }

    public void ConfigureEventOfferInfo(OnlineOfferDefinition _offer)
    {
        this.titleLabel.text = string.Format("{0} ({1})", RebornLocalization.Get(_offer.titleKey), _offer.id);
        this.datesLabel.text = string.Format("{0} / {1}", _offer.startDate, _offer.endDate);
        this.notesLabel.text = string.Empty;
    }
}
