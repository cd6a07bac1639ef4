/*
 * Window for a single-player event. Open records the player's HQ level on first visit, computes
 * the next stage, instantiates one of three frames by the event's chained type, then shows either
 * a completed layout or the preview countdown. SetTimer runs once per second, counting to the
 * start date in preview and to the end date otherwise. When the start passes it switches to live
 * mode, which prices the combat button from the next stage; when the end passes the window closes.
 * Paying, or buying missing resources with hard coins, enters that stage's event combat, and Close
 * restores the HUD, destroys the frames and stops the timer.
 */
using Reborn.TaskManaging;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SinglePlayerEventWindow : FENLAREXWindow
{
    #region inspector variables
    public FENLAREXMultiResourceButton combatButton = null;
	public Text title = null;
    public Text eventLiveDateValue = null;
    public Text eventPreviewDateValue = null;
    public Text eventCompletedDateValue = null;
    public Text seasonCompleteDailyCombatsValue = null;
    public GameObject previewTimer = null;
    public GameObject liveTimer = null;
    public GameObject completedTimer = null;
    public GameObject eventSeasonDailyTimerComplete = null;
    public Image eventShield = null;
    public Image eventBackground = null;
    public Transform framePlaceHolder = null;
    public CombatmWindowFrame combatFrame = null;
    public ChainedCombatWindowFrame chainedCombatFrame = null;
    public SeasonCombatWindowFrame seasonCombatFrame = null;
    public Sprite defaultShield = null;
    public Sprite combatsShield = null;
    public Sprite hordeShield = null;
    public Sprite survivorShield = null;
    public Sprite chainedShield = null;
    public MissionTitleAndDescriptionTooltupButton tooltip = null;
    public GameOffersButton specialOfferButton = null;
	#endregion

    #region private variables
    SerializableSinglePlayerEvent singlePlayerEvent = null;
    /// <summary>
    /// Selects which date SetTimer counts toward and what happens when that date is reached.
    /// </summary>
    WindowMode windowMode = WindowMode.Preview;
    /// <summary>
    /// Frame clones made by the match-mode methods, destroyed by Close.
    /// </summary>
    List<GameObject> garbage = new List<GameObject>();
    /// <summary>
    /// The stage that the combat button prices and the combat call starts. It stays 0 until the
    /// player has joined.
    /// </summary>
    int nextStageNumber = 0;
    /// <summary>
    /// Set by the download callback and passed to the stage info window. It is null until the
    /// download finishes.
    /// </summary>
    Texture2D eventImage = null;
    /// <summary>
    /// Label of the timer currently shown. Each mode method points it at its own text.
    /// </summary>
    Text textToShowTimer = null;
    SinglePlayerEventData eventData = null;
    CombatmWindowFrame combatFrameClone = null;
    ChainedCombatWindowFrame chainedCombatFrameClone = null;
    SeasonCombatWindowFrame seasonCombatFrameClone = null;
    EventType eventType = EventType.CHAINED;

    #endregion

    #region inspector methods

    public void Open(SerializableSinglePlayerEvent _singlePlayerEvent)
    {
        base.Open();

        // Removed again in Close, so each open adds one handler only while the window is shown.
        MapHud.Instance.stageInfoWindow.OnOpen +=  OnOpenInfoStageWindow;

        specialOfferButton.Initialize();
        // Hidden until ImageDonwloaded supplies the sprite.
        eventBackground.gameObject.SetActive(false);
        this.DisableHud();
        this.singlePlayerEvent = _singlePlayerEvent;
        this.eventData = GameFSM.gameData.GetSinglePlayerEventData(singlePlayerEvent.id);

        // A stored HQ level of 0 is taken as not yet recorded. The level at first open then
        // becomes the one used for stage selection and by the combat frame.
        if (this.eventData.playerHqLevelWhenJoined == 0) 
        {
            this.eventData.SetHqLevelForThisEvent(GameFSM.gameData.GetHqLevel());
        }

        this.title.text = RebornLocalization.Get(this.singlePlayerEvent.titleKey);
		this.title.ArabicFix();
        ImageDownloader.Instance.GetImage(_singlePlayerEvent.imgUrl, this.ImageDonwloaded,true);

        this.tooltip.Initialize(this.singlePlayerEvent.chainedMatches.chainedType, this.singlePlayerEvent.titleKey, this.singlePlayerEvent.descriptionKey);

        if (this.eventData.joined)
        {
            // The next stage depends on the saved stage index and the HQ level recorded at join.
            this.nextStageNumber = this.singlePlayerEvent.chainedMatches.GetNextStageIndex(this.eventData.stageIndex, this.eventData.playerHqLevelWhenJoined);
        }
        else
        {
            this.nextStageNumber = 0;
        }

        // CHAINED and SEASON have their own frames; every other chained type uses the combat
        // frame.
        if(this.singlePlayerEvent.chainedMatches.chainedType == ChainedType.CHAINED)
        {
            this.ChainedMatchMode();
        }
        else if(this.singlePlayerEvent.chainedMatches.chainedType == ChainedType.SEASON)
        {
            this.SeasonMatchMode();
        }
        else
        {
            this.CombatMatchMode();
        }

        if (GameFSM.gameData.IsEventCompleted(singlePlayerEvent.GetId()))
        {
            if (this.singlePlayerEvent.chainedMatches.chainedType != ChainedType.SEASON)
                this.CompletedMode();
            else
            {
                this.CompletedModeSeason();
            }
        }
        else
        {
            // Entered even if the event has already started. The first SetTimer call then finds no
            // time left and moves on to LiveMode.
            this.PreviweMode();
        }
    }

    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);
        this.EnabledHud();
        MapHud.Instance.stageInfoWindow.OnOpen -= OnOpenInfoStageWindow;
        // Each frame clone added by the match-mode methods is destroyed, so the next Open starts
        // from an empty placeholder.
        for (int i = 0; i < this.garbage.Count; i++)
        {
            Destroy(garbage[i]);
        }

        // Stops the countdown started by whichever mode method ran last.
        this.CancelInvoke("SetTimer");
    }

    public void PreviweMode()
    {
        windowMode = WindowMode.Preview;
        this.previewTimer.SetActive(true);
        this.liveTimer.SetActive(false);
        this.completedTimer.SetActive(false);
        this.eventSeasonDailyTimerComplete.SetActive(false);
        this.textToShowTimer = this.eventPreviewDateValue;
        this.combatButton.gameObject.SetActive(false);
        // Each mode method starts its own repeating SetTimer. SetTimer cancels the running one
        // before calling the next mode, so only one repeat is active.
        InvokeRepeating("SetTimer", 0, 1);

        // Only chained events create this clone. Other frame types are not told about mode
        // changes.
        if (this.chainedCombatFrameClone != null)
        {
            this.chainedCombatFrameClone.Preview();
        }
    }

    public void LiveMode()
    {
        windowMode = WindowMode.Live;
        this.previewTimer.SetActive(false);
        this.liveTimer.SetActive(true);
        this.completedTimer.SetActive(false);
        this.eventSeasonDailyTimerComplete.SetActive(false);
        this.textToShowTimer = this.eventLiveDateValue;
        this.combatButton.gameObject.SetActive(true);
        // The button checks the next stage's cost; the paid and unpaid callbacks look it up again.
        FENLAREXResourcesCollection[] costs = this.GetStageCost();
        this.combatButton.Initialize(costs, 0, this.OnAttackPaidCallback, "WORLD_MAP_ATTACK");
        InvokeRepeating("SetTimer", 0, 1);

        if (this.chainedCombatFrameClone != null)
        {
            this.chainedCombatFrameClone.Live();
        }
    }

    public void CompletedMode()
    {
        windowMode = WindowMode.Completed;
        this.previewTimer.SetActive(false);
        this.liveTimer.SetActive(false);
        this.eventSeasonDailyTimerComplete.SetActive(false);
        this.completedTimer.SetActive(true);
        this.textToShowTimer = this.eventCompletedDateValue;
        this.combatButton.gameObject.SetActive(false);
        InvokeRepeating("SetTimer", 0, 1);

        if (this.chainedCombatFrameClone != null)
        {
            this.chainedCombatFrameClone.Complete();
        }
    }

    public void CompletedModeSeason() 
    {
        this.windowMode = WindowMode.Completed;
        this.combatButton.gameObject.SetActive(false);
        this.previewTimer.SetActive(false);
        this.liveTimer.SetActive(false);
        this.completedTimer.SetActive(false);
        // Season events show the daily-combats-complete panel instead of the completed timer, and
        // they leave the chained frame untouched.
        this.eventSeasonDailyTimerComplete.SetActive(true);
        this.textToShowTimer = this.seasonCompleteDailyCombatsValue;
        InvokeRepeating("SetTimer", 0, 1);
    }

    public void FinishedMode()
    {
        this.Close();
    }

    public void ChainedMatchMode() 
    {
        this.eventShield.sprite = this.chainedShield;
        this.chainedCombatFrameClone = Instantiate(this.chainedCombatFrame);
        this.chainedCombatFrameClone.transform.SetParent(this.framePlaceHolder.transform, false);
        this.chainedCombatFrameClone.transform.localPosition = new Vector3(0, 0, 0);
        this.chainedCombatFrameClone.Initialize(this.singlePlayerEvent.chainedMatches,this.singlePlayerEvent.GetId());
        this.garbage.Add(this.chainedCombatFrameClone.gameObject);
    }

    public void CombatMatchMode()
    {
        // The shield comes from the first stage's match mode, so stages must not be empty. DEFAULT
        // and RANDOM share a shield, and any other mode keeps the current sprite.
        switch (singlePlayerEvent.chainedMatches.stages[0].matchMode)
        {
            case MatchMode.ROUNDS:
                {
                    this.eventShield.sprite = this.combatsShield;
                    break;
                }
            case MatchMode.DEFAULT:
                {
                    this.eventShield.sprite = this.defaultShield;
                    break;
                }
            case MatchMode.RANDOM:
                {
                    this.eventShield.sprite = this.defaultShield;
                    break;
                }
            case MatchMode.ROUNDS_HORDE:
                {
                    this.eventShield.sprite = this.hordeShield;
                    break;
                }
            case MatchMode.ROUNDS_SURVIVAL:
                {
                    this.eventShield.sprite = this.survivorShield;
                    break;
                }
        }
        
        this.combatFrameClone = Instantiate(this.combatFrame);
        this.combatFrameClone.transform.SetParent(this.framePlaceHolder.transform, false);
        this.combatFrameClone.transform.localPosition = new Vector3(0, 0, 0);
        // The combat frame receives the HQ level recorded at join, which stage selection in Open
        // also uses.
        this.combatFrameClone.Initialize(this.singlePlayerEvent.chainedMatches, this.eventData.playerHqLevelWhenJoined);
        this.garbage.Add(this.combatFrameClone.gameObject);
    }

    public void SeasonMatchMode()
    {
         // Shield and frame theme come from the manager's active season event, not from the
         // single-player event's own data.
         SerializableSeasonEvent seasonEvent = SeasonEventsManager.Instance.GetActiveSeasonEvent();

         this.eventShield.sprite = Resources.Load<Sprite>(seasonEvent.shielIconWindowPath); ;
         this.seasonCombatFrameClone = Instantiate(this.seasonCombatFrame);
         this.seasonCombatFrameClone.transform.SetParent(this.framePlaceHolder.transform, false);
         this.seasonCombatFrameClone.transform.localPosition = new Vector3(0, 0, 0);
         this.seasonCombatFrameClone.Initialize(singlePlayerEvent.chainedMatches,seasonEvent,singlePlayerEvent.GetId());
         this.garbage.Add(this.seasonCombatFrameClone.gameObject);
    }

    #endregion

    #region private methods

    public void UpdateTimer(double _time,Text _text)
    {
        // Seconds are narrowed from double to float for the shared task time formatter.
        _text.text = Task<TaskTypes>.GetSpecialFormatedTime((float)_time);
    }

    public void SetTimer()
    {
        // For a mode not listed below, MinValue makes the remaining time negative, so the timer
        // simply stops.
        DateTime dateToDestiny = DateTime.MinValue;

        switch (this.windowMode)
        {
            case WindowMode.Preview:
            {
                dateToDestiny = this.singlePlayerEvent.StartDateTime;
            }
            break;
            case WindowMode.Live:
            {
                dateToDestiny = this.singlePlayerEvent.EndDateTime;
            }
            break;
            case WindowMode.Completed:
            {
                // Completed also counts to the end date, so a completed event's window closes when
                // the event ends.
                dateToDestiny = this.singlePlayerEvent.EndDateTime;
            }
            break;
        }

        // Remaining time is measured against server time. For example, a start date 90 seconds
        // after the server time gives 90, and the preview label keeps updating.
        double cronoTicks = (dateToDestiny - TimeManager.Instance.GetServerTime()).TotalSeconds;

        if (cronoTicks > 0 )
        {
            this.UpdateTimer(cronoTicks, this.textToShowTimer);
        }
        else
        {
            // Cancelled before switching mode because LiveMode starts a new repeating SetTimer.
            this.CancelInvoke("SetTimer");

            switch (this.windowMode)
            {
                case WindowMode.Preview:
                    {
                        this.LiveMode();
                        break;
                    }
                case WindowMode.Live:
                    {
                        this.FinishedMode();
                        break;
                    }
                case WindowMode.Completed:
                    {
                        this.FinishedMode();
                        break;
                    }
            }
        }
    }

    #endregion

    #region Attack Button

    public void OnAttackPaidCallback(bool _paid)
    {
        if (_paid)
        {
            GoToCombat(true, false);
        }
        else
        {
            // Null when no match is configured for the next stage, in which case the purchase
            // window is not opened.
            FENLAREXResourcesCollection[] costs = GetStageCost();
            if (costs == null) return;

            // Only the first cost entry is compared with the player's resources to find what is
            // missing.
            ResourcesCollection<ResourceTypes> playerHaveToPay = FENLAREXResourcesManager.Instance.GetResourcesDiff(costs[0]);
            FENLAREXBuyHardWindow.Instance.Open("BUY_RESOURCES_TO_COMBAT", GoToCombatWithHardCoins, playerHaveToPay);
        }
    }

    protected void GoToCombat(bool _paid, bool _hard)
    {
        EventTracker.Instance.UIInteraction("GoTo", GetSceneName(), "Scene");
        if (_paid)
        {
            FENLAREXResourcesCollection[] costs = GetStageCost();
            // With no cost for the stage, nothing is charged or logged, and combat still starts.
            if (costs != null && costs[0] != null)
            {
                FENLAREXResourcesManager.Instance.TrySubstract(costs[0]);

                // Hard-coin purchases are logged by GoToCombatWithHardCoins instead, so the
                // regular removal is logged only for direct payment.
                if (!_hard)
                {
                    EventTracker.Instance.RemoveResource(costs[0].type, costs[0].quantity,EventTracker.ResourcesEventsTypes.Combat, "Start");
                }
            }

            var snapshotInfo = GameFSM.gameData.GetSinglePlayerEventData(singlePlayerEvent.GetId());
            MatchsFactory.GenerationDataForSnapshots data = null;
            // Generation data is passed through when event data exists; otherwise null is sent.
            if (snapshotInfo != null)
            {
                data = snapshotInfo.generationDataForSnapshots;
            }

            GameFSM.Instance.GoToSinglePlayerEventCombat(singlePlayerEvent,nextStageNumber, data, true);
        }

        Close();
    }

    protected void GoToCombatWithHardCoins(bool _paid)
    {
        if (_paid)
        {
            // Logs the amount displayed by the purchase window's hard button before entering
            // combat with _hard set.
            int hardCoinCost = FENLAREXBuyHardWindow.Instance.hardButton.TotalHardCost;
            EventTracker.Instance.RemoveResource(ResourceTypes.HARD_COIN, hardCoinCost, EventTracker.ResourcesEventsTypes.Combat, "Start");

            GoToCombat(_paid, true);
        }
    }
		
    #endregion

    #region image
    public void ImageDonwloaded(Texture2D _image) 
    {
        this.eventImage = _image;
        // The sprite covers the whole texture with a centred pivot.
        Sprite sprite = Sprite.Create(_image, new Rect(0f, 0f, _image.width, _image.height), new Vector2(0.5f, 0.5f));
        this.eventBackground.gameObject.SetActive(true);
        this.eventBackground.sprite = sprite;
    }

    public void OnOpenInfoStageWindow() 
    {
        // Passes a null image if the download has not finished yet.
        MapHud.Instance.stageInfoWindow.SetImageBackgroundAndTitleFromEvent(this.eventImage, this.singlePlayerEvent.titleKey);
    }
    #endregion

    #region hud
    public void DisableHud() 
    {
        // Hidden by Open and restored by Close through EnabledHud.
        MapHud.Instance.hud.gameObject.SetActive(false);
        MapHud.Instance.resources.gameObject.SetActive(false);
    }

    public void EnabledHud()
    {
        MapHud.Instance.hud.gameObject.SetActive(true);
        MapHud.Instance.resources.gameObject.SetActive(true);
    }

    #endregion

    #region Main Match

    public FENLAREXResourcesCollection[] GetStageCost()
    {
        FENLAREXResourcesCollection[] costs = null;
        // Looks up the match for nextStageNumber and prices its NORMAL difficulty. A missing match
        // gives null costs.
        BaseMatch matchTest = this.singlePlayerEvent.chainedMatches.GetConfiguredMatch(nextStageNumber);

        if (matchTest != null)
        {
            costs = matchTest.GetCosts(MatchDifficulties.NORMAL);
        }

        return costs;
    }

    public string GetSceneName() 
    {
        string sceneName = string.Empty;
        // An empty name is returned when no match is configured for the stage.
        BaseMatch matchTest = this.singlePlayerEvent.chainedMatches.GetConfiguredMatch(nextStageNumber);

        if (matchTest != null)
        {
            sceneName = matchTest.scene;
        }

        return sceneName;
    }

    #endregion

    public enum WindowMode
    {
        Preview,
        Live,
        Completed,
        Finished
    }

    enum EventType 
    { 
        CHAINED,NORMAL,ROUNDS
    }
}
