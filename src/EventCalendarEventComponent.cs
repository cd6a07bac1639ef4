/*
 * Configures one calendar cell by scanning a manager's list for entries whose date range covers
 * the given day. It keeps the matching single-player events or offers and writes their count and
 * names into the label. A tap passes the kept lists to the static callbacks. Season events are
 * only labelled, so tapping their cell announces nothing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A cell of the events calendar for one day and one kind of event (single-player events, event
/// offers or season events): how many run that day and their names. Pressing a cell of events or
/// offers announces them, so the calendar lists their details.
/// </summary>
public class EventCalendarEventComponent : MonoBehaviour
{
    /// <summary>
    /// These are static, so all cells share one listener; while a callback is null, taps do
    /// nothing.
    /// </summary>
    public static Action<List<SerializableSinglePlayerEvent>> OnEventPressed;
    public static Action<List<OnlineOfferDefinition>> OnEventOfferPressed;

    public Text label;
    public RebornButton button;

    private List<SerializableSinglePlayerEvent> events = new List<SerializableSinglePlayerEvent>();
    private List<OnlineOfferDefinition> offers = new List<OnlineOfferDefinition>();

    private void Awake()
    {
        if (this.button != null)
        {
            // Without a button, the cell only shows its label.
            this.button.OnClickEvent += this.OnCellTouch;
        }
    }

    public void ConfigureSingleEventDay(DateTime _day)
    {
        List<string> names = new List<string>();
        foreach (SerializableSinglePlayerEvent singlePlayerEvent in SinglePlayerEventsManager.Instance.GetAllServerEvents())
        {
            if (IsOnDay(singlePlayerEvent.startDateString, singlePlayerEvent.endDateString, _day))
            {
                this.events.Add(singlePlayerEvent);
                names.Add(RebornLocalization.Get(singlePlayerEvent.titleKey));
            }
        }
        this.SetLabel(names);
    }

    public void ConfigureEventOfferDay(DateTime _day)
    {
        List<string> names = new List<string>();
        foreach (OnlineOfferDefinition offer in ShopOffersManager.Instance.TotalOffers)
        {
            if (IsOnDay(offer.startDate, offer.endDate, _day))
            {
                this.offers.Add(offer);
                // An offer with no title key shows its id instead.
                names.Add(string.IsNullOrEmpty(offer.titleKey) ? offer.id : RebornLocalization.Get(offer.titleKey));
            }
        }
        this.SetLabel(names);
    }

    public void ConfigureSeasonEventDay(DateTime _day)
    {
        List<string> names = new List<string>();
        List<SerializableSeasonEvent> seasonEvents = SeasonEventsManager.Instance.AllSeasonEvents;
        if (seasonEvents != null)
        {
            foreach (SerializableSeasonEvent seasonEvent in seasonEvents)
            {
                if (IsOnDay(seasonEvent.startDateString, seasonEvent.endDateString, _day))
                {
                    names.Add(RebornLocalization.Get(seasonEvent.titleKey));
                }
            }
        }
        this.SetLabel(names);
    }

    private void SetLabel(List<string> _names)
    {
        // Example: two matches give "2: A, B", and no match leaves the label empty.
        this.label.text = _names.Count > 0 ? string.Format("{0}: {1}", _names.Count, string.Join(", ", _names.ToArray())) : string.Empty;
    }

    private void OnCellTouch(GameObject _source)
    {
        if (this.events.Count > 0 && OnEventPressed != null)
        {
            OnEventPressed(this.events);
        }
        // Both checks run, so a cell holding both events and offers fires both callbacks.
        if (this.offers.Count > 0 && OnEventOfferPressed != null)
        {
            OnEventOfferPressed(this.offers);
        }
    }

    /// <summary>
    /// Whether the day falls between the start and end dates (both days included).
    /// </summary>
    private static bool IsOnDay(string _start, string _end, DateTime _day)
    {
        DateTime start;
        DateTime end;
        // Strings with no zone are read as UTC and every result is kept in UTC, so the day does
        // not shift with the device's time zone.
        DateTimeStyles styles = DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal;
        if (!DateTime.TryParse(_start, CultureInfo.InvariantCulture, styles, out start) || !DateTime.TryParse(_end, CultureInfo.InvariantCulture, styles, out end))
        {
            // If a start or end does not parse, the entry counts for no day at all.
            return false;
        }
        // Only the date parts are compared, so an entry that ends late on a day counts for that
        // whole day, and the end day is included.
        return start.Date <= _day.Date && _day.Date <= end.Date;
    }
}
