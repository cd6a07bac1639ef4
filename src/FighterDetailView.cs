/*
 * Drives the detail screen for one city fighter. Open fills the name, rank, level, stats, the
 * health, training and XP bars, skills and equipment slots from the fighter's data. Button, slot,
 * overlay and task-manager events then update those same widgets in place. Equipping goes through
 * OnEquipItem, which moves items between armory and fighter, recomputes stats, swaps the 3D
 * model's visuals through asynchronously loaded items tracked in coroutinesDict, and saves. The
 * consumables overlay shares the stats area by fading statsGroup out and consumablesGroup in.
 * parent must be set through Setup before Open, and Close or a fighter switch runs CommonRemove to
 * tear down slots, skills and pending loads.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Reborn.TaskManaging;
using System.Linq;
using DG.Tweening;
using Facebook.Unity;

public class FighterDetailView : MonoBehaviour
{
    /// <summary>
    /// Signature of the static onConsumableUsed notification, raised after a consumable used on the
    /// shown fighter has refreshed its bar.
    /// </summary>
    public delegate void OnConsumableUsed();

    /// <summary>
    /// Static, so listeners hear about uses on whichever instance is showing; ConsumableUsedHandler
    /// invokes it only when the consumable's fighter id matches CurrentFighter.
    /// </summary>
    public static OnConsumableUsed onConsumableUsed;

    /// <summary>
    /// GetDetailSlot maps slot types onto these: Head to helmetItem, LeftWeapon to leftItem,
    /// RightWeapon to rightItem, Utility1 to utility0Item and Utility2 to utility1Item, so the
    /// utility field numbers sit one below the enum names.
    /// </summary>
    public FighterDetailSlot helmetItem, leftItem, rightItem, utility0Item, utility1Item;
    public RenderTextureImage fighterImg;
    /// <summary>
    /// SetStats parses each of these texts with int.Parse before overwriting it, so they must
    /// always hold integer text, including whatever the scene gives them before the first Open.
    /// </summary>
    public Text powerTxt, attackTxt, armorTxt, defenseTxt, movementTxt, healthTxt, damageTxt;
    public Text addAttackTxt, addArmorTxt, addDefenseTxt, addMovementTxt, addHealthTxt, addDamageTxt;
    public Image classImg;
    public Text nameTxt;
    public Text rankTxt;
    public Text levelTxt;
    public Slider healthSlider, expSlider;
    public TrainingProgressSlider trainingSlider;
    public Text sliderHealthTxt, sliderExperienceTxt;
    public Text promoteTxt;
    public Text cantPromoteError;
    public Text maxLevelReached;
    public SkillTooltipButton defaultSkill;
    /// <summary>
    /// leftBtn and rightBtn are hidden by ToggleArrows when there is only one fighter, and
    /// spectator mode disables most of the rest.
    /// </summary>
    public RebornButton moreStatsBtn, promoteBtn, evolutionBtn, skillsInfoBtn, healBtn, trainBtn, sellBtn, statisticsBtn, leftBtn, rightBtn, shareFighterButton;
    public RebornButton inputName;
    public FighterDetailItemsOverlay itemsOverlay;
    public FighterDetailConsumablesOverlay consumableOverlay;
    public GameObject skillsGrp;
    public ScrollFitter scrollFitter;
    public AudioClip weaponsSound, shieldsSound, utilsSound;
    public Text healTaskTime, trainTaskTime, levelUpTaskTime;
    public Text healTaskMsg, trainTaskMsg, levelUpTaskMsg;
    /// <summary>
    /// Each badge is re-initialized from the fighter's data, stats and its slot, both in SetSkills
    /// and after every equip, because any equip changes the stats they compare against.
    /// </summary>
    public BetterWeaponAvailableBadge betterHelmet, betterLeft, betterRight, betterUtility0, betterUtility1;
    public RarityStars rarityStars;
    public RebornButton arButton;

    /// <summary>
    /// Set by Setup; it supplies the rendered 3D fighter (FighterGO), button toggling, and opening
    /// of the rename, promote and close flows.
    /// </summary>
    private FighterWindow parent;
    /// <summary>
    /// Which hands the fighter type can hold; SetSkills uses it to decide whether leftItem and
    /// rightItem are shown.
    /// </summary>
    private WeaponCatchingTypes fighterCatching;
    /// <summary>
    /// Clones of defaultSkill created by SetSkills; CleanSkills destroys them and empties the list.
    /// </summary>
    private List<SkillTooltipButton> skillsList = new List<SkillTooltipButton>();
    /// <summary>
    /// Unrounded power last shown; SetStats subtracts it from the new power to get the animated
    /// delta, and OnSlotTouch passes it to the items overlay.
    /// </summary>
    private float currentPower = 0;
    /// <summary>
    /// Keyed by stat type; SetStatWithBonus only checks whether a key is present, never the bonus
    /// value itself.
    /// </summary>
    private Dictionary<StatType, float> fighterStatsBonuses = new Dictionary<StatType, float>();
    /// <summary>
    /// Created lazily once and looped forever; later refreshes only play, restart or pause it
    /// instead of creating another tween.
    /// </summary>
    private Tweener levelUpTweener;
    /// <summary>
    /// Held only so Update can refresh their countdown texts every frame; RefreshTasks assigns them
    /// and Update clears them once the task waits for manual completion.
    /// </summary>
    private Task<TaskTypes> trainingTask, levelingUpTask;
    /// <summary>
    /// Pending async item loads keyed by "fighterId slot". The load callback equips only while its
    /// key is still present, so removing or replacing entries makes a late callback destroy what it
    /// loaded.
    /// </summary>
    private Dictionary<string, SmartCoroutine> coroutinesDict = new Dictionary<string, SmartCoroutine>();
    /// <summary>
    /// Cached by RefreshFighterHealth so a healing consumable can push the new health progress into
    /// the material's _DamageRange property.
    /// </summary>
    private Renderer currentFighterRenderer;

    [Header("CONSUMABLES")]
    public CanvasGroup statsGroup;
    public CanvasGroup consumablesGroup;
    public RebornButton consumablesBtn;
    /// <summary>
    /// Forwarded to the consumable training slider and to BarAnimation when a consumable refreshes
    /// a bar.
    /// </summary>
    public bool useAnimations;
    /// <summary>
    /// When false, every fade in this view uses a duration of 0, so the stats and consumables
    /// groups switch instantly.
    /// </summary>
    public bool consumablesIntroAnimation = true;
    public Ease animationsEase;
    public float animationFadeTime = 0.5f;
    private string prevText;

    [Header("Consumables Health Bar")]
    public CanvasGroup consumableHealth;
    public Slider consumableHealthSlider;
    public Text consumableSliderHealthTxt;
    public GameObject consumableHealthParticles;
    public AudioClip consumableHealthClip;

    [Header("Consumables Training Bar")]
    public CanvasGroup consumableTraining;
    public TrainingProgressSlider consumablesTrainingSlider;
    public GameObject consumableTrainingParticles;
    public AudioClip consumableTrainingClip;

    [Header("Consumables XP Bar")]
    public CanvasGroup consumableXP;
    public Slider consumableXPSlider;
    public Text consumableSliderXPTxt;
    public GameObject consumableXPParticles;
    public AudioClip consumableXPClip;


    /// <summary>
    /// Assigned only by Open; every handler reads the shown fighter from here.
    /// </summary>
    public CityFighter CurrentFighter { get; private set; }

    /// <summary>
    /// Closes both overlays at start and attaches the button handlers; unlike the OnEnable
    /// subscriptions, these are attached once for the object's lifetime and are not removed in
    /// OnDisable.
    /// </summary>
    void Awake()
    {
        itemsOverlay.Close(false);
        consumableOverlay.Close();
        leftBtn.OnClickEvent += OnChangeGladiator;
        rightBtn.OnClickEvent += OnChangeGladiator;
        healBtn.OnClickEvent += OnHealTouch;
        trainBtn.OnClickEvent += OnTrainTouch;
        sellBtn.OnClickEvent += OnSellTouch;
        promoteBtn.OnClickEvent += OnPromoteOrLevelUp;
        consumablesBtn.OnClickEvent += OnCosumablesSelect;
    }

    /// <summary>
    /// Opens the consumables overlay for the shown fighter and copies the main bars into it when
    /// Open reports success. Whenever the overlay ends up active the stats group fades out, and an
    /// open items overlay is closed with animation so only one overlay shows at a time.
    /// </summary>
    private void OnCosumablesSelect(GameObject go)
    {
        if (consumableOverlay.Open(CurrentFighter, false))
        {
            RefreshConsumablesBar();
        }

        if (consumableOverlay.isActiveAndEnabled)
        {
            statsGroup.DOFade(0, consumablesIntroAnimation ? animationFadeTime : 0);
        }
        if (itemsOverlay.isActiveAndEnabled) itemsOverlay.Close(true);
    }

    /// <summary>
    /// Subscribes to static events raised by slots, item pickers, overlays and consumable prefabs,
    /// so only an enabled view reacts to them; OnDisable removes the same set.
    /// </summary>
    void OnEnable()
    {
        shareFighterButton.OnClickEvent += ShareFighterButton_OnClickEvent;
        inputName.OnClickEvent += HandleChangeNameClick;
        FighterDetailSlot.onSlotTouch += OnSlotTouch;
        FighterDetailItemSelect.onSelectItem += OnEquipItemWrapper;
        FighterDetailItemsOverlay.onOpenClose += OnOpenCloseOverlay;
        FighterDetailConsumablesOverlay.onOpenClose += OnConsumablesWindowClosed;
        ConsumableItemPrefab.OnConsumableUsed += ConsumableUsedHandler;
        arButton.OnClickEvent += OnARTouch;
    }

    void OnDisable()
    {
        inputName.OnClickEvent -= HandleChangeNameClick;
        shareFighterButton.OnClickEvent -= ShareFighterButton_OnClickEvent;
        FighterDetailSlot.onSlotTouch -= OnSlotTouch;
        FighterDetailItemSelect.onSelectItem -= OnEquipItemWrapper;
        FighterDetailItemsOverlay.onOpenClose -= OnOpenCloseOverlay;
        ConsumableItemPrefab.OnConsumableUsed -= ConsumableUsedHandler;
        FighterDetailConsumablesOverlay.onOpenClose -= OnConsumablesWindowClosed;
        arButton.OnClickEvent -= OnARTouch;
    }

    /// <summary>
    /// A null argument is ignored and keeps any earlier parent. The statistics button is toggled
    /// off through the parent.
    /// </summary>
    public void Setup(FighterWindow _parent)
    {
        if (_parent != null)
        {
            parent = _parent;
            parent.ToggleButton(statisticsBtn.gameObject, false);
        }
    }

    /// <summary>
    /// Removing the task handlers before adding them keeps exactly one subscription even when Open
    /// runs again without Close, as it does when switching fighters. The order of the steps
    /// matters: bonuses are loaded before SetStats reads them in SetStatWithBonus, and
    /// fighterCatching is set before SetSkills uses it.
    /// </summary>
    public void Open(CityFighter _fighter)
    {
        // Subscribe to task events.
        TaskManager<TaskTypes>.Instance.OnTaskComplete -= FENLAREXTaskManager_Instance_OnTaskComplete;
        TaskManager<TaskTypes>.Instance.OnTaskCancel -= FENLAREXTaskManager_Instance_OnTaskCancel;
        TaskManager<TaskTypes>.Instance.OnTaskComplete += FENLAREXTaskManager_Instance_OnTaskComplete;
        TaskManager<TaskTypes>.Instance.OnTaskCancel += FENLAREXTaskManager_Instance_OnTaskCancel;
        // Activated before filling, so the widgets are populated on an active hierarchy.
        gameObject.SetActive(true);
        CurrentFighter = _fighter;
        fighterStatsBonuses = GameFSM.gameData.GetGlobalAccumulatedStatsBonus(CurrentFighter.GladiatorStats);
        parent.SetCurrentFighter(CurrentFighter);
        fighterCatching = FighterManager.Instance.GetCatchingType(CurrentFighter.Data.type);
        nameTxt.text = CurrentFighter.Data.name;
        nameTxt.ArabicFix();
        rankTxt.text = CurrentFighter.GetRank().ToString();
        levelTxt.text = "LVL " + CurrentFighter.GetLevel().ToString();
        classImg.sprite = FighterManager.Instance.GetClassSprite(CurrentFighter.Data.type);
        // The health, training and XP refreshes each end in RefreshTasks, so task labels reflect
        // the new fighter once they have run.
        SetStats();
        RefreshFighterHealth();
        RefreshFighterTraining();
        RefreshFighterXP();
        // Clears skill buttons left over from a previous fighter before SetSkills adds this
        // fighter's skills.
        CleanSkills();
        SetSkills();
        RefreshTasks();
        rarityStars.SetRarity(_fighter.Data.rarity);
        ToggleArrows();
        // Renders the model and sets the sell button state.
        ReOpen();
        if(!ElmeNex.ARController.IsSupported()) arButton.gameObject.SetActive(false);
        // Runs last so its disabled states override the interactable values set by the refreshes
        // above.
        if (GameFSM.Instance.isSpectator) ConfigureForSpectartorMode();
    }

    /// <summary>
    /// Updates the training and level-up countdowns every frame. Once a task reaches
    /// WAITING_MANUAL_COMPLETE, its timer is hidden, the message is set, and the field is nulled,
    /// so the message is written once and per-frame updates stop until RefreshTasks finds the task
    /// again.
    /// </summary>
    void Update()
    {
        if (trainingTask != null)
        {
            trainTaskTime.text = trainingTask.GetAutoFormatedDate();

            if (trainingTask.status == Status.WAITING_MANUAL_COMPLETE)
            {
                trainTaskTime.gameObject.SetActive(false);
                trainTaskMsg.text = RebornLocalization.Get("WAITING_MANUAL_COMPLETE");
                trainTaskMsg.ArabicFix();
                trainingTask = null;
            }
        }

        if (levelingUpTask != null)
        {
            levelUpTaskTime.text = levelingUpTask.GetAutoFormatedDate();

            if (levelingUpTask.status == Status.WAITING_MANUAL_COMPLETE)
            {
                levelUpTaskTime.gameObject.SetActive(false);
                levelUpTaskMsg.text = RebornLocalization.Get("WAITING_MANUAL_COMPLETE");
                levelUpTaskMsg.ArabicFix();
                levelingUpTask = null;
            }
        }
    }

    /// <summary>
    /// Removes the task handlers first, so no task event refreshes a closed view, then tears down
    /// slots, skills and pending loads before hiding the view. _closeOverlay decides whether the
    /// overlays are closed too.
    /// </summary>
    public void Close(bool _closeOverlay)
    {
        // Unsubscribe from taks events.
        TaskManager<TaskTypes>.Instance.OnTaskComplete -= FENLAREXTaskManager_Instance_OnTaskComplete;
        TaskManager<TaskTypes>.Instance.OnTaskCancel -= FENLAREXTaskManager_Instance_OnTaskCancel;
        CommonRemove(_closeOverlay);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Reverses the consumables fade and deactivates the overlay's object directly, without calling
    /// its Close.
    /// </summary>
    private void ResetConsumablesScreen()
    {
        statsGroup.DOFade(1, consumablesIntroAnimation ? animationFadeTime : 0);
        consumablesGroup.DOFade(0, consumablesIntroAnimation ? animationFadeTime : 0);
        consumableOverlay.gameObject.SetActive(false);

    }

    /// <summary>
    /// Re-renders the model. Selling is disabled when gameData.fighters holds exactly one fighter
    /// and enabled for any other count.
    /// </summary>
    public void ReOpen()
    {
        ShowGladiator();
        if (GameFSM.gameData.fighters.Count == 1)
        {
            sellBtn.interactable = false;
        }
        else
        {
            sellBtn.interactable = true;
        }
    }

    /// <summary>
    /// Leaves spectators able to look through fighters but not to change them: equipment, task,
    /// sell, rename, share, AR and consumable buttons all become non-interactable.
    /// </summary>
    private void ConfigureForSpectartorMode()
    {
        this.moreStatsBtn.interactable = false;
        this.evolutionBtn.interactable = false;
        this.promoteBtn.interactable = false;
        this.helmetItem.btn.interactable = false;
        this.leftItem.btn.interactable = false;
        this.rightItem.btn.interactable = false;
        this.utility0Item.btn.interactable = false;
        this.utility1Item.btn.interactable = false;
        this.healBtn.interactable = false;
        this.trainBtn.interactable = false;
        this.sellBtn.interactable = false;
        this.shareFighterButton.interactable = false;
        this.inputName.interactable = false;
        this.arButton.interactable = false;
        this.consumablesBtn.interactable = false;
    }

    /// <summary>
    /// The AR state machine's scene operations are cast with "as" to the fighter variant and given
    /// the shown fighter's data before AR starts.
    /// </summary>
    private void OnARTouch(GameObject _source)
    {
        var customSceneOperations = CityManager.Instance.arFsm.customSceneOperations as ARFighterCustomSceneOperations;
        customSceneOperations.fighterData = CurrentFighter.Data;
        CityManager.Instance.arFsm.StartAr();
    }

    /// <summary>
    /// Opens the item picker with the slot's current item, the stats and currentPower, and closes
    /// the consumables overlay if it is showing so the two never overlap.
    /// </summary>
    private void OnSlotTouch(SlotType _slot)
    {
        EventTracker.Instance.UIInteraction("Button", _slot.ToString(), "Fighter");
        itemsOverlay.Open(CurrentFighter.Data.type, _slot, CurrentFighter.Data.GetItem(_slot), CurrentFighter.GladiatorStats, CurrentFighter.Data, currentPower);
        if (consumableOverlay.gameObject.activeSelf) consumableOverlay.Close();
    }

    /// <summary>
    /// Finds the shown fighter's index in the city list by id and steps one left or right with
    /// wrap-around. With 3 fighters, going left from index 0 gives -1 and then 2, and going right
    /// from index 2 gives 3 and then 0. If the fighter is not in the list, nothing happens.
    /// </summary>
    private void OnChangeGladiator(GameObject _source)
    {
        int currentFighterId = -1;
        var tmpList = CityManager.Instance.GetAllFighters();

        for (int i = 0; i < tmpList.Count; i++)
        {
            if (tmpList[i].Data.id == CurrentFighter.Data.id)
            {
                currentFighterId = i;
                break;
            }
        }

        if (currentFighterId == -1)
        {
            return;
        }

        if (_source == leftBtn.gameObject)
        {
            currentFighterId--;
            if (currentFighterId < 0)
            {
                currentFighterId = tmpList.Count - 1;
            }
        }
        else
        {
            currentFighterId++;
            if (currentFighterId >= tmpList.Count)
            {
                currentFighterId = 0;
            }
        }

        // Closes overlays with animation, destroys the old slots and skills, and kills pending
        // item loads before Open fills the view for the next fighter.
        CommonRemove(true, true);
        Open(tmpList[currentFighterId]);
        ShowGladiator();

        if (consumableOverlay.isActiveAndEnabled)
        {
            RefreshConsumablesBar();
            consumableOverlay.Open(CurrentFighter, true);
        }
    }

    /// <summary>
    /// Only when the city allows healing this fighter are all windows closed and the infirmary's
    /// window opened.
    /// </summary>
    private void OnHealTouch(GameObject _source)
    {
        EventTracker.Instance.UIInteraction("Button", "Heal", "Fighter");
        if (CityManager.Instance.CanHealGladiator(CurrentFighter))
        {
            FENLAREXWindow.CloseAll();
            CityHud.Instance.OpenSpecialBuildingWindow(CityManager.Instance.FindBuilding(UniqueBuildingTypes.INFIRMARY), null, "Fighter Detail View");
        }
    }

    /// <summary>
    /// Selling is refused with an error in two cases, checked in order: the fighter is linked to a
    /// multiplayer event that can still be played, or the fighter has a current task. Otherwise a
    /// confirmation window opens with the first entry of the fighter's price, and OnFighterSold
    /// receives the answer.
    /// </summary>
    private void OnSellTouch(GameObject _source)
    {
        var curFighterLinkedEvents = GameFSM.gameData.SearchFighterFromMultiplayerEvents(CurrentFighter.Data);
        var curTime = TimeManager.Instance.GetServerTime();

        for (int i = 0; i < curFighterLinkedEvents.Count; ++i)
        {
            var mpevent = MultiplayerEventsController.Instance.SearchInLocalAndCachedMultiplayerEventsFromData(curFighterLinkedEvents[i]);

            // CanBePlayed returning null is treated as the event being playable now, which blocks
            // the sale.
            if (mpevent != null && mpevent.CanBePlayed(curTime) == null)
            {
                ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("FIGHTER_SELL_ERROR_BECAUSE_MULTIPLAYER"));

                return;
            }
        }

        var currentActivity = FighterManager.Instance.GetFighterCurrentTask(CurrentFighter.Data);

        if (currentActivity != TaskTypes.NONE)
        {
            ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("FIGHTER_SELL_ERROR_BECAUSE_BUSY"));
            return;
        }

        EventTracker.Instance.UIInteraction("Button", "Sell", "Fighter");
        var cost = FighterManager.Instance.GetFighterPrice(CurrentFighter.Data)[0];
        FENLAREXBuySellWindow.Instance.Open(RebornLocalization.Get("SELL_GLADIATOR"), RebornLocalization.Get("SELL_GLADIATOR_DESCRITIPTION", CurrentFighter.Data.name), "Sell Gladiator", cost, OnFighterSold);
    }

    /// <summary>
    /// On confirmation the fighter is sold and the whole parent window is closed, since this view's
    /// fighter no longer exists; the cost argument is not used here.
    /// </summary>
    private void OnFighterSold(bool _sold, int _hardCoinsCost)
    {
        if (_sold)
        {
            CityManager.Instance.SellGladiator(CurrentFighter, true);
            parent.Close(true);
        }
    }

    /// <summary>
    /// FindFreeTrainingBuilding returns a status text and the building through out. A non-null
    /// building opens that building's window after closing all windows; otherwise the status is
    /// shown as an error.
    /// </summary>
    private void OnTrainTouch(GameObject _source)
    {
        EventTracker.Instance.UIInteraction("Button", "Train", "Fighter");
        TrainingBuilding freeTrainingBuilding = null;
        string currentStatus = CityManager.Instance.FindFreeTrainingBuilding(CurrentFighter, out freeTrainingBuilding);

        if (freeTrainingBuilding != null)
        {
            FENLAREXWindow.CloseAll();
            CityHud.Instance.OpenSpecialBuildingWindow(freeTrainingBuilding, null, "Fighter Detail View");
        }
        else
        {
            ErrorMessageManager.Instance.ShowError(currentStatus);
        }
    }

    /// <summary>
    /// Uses the same building search, but a failure is silent here: RefreshFighterXP already shows
    /// that status in cantPromoteError and disables this button.
    /// </summary>
    private void OnPromoteOrLevelUp(GameObject _source)
    {
        EventTracker.Instance.UIInteraction("Button", "LevelUp", "Fighter");
        TrainingBuilding freeTrainingBuilding = null;
        string currentStatus = CityManager.Instance.FindFreeTrainingBuilding(CurrentFighter, out freeTrainingBuilding);

        if (freeTrainingBuilding != null)
        {
            parent.OpenPromoteFighter(CurrentFighter, false, freeTrainingBuilding, true, "Fighter Detail View");
        }
    }

    /// <summary>
    /// Highlights the slot whose picker opened and clears it when the picker closes.
    /// </summary>
    private void OnOpenCloseOverlay(bool _isOpened, SlotType _slot)
    {
        FighterDetailSlot tmpSlot = GetDetailSlot(_slot);
        tmpSlot.Select(_isOpened);
    }

    /// <summary>
    /// Adapts the item picker's event signature; true makes the equip update the armory, send
    /// analytics and animate the stat changes.
    /// </summary>
    private void OnEquipItemWrapper(EquipableItemData _item, SlotType _slot)
    {
        OnEquipItem(_item, _slot, true);
    }

    private void HandleChangeNameClick(GameObject _source)
    {
        parent.OpenFighterWriteNameView(CurrentFighter.Data, nameTxt);
    }

    /// <summary>
    /// Only a healing task on the shown fighter triggers a refresh here; training and level-up
    /// countdowns are driven by Update.
    /// </summary>
    private void FENLAREXTaskManager_Instance_OnTaskComplete(Task<TaskTypes> _task)
    {
        var curGO = _task.GetTarget() as CityFighter;

        if (curGO == CurrentFighter && _task.type == TaskTypes.HEALING)
        {
            RefreshFighterHealth();
        }
    }

    private void FENLAREXTaskManager_Instance_OnTaskCancel(Task<TaskTypes> _task)
    {
        var curGO = _task.GetTarget() as CityFighter;

        if (curGO == CurrentFighter && _task.type == TaskTypes.HEALING)
        {
            RefreshFighterHealth();
        }
    }

    /// <summary>
    /// Matches the fighter by id and refreshes the bar for the consumable's type with consumable
    /// set, which also updates the consumables overlay's bar, and then notifies static listeners. A
    /// type outside the three listed only triggers the notification.
    /// </summary>
    private void ConsumableUsedHandler(ConsumableType _consumableType, CityFighter _cityFighter)
    {
        if (_cityFighter.Data.id.Equals(CurrentFighter.Data.id))
        {
            if (_consumableType == ConsumableType.HEALING)
            {
                RefreshFighterHealth(true);
            }
            else if (_consumableType == ConsumableType.TRAINING)
            {
                RefreshFighterTraining(true);
            }
            else if (_consumableType == ConsumableType.XP)
            {
                RefreshFighterXP(true);
            }

            if (onConsumableUsed != null)
            {
                onConsumableUsed();
            }
        }
    }

    private void OnConsumablesWindowClosed()
    {
        ResetConsumablesScreen();
    }

    private void ShareFighterButton_OnClickEvent(GameObject _source)
    {
        CityHud.Instance.OpenGladiatorPresentationWindow(CurrentFighter.Data, true);
    }

    /// <summary>
    /// Removes the previous render before asking parent to instantiate and render the fighter. When
    /// the render is ready, the image is shown, its DragButton is linked to the model's
    /// OrbitalObject, and the texture is applied.
    /// </summary>
    private void ShowGladiator()
    {
        fighterImg.Remove();
        parent.InstantiateAndRenderFighter(CurrentFighter.Data, fighterImg.transform as RectTransform, (GameObject go, Texture tex) =>
        {
            fighterImg.gameObject.SetActive(true);
            go.GetComponent<OrbitalObject>().Btn = fighterImg.GetComponent<DragButton>();
            fighterImg.SetTexture(tex);
        });
    }

    /// <summary>
    /// The arrows are shown only when the city has more than one fighter.
    /// </summary>
    private void ToggleArrows()
    {
        bool active = CityManager.Instance.GetAllFighters().Count > 1;
        leftBtn.gameObject.SetActive(active);
        rightBtn.gameObject.SetActive(active);
    }

    /// <summary>
    /// Closes all five slots and destroys skill buttons, and closes both overlays only when asked.
    /// It kills every pending item load and replaces the dictionary, so any load callback that
    /// still fires finds no key and destroys its item instead of equipping it.
    /// </summary>
    private void CommonRemove(bool _closeOverlay, bool _animate = false)
    {
        helmetItem.Close();
        leftItem.Close();
        rightItem.Close();
        utility0Item.Close();
        utility1Item.Close();
        CleanSkills();

        if (_closeOverlay)
        {
            itemsOverlay.Close(_animate);
            consumableOverlay.Close();
            ResetConsumablesScreen();
        }

        foreach (SmartCoroutine savable in coroutinesDict.Values)
        {
            savable.Kill();
        }
        coroutinesDict = new Dictionary<string, SmartCoroutine>();
    }

    /// <summary>
    /// The default case returns null for any slot type without a widget.
    /// </summary>
    private FighterDetailSlot GetDetailSlot(SlotType _slot)
    {
        switch (_slot)
        {
            default:
                return null;
            case SlotType.Head:
                return helmetItem;
            case SlotType.LeftWeapon:
                return leftItem;
            case SlotType.RightWeapon:
                return rightItem;
            case SlotType.Utility1:
                return utility0Item;
            case SlotType.Utility2:
                return utility1Item;
        }
    }

    /// <summary>
    /// Moves an item onto the fighter and brings data, 3D model, slot widget, badges and save up to
    /// date. A null _item only unequips. When _registerModifiers is false, the armory is left
    /// untouched and the stats are not redrawn.
    /// </summary>
    void OnEquipItem(EquipableItemData _item, SlotType _slot, bool _registerModifiers)
    {
        if (CurrentFighter == null) return;

        // Read before any change so the replaced item can go back to the armory.
        EquipableItemData oldItem = CurrentFighter.Data.GetItem(_slot);

        /* REGISTRO DE EQUIP/UNEQUIP EN ANALYTICS */
        EventTracker.Instance.UIInteraction("Button", "Equip", "Fighter");
        /* FIN DE REGISTRO */

        if (oldItem != null)
        {
            // The old item returns to the armory only when modifiers are registered, but it always
            // leaves the fighter.
            if (_registerModifiers) GameFSM.gameData.AddArmoryItem(oldItem, false);
            CurrentFighter.Data.RemoveItem(oldItem);
        }

        if (_item != null)
        {
            if (_registerModifiers)
            {
                // ANALYTICS
                var itemDef = FENLAREXEquipableItemManager.Instance.GetItemPrefabObjectData(_item.objPath).equipmentInfo;

                GameFSM.gameData.RemoveArmoryItem(_item, false);
                EventTracker.Instance.GladiatorEquip(CurrentFighter.Data, itemDef);
            }

            // The armory copy was removed above, so the item now exists only on the fighter.
            CurrentFighter.Data.AddItem(_item, _slot);
        }

        // Stats are recomputed before SetStats reads them and before the badges compare against
        // them.
        CurrentFighter.RefreshStats();

        // Only Head, LeftWeapon and RightWeapon change the 3D model; the utility slots and the
        // enum's default value skip the visual swap.
        if (_slot != default(SlotType) && _slot != SlotType.Utility1 && _slot != SlotType.Utility2)
        {
            FighterEquipment equipment = parent.FighterGO.GetComponent<FighterEquipment>();
            equipment.RemoveItem(_slot);

            // A dual-weapon fighter mirrors its right weapon into the left hand, so both visuals
            // are removed.
            if (CurrentFighter.Data.type == FighterTypes.DUAL_WEAPON && _slot == SlotType.RightWeapon)
            {
                equipment.RemoveItem(SlotType.LeftWeapon);
            }
            else if (_slot == SlotType.Head)
            {
                // Reapplies the skin with no helmet object, so it matches the bare head until the
                // new helmet loads.
                parent.FighterGO.GetComponent<FighterVisualAspectConfigurator>().ApplyHelmetSkinConfig(CurrentFighter.Data.savableSkinConfig.GetSkinConfig(), null);
            }

            // One key per fighter and slot, e.g. fighter id 12 in RightWeapon gives "12
            // RightWeapon", so repeated equips on the same slot share a key.
            var coroutineId = CurrentFighter.Data.id + " " + _slot;
            // The fighter type's default item path for the slot is loaded asynchronously, together
            // with the equipped item and the fighter's visual prefab.
            var defaultItemObjPath = FighterManager.Instance.GetDefaultItem(CurrentFighter.Data.type, _slot);

            // Kills an earlier load for the same slot, so only the latest equip reaches the model.
            if (coroutinesDict.ContainsKey(coroutineId))
            {
                coroutinesDict[coroutineId].Kill();
                coroutinesDict.Remove(coroutineId);
            }

            // The callback equips only while its key is still registered; otherwise the loaded
            // object is destroyed. On success, a dual-weapon right item is also cloned into the
            // left hand, and a helmet is passed to the skin configurator so the skin can use it.
            var coroutine = FighterManager.Instance.InstantiateAsyncFighterItem(defaultItemObjPath, (EquipableItem _equipableItem) =>
            {
                if (!coroutinesDict.ContainsKey(coroutineId))
                {
                    Destroy(_equipableItem.gameObject);
                }
                else
                {
                    coroutinesDict.Remove(coroutineId);

                    equipment.EquipItem(_equipableItem, _slot, false);
                    if (CurrentFighter.Data.type == FighterTypes.DUAL_WEAPON && _slot == SlotType.RightWeapon)
                    {
                        EquipableItem newItem = Instantiate(_equipableItem);
                        equipment.EquipItem(newItem, SlotType.LeftWeapon, false);
                    }
                    else if (_slot == SlotType.Head)
                    {
                        parent.FighterGO.GetComponent<FighterVisualAspectConfigurator>().ApplyHelmetSkinConfig(CurrentFighter.Data.savableSkinConfig.GetSkinConfig(), _equipableItem);
                    }
                }
            }, _item, CurrentFighter.Data.visualPrefab);

            // Registered before Start, so a load that finishes right away still finds its key.
            coroutinesDict.Add(coroutineId, coroutine);
            coroutine.Start();
        }

        // Stats are redrawn and animated only for equips made with modifiers registered.
        if (_registerModifiers) SetStats(true);
        GetDetailSlot(_slot).Initialize(_item);
        parent.FighterGO.GetComponent<CityFighter>().EquipAnimation();

        // RightWeapon plays weaponsSound and LeftWeapon plays shieldsSound; every other slot,
        // including Head, plays utilsSound.
        if (_slot == SlotType.RightWeapon)
        {
            SoundManager.Instance.Play2DSound(weaponsSound, SoundManager.SoundMangerAudiomixers.SFX);
        }
        else if (_slot == SlotType.LeftWeapon)
        {
            SoundManager.Instance.Play2DSound(shieldsSound, SoundManager.SoundMangerAudiomixers.SFX);
        }
        else
        {
            SoundManager.Instance.Play2DSound(utilsSound, SoundManager.SoundMangerAudiomixers.SFX);
        }

        // All five badges are refreshed, not only the changed slot, because the stats they compare
        // against have changed.
        betterHelmet.Initialize(CurrentFighter.Data, CurrentFighter.GladiatorStats, SlotType.Head);
        betterLeft.Initialize(CurrentFighter.Data, CurrentFighter.GladiatorStats, SlotType.LeftWeapon);
        betterRight.Initialize(CurrentFighter.Data, CurrentFighter.GladiatorStats, SlotType.RightWeapon);
        betterUtility0.Initialize(CurrentFighter.Data, CurrentFighter.GladiatorStats, SlotType.Utility1);
        betterUtility1.Initialize(CurrentFighter.Data, CurrentFighter.GladiatorStats, SlotType.Utility2);

        // Then the equipment used for bot generation is refreshed and the game is saved with an
        // upload.
        FighterManager.Instance.UpdatePlayerItemsRaritiesForBotsGeneration();
        SaveGameManager.Instance.SaveGameSoftWithUpload("Equip");
    }

    /// <summary>
    /// Power keeps its float value so the next delta is exact, but it is displayed rounded. For
    /// each stat, the old integer is read back from its text, the new total is written, and the
    /// text is coloured for bonuses. With _animate the difference floats away; for example, attack
    /// text "40" with a new total of 45 animates +5.
    /// </summary>
    private void SetStats(bool _animate = false)
    {
        float tmpLast = currentPower;
        currentPower = CurrentFighter.GladiatorStats.GetPowerFloat();
        powerTxt.text = Mathf.RoundToInt(currentPower).ToString();
        if (_animate) StatAnimation(powerTxt, currentPower - tmpLast, true);

        int lastValue = int.Parse(attackTxt.text);
        FighterStats.StatEntry tmpStat = CurrentFighter.GladiatorStats.GetStat(StatType.ATTACK);
        int totalValue = tmpStat.GetTotalIntValue();
        attackTxt.text = totalValue.ToString();
        SetStatWithBonus(tmpStat, attackTxt);
        if (_animate) StatAnimation(attackTxt, totalValue - lastValue);

        lastValue = int.Parse(armorTxt.text);
        tmpStat = CurrentFighter.GladiatorStats.GetStat(StatType.ARMOR);
        totalValue = tmpStat.GetTotalIntValue();
        armorTxt.text = totalValue.ToString();
        SetStatWithBonus(tmpStat, armorTxt);
        if (_animate) StatAnimation(armorTxt, totalValue - lastValue);

        lastValue = int.Parse(defenseTxt.text);
        tmpStat = CurrentFighter.GladiatorStats.GetStat(StatType.DEFENSE);
        totalValue = tmpStat.GetTotalIntValue();
        defenseTxt.text = totalValue.ToString();
        SetStatWithBonus(tmpStat, defenseTxt);
        if (_animate) StatAnimation(defenseTxt, totalValue - lastValue);

        lastValue = int.Parse(movementTxt.text);
        tmpStat = CurrentFighter.GladiatorStats.GetStat(StatType.MOVEMENT_POINTS);
        totalValue = tmpStat.GetTotalIntValue();
        movementTxt.text = totalValue.ToString();
        SetStatWithBonus(tmpStat, movementTxt);
        if (_animate) StatAnimation(movementTxt, totalValue - lastValue);

        lastValue = int.Parse(healthTxt.text);
        tmpStat = CurrentFighter.GladiatorStats.GetStat(StatType.HEALTH);
        totalValue = tmpStat.GetTotalIntValue();
        healthTxt.text = totalValue.ToString();
        SetStatWithBonus(tmpStat, healthTxt);
        if (_animate) StatAnimation(healthTxt, totalValue - lastValue);

        lastValue = int.Parse(damageTxt.text);
        tmpStat = CurrentFighter.GladiatorStats.GetStat(StatType.DAMAGE);
        totalValue = tmpStat.GetTotalIntValue();
        damageTxt.text = totalValue.ToString();
        SetStatWithBonus(tmpStat, damageTxt);
        if (_animate) StatAnimation(damageTxt, totalValue - lastValue);
    }

    /// <summary>
    /// Bonus-coloured when any accumulated global bonus exists for the stat type, white otherwise.
    /// </summary>
    private void SetStatWithBonus(FighterStats.StatEntry _statEntry, Text _statText)
    {
        if (fighterStatsBonuses.ContainsKey(_statEntry.Stat.statType))
        {
            _statText.color = CityHud.Instance.bonusTextColor;
        }
        else
        {
            _statText.color = Color.white;
        }
    }

    // EN CASO DE PODER DE STAT, SIGUE IGUAL
    private void StatAnimation(Text _text, float _diff, bool _isPower = false)
    {
        // The difference is rounded first, so a power change of 3.6 shows "+4.0" and changes that
        // round to 0 show nothing.
        _diff = Mathf.RoundToInt(_diff);
        if (_diff > 0.0f || _diff < 0.0f)
        {
            Color animColor = Color.clear;
            Vector3 dir = Vector3.zero;
            string prefix = string.Empty;

            if (_diff > 0.0f)
            {
                animColor = Color.green;
                dir = Vector3.up;
                prefix = "+" + _diff.ToString("0.0");
            }
            else if (_diff < 0.0f)
            {
                animColor = Color.red;
                dir = Vector3.down;
                prefix = _diff.ToString("0.0");
            }

            // A copy of the stat text carries the delta. A power copy is parented one level higher
            // and placed on the original's position and size so it appears over the value.
            var newText = Instantiate<Text>(_text);
            newText.text = prefix;
            newText.color = animColor;
            if (!_isPower)
            {
                newText.transform.SetParent(_text.transform.parent, false);
            }
            else
            {
                newText.transform.SetParent(_text.transform.parent.parent, false);

                //Para que aperezca sobre el valor
                newText.transform.position = _text.transform.position;
                newText.GetComponent<RectTransform>().sizeDelta = _text.GetComponent<RectTransform>().sizeDelta;
            }

            float time = 1.3f;

            // Over 1.3 seconds the copy moves 0.55 units up for gains or down for losses relative
            // to its start, fades out and grows to scale 1.3, and it is destroyed when the move
            // completes.
            newText.transform.DOMove(dir * 0.55f, time).SetRelative().SetEase(Ease.OutQuint).OnComplete(() => Destroy(newText.gameObject));
            newText.DOFade(0.0f, time).SetEase(Ease.OutCubic);
            newText.transform.DOScale(1.3f, time).SetEase(Ease.OutCubic);
        }
    }

    /// <summary>
    /// Destroys every cloned skill button and empties the list so SetSkills can rebuild it.
    /// </summary>
    private void CleanSkills()
    {
        foreach (SkillTooltipButton el in skillsList)
        {
            Destroy(el.gameObject);
        }
        skillsList.Clear();
    }

    /// <summary>
    /// Zero health hides the bar and sets it to 0; otherwise the bar shows health progress and the
    /// label reads current/max. For a consumable, the consumables bar is updated and the model
    /// material's _DamageRange gets the new progress. The heal button is enabled whenever the bar
    /// is below 1, which includes zero health.
    /// </summary>
    private void RefreshFighterHealth(bool consumable = false)
    {
        int curFighterHealth = CurrentFighter.GetCurrentHealth();

        if (curFighterHealth == 0)
        {
            healthSlider.gameObject.SetActive(false);
            healthSlider.value = 0f;
        }
        else
        {
            healthSlider.gameObject.SetActive(true);
            healthSlider.value = CurrentFighter.GetHealthProgress();
        }
        sliderHealthTxt.text = curFighterHealth + "/" + CurrentFighter.GetMaxHealth().ToString();

        if (consumable)
        {
            BarAnimation(consumableSliderHealthTxt, consumableHealthSlider, healthSlider.value, sliderHealthTxt.text, useAnimations, consumableHealthParticles, consumableHealthClip, true);
            
            currentFighterRenderer = parent.FighterGO.GetComponentInChildren<SkinnedMeshRenderer>();

            if (currentFighterRenderer != null)
            {
                currentFighterRenderer.material.SetFloat("_DamageRange", CurrentFighter.GetHealthProgress());
            }
        }

        parent.ToggleButton(healBtn.gameObject, healthSlider.value < 1);
        RefreshTasks();
    }

    /// <summary>
    /// The main training slider is always refreshed without animation; the consumables slider is
    /// refreshed with the animation settings only after a training consumable.
    /// </summary>
    private void RefreshFighterTraining(bool consumable = false)
    {
        trainingSlider.Initialize(CurrentFighter, false);

        if (consumable)
        {
            consumablesTrainingSlider.Initialize(CurrentFighter, useAnimations, animationsEase, consumableTrainingParticles, consumableTrainingClip);
        }
        RefreshTasks();
    }

    /// <summary>
    /// The XP bar is hidden when no experience is needed, while at max level it shows full with
    /// "MAX.". The building search runs only when the fighter can level up or promote; any status
    /// it returns is shown as an error and blocks both promote and train. Promote is hidden at max
    /// level, and otherwise it is enabled only when advancing is possible with no status.
    /// </summary>
    private void RefreshFighterXP(bool consumable = false)
    {
        int exp = CurrentFighter.Data.GetNeededExpToNextLevel();
        int relativeExp = CurrentFighter.Data.GetRelativeExpToNextLevel();
        bool canEvolveOrLevelUp = CurrentFighter.Data.CanLevelUp() || CurrentFighter.Data.CanPromote();

        if (exp == 0)
        {
            expSlider.gameObject.SetActive(false);
        }
        else
        {
            expSlider.gameObject.SetActive(true);
            expSlider.value = CurrentFighter.Data.GetExpProgress();
        }

        if (CurrentFighter.Data.IsMaxLevelReached())
        {
            sliderExperienceTxt.text = "MAX.";

            expSlider.gameObject.SetActive(true);
            expSlider.value = 1f;
        }
        else
        {
            sliderExperienceTxt.text = exp.ToString() + "/" + relativeExp.ToString();
        }

        if (consumable)
        {
            BarAnimation(consumableSliderXPTxt, consumableXPSlider, expSlider.value, sliderExperienceTxt.text, useAnimations, consumableXPParticles, consumableXPClip, false);
        }

        string currentStatus = null;
        TrainingBuilding targetBuilding = null;

        if (canEvolveOrLevelUp)
        {
            currentStatus = CityManager.Instance.FindFreeTrainingBuilding(CurrentFighter, out targetBuilding);
        }

        if (!string.IsNullOrEmpty(currentStatus))
        {
            cantPromoteError.transform.parent.gameObject.SetActive(true);
            cantPromoteError.text = currentStatus;
            cantPromoteError.ArabicFix();
        }
        else
        {
            cantPromoteError.transform.parent.gameObject.SetActive(false);
        }

        if (CurrentFighter.Data.IsMaxLevelReached())
        {
            maxLevelReached.gameObject.SetActive(true);
            promoteBtn.gameObject.SetActive(false);
        }
        else
        {
            maxLevelReached.gameObject.SetActive(false);
            promoteBtn.gameObject.SetActive(true);
            parent.ToggleButton(promoteBtn.gameObject, canEvolveOrLevelUp && string.IsNullOrEmpty(currentStatus));
        }

        // Pulses the promote button while it is interactable. Restart(true) followed by Pause puts
        // the scale back to its start and holds it there when the button is not interactable.
        if (promoteBtn.interactable)
        {
            if (levelUpTweener == null)
            {
                // Scales to 1.1 over 0.8 seconds; -1 loops with Yoyo makes it grow and shrink
                // forever.
                levelUpTweener = DOTween.To(() => promoteBtn.transform.localScale, (Vector3 x) => promoteBtn.transform.localScale = x, Vector3.one * 1.1f, 0.8f)
                .SetLoops(-1, LoopType.Yoyo);
            }
            else
            {
                levelUpTweener.Play();
            }
        }
        else if (levelUpTweener != null)
        {
            levelUpTweener.Restart(true);
            levelUpTweener.Pause();
        }
        // Training is allowed when no building status blocks it and training is below the
        // manager's maximum.
        bool canTrain = string.IsNullOrEmpty(currentStatus) && (CurrentFighter.Data.training != FighterManager.Instance.maxTraining);
        parent.ToggleButton(trainBtn.gameObject, canTrain);

        // The label reads promote when the rank and meta level allow promotion and level up
        // otherwise.
        string localizationKey = FighterManager.Instance.CanPromote(CurrentFighter.Data.GetCurrentRank(), CurrentFighter.Data.GetMetaLevel()) ? "_PROMOTE" : "LEVEL_UP";
        promoteTxt.text = RebornLocalization.Get(localizationKey);
        promoteTxt.ArabicFix();
    }

    /// <summary>
    /// The hidden defaultSkill template is activated so its clones start active, then hidden again.
    /// Active skills are cloned first and passive ones after, and skills that fail to load are
    /// skipped. The group is hidden when no skill remains. The helmet and utility slots then get
    /// their unlock levels from the initial rank, and the weapon slots are shown by catching type.
    /// </summary>
    private void SetSkills()
    {
        defaultSkill.gameObject.SetActive(true);

        foreach (var el in CurrentFighter.Data.GetSkillList())
        {
            SkillScriptableObject skill = FighterManager.Instance.LoadSkill(el.Key);

            if (skill != null)
            {
                var newActiveSkill = Instantiate<SkillTooltipButton>(defaultSkill);
                newActiveSkill.gameObject.name = "Active Skill " + skill.nameKey;
                newActiveSkill.transform.SetParent(defaultSkill.transform.parent, false);
                newActiveSkill.Initialize(skill, el.Value);
                skillsList.Add(newActiveSkill);
            }
        }

        foreach (var el in CurrentFighter.Data.GetSkillList(true))
        {
            SkillScriptableObject skill = FighterManager.Instance.LoadSkill(el.Key, true);

            if (skill != null)
            {
                var newActiveSkill = Instantiate<SkillTooltipButton>(defaultSkill);
                newActiveSkill.gameObject.name = "Passive Skill " + skill.nameKey;
                newActiveSkill.transform.SetParent(defaultSkill.transform.parent, false);
                newActiveSkill.Initialize(skill, el.Value);

                skillsList.Add(newActiveSkill);
            }
        }

        defaultSkill.gameObject.SetActive(false);
        skillsGrp.gameObject.SetActive(skillsList.Count > 0);
        this.scrollFitter.UpdateBounds();

        int rank = CurrentFighter.Data.initialRank;
        int helmetLevel = FighterManager.Instance.GetUnlockLevel(rank, UnlockTypes.Helmet);
        bool isUnlock = CurrentFighter.Data.HasUnlock(UnlockTypes.Helmet);
        helmetItem.Initialize(CurrentFighter.Data.GetItem(SlotType.Head), helmetLevel, isUnlock);
        betterHelmet.Initialize(CurrentFighter.Data, CurrentFighter.GladiatorStats, SlotType.Head);

        helmetLevel = FighterManager.Instance.GetUnlockLevel(rank, UnlockTypes.UtilSlot);
        // The two utility slots use different unlock indexes, -1 for the first and 1 for the
        // second.
        isUnlock = CurrentFighter.Data.HasUnlock(UnlockTypes.UtilSlot, -1);
        utility0Item.Initialize(CurrentFighter.Data.GetItem(SlotType.Utility1), helmetLevel, isUnlock);
        betterUtility0.Initialize(CurrentFighter.Data, CurrentFighter.GladiatorStats, SlotType.Utility1);

        helmetLevel = FighterManager.Instance.GetUnlockLevel(rank, UnlockTypes.UtilSlot, 1);
        isUnlock = CurrentFighter.Data.HasUnlock(UnlockTypes.UtilSlot, 1);
        utility1Item.Initialize(CurrentFighter.Data.GetItem(SlotType.Utility2), helmetLevel, isUnlock);
        betterUtility1.Initialize(CurrentFighter.Data, CurrentFighter.GladiatorStats, SlotType.Utility2);

        // NO_WEAPONS hides both hands, RIGHT_ONLY hides left, LEFT_ONLY hides right, and any other
        // type shows both.
        if (fighterCatching == WeaponCatchingTypes.NO_WEAPONS)
        {
            leftItem.gameObject.SetActive(false);
            rightItem.gameObject.SetActive(false);
        }
        else
        {
            if (fighterCatching == WeaponCatchingTypes.RIGHT_ONLY)
            {
                leftItem.gameObject.SetActive(false);
            }
            else
            {
                leftItem.gameObject.SetActive(true);
                leftItem.Initialize(CurrentFighter.Data.GetItem(SlotType.LeftWeapon));
                betterLeft.Initialize(CurrentFighter.Data, CurrentFighter.GladiatorStats, SlotType.LeftWeapon);
            }

            if (fighterCatching == WeaponCatchingTypes.LEFT_ONLY)
            {
                rightItem.gameObject.SetActive(false);
            }
            else
            {
                rightItem.gameObject.SetActive(true);
                rightItem.Initialize(CurrentFighter.Data.GetItem(SlotType.RightWeapon));
                betterRight.Initialize(CurrentFighter.Data, CurrentFighter.GladiatorStats, SlotType.RightWeapon);
            }
        }
    }

    /// <summary>
    /// Copies the main bars into the consumables overlay: visibility follows the main sliders, and
    /// health is shown as a truncated percent, e.g. 0.756 gives "75 %". The XP label is copied as
    /// is, and the consumables group fades in.
    /// </summary>
    private void RefreshConsumablesBar()
    {
        consumableHealthSlider.gameObject.SetActive(healthSlider.isActiveAndEnabled);
        consumableXPSlider.gameObject.SetActive(expSlider.isActiveAndEnabled);

        consumableHealthSlider.value = healthSlider.value;
        consumableSliderHealthTxt.text = string.Format("{0} %", (int)(healthSlider.value * 100));

        consumablesTrainingSlider.Initialize(CurrentFighter, false);

        consumableXPSlider.value = expSlider.value;
        consumableSliderXPTxt.text = sliderExperienceTxt.text;
        consumablesGroup.DOFade(1, consumablesIntroAnimation ? animationFadeTime : 0);
    }

    /// <summary>
    /// Resets every task label and the tracked tasks, then shows each active task of the fighter.
    /// The healing time is written once, while training and leveling times are refreshed by Update
    /// through the stored task. A healing or training task disables its button. Without a training
    /// task, a pending training loss shows its remaining time and message instead.
    /// </summary>
    private void RefreshTasks()
    {
        healTaskTime.gameObject.SetActive(false);
        healTaskMsg.gameObject.SetActive(false);
        trainTaskTime.gameObject.SetActive(false);
        trainTaskMsg.gameObject.SetActive(false);
        levelUpTaskTime.gameObject.SetActive(false);
        levelUpTaskMsg.gameObject.SetActive(false);
        trainingTask = levelingUpTask = null;

        var activeTasks = TaskManager<TaskTypes>.Instance.GetActiveTasks(CurrentFighter);

        foreach (Task<TaskTypes> task in activeTasks)
        {
            switch (task.type)
            {
                case TaskTypes.HEALING:
                    healTaskTime.gameObject.SetActive(true);
                    healTaskTime.text = task.GetAutoFormatedDate();
                    healTaskMsg.gameObject.SetActive(true);
                    healBtn.interactable = false;
                    break;
                case TaskTypes.TRAINING:
                    trainingTask = task;
                    trainTaskTime.gameObject.SetActive(true);
                    trainTaskMsg.gameObject.SetActive(true);
                    trainTaskMsg.text = RebornLocalization.Get("GLADIATOR_TRAINING_STATUS");
                    trainTaskMsg.ArabicFix();
                    trainBtn.interactable = false;
                    break;
                case TaskTypes.LEVELING_UP:
                    levelingUpTask = task;
                    levelUpTaskTime.gameObject.SetActive(true);
                    levelUpTaskMsg.gameObject.SetActive(true);
                    break;
            }
        }

        if (trainingTask == null && CurrentFighter.Data.HasTrainingLost())
        {
            trainTaskTime.gameObject.SetActive(true);
            trainTaskTime.text = Task<TaskTypes>.GetFormatedDate(CurrentFighter.GetTrainingLostReaiminngSeconds());
            trainTaskMsg.gameObject.SetActive(true);
            trainTaskMsg.text = RebornLocalization.Get("GLADIATOR_TRAINING_LOSS_STATUS");
            trainTaskMsg.ArabicFix();
        }
    }

    /// <summary>
    /// A hidden bar is set to 0 and shown before receiving its final value. The healing bar is
    /// labelled as a truncated percent with no space, e.g. 0.5 gives "50%", while other bars copy
    /// the given text. A sound plays and particles are emitted at the bar's position only when
    /// those are provided.
    /// </summary>
    private void BarAnimation(Text sliderText, Slider sliderBar, float finalValue, string finalValueText, bool animation, GameObject particles, AudioClip sound, bool _healingBar)
    {
        if (!sliderBar.isActiveAndEnabled)
        {
            sliderBar.value = 0f;
            sliderBar.gameObject.SetActive(true);
        }

        sliderBar.value = finalValue;

        if (_healingBar)
        {
            sliderText.text = string.Format("{0}%", (int)(sliderBar.value * 100));
        }
        else
        {
            sliderText.text = finalValueText;
        }

        if (sound != null)
        {
            SoundManager.Instance.Play2DSound(sound, SoundManager.SoundMangerAudiomixers.SFX);
        }

        if (particles != null)
        {
            ParticleSystemManager.Instance.Emit(particles, sliderBar.transform.position);
        }
    }
}
