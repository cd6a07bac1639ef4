/*
 * City-screen button for one single-player event that shows a countdown and opens the event info
 * window when clicked. Initialize looks the event up and hides the button if the event does not
 * exist. Refresh then picks preview state (locked, counting to the start) or live state (shining,
 * counting to the end), or hides the button once the event has finished. SetTimer ticks once a
 * second against server time and calls Refresh at zero, so a preview button turns live at the
 * start and disappears at the end.
 */
using UnityEngine;
using Reborn.TaskManaging;
using UnityEngine.UI;
using System;

public class SinglePlayerEventsCityButton : MonoBehaviour
{
    public Text timerLive;
    public Text timerPreview;

    public GameObject timerPreviewGameObject;
    public GameObject timerLiveGameObject;
    public GameObject shineBg;
    public GameObject locked;

    public CustomLocalization localization;
    public string liveKey;
    public string previewKey;
	public RebornButton button;

    private string eventId;
    public Text currentTimer;
    /// <summary>
    /// Target date of the countdown; it stays at the minimum date until a state method sets it.
    /// </summary>
    private DateTime time = DateTime.MinValue;
    private SerializableSinglePlayerEvent singlePlayerEvent;

    public void Initialize(string _eventId)
    {
        // Removed again in OnDestroy.
        button.OnClickEvent += OnClickButtonHandler;
        eventId = _eventId;
        singlePlayerEvent = SinglePlayerEventsManager.Instance.GetEventFromId(_eventId);
        if (singlePlayerEvent != null)
        {
            InvokeRepeating("SetTimer", 0f, 1.0f);
            Refresh();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void SetTimer()
    {
        // A start 3600 seconds away shows an hour's countdown; at zero the timer is cancelled and
        // Refresh picks the next state.
        double seconds = (time - TimeManager.Instance.GetServerTime()).TotalSeconds;
        if (seconds > 0.0)
        {
            UpdateTimer(seconds, currentTimer);
        }
        else
        {
            CancelInvoke("SetTimer");
            Refresh();
        }
    }

    public void UpdateTimer(double _time, Text _timerText)
    {
        // Writes to currentTimer, which the state methods point at either the preview text or the
        // live text.
        currentTimer.text = Task<TaskTypes>.GetFormatedDate((float)_time);
    }

    public void OnDestroy()
    {
        button.OnClickEvent -= OnClickButtonHandler;
    }

    public void OnClickButtonHandler(GameObject _source)
    {
        CityHud.Instance.singlePlayerEventInfoWindow.Open(eventId);
    }

    public void PreviewState()
    {
        currentTimer = timerPreview;
        localization.SetKey(previewKey);
        time = singlePlayerEvent.StartDateTime;
        locked.SetActive(true);
        timerPreviewGameObject.SetActive(true);
        shineBg.SetActive(false);
        timerLiveGameObject.SetActive(false);

        InvokeRepeating("SetTimer", 0f, 1.0f);
    }

    public void LiveState()
    {
        currentTimer = timerLive;
        time = singlePlayerEvent.EndDateTime;
        localization.SetKey(liveKey);
        shineBg.SetActive(true);
        timerLiveGameObject.SetActive(true);
        locked.SetActive(false);
        timerPreviewGameObject.SetActive(false);
        InvokeRepeating("SetTimer", 0f, 1.0f);
    }

    private void Refresh()
    {
        if (singlePlayerEvent != null)
        {
            // Preview needs the event to allow previewing and not yet have started. An event that
            // cannot be previewed and has not started matches no branch and keeps its current
            // look.
            if (this.singlePlayerEvent.CanBePreviewed() && !this.singlePlayerEvent.HasStarted())
            {
                PreviewState();
            }
            else if (this.singlePlayerEvent.HasFinished())
            {
                // Checked ahead of HasStarted, so a finished event is hidden even if HasStarted
                // also reports true.
                this.gameObject.SetActive(false);
            }
            else if (this.singlePlayerEvent.HasStarted())
            {
                LiveState();
            }
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }
}
