/*
 * Window describing one single-player event, with a countdown that moves through the event's
 * phases. Open looks up the event, fills the title and description, starts the background download
 * and picks a shield sprite by chained type. It then enters completed mode (season or normal) or
 * preview mode. Each mode shows one timer object, points textToShowTimer at that timer's text and
 * starts SetTimer once a second. SetTimer counts down to the start in preview and to the end
 * otherwise, switching preview to live or closing the window when the count reaches zero.
 */
using System;
using UnityEngine;
using Reborn.TaskManaging;
using UnityEngine.UI;
using DG.Tweening;

public class SinglePlayerEventInfoWindow : FENLAREXWindow {

    [System.Serializable]
    public enum WindowMode { Preview, Live, Completed, Finished }

    // PUBLIC PROPERTIES
    public Text title;
    public Text eventLiveDateValue;
    public Text eventPreviewDateValue;
    public Text eventCompletedDateValue;
    public Text eventCompletedSeasonDateValue;
    public Text descriptionText;
    public GameObject previewTimer;
    public GameObject liveTimer;
    public GameObject completedTimer;
    public GameObject seasonCompletedTimer;
    public RebornButton nextButton;

    public Image eventShield;
    public Image eventBackground;

    public Sprite defaultShield;
    public Sprite combatsShield;
    public Sprite hordeShield;
    public Sprite survivorShield;
    public Sprite chainedShield;

    // CONSTANTS
    public const string EVENT_COMPLETED_KEY = "EVENT_COMPLETED_MSG";

    // PRIVATE PROPERTIES
    private SerializableSinglePlayerEvent singlePlayerEvent;
    /// <summary>
    /// Chooses which date SetTimer counts toward and what happens when the count reaches zero.
    /// </summary>
    private WindowMode windowMode;
    /// <summary>
    /// The text the countdown writes to; each mode method sets it before starting SetTimer.
    /// </summary>
    private Text textToShowTimer;
    private bool ActiveOffer;
    [SerializeField]
    private GameOffersButton specialOfferButton;

    /* PUBLIC METHODS */

    public void Open(string _eventID)
    {
        base.Open();

        // Hides the resources HUD while the window is open; Close turns it back on.
        DisableHud();
        eventBackground.color = Color.white;
        // The background stays hidden until its image arrives in ImageDonwloaded.
        eventBackground.gameObject.SetActive(false);
        // The handler is added on each Open and removed in Close, so Open and Close must stay
        // paired or it will run more than once per click.
        nextButton.OnClickEvent += OnNextButtonClickedHandler;

        specialOfferButton.Initialize();
        singlePlayerEvent = SinglePlayerEventsManager.Instance.GetEventFromId(_eventID);
        // An unknown id leaves the window open with no event data and no timer, and SetTimer also
        // returns early in that case.
        if (singlePlayerEvent == null)
            return;
        title.text = RebornLocalization.Get(singlePlayerEvent.titleKey);
        title.ArabicFix();
        descriptionText.text = RebornLocalization.Get(singlePlayerEvent.descriptionKey);
        descriptionText.ArabicFix();


        ImageDownloader.Instance.GetImage(this.singlePlayerEvent.imgUrl, ImageDonwloaded, true);

        // Chained types not listed here keep the current sprite.
        switch (singlePlayerEvent.chainedMatches.chainedType)
        {
            case ChainedType.CHAINED:
                eventShield.sprite = chainedShield;
                break;
            case ChainedType.HORDE:
                eventShield.sprite = hordeShield;
                break;
            case ChainedType.SURVIVAL:
                eventShield.sprite = survivorShield;
                break;
            case ChainedType.SEASON:
                // Season events take their shield from the active season event's resource path.
                eventShield.sprite = Resources.Load<Sprite>(SeasonEventsManager.Instance.GetActiveSeasonEvent().shielIconWindowPath);
                break;
        }

        // Lets configure the event state
        if (GameFSM.gameData.IsEventCompleted(singlePlayerEvent.id))
        {
            // Completed events show the completed countdown, and a season event uses its own timer
            // object and the season's description.
            if (this.singlePlayerEvent.chainedMatches.chainedType != ChainedType.SEASON)
                CompletedMode();
            else
                CompletedModeSeason();
        }
        else
        {
            // An event that is not completed always starts in preview; if its start time has
            // passed, the first SetTimer tick gets a non-positive count and moves straight to live
            // mode.
            PreviweMode();
        }
    }

    public override void Close(bool _withAnimation = true)
    {
        // Stops the repeating countdown so it cannot fire on a closed window.
        CancelInvoke("SetTimer");
        base.Close(_withAnimation);
        EnabledHud();
        nextButton.OnClickEvent -= OnNextButtonClickedHandler;
    }

