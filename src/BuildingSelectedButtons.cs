/*
 * Shows the floating button panel for a selected city building and keeps it in step with that
 * building's tasks. Open binds the panel to a building, writes the name and level line, clears
 * every icon and calls ConfigureButtons. ConfigureButtons picks the visible buttons, the progress
 * bar content and the harvest icon from the building's active UPGRADE, HEALING, TRAINING and
 * LEVELING_UP tasks. Relevant task-manager events, the bar's task switch and gladiator hires
 * re-run ConfigureButtons, so the layout is rebuilt rather than patched. myBuilding is the state
 * every handler reads, so Open must run before any click or task callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Reborn.TaskManaging;

public class BuildingSelectedButtons : MonoBehaviour
{
    public Text buildingName, buildingLevel;
    public HarvestIcon IconHarvest;
    public Text costHardCoin;
    public RectTransform topGrid;
    public GFFUIFloat top, bottom;
    public RebornButton infoButton, specialButton, cancelButton, upgradeButton, hireGladiatorButton, claimStatueButton;
    public Image claimStatueSprite;
    public Image specialIcon;
    /// <summary>
    /// Each sprite is assigned to specialIcon by ConfigureButtons or
    /// ConfigureButtonsForSpectatorMode, chosen by which building component is present.
    /// </summary>
    public Sprite specialInfirmary, specialArmory, specialSculptor, specialForge, specialMerchant, specialSeasonMerchant, specialSeasonMinigame, specialTraining, specialGladiatorHouse, specialStoreHouse,specialClanBuilding;
    /// <summary>
    /// Toggled by ConfigureButtons, ConfigureButtonsForSpectatorMode and DisableAllActiveIcons;
    /// when left unassigned, Awake falls back to the bar's parent object.
    /// </summary>
    public GameObject barGO;
    public FENLAREXBuyHardButton hardCoinButton;
    public FENLAREXProgressBar bar;
    /// <summary>
    /// Localization key whose text prefixes the level number in SetDefaultLevel.
    /// </summary>
    public string levelKey;

    /// <summary>
    /// Localization keys for the clan orb colour names; Setlevel inserts the chosen one into the
    /// CLAN_DONATION_ACTIVE_KEY text.
    /// </summary>
    private const string ORBS_CLAN_BLUE_KEY = "_ORBS_CLAN_TITLE_BLUE";
    private const string ORBS_CLAN_ORANGE_KEY = "_ORBS_CLAN_TITLE_ORANGE";
    private const string ORBS_CLAN_PINK_KEY = "_ORBS_CLAN_TITLE_PINK";
    private const string ORBS_CLAN_GREEN_KEY = "_ORBS_CLAN_TITLE_GREEN";
    private const string CLAN_DONATION_ACTIVE_KEY = "CLAN_ORB_ACTIVE";

    /// <summary>
    /// Set by Open and read by every click and task handler; it stays null until the first Open.
    /// </summary>
    private Building myBuilding;
    private CityHud cityHud;

    /// <summary>
    /// Caches the CityHud used by the click handlers and hides the panel until Open activates it.
    /// </summary>
    protected void Awake()
    {
        cityHud = FindObjectOfType<CityHud>();

        if (barGO == null)
        {
            // Assumes the bar sits directly under the object that should appear and disappear as a
            // unit.
            barGO = bar.transform.parent.gameObject;
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Each subscription here is paired with a removal in OnDisable. Info and upgrade clicks both
    /// go to OnClickEventedInfo, so both open the same building window.
    /// </summary>
    private void OnEnable()
    {
        infoButton.OnClickEvent += OnClickEventedInfo;
        cancelButton.OnClickEvent += OnClickEventedCancel;
        upgradeButton.OnClickEvent += OnClickEventedInfo;
        hireGladiatorButton.OnClickEvent += OnHireTouch;
        specialButton.OnClickEvent += OnClickEventedSpecial;
        bar.OnTaskSwitch += OnTaskSwitch;
        claimStatueButton.OnClickEvent += ClaimStatueButton_OnClickEvent;

        // If no TaskManager exists when the panel is enabled, task added and complete events do
        // not reach this panel until it is enabled again.
        if (TaskManager<TaskTypes>.Instance != null)
        {
            TaskManager<TaskTypes>.Instance.OnTaskAdded += HandleOnTaskAdded;
            TaskManager<TaskTypes>.Instance.OnTaskComplete += HandleOnTaskComplete;
        }
    }

    /// <summary>
    /// Keeps the quick-complete price and time current each frame, but only while the bar holds an
    /// active task.
    /// </summary>
    void Update()
    {
        if (bar.HasAnActiveTask())
        {
            hardCoinButton.RefreshTime(bar.GetSelectedTask().GetRemainingSeconds());
        }
    }

    /// <summary>
    /// Only gladiator residences listen for hires, so that a hire rebuilds the layout, including
    /// the special button's interactable state.
    /// </summary>
    private void SubscribeBuildingEvents()
    {
        if (myBuilding != null && myBuilding.GetComponent<GladiatorResidence>())
        {
            CityManager.Instance.OnGladiatorHired += UpdateButtonResidence;
        }
    }

    private void DeSubscribeBuildingEvents()
    {
        // Skips unsubscribing when no CityManager instance exists at disable time.
        if (myBuilding != null && myBuilding.GetComponent<GladiatorResidence>() && CityManager.Instance!=null)
        {
            CityManager.Instance.OnGladiatorHired -= UpdateButtonResidence;
        }
    }

    private void OnDisable()
    {
        infoButton.OnClickEvent -= OnClickEventedInfo;
        cancelButton.OnClickEvent -= OnClickEventedCancel;
        upgradeButton.OnClickEvent -= OnClickEventedInfo;
        hireGladiatorButton.OnClickEvent -= OnHireTouch;
        specialButton.OnClickEvent -= OnClickEventedSpecial;
        bar.OnTaskSwitch -= OnTaskSwitch;
        claimStatueButton.OnClickEvent -= ClaimStatueButton_OnClickEvent;

        if (TaskManager<TaskTypes>.Instance != null)
        {
            TaskManager<TaskTypes>.Instance.OnTaskAdded -= HandleOnTaskAdded;
            TaskManager<TaskTypes>.Instance.OnTaskComplete -= HandleOnTaskComplete;
        }
        DeSubscribeBuildingEvents();
    }

    // the given transform is the selected building
    public void Open(Transform _building)
    {
        // Activating first runs OnEnable, so the bar's OnTaskSwitch and the task-manager handlers
        // are hooked before ConfigureButtons initialises the bar.
        gameObject.SetActive(true);
        myBuilding = _building.GetComponent<Building>();
        buildingName.text = RebornLocalization.Get(myBuilding.nameKey);
        RebornLocalizationExt.ArabicFix(buildingName);
        Setlevel();

        // clean buttons icons state
        DisableAllActiveIcons();

        // configure buttons by the action validations
        ConfigureButtons(myBuilding);

        SubscribeBuildingEvents();

        //Adjust the position of the progressBar
        top.offset3D = myBuilding.selectedButtonsTopOffset;
        bottom.offset3D = myBuilding.selectedButtonsBottomOffset;
        top.Open(_building); bottom.Open(_building);
    }

    // closes the window and clear the state
    public void Close()
    {
        DisableAllActiveIcons();
        // The upgrade button is left active while the panel is hidden; Open clears it again
        // through DisableAllActiveIcons.
        upgradeButton.gameObject.SetActive(true);
        bar.Close();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The hired gladiator is ignored; the whole layout is recomputed for the current building.
    /// </summary>
    private void UpdateButtonResidence(CityFighter _gladiator)
    {
        ConfigureButtons(myBuilding);
    }

    // controll the interface buttons state
    public void ConfigureButtons(Building _building)
    {
        //mode spectator
        if (GameFSM.Instance.isSpectator)
        {
            // Spectators get a reduced, read-only layout and skip all task queries.
            ConfigureButtonsForSpectatorMode(_building);
            return;
        }
        // The bar object is shown up front; bar.Reset below clears its content when there is
        // nothing to show.
        barGO.SetActive(true);
        // configuracion dinamica segun los estados del edificio
        List<Task<TaskTypes>> buildingsTaks = TaskManager<TaskTypes>.Instance.GetActiveTasksFromSource(_building, TaskTypes.UPGRADE);
        List<Task<TaskTypes>> healingTasks = TaskManager<TaskTypes>.Instance.GetActiveTasksFromSource(_building, TaskTypes.HEALING);
        List<Task<TaskTypes>> trainingTasks = TaskManager<TaskTypes>.Instance.GetActiveTasksFromSource(_building, TaskTypes.TRAINING);
        List<Task<TaskTypes>> levelUpTasks = TaskManager<TaskTypes>.Instance.GetActiveTasksFromSource(_building, TaskTypes.LEVELING_UP);
        bool hasFightersTasks = healingTasks.Count > 0 || trainingTasks.Count > 0;

        // Upgrade is hidden while an upgrade runs, or while fighters heal or train in a building
        // that cannot act during upgrades. For example, an infirmary with one healing task and
        // canDoActionsWhileUpgrading false shows no upgrade button.
        if (buildingsTaks.Count > 0 || ( hasFightersTasks && !_building.canDoActionsWhileUpgrading))
        {
            upgradeButton.gameObject.SetActive(false);
        }
        else
        {
            // At max level the info button replaces upgrade. showOnlyWindowButton suppresses both.
            // Nothing in this block turns either button off, so callers clear icons first.
            if (_building.IsAtMaxLevel() && !_building.showOnlyWindowButton)
            {
                infoButton.gameObject.SetActive(true);
            }
            else if (!_building.showOnlyWindowButton)
            {
                upgradeButton.gameObject.SetActive(true);
            }
        }

        // An infirmary pairs upgrades with healing tasks. A training building pairs them with
        // training tasks, or with level-up tasks when no training is running. Any other building
        // shows only its upgrade task, or an empty bar.
        if (_building.GetComponent<Infirmary>())
        {
            bar.InitBar(_building, buildingsTaks, healingTasks);
        }
        else if (_building.GetComponent<TrainingBuilding>())
        {
            if (trainingTasks.Count > 0)
                bar.InitBar(_building, buildingsTaks, trainingTasks);
            else
                bar.InitBar(_building, buildingsTaks, levelUpTasks);
        }
        else
        {
            if (buildingsTaks.Count > 0)
                bar.InitBar(_building, buildingsTaks, null);
            else bar.Reset();
        }


        // Runs the switch handler once for the task the bar already selected, so the
        // quick-complete and cancel buttons appear without waiting for a switch event.
        if (bar.HasAnActiveTask())
        {
            OnTaskSwitch(bar.GetSelectedTask());
        }

        // harvest cases
        if (buildingsTaks.Count == 0)
        {
            // The harvest icon appears only when no upgrade is running, and it reads production
            // from myBuilding.
            IconHarvest.Setup(myBuilding.GetProduction());
        }

        //special cases
        specialButton.interactable = true;
        // Special actions show when the building is not upgrading, or when it is upgrading but
        // allowed to act and is past level 0. For example, a level 2 building with one upgrade
        // task and canDoActionsWhileUpgrading true keeps its special button.
        if (_building.isSpecial)
        {
            if (buildingsTaks.Count == 0 || ( ( buildingsTaks.Count > 0 ) && _building.canDoActionsWhileUpgrading && ( _building.GetLevel() > 0 ) ))
            {
                specialButton.gameObject.SetActive(true);
                // These checks are not exclusive: on a building with several of these components,
                // the last matching check sets the sprite and interactable state.
                if (_building.GetComponent<Armory>())
                {
                    specialIcon.sprite = specialArmory;
                }
                if (_building.GetComponent<Forge>())
                {
                    specialIcon.sprite = specialForge;
                }
                if (_building.GetComponent<Merchant>())
                {
                    specialIcon.sprite = specialMerchant;
                }
                if (_building.GetComponent<SeasonEventMerchant>())
                {
                    specialIcon.sprite = specialSeasonMerchant;
                }
                if (_building.GetComponent<SeasonEventSpin>())
                {
                    specialIcon.sprite = specialSeasonMinigame;
                }
                if (_building.GetComponent<Infirmary>())
                {
                    specialIcon.sprite = specialInfirmary;
                }
                if (_building.GetComponent<TrainingBuilding>())
                {
                    // Interactable only if at least one city fighter has the same type as this
                    // training building.
                    specialButton.interactable = CityManager.Instance.GetAllFighters().FindAll(x => x.Data.type == _building.GetComponent<TrainingBuilding>().type).Count > 0;
                    specialIcon.sprite = specialTraining;
                }
                if (_building.GetComponent<ClanBuilding>())
                {
                    // The clan window is reachable only once the online manager reports ready.
                    specialButton.interactable = FENLAREXOnlineManager.Instance.IsReady();
                    specialIcon.sprite = specialClanBuilding;
                }
                if (_building.GetComponent<Storehouse>())
                {
                    specialIcon.sprite = specialStoreHouse;
                }
                if (_building.GetComponent<Sculptor>())
                {
                    specialIcon.sprite = specialSculptor;
                }
                if (_building.GetComponent<GladiatorResidence>())
                {
                    // Residences need a non-empty saved fighter list before the special button
                    // works. They are also the only buildings that get the hire button.
                    specialButton.interactable = GameFSM.gameData.fighters != null && GameFSM.gameData.fighters.Count > 0;
                    specialIcon.sprite = specialGladiatorHouse;
                    hireGladiatorButton.gameObject.SetActive(true);
                }
                else
                {
                    hireGladiatorButton.gameObject.SetActive(false);
                }
            }
            else
            {
                specialButton.gameObject.SetActive(false);
                hireGladiatorButton.gameObject.SetActive(false);
            }
        }
        else
        {
            specialButton.gameObject.SetActive(false);
            hireGladiatorButton.gameObject.SetActive(false);
        }

        // The claim button appears only for statues that are not upgrading. Its sprite comes from
        // the colour and size of the orbs the statue would return.
        SculptorStatue statue = myBuilding as SculptorStatue;
        if (statue != null)
        {
            if (buildingsTaks.Count == 0)
            {
                claimStatueButton.gameObject.SetActive(true);
                OrbCollection orbCollection = statue.GetClaimOrbs();
                claimStatueSprite.sprite = OrbManager.Instance.GetSprite(orbCollection.orbColor, orbCollection.orbSize);
            }
            else
            {
                claimStatueButton.gameObject.SetActive(false);
            }
        }
        else
        {
            claimStatueButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Clears icons and the bar, then shows info plus a special button for a residence, storehouse
    /// or armory when the visit allows viewing it. Merchant and season event buildings hide info
    /// and the bar. If several cases match, the last sprite assigned is kept.
    /// </summary>
    public void ConfigureButtonsForSpectatorMode(Building _building)
    {
        DisableAllActiveIcons();
        bar.Reset();
        infoButton.gameObject.SetActive(true);
        //1-show my fighters
        if (_building.GetComponent<GladiatorResidence>() && VisitCityManager.instance.viewFighters)
        {
            specialIcon.sprite = specialGladiatorHouse;
            specialButton.gameObject.SetActive(true);
        }
        //2-show my storeHouses
        if (_building.GetComponent<Storehouse>() && VisitCityManager.instance.viewStorehouse)
        {
            specialIcon.sprite = specialStoreHouse;
            specialButton.gameObject.SetActive(true);
        }
        //3-show my armory
        if (_building.GetComponent<Armory>() && VisitCityManager.instance.viewArmory)
        {
            specialIcon.sprite = specialArmory;
            specialButton.gameObject.SetActive(true);
        }
        //not show upgrade button from other building
        //--shops building
        if (_building.GetComponent<Merchant>())
        {
            infoButton.gameObject.SetActive(false);
            barGO.SetActive(false);
        }
        if (_building.GetComponent<SeasonEventMerchant>())
        {
            infoButton.gameObject.SetActive(false);
            barGO.SetActive(false);
        }
        if (_building.GetComponent<SeasonEventSpin>())
        {
            infoButton.gameObject.SetActive(false);
            barGO.SetActive(false);
        }

        // Hire and claim buttons are not cleared by DisableAllActiveIcons, so spectator mode hides
        // them explicitly.
        hireGladiatorButton.gameObject.SetActive(false);
        claimStatueButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Idle layout: info at max level, upgrade otherwise, cancel always hidden.
    /// </summary>
    public void ActiveIconsWithIdleState(Building _building)
    {
        bool isMax = _building.IsAtMaxLevel();
        infoButton.gameObject.SetActive(isMax);
        upgradeButton.gameObject.SetActive(!isMax);
        cancelButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hidden baseline for the panel. The hire and claim-statue buttons are not included here;
    /// ConfigureButtons sets those two explicitly on every branch.
    /// </summary>
    public void DisableAllActiveIcons()
    {
        barGO.SetActive(false);
        infoButton.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(false);
        hardCoinButton.gameObject.SetActive(false);
        upgradeButton.gameObject.SetActive(false);
        IconHarvest.gameObject.SetActive(false);
        specialButton.gameObject.SetActive(false);
    }

    public Building GetBuilding()
    {
        return myBuilding;
    }

    /// <summary>
    /// Chooses the text under the name. Non-buildable categories hide it. Regular buildings show
    /// the level. A clan building with a recognised active donation shows the donation text.
    /// Statues show their bonus once built.
    /// </summary>
    private void Setlevel()
    {
        int level = myBuilding.GetLevel();
        if (myBuilding.category != BuildingCategories.NO_CONSTRUIBLE)
        {
            if (myBuilding.category != BuildingCategories.SCULPTOR_STATUE)
            {
                // The exact type comparison means a subclass of ClanBuilding would take the
                // default level path.
                bool isClan = myBuilding.GetType() == typeof(ClanBuilding);
                if (!isClan)
                {
                    SetDefaultLevel(level);
                }
                else
                {
                    ClanBuilding clanBuilding = myBuilding as ClanBuilding;
                    if (clanBuilding.IsSomeDonationActive())
                    {
                        BonusData activeBonus = clanBuilding.GetFirstActiveDonation();

                        ClanBuilding.DonationsParameters blueOrbParams = clanBuilding.SearchDonationParameters(ResourceTypes.CLAN_BLUE_ORB);
                        ClanBuilding.DonationsParameters greenOrbParams = clanBuilding.SearchDonationParameters(ResourceTypes.CLAN_GREEN_ORB);
                        ClanBuilding.DonationsParameters orangeOrbParams = clanBuilding.SearchDonationParameters(ResourceTypes.CLAN_ORANGE_ORB);
                        ClanBuilding.DonationsParameters pinkOrbParams = clanBuilding.SearchDonationParameters(ResourceTypes.CLAN_PINK_ORB);
                        string color = null;
                        // The active bonus id is compared with each colour's generated id in blue,
                        // green, orange, pink order, and the first match wins. With no match,
                        // color stays null and the default level is shown.
                        if (blueOrbParams.GenerateFakeIdForBonusData() == activeBonus.bonusId)
                        {
                            color = ORBS_CLAN_BLUE_KEY;
                        }
                        else if (greenOrbParams.GenerateFakeIdForBonusData() == activeBonus.bonusId)
                        {
                            color = ORBS_CLAN_GREEN_KEY;

                        }
                        else if (orangeOrbParams.GenerateFakeIdForBonusData() == activeBonus.bonusId)
                        {
                            color = ORBS_CLAN_ORANGE_KEY;
                        }
                        else if (pinkOrbParams.GenerateFakeIdForBonusData() == activeBonus.bonusId)
                        {
                            color = ORBS_CLAN_PINK_KEY;
                        }
                        if (!String.IsNullOrEmpty(color))
                        {
                            string clannOrb = RebornLocalization.Get(color);
                            string text = RebornLocalization.Get(CLAN_DONATION_ACTIVE_KEY, new string[] { clannOrb });
                            buildingLevel.gameObject.SetActive(true);
                            buildingLevel.color = CityHud.Instance.bonusTextColor;
                            buildingLevel.text = text;
                            RebornLocalizationExt.ArabicFix(buildingLevel);
                        }
                        else
                        {
                            SetDefaultLevel(level);
                        }
                        
                    }
                    else
                    {
                        SetDefaultLevel(level);
                    }
                }
            }
            else
            {
                SculptorStatue statue = myBuilding as SculptorStatue;
                if (statue != null)
                {
                    // Fighter-stat statues show the stat name plus the bonus as a whole percent.
                    // For example, GetBonusValue 0.15 gives RoundToInt(15.0) = "15" in the _BONUS
                    // text.
                    if(level>0 && statue.bonusType== BonusTypes.FIGHTER_STATS)
                    {
                        buildingLevel.gameObject.SetActive(true);
                        string propertyStatGenerated = statue.GetStatueRandomProperty();
                        if (!string.IsNullOrEmpty(propertyStatGenerated))
                        {
                            FighterStatSO item = FighterStatSO.LoadStat(propertyStatGenerated);
                            string nameStat = RebornLocalization.Get("STAT_" + item.statType.ToString());
                            string text = RebornLocalization.Get("_BONUS", new string[] { Mathf.RoundToInt(statue.GetBonusValue() * 100).ToString() });
                            buildingLevel.text = String.Format("{0} {1}", nameStat, text);
                            RebornLocalizationExt.ArabicFix(buildingLevel);
                            buildingLevel.color = CityHud.Instance.bonusTextColor;
                        }
                        else
                        {
                            // With no generated property, the line stays active but empty.
                            buildingLevel.text =string.Empty;
                        }
                    }else if (level > 0 && statue.bonusType != BonusTypes.FIGHTER_STATS)
                    {
                        //complete description when statue is completly builded
                        buildingLevel.color = CityHud.Instance.bonusTextColor;
                        buildingLevel.gameObject.SetActive(true);
                        // Other built statues show the short form of their description, found by
                        // swapping LONG for SHORT in the key.
                        buildingLevel.text = RebornLocalization.Get(statue.descriptionKey.Replace("LONG", "SHORT"));
                        RebornLocalizationExt.ArabicFix(buildingLevel);
                    }
                    else
                    {
                        // A level 0 statue shows no line.
                        buildingLevel.gameObject.SetActive(false);
                    }
                    
                }
            }
        }
        else
        {
            buildingLevel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The text is written even at level 0, where the line is hidden. For example, level 3 gives
    /// the levelKey text followed by " 3" in white.
    /// </summary>
    private void SetDefaultLevel(int _level)
    {
        buildingLevel.color = Color.white;
        buildingLevel.gameObject.SetActive(_level > 0);
        buildingLevel.text = RebornLocalization.Get(levelKey) + " " + _level;
        RebornLocalizationExt.ArabicFix(buildingLevel);   
    }

    public void OnClickEventedInfo(GameObject _source)
    {
        cityHud.OpenSelectedBuildingWindow(myBuilding);
    }

    private void OnHireTouch(GameObject _source)
    {
        cityHud.OpenHireGladiator(myBuilding);
    }

    public void OnClickEventedSpecial(GameObject _source)
    {
        cityHud.OpenSpecialBuildingWindow(myBuilding, null, "Building");
    }

    /// <summary>
    /// Both dialogs call CancelTask with the user's choice. Statues first show the orb cost from
    /// their task property, which is returned on reclaim.
    /// </summary>
    public void OnClickEventedCancel(GameObject _source)
    {
        if (myBuilding.category == BuildingCategories.SCULPTOR_STATUE)
        {
            var statue = myBuilding as SculptorStatue;
            CityHud.Instance.claimStatueWindow.SetClaimOrbs(statue.statueTaskProperty.orbCost);
            CityHud.Instance.claimStatueWindow.Open(CancelTask, "ARE_YOU_SURE", "RECLAIM_SCULPTOR_STATUE_DESCRIPTION");
        }
        else
        {
            CityHud.Instance.yesNoWindow.Open(CancelTask, "ARE_YOU_SURE", "CANCEL_TASK_RECOVER_ALL");
        }

    }

    /// <summary>
    /// Runs only while the bar holds an active task. Cancel is offered only for an upgrade whose
    /// target is still level 0. If the upgrade target is not a Building, the method returns before
    /// the quick-complete button is initialised.
    /// </summary>
    void OnTaskSwitch(Task<TaskTypes> _task)
    {
        if (bar.HasAnActiveTask())
        {
            hardCoinButton.gameObject.SetActive(true);
            if (_task.type == TaskTypes.UPGRADE)
            {
                Building building = _task.GetTarget() as Building;
                if (building == null) return;
                if (building.GetLevel() == 0)
                {
                    cancelButton.gameObject.SetActive(true);
                }
            }
            int remainingTime = _task.GetRemainingSeconds();
            // The button is primed with the task's remaining seconds. Paying calls
            // UpgradeBuildingInmediately with true.
            hardCoinButton.Initialize(remainingTime, myBuilding.nameKey, "Building Selected Quick Complete", UpgradeBuildingInmediately);
        }
    }

    /// <summary>
    /// A false answer does nothing. After a cancel, a level 0 building's upgrade closes the whole
    /// panel; otherwise the layout is rebuilt from the remaining tasks.
    /// </summary>
    void CancelTask(bool _toggle)
    {
        if (_toggle)
        {
            Task<TaskTypes> task = bar.GetSelectedTask();
            if (task == null) return;
            task.ChangeStatus(Status.CANCELLED, true);
            if (task.type == TaskTypes.UPGRADE && myBuilding.GetLevel() == 0)
            {
                Close();
            }
            else
            {
                DisableAllActiveIcons();
                ConfigureButtons(myBuilding);
            }
        }
    }

    /// <summary>
    /// Only tasks sourced from the selected building and of the four types shown here trigger a
    /// rebuild.
    /// </summary>
    void HandleOnTaskAdded(Task<TaskTypes> _task)
    {
        if (_task.GetSource() == myBuilding)
        {
            if (_task.type == TaskTypes.UPGRADE || _task.type == TaskTypes.HEALING || _task.type == TaskTypes.TRAINING || _task.type == TaskTypes.LEVELING_UP)
            {
                DisableAllActiveIcons();
                ConfigureButtons(myBuilding);
            }
        }
    }

    /// <summary>
    /// Any completed task rebuilds the panel and refreshes the level line, even one belonging to
    /// another building.
    /// </summary>
    void HandleOnTaskComplete(Task<TaskTypes> _task)
    {
        DisableAllActiveIcons();
        ConfigureButtons(myBuilding);
        Setlevel();
    }

    /// <summary>
    /// Logs a FinishNow interaction, with source and origin chosen by task type, whether or not
    /// payment happened. Types other than the four listed log null values. An upgrade whose target
    /// is null returns before logging.
    /// </summary>
    public void UpgradeBuildingInmediately(bool _paid)
    {
        Task<TaskTypes> selectTask = bar.GetSelectedTask();

        string source = null;
        string origin = null;

        if (selectTask.type == TaskTypes.UPGRADE)
        {
            if (selectTask.GetTarget() == null) return;

            source = (selectTask.GetTarget() as Building).GetOriginalPrefabName();
            origin = "Building";
        }
        else if (selectTask.type == TaskTypes.HEALING)
        {
            source = "Infirmary";
            origin = "Fighter";
        }
        else if (selectTask.type == TaskTypes.LEVELING_UP)
        {
            source = "LevelUp";
            origin = "Fighter";
        }
        else if(selectTask.type == TaskTypes.TRAINING)
        {
            source = "Training";
            origin = "Fighter";
        }

        EventTracker.Instance.UIInteraction("FinishNow", source, origin);

        // On payment, the spent hard coins are tracked against the target's id for upgrades, or
        // against the task type name otherwise. The selected task is then marked quick completed
        // and the layout is rebuilt.
        if (_paid)
        {
            string id = string.Empty;

			if (selectTask.GetTarget() == null) return;
			
            if (selectTask.type == TaskTypes.UPGRADE)
            {
                id = bar.GetSelectedTask().GetTarget().GetId();
            }
            else
            {
                id = bar.GetSelectedTask().type.ToString();
            }
            EventTracker.Instance.RemoveResource(ResourceTypes.HARD_COIN, hardCoinButton.TotalHardCost, EventTracker.ResourcesEventsTypes.SpeedUp, id);
            selectTask.ChangeStatus(Status.QUICK_COMPLETED, true);
            DisableAllActiveIcons();
            ConfigureButtons(myBuilding);
        }
    }

    /// <summary>
    /// Fills the claim window with this statue's orbs. ClaimStatue runs only if the user confirms.
    /// </summary>
    private void ClaimStatueButton_OnClickEvent(GameObject _source)
    {
        SculptorStatue statue = myBuilding as SculptorStatue; 
        CityHud.Instance.claimStatueWindow.SetClaimOrbs(statue);
        CityHud.Instance.claimStatueWindow.Open((bool _yes) => { 
            if (_yes)
            {
                statue.ClaimStatue();
            }
        }, "RECLAIM_SCULPTOR_STATUE_TITLE", "RECLAIM_SCULPTOR_STATUE_DESCRIPTION");
    }
}
