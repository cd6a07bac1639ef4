/*
 * Builds a calendar view that lays out one month as four parallel columns of per-day cells, plus a
 * detail panel. It renders only after single-player events, event offers and season events have
 * all finished loading. OnEnable hooks the load-complete callbacks; each sets its flag and calls
 * InitIfReady, which renders only once all three flags are true. The month comes from the year and
 * month dropdowns or is stepped with the arrow keys, and each rebuild first destroys the previous
 * cells through the shared elements list. Pressing an event cell fills the detail panel through
 * GenerateEventInfo or GenerateEventOfferInfo.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class EventsCalendar : MonoBehaviour
{
    #region PublicVariables
    /// <summary>
    /// The year dropdown's index is treated as an offset from the year in its first option, so the
    /// option texts must parse as integers in consecutive one-year steps for the index arithmetic
    /// below to match.
    /// </summary>
    public Dropdown YearDropDown;
    public Dropdown MonthDropDown;
    public Button ChangeDateButton;

    public EventCalendarDayComponent DayTemplate;
    public GameObject MonthContent;

    public EventCalendarEventComponent EventTemplate;
    public GameObject EventContent;

    public EventCalendarEventComponent OfferTemplate;
    public GameObject OfferContent;

    public EventCalendarEventComponent SeasonTemplate;
    public GameObject SeasonContent;

    public EventCalendarEventInfoComponent EventInfoTemplate;
    public GameObject EventInfoContent;

    public Color actualMonthColor;
    public Color prevMonthColor;
    public Color postMonthColor;
    #endregion
    #region PrivateVariables
    /// <summary>
    /// Holds every GameObject created for the visible month, four per displayed day; CleanMonth
    /// destroys and empties it. It stays null until InitIfReady creates it.
    /// </summary>
    private List<GameObject> elements;
    /// <summary>
    /// Holds the rows of the detail panel, which each GenerateEventInfo or GenerateEventOfferInfo
    /// call replaces wholesale.
    /// </summary>
    private List<GameObject> eventInfoElements;
    /// <summary>
    /// Records the month currently shown, so the arrow keys in Update can step from it without
    /// reading the dropdowns.
    /// </summary>
    private int cachedYear;
    private int cachedMonth;
    /// <summary>
    /// Each load-complete handler sets one of these three flags; rendering and arrow-key navigation
    /// wait until all three are true.
    /// </summary>
    private bool EventsLoaded;
    private bool OffersLoaded;
    private bool SeasonEventsLoaded;
    #endregion

    #region UnityMethods
    void Start()
    {
        // Selects the current UTC year as an offset from the first option: if the first option is
        // year Y and the current year is Y+3, the index is 3. Month indices are zero-based, so
        // month 1 maps to index 0.
        YearDropDown.value = System.DateTime.UtcNow.Year - int.Parse(YearDropDown.options[0].text);
        MonthDropDown.value = System.DateTime.UtcNow.Month - 1;
        // The button stays hidden until InitIfReady has data to show.
        ChangeDateButton.gameObject.SetActive(false);
    }

    void OnEnable()
    {
        // Each subscription here has a matching removal in OnDisable, so a disabled calendar
        // receives no load or press callbacks and re-enabling it does not subscribe twice.
        GameFSM.OnOnlineInitialized += GameFSM_OnOnlineInitialized;
        SinglePlayerEventsManager.OnAllSinglePlayerEventRegister += SinglePlayerEventsManager_OnSinglePlayerEventRegister;
        SeasonEventsManager.Instance.OnAllSeasonEventsDownloaded += SeasonEventsManager_Instance_OnAllSeasonEventsDownloaded;
        ShopOffersManager.OnEventOfferLoaded += ShopOffersManager_OnEventOfferLoaded;
        EventCalendarEventComponent.OnEventOfferPressed += EventCalendarEventComponent_OnEventOfferPressed;
        EventCalendarEventComponent.OnEventPressed += EventCalendarEventComponent_OnEventPressed;
    }

    /// <summary>
    /// When online initialization finishes, starts all three downloads; their completion handlers
    /// below drive InitIfReady.
    /// </summary>
    void GameFSM_OnOnlineInitialized()
    {
        SinglePlayerEventsManager.Instance.DownloadAllSinglePlayerEventsFromServer();
        SeasonEventsManager.Instance.DownloadAllSeasonEventsFromServer();
        ShopOffersManager.Instance.GetAllEventsOffers(null);
    }

    void OnDisable()
    {
        GameFSM.OnOnlineInitialized -= GameFSM_OnOnlineInitialized;
        SinglePlayerEventsManager.OnAllSinglePlayerEventRegister -= SinglePlayerEventsManager_OnSinglePlayerEventRegister;
        SeasonEventsManager.Instance.OnAllSeasonEventsDownloaded -= SeasonEventsManager_Instance_OnAllSeasonEventsDownloaded;
        ShopOffersManager.OnEventOfferLoaded -= ShopOffersManager_OnEventOfferLoaded;
        EventCalendarEventComponent.OnEventOfferPressed -= EventCalendarEventComponent_OnEventOfferPressed;
        EventCalendarEventComponent.OnEventPressed -= EventCalendarEventComponent_OnEventPressed;
    }

    void EventCalendarEventComponent_OnEventPressed(List<SerializableSinglePlayerEvent> obj)
    {
        GenerateEventInfo(obj);
    }

    void EventCalendarEventComponent_OnEventOfferPressed(List<OnlineOfferDefinition> obj)
    {
        GenerateEventOfferInfo(obj);
    }

    /// <summary>
    /// Each of the three load handlers marks its source ready and retries InitIfReady; whichever
    /// finishes last triggers the render, in any order.
    /// </summary>
    void ShopOffersManager_OnEventOfferLoaded()
    {
        OffersLoaded = true;
        InitIfReady();
    }

    void SinglePlayerEventsManager_OnSinglePlayerEventRegister()
    {
        EventsLoaded = true;
        InitIfReady();
    }

    void SeasonEventsManager_Instance_OnAllSeasonEventsDownloaded()
    {
        SeasonEventsLoaded = true;
        InitIfReady();
    }

    /// <summary>
    /// Runs the first render once all three sources are loaded. It resets both dropdowns to the
    /// current UTC month, reveals the date button, destroys any old cells, creates fresh tracking
    /// lists and builds the current month. If a handler fires again later, it rebuilds everything
    /// from scratch.
    /// </summary>
    void InitIfReady()
    {
        if (EventsLoaded && OffersLoaded && SeasonEventsLoaded)
        {
            YearDropDown.value = System.DateTime.UtcNow.Year - int.Parse(YearDropDown.options[0].text);
            MonthDropDown.value = System.DateTime.UtcNow.Month - 1;
            ChangeDateButton.gameObject.SetActive(true);
            CleanMonth();
            CleanEventInfo();
            elements = new List<GameObject>();
            eventInfoElements = new List<GameObject>();
            GenerateMonth(System.DateTime.UtcNow.Year, System.DateTime.UtcNow.Month);
        }
    }

    #endregion

    #region GenerateTempate

    /// <summary>
    /// Rebuilds the grid for the given month, padded with the last days of the previous month and
    /// the first days of the next, each group tinted with its own colour. Example: a 30-day month
    /// after a 31-day month, with numberOfPreviewAndPostDays of 5, gives days 26 to 31 of the
    /// previous month (six, because both loop bounds are inclusive), then days 1 to 30, then days 1
    /// to 5 of the next month: 41 days in all.
    /// </summary>
    public void GenerateMonth(int year, int month)
    {
        CleanMonth();
        cachedYear = year;
        cachedMonth = month;
        int monthDayCount = DateTime.DaysInMonth(year, month);

        int prevYear = year;
        int prevMonth = month;
        // January's previous month is December of the year before; December's next month is
        // January of the year after, handled the same way below.
        if (month == 1)
        {
            prevMonth = 12;
            prevYear = year - 1;
        }
        else
        {
            prevMonth = month - 1;
        }
        int prevMonthDaysCount = DateTime.DaysInMonth(prevYear, prevMonth);

        int postYear = year;
        int postMonth = month;
        if (month == 12)
        {
            postMonth = 1;
            postYear = year + 1;
        }
        else
        {
            postMonth = month + 1;
        }

        for (int d = prevMonthDaysCount - numberOfPreviewAndPostDays; d <= prevMonthDaysCount; d++)
        {
            // Skips day zero, which a DateTime cannot hold; it is reached only when the padding
            // count equals the previous month's length.
            if (d == 0)
            {
                continue;
            }
            DateTime date = new DateTime(prevYear, prevMonth, d);
            GenerateContent(date, prevMonthColor);
        }
        for (int d = 1; d <= monthDayCount; d++)
        {
            DateTime date = new DateTime(year, month, d);
            GenerateContent(date, actualMonthColor);
        }
        for (int d = 1; d <= numberOfPreviewAndPostDays; d++)
        {
            DateTime date = new DateTime(postYear, postMonth, d);
            GenerateContent(date, postMonthColor);
        }
    }

    /// <summary>
    /// Sets how many leading days of the next month are appended; the trailing padding from the
    /// previous month gets one more day than this.
    /// </summary>
    public int numberOfPreviewAndPostDays = 5;

    /// <summary>
    /// Creates one cell per column for a single day: each inactive template is cloned, activated,
    /// configured for the date and reparented into its column, and only the day cell is tinted. The
    /// four columns stay aligned because every day adds exactly one object to each. All four
    /// objects go into elements so that CleanMonth can destroy them.
    /// </summary>
    public void GenerateContent(DateTime _day, Color _color)
    {
        EventCalendarDayComponent template = Instantiate<EventCalendarDayComponent>(DayTemplate);
        template.gameObject.SetActive(true);
        template.ConfigureDay(_day);
        template.SetColor(_color);
        template.transform.SetParent(MonthContent.transform);

        EventCalendarEventComponent eventTemplate = Instantiate<EventCalendarEventComponent>(EventTemplate);
        eventTemplate.gameObject.SetActive(true);
        eventTemplate.ConfigureSingleEventDay(_day);
        eventTemplate.transform.SetParent(EventContent.transform);

        EventCalendarEventComponent offerTemplate = Instantiate<EventCalendarEventComponent>(OfferTemplate);
        offerTemplate.gameObject.SetActive(true);
        offerTemplate.ConfigureEventOfferDay(_day);
        offerTemplate.transform.SetParent(OfferContent.transform);

        EventCalendarEventComponent seasonTemplate = Instantiate<EventCalendarEventComponent>(SeasonTemplate);
        seasonTemplate.gameObject.SetActive(true);
        seasonTemplate.ConfigureSeasonEventDay(_day);
        seasonTemplate.transform.SetParent(SeasonContent.transform);

        elements.Add(template.gameObject);
        elements.Add(eventTemplate.gameObject);
        elements.Add(offerTemplate.gameObject);
        elements.Add(seasonTemplate.gameObject);
    }

    /// <summary>
    /// Called from the date button: reads the selected year from the option text and converts the
    /// zero-based month index back to the range 1 to 12.
    /// </summary>
    public void ChangeMonth()
    {
        string year = YearDropDown.options[YearDropDown.value].text;
        int month = MonthDropDown.value + 1;
        GenerateMonth(int.Parse(year), month);
    }

    /// <summary>
    /// Unity's Destroy takes effect at the end of the frame, so old cells can linger briefly next
    /// to new ones. Clearing the list afterwards leaves it holding only cells created after this
    /// call.
    /// </summary>
    public void CleanMonth()
    {
        if (elements != null && elements.Count > 0)
        {
            foreach (GameObject gObj in elements)
            {
                GameObject.Destroy(gObj);
            }
            elements.Clear();
        }
    }

    public void CleanEventInfo()
    {
        if (eventInfoElements != null && eventInfoElements.Count > 0)
        {
            foreach (GameObject gObj in eventInfoElements)
            {
                GameObject.Destroy(gObj);
            }
            eventInfoElements.Clear();
        }
    }
    #endregion
    /// <summary>
    /// Replaces the detail panel with one info row per single-player event from a pressed cell; an
    /// empty list leaves the panel empty.
    /// </summary>
    public void GenerateEventInfo(List<SerializableSinglePlayerEvent> events)
    {
        CleanEventInfo();
        foreach (SerializableSinglePlayerEvent ev in events)
        {
            EventCalendarEventInfoComponent template = Instantiate<EventCalendarEventInfoComponent>(EventInfoTemplate);
            template.gameObject.SetActive(true);
            template.ConfigureEventInfo(ev);
            template.transform.SetParent(EventInfoContent.transform);

            eventInfoElements.Add(template.gameObject);
        }
    }

    /// <summary>
    /// Works like GenerateEventInfo, but configures each row from an offer definition.
    /// </summary>
    public void GenerateEventOfferInfo(List<OnlineOfferDefinition> offers)
    {
        CleanEventInfo();
        foreach (OnlineOfferDefinition ev in offers)
        {
            EventCalendarEventInfoComponent template = Instantiate<EventCalendarEventInfoComponent>(EventInfoTemplate);
            template.gameObject.SetActive(true);
            template.ConfigureEventOfferInfo(ev);
            template.transform.SetParent(EventInfoContent.transform);

            eventInfoElements.Add(template.gameObject);
        }
    }

    /// <summary>
    /// Both login buttons tear down the calendar, set the preview and maintenance flags, then
    /// finish the bootstrap. They differ only in the preview value, true here and false in
    /// LoginLive; both set maintenance to true.
    /// </summary>
    public void LoginPreview()
    {
        CleanMonth();
        CleanEventInfo();

        GameSparksSettings.PreviewBuild = true;
        FENLAREXOnlineManager.PerformingMaintenance = true;
        GameFSM.Instance.CompleteInitBoostrap();
    }

    public void LoginLive()
    {
        CleanMonth();
        CleanEventInfo();

        GameSparksSettings.PreviewBuild = false;
        FENLAREXOnlineManager.PerformingMaintenance = true;
        GameFSM.Instance.CompleteInitBoostrap();
    }

    /// <summary>
    /// Once data is loaded, releasing the right or left arrow steps the cached month forward or
    /// back, wrapping the year at December and January. It then syncs both dropdowns and rebuilds
    /// the month. Example: from month 12 of year Y, the right arrow gives month 1 of Y+1 and raises
    /// the year index by one.
    /// </summary>
    void Update()
    {
        if (EventsLoaded && OffersLoaded && SeasonEventsLoaded)
        {
            if (Input.GetKeyUp(KeyCode.RightArrow))
            {
                if (cachedMonth == 12)
                {
                    cachedYear ++;
                    cachedMonth = 1;
                }
                else
                {
                    cachedMonth ++;
                }
                YearDropDown.value = cachedYear - int.Parse(YearDropDown.options[0].text);
                MonthDropDown.value = cachedMonth - 1;
                GenerateMonth(cachedYear, cachedMonth);
            }
            if (Input.GetKeyUp(KeyCode.LeftArrow))
            {
                if (cachedMonth == 1)
                {
                    cachedYear --;
                    cachedMonth = 12;
                }
                else
                {
                    cachedMonth --;
                }
                YearDropDown.value = cachedYear - int.Parse(YearDropDown.options[0].text);
                MonthDropDown.value = cachedMonth - 1;
                GenerateMonth(cachedYear, cachedMonth);
            }
        }
    }
}