    public void ImageDonwloaded(Texture2D _image)
    {
        // The sprite covers the whole texture with a centred pivot.
        Sprite sprite = Sprite.Create(_image, new Rect(0, 0, _image.width, _image.height), new Vector2(0.5f, 0.5f));
        this.eventBackground.sprite = sprite;
        // From() turns this into a fade-in from fully transparent to the current alpha over a
        // quarter second.
        this.eventBackground.DOFade(0.0f, 0.25f).From();
        this.eventBackground.gameObject.SetActive(true);
    }

    public void PreviweMode()
    {
        windowMode = WindowMode.Preview;
        previewTimer.SetActive(true);
        liveTimer.SetActive(false);
        completedTimer.SetActive(false);
        seasonCompletedTimer.SetActive(false);
        textToShowTimer = eventPreviewDateValue;
        // A delay of 0 and a period of 1 second refresh the countdown once per second.
        InvokeRepeating("SetTimer", 0f, 1.0f);
    }

    public void LiveMode()
    {
        windowMode = WindowMode.Live;
        previewTimer.SetActive(false);
        liveTimer.SetActive(true);
        completedTimer.SetActive(false);
        seasonCompletedTimer.SetActive(false);
        textToShowTimer = eventLiveDateValue;
        InvokeRepeating("SetTimer", 0f, 1.0f);
    }

    public void CompletedMode()
    {
        windowMode = WindowMode.Completed;
        previewTimer.SetActive(false);
        liveTimer.SetActive(false);
        completedTimer.SetActive(true);
        seasonCompletedTimer.SetActive(false);
        textToShowTimer = eventCompletedDateValue;
        InvokeRepeating("SetTimer", 0f, 1.0f);
        // Completed mode replaces the event description with a generic completed message.
        this.descriptionText.text = RebornLocalization.Get(EVENT_COMPLETED_KEY);
        this.descriptionText.ArabicFix();
    }

    public void CompletedModeSeason()
    {

        windowMode = WindowMode.Completed;
        previewTimer.SetActive(false);
        liveTimer.SetActive(false);
        completedTimer.SetActive(false);
        seasonCompletedTimer.SetActive(true);
        // Shares the Completed mode with the normal completed view, so it also counts down to the
        // event's end.
        textToShowTimer = eventCompletedSeasonDateValue;
        InvokeRepeating("SetTimer", 0f, 1.0f);
        this.descriptionText.text = RebornLocalization.Get(SeasonEventsManager.Instance.GetActiveSeasonEvent().descriptionKey);
        this.descriptionText.ArabicFix();
    }



    public void SetTimer()
    {
        if (singlePlayerEvent == null)
            return;
        // Any mode not listed keeps the minimum date, which gives a negative count, and the timer
        // simply stops.
        DateTime timerToRun = DateTime.MinValue;
        switch(windowMode){
            case WindowMode.Preview:
                timerToRun = singlePlayerEvent.StartDateTime;
                break;
            case WindowMode.Live:
                timerToRun = singlePlayerEvent.EndDateTime; 
                break;
            case WindowMode.Completed:
                timerToRun = singlePlayerEvent.EndDateTime; 
                break;

        }
        // An end time 90 seconds past the server time gives 90, which is formatted and shown; at 0
        // or below the countdown ends.
        double seconds = (timerToRun - TimeManager.Instance.GetServerTime()).TotalSeconds;
        if (seconds > 0.0)
        {
            UpdateTimer(seconds, textToShowTimer);
        }
        else
        {
            // Cancelled before the mode changes, because LiveMode starts a fresh repeat of
            // SetTimer.
            CancelInvoke("SetTimer");
            switch (windowMode)
            {
                case WindowMode.Preview:
                    LiveMode();
                    break;
                case WindowMode.Live:
                    // When a live or completed event runs out, the window closes.
                    Close();
                    break;
                case WindowMode.Completed:
                    Close();
                    break;
            }
        }
    }

    public void UpdateTimer(double _time, Text _text)
    {
        // The double is narrowed to float for the task system's special time format.
        _text.text = Task<TaskTypes>.GetSpecialFormatedTime((float)_time);
    }


    public void OnNextButtonClickedHandler(GameObject _source)
    {
        // Closes first, then flags the map to move its camera to the event the next time it loads,
        // logs the interaction and switches to the map scene.
        Close();
        MapManager.MapManagerGenerateSinglePlayerEventState.MoveCameraToEventNextTimeWeEnterInMap();
        EventTracker.Instance.UIInteraction("GoTo", "WorldMap", "Scene");
        GameFSM.Instance.GoToMapScene();
    }

    public void DisableHud()
    {
        CityHud.Instance.DisableResourcesHud();
    }
    public void EnabledHud()
    {
        CityHud.Instance.ActivateResourcesHud();
    }


}
