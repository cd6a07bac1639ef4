/*
 * Window shown before combat for a chained match, either for the whole match or for one of its
 * stages. Opening hides the map HUD, sets the title, the shield sprite and the tooltip from the
 * match modes, and spawns a combat frame under the placeholder; each spawned frame is kept so
 * Close can destroy it. Paying for the attack, directly or with hard coins through the buy window,
 * subtracts the current stage's first cost, builds a match snapshot for that stage and HQ level,
 * and hands it to the game state machine to load the combat scene. Close shows the HUD again only
 * when the whole match was opened.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class StageInfoWindow : FENLAREXWindow {
    public RebornButton backButton;
    public FENLAREXMultiResourceButton combatButton;
    public Text title;
    public Image eventShield;
    public Image eventBg;
    public Transform framePlaceHolder;

    public CombatmWindowFrame combatFrame;
    public ChainedCombatWindowFrame chainedCombatFrame;
    public AudioClip toCombatAudioClip;

    public Sprite defaultShield;
    public Sprite combatsShield;
    public Sprite hordeShield;
    public Sprite survivorShield;
    public Sprite chainedShield;

    public MissionTitleAndDescriptionTooltupButton tooltip;

    /// <summary>
    /// Index of the stage whose cost, scene and snapshot are used; 0 when the whole match is
    /// opened.
    /// </summary>
    private int numberOfStage;
    private bool isStage;
    private SerializableChainedMatch match;
    private int hqLevel;

    /// <summary>
    /// Frames spawned by the Instantiate methods; Close destroys each entry.
    /// </summary>
    private List<GameObject> garbage = new List<GameObject>();

    public delegate void OnStageInfoWindowOpen();

    /// <summary>
    /// Raised only by the stage overload of Open, after the match is stored and before the stage
    /// fields are set.
    /// </summary>
    public event OnStageInfoWindowOpen OnOpen;

    public void Open(SerializableChainedMatch _match, string _titleKey, int _hqLevel)
    {
        base.Open();

        DisableHud();

        match = _match;
        hqLevel = _hqLevel;
        isStage = false;

        title.text = RebornLocalization.Get(_titleKey);
        title.ArabicFix();

        ChangeShield(match);

        // More than one stage at this HQ level shows the chained frame and tooltip; otherwise the
        // single-stage frame with the first stage's mode. Either way stage 0 is the one costed and
        // played.
        if (_match.GetStagesCount(true, hqLevel) > 1)
        {
            tooltip.Initialize(MatchMode.CHAINED);
            InstantiateChainedFrame();
            numberOfStage = 0;
        }
        else
        {
            InstantiateCombatFrame();
            numberOfStage = 0;
            tooltip.Initialize(_match.stages[0].matchMode);
        }
            
            

        // The back button takes precedence, and the combat button is set up only when there is no
        // back button. Close removes the back handler, so each open and close pair leaves no extra
        // subscription.
        if (backButton != null)
        {
            backButton.OnClickEvent += OnBackButtonClicked;
        }
        else if (combatButton != null)
        {
            // The combat button reports the payment result to OnAttackPaidCallback.
            combatButton.Initialize(null, 0, OnAttackPaidCallback, "WORLD_MAP_ATTACK");
        }
    }

    /// <summary>
    /// Opens one stage of the match. isStage is set to true, so Close will not re-enable
    /// the map HUD for this window.
    /// </summary>
    public void Open(SerializableChainedMatch _match, int _stageNumber, int _hqLevel)
    {
        base.Open();

        DisableHud();

        match = _match;

        if (OnOpen != null)
        {
            OnOpen();
        }

        isStage = true;

        this.numberOfStage = _stageNumber;

        this.hqLevel = _hqLevel;

        // Unlike the whole-match overload, this one subscribes the back button without a null
        // check and never sets up the combat button.
        backButton.OnClickEvent += OnBackButtonClicked;

        ChangeShield(match);

        // The tooltip and frame follow the chosen stage's mode; _stageNumber must index into
        // stages.
        tooltip.Initialize(_match.stages[_stageNumber].matchMode);
        
        InstantiateCombatFrame(this.numberOfStage);
    }

    /// <summary>
    /// The base close runs first; the HUD returns only for whole-match opens, then the back handler
    /// is removed and every spawned frame is destroyed.
    /// </summary>
    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);
        if (!isStage)
        {
            EnabledHud();
        }

        if (this.backButton != null)
        {
            this.backButton.OnClickEvent -= OnBackButtonClicked;
        }
        for (int i = 0; i < garbage.Count; i++)
        {  
            Destroy(garbage[i]);
        }
    }

    public void InstantiateChainedFrame()
    {
        ChainedCombatWindowFrame frame = Instantiate<ChainedCombatWindowFrame>(this.chainedCombatFrame);
        frame.transform.SetParent(this.framePlaceHolder.transform, false);
        frame.transform.localPosition = new Vector3(0, 0, 0); 
        frame.Initialize(match, null);
        garbage.Add(frame.gameObject);
    }

    public void InstantiateCombatFrame()
    {
        CombatmWindowFrame frame = Instantiate<CombatmWindowFrame>(this.combatFrame);
        frame.transform.SetParent(this.framePlaceHolder.transform, false);
        frame.transform.localPosition = new Vector3(0, 0, 0);
        frame.Initialize(match, hqLevel);
        garbage.Add(frame.gameObject);
    }

    public void InstantiateCombatFrame(int _stageNumber)
    {
        ChangeShield(match, _stageNumber);       
        CombatmWindowFrame frame = Instantiate<CombatmWindowFrame>(this.combatFrame);
        frame.transform.SetParent(this.framePlaceHolder.transform, false);
        frame.transform.localPosition = new Vector3(0, 0, 0);
        frame.Initialize(match,_stageNumber, hqLevel);
        garbage.Add(frame.gameObject);
    }

    public void OnBackButtonClicked(GameObject _source)
    {
        this.Close();
    }

    /// <summary>
    /// If the attack was paid, goes to combat and plays the combat sound. Otherwise, when the stage
    /// has a cost, opens the hard-coin buy window with the difference the resources manager
    /// computes for the first cost, and that window's result goes to GoToCombatWithHardCoins.
    /// </summary>
    public void OnAttackPaidCallback(bool _paid)
    {
        if (_paid)
        {
            GoToCombat(true, false);
            
            SoundManager.Instance.Play2DSound(toCombatAudioClip, false, 1.0f, 1.0f, SoundManager.SoundMangerAudiomixers.FX);
        }
        else
        {
            FENLAREXResourcesCollection[] stageCost = GetStageCost();
            if (stageCost != null)
            {
                ResourcesCollection<ResourceTypes> diff = FENLAREXResourcesManager.Instance.GetResourcesDiff(stageCost[0]);
                FENLAREXBuyHardWindow.Instance.Open("BUY_RESOURCES_TO_COMBAT", GoToCombatWithHardCoins, diff);
            }
        }
    }

    /// <summary>
    /// Logs the scene name, then, only when paid, subtracts the stage's first cost, builds the
    /// snapshot and starts combat; the window closes either way. The resource removal is logged
    /// here only for ordinary payment, because the hard-coin path logs its own spending before
    /// calling in.
    /// </summary>
    protected void GoToCombat(bool _paid, bool _hard)
    {
        // Tracking

        string sceneName = GetSceneName();
        EventTracker.Instance.UIInteraction("GoTo", sceneName, "Scene");

        if (_paid)
        {
            FENLAREXResourcesCollection[] stageCost = GetStageCost();
            if (stageCost != null)
            {
                FENLAREXResourcesCollection cost = stageCost[0];
                FENLAREXResourcesManager.Instance.TrySubstract(cost);

                if (!_hard)
                {
                    // Tracking paying to start
                    EventTracker.Instance.RemoveResource(cost.type, cost.quantity, EventTracker.ResourcesEventsTypes.Combat, "Start");
                }
            }

            // The snapshot uses numberOfStage and hqLevel as set by the last Open.
            MatchSnapshot matchToPlay = match.GenerateMatchSnapshot(numberOfStage, hqLevel);
            GameFSM.Instance.GoToCombatScene(matchToPlay, !_paid);
        }

        this.Close();
    }

    /// <summary>
    /// Runs after the buy window: when paid, logs the hard coins taken from that window's total and
    /// enters combat flagged as a hard-coin payment, so the spending is logged once.
    /// </summary>
    protected void GoToCombatWithHardCoins(bool _paid)
    {
        if (_paid)
        {
            int hard = FENLAREXBuyHardWindow.Instance.hardButton.TotalHardCost;
            EventTracker.Instance.RemoveResource(ResourceTypes.HARD_COIN,hard, EventTracker.ResourcesEventsTypes.Combat, "Start");

            GoToCombat(_paid, true);
        }
    }

    /// <summary>
    /// More than one entry in the stages array gives the chained shield, counted without the HQ
    /// level, unlike the frame choice in Open. A single stage picks its shield by mode, with
    /// DEFAULT and RANDOM sharing the default shield; other modes leave the sprite unchanged. Both
    /// Open overloads store match before calling, so match and _match are the same object here.
    /// </summary>
    public void ChangeShield(SerializableChainedMatch _match)
    {
        if (_match.stages.Length>1)
        {
            eventShield.sprite = chainedShield;
        }
        else
        {
            switch (match.stages[0].matchMode)
            {
                case MatchMode.ROUNDS:
                    eventShield.sprite = combatsShield;
                    break;
                case MatchMode.DEFAULT:
                    eventShield.sprite = defaultShield;
                    break;
                case MatchMode.RANDOM:
                    eventShield.sprite = defaultShield;
                    break;
                case MatchMode.ROUNDS_HORDE:
                    eventShield.sprite = hordeShield;
                    break;
                case MatchMode.ROUNDS_SURVIVAL:
                    eventShield.sprite = survivorShield;
                    break;
            }
        }
    }

    /// <summary>
    /// Shield for one stage by its mode; when a stage is opened, this overrides the shield set just
    /// before from the whole match.
    /// </summary>
    public void ChangeShield(SerializableChainedMatch _match, int _stageNumber)
    {
        switch (match.stages[_stageNumber].matchMode)
        {
            case MatchMode.ROUNDS:
                eventShield.sprite = combatsShield;
                break;
            case MatchMode.DEFAULT:
                eventShield.sprite = defaultShield;
                break;
            case MatchMode.RANDOM:
                eventShield.sprite = defaultShield;
                break;
            case MatchMode.ROUNDS_HORDE:
                eventShield.sprite = hordeShield;
                break;
            case MatchMode.ROUNDS_SURVIVAL:
                eventShield.sprite = survivorShield;
                break;
        }
        
    }

    /// <summary>
    /// With an image, builds a full-size sprite pivoted at its centre and shows the background;
    /// with null, hides it. The title is then set as in Open.
    /// </summary>
    public void SetImageBackgroundAndTitleFromEvent(Texture2D _image, string _titleKey)
    {
        if (_image != null)
        {
            eventBg.gameObject.SetActive(true);
            Sprite texture = Sprite.Create(_image, new Rect(0, 0, _image.width, _image.height),new Vector2(0.5f,0.5f));
            eventBg.sprite = texture;
        }
        else
        {
            eventBg.gameObject.SetActive(false);
        }

        title.text = RebornLocalization.Get(_titleKey);
        title.ArabicFix();
    }

    /// <summary>
    /// Hides the map HUD and the resource bar together while the window is open.
    /// </summary>
    public void DisableHud()
    {
        MapHud.Instance.hud.gameObject.SetActive(false);
        MapHud.Instance.resources.gameObject.SetActive(false);
    }

    public void EnabledHud()
    {
        MapHud.Instance.hud.gameObject.SetActive(true);
        MapHud.Instance.resources.gameObject.SetActive(true);
    }

    /// <summary>
    /// NORMAL-difficulty costs of the current stage, or null when no configured match exists for
    /// that index; callers read only element 0.
    /// </summary>
    public FENLAREXResourcesCollection[] GetStageCost()
    {
        FENLAREXResourcesCollection[] result = null;

        BaseMatch stage = this.match.GetConfiguredMatch(numberOfStage);
        if (stage != null)
        {
            result = stage.GetCosts(MatchDifficulties.NORMAL);
        }

        return result;
    }

    public string GetSceneName()
    {
        // Stays empty when no configured stage exists, so the scene-tracking event still gets a
        // string.
        string result = string.Empty;

        BaseMatch stage = this.match.GetConfiguredMatch(numberOfStage);
        if (stage != null)
        {
            result = stage.scene;
        }

        return result;
    }
}
