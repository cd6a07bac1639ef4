/*
 * Frame showing a season event's combat progress. Initialize fills the weapon slots from the
 * season theme, shows the current stage number against the stage count, picks the finished or
 * reset text by event completion, and starts a once-per-second countdown to the daily combat
 * reset. When the season manager reports a reset, the frame unsubscribes, stops its timer and runs
 * Initialize again with the stored arguments. OnDestroy undoes the same subscription and timer.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SeasonCombatWindowFrame : MonoBehaviour
{
    public const string DAILY_COMBATS_FINISH_KEY = "DAILY_COMBATS_FINISH_KEY";
    public const string DAILY_COMBATS_RESET_KEY = "DAILY_COMBATS_RESET_KEY";

    public SeasonEventMerchantWindowWeapons[] weapons = null;
    public Text combatsCounter = null;
    public Text totalCombats = null;
    public Text dailyCombatsTimer = null;
    public Image itemsImage = null;
    public CustomLocalization dailyCombatsText = null;
    public CustomLocalization eventDescription = null;
    public CustomLocalization itemsName = null;

    SerializableSeasonEvent seasonEvent = null;
    SerializableChainedMatch chainedMatch = null;
    string eventId = null;

    #region Public methods

    public void Initialize(SerializableChainedMatch _chainedMatch, SerializableSeasonEvent _event,string _eventId)
    {
        SeasonEventsManager.Instance.OnSeasonEventDailyCombatReset += OnSeasonDailyCombatReset;

        chainedMatch = _chainedMatch;
        eventId = _eventId;
        this.seasonEvent = _event;
        string[] weaponsPaths = this.seasonEvent.GetThemeWeaponsPaths();

        // weaponsPaths must hold at least as many entries as there are weapon slots.
        for (int i = 0; i < weapons.Length ; i++)
        {
            weapons[i].Initialize(weaponsPaths[i]);
        }

        SinglePlayerEventData data = GameFSM.gameData.GetSinglePlayerEventData(_eventId);

        // stageIndex is zero-based, so stage index 2 of 5 stages shows 3 and 5.
        combatsCounter.text = (data.stageIndex + 1).ToString();
        totalCombats.text = _chainedMatch.stages.Length.ToString();
        itemsImage.sprite = Resources.Load<Sprite>(seasonEvent.itemsIconWindowPath);

        if (GameFSM.gameData.IsEventCompleted(_eventId))
        {
            dailyCombatsText.SetKey(DAILY_COMBATS_FINISH_KEY);
        }
        else
        {
            dailyCombatsText.SetKey(DAILY_COMBATS_RESET_KEY);
        }

        eventDescription.SetKey(this.seasonEvent.descriptionKey);
        itemsName.SetKey(this.seasonEvent.singlePlayerEventWindowItemsNameKey);

        // A delay of 0 and a repeat of 1 refresh the label immediately and then every second.
        InvokeRepeating("UpdateTimer", 0, 1);
    }

    public void OnDestroy() 
    {
        SeasonEventsManager.Instance.OnSeasonEventDailyCombatReset -= OnSeasonDailyCombatReset;
        CancelInvoke("UpdateTimer");
    }
    #endregion

    #region Timer methods

    public void UpdateTimer() 
    {
        double timeLeft = seasonEvent.GetCurrentTimeLeftToResetDailyCombats();
        dailyCombatsTimer.text = GetPendingTime(timeLeft);
    }

    /// <summary>
    /// Days appear only when positive, and the other parts are padded to two digits. For example,
    /// 93784 seconds gives 1d 02h 03m 04s, and 59 seconds gives 00h 00m 59s.
    /// </summary>
    public string GetPendingTime(double _seconds)
    {
        TimeSpan t = TimeSpan.FromSeconds(_seconds);

        string text = string.Empty;

        int days = t.Days;
        int hours = t.Hours;

        if (days > 0)
        {
            text = days + "d ";
        }

        if (hours < 10)
        {
            text += "0";
        }

        text += hours + "h ";

        if (t.Minutes < 10)
        {
            text += "0";
        }

        text += t.Minutes + "m ";

        if (t.Seconds < 10)
        {
            text += "0";
        }

        text += t.Seconds + "s";

        return text;
    }

    #endregion

    #region CallBacks

    public void OnSeasonDailyCombatReset()
    {
        // Unsubscribing and cancelling first matter because Initialize subscribes and starts the
        // repeating timer again.
        SeasonEventsManager.Instance.OnSeasonEventDailyCombatReset -= OnSeasonDailyCombatReset;
        CancelInvoke("UpdateTimer");
        Initialize(chainedMatch,seasonEvent,eventId);
    }
    
    #endregion
}
