/*
 * Base window for a map mission. Setup stores the mission, clones the rewards and counters prefabs
 * under their placeholders, and builds a NORMAL-difficulty match snapshot through the subclass's
 * GenerateMatchSnapshot. It then enables the cost and explore buttons only if at least one fighter
 * is available. The cost button's callback either pays and enters combat or, when the player is
 * short, opens the hard-currency purchase window, whose callback records the hard-coin spend and
 * enters combat. Close destroys the clones and resets the difficulty so the next Setup rebuilds
 * the snapshot.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class MissionInfoWindow : FENLAREXWindow
{
    public Text levelNameTxt = null;
    public Image[] stars = null;
    public Image flagImage = null;
    public Sprite[] flags = null;
    public FENLAREXMultiResourceButton costButton = null;
    public AudioClip toCombatAudioClip = null;
    public RebornButton exploreBtn = null;
    /// <summary>
    /// Prefab only: Setup instantiates a copy into rewards, and Close destroys that copy.
    /// </summary>
    public RewardsModuleWorldMapMission rewardsModule = null;
    public GameObject rewardsPlaceHolder = null;
    /// <summary>
    /// Prefab for the counters panel, cloned into counters the same way as the rewards module.
    /// </summary>
    public CounterCombatWindowModule countersModule = null;
    public GameObject countersPlaceHolder = null;

    protected MapMission selectedMission = null;
    /// <summary>
    /// NONE means no snapshot has been built yet. ChangeDifficultyAndRegenerateSnapshot skips all
    /// work when asked for the value already stored here.
    /// </summary>
    protected MatchDifficulties selectedDifficulty = MatchDifficulties.NONE;

    private RewardsModuleWorldMapMission rewards = null;
    private CounterCombatWindowModule counters = null;


    /// <summary>
    /// Built by ChangeDifficultyAndRegenerateSnapshot and read by every combat path, so it is only
    /// meaningful after Setup has run.
    /// </summary>
    public MatchSnapshot MatchSnapshot { get; private set; }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Subscribed while enabled and removed in OnDisable, so the handler is attached once per
        // enable.
        exploreBtn.OnClickEvent += OnExploreTouch;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        exploreBtn.OnClickEvent -= OnExploreTouch;
    }

    public override void Open()
    {
        base.Open();

        EventTracker.Instance.UIInteraction("View", this.name,"Window");
    }

    public virtual bool Setup(MapMission _mission)
    {
        selectedMission = _mission;

        // Must run before the snapshot is built, because ChangeDifficultyAndRegenerateSnapshot
        // configures this rewards clone.
        InstantiateRewardsModule();

        // Skipped by the early return if selectedDifficulty is already NORMAL. Close resets it to
        // NONE so a reopened window always rebuilds the snapshot.
        ChangeDifficultyAndRegenerateSnapshot(MatchDifficulties.NORMAL);

        bool available = CanBePlayed();

        if (!available)
        {
            exploreBtn.interactable = false;
            costButton.Toggle(false);
        }
        else
        {
            exploreBtn.interactable = true;
            costButton.Toggle(true);
        }

        // The counters panel receives the same availability flag that set the buttons above.
        InstantiateCountersAndConfigure(_mission.mission,available);
        return available;
    }

    private void InstantiateRewardsModule()
    {
        rewards = Instantiate(rewardsModule);
        rewards.transform.SetParent(rewardsPlaceHolder.transform, false);
        rewards.transform.localPosition = new Vector3(0, 0, 0);
    }

    private void InstantiateCountersAndConfigure(BaseMatch _base, bool _canPlay)
    {
        counters = Instantiate(countersModule);
        counters.transform.SetParent(countersPlaceHolder.transform, false);
        counters.transform.localPosition = new Vector3(0, 0, 0);

        counters.Initialize(_base, _canPlay);
    }

    protected virtual bool CanBePlayed()
    {
        bool canPlay = false;

        // Playable only when the fighter manager reports at least one available fighter. With
        // zero, Setup disables both the explore and cost buttons.
        canPlay = FighterManager.Instance.GetNumberOfAvailableFighters() > 0;

        return canPlay;
    }

    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);
        // The null checks cover a Close that runs before any Setup has created the clones.
        if (rewards != null)
        {
            rewards.CleanRewards();
            Destroy(rewards.gameObject);
        }

        if (counters != null)
        {
            counters.Close();
            Destroy(counters.gameObject);
        }

        // Resetting to NONE lets the next Setup pass the equality check in
        // ChangeDifficultyAndRegenerateSnapshot.
        selectedDifficulty = MatchDifficulties.NONE;
    }

    private void OnExploreTouch(GameObject _source)
    {
        // Enters the combat scene with the current snapshot without charging any cost, then closes
        // the window.
        GameFSM.Instance.GoToCombatScene(MatchSnapshot,true);
        Close();
    }

    private void OnAttackPaidCallback(bool _paid)
    {
        if (_paid)
        {
            GoToCombat(true, false);
            SoundManager.Instance.Play2DSound(toCombatAudioClip, false, 1, 1, SoundManager.SoundMangerAudiomixers.SOUND_2D_UI, true);
        }
        else
        {
            // Only the first cost entry is compared with the player's resources. The difference is
            // what the purchase window offers to cover.
            FENLAREXResourcesCollection playerCosts = MatchSnapshot.costs[0];
            ResourcesCollection<ResourceTypes> playerHaveToPay = FENLAREXResourcesManager.Instance.GetResourcesDiff(playerCosts);
            FENLAREXBuyHardWindow.Instance.Open("BUY_RESOURCES_TO_COMBAT", GoToCombatWithHardCoins, playerHaveToPay);
        }
    }

    protected void GoToCombatWithHardCoins(bool _paid)
    {
        if (_paid)
        {
            int hardCoinCost = FENLAREXBuyHardWindow.Instance.hardButton.TotalHardCost;
            // Logs the hard-coin amount shown by the purchase window, then passes _hard as true so
            // GoToCombat does not also log the regular resource removal.
            EventTracker.Instance.RemoveResource(ResourceTypes.HARD_COIN, hardCoinCost, EventTracker.ResourcesEventsTypes.Combat, "Start");

            GoToCombat(_paid, true);
        }
    }

    /// <summary>
    /// Charges the first cost entry if there is one and the difficulty is not already played, then
    /// starts combat. When _paid is false it only closes.
    /// </summary>
    protected void GoToCombat(bool _paid, bool _hard)
    {
        EventTracker.Instance.UIInteraction("GoTo", MatchSnapshot.scene, "Scene");
        if (_paid)
        {
            // Costs are charged only for a difficulty not yet played. This matches
            // ChangeDifficultyAndRegenerateSnapshot, which gives the cost button null costs for a
            // replayed difficulty.
            if (MatchSnapshot.costs != null && MatchSnapshot.costs.Length > 0
                && !MatchSnapshot.LoadBaseMatch<BaseMatch>().IsAlreadyPlayed(selectedDifficulty))
            {
                FENLAREXResourcesCollection resourceCollection = MatchSnapshot.costs[0];
                FENLAREXResourcesManager.Instance.TrySubstract(resourceCollection);
                if (!_hard)
                {
                    EventTracker.Instance.RemoveResource(resourceCollection.type, resourceCollection.quantity,
                    EventTracker.ResourcesEventsTypes.Combat, "Start");
                }
            }

            GameFSM.Instance.GoToCombatScene(MatchSnapshot,!_paid);
        }

        Close();
    }

    protected virtual void ChangeDifficultyAndRegenerateSnapshot(MatchDifficulties _difficulty)
    {
        // The early return keeps the existing snapshot, cost button and rewards when the
        // difficulty is unchanged.
        if (_difficulty == selectedDifficulty) return;

        selectedDifficulty = _difficulty;
        MatchSnapshot = GenerateMatchSnapshot(_difficulty);

        bool alreadyPlayed = MatchSnapshot.LoadBaseMatch<BaseMatch>().IsAlreadyPlayed(_difficulty);
        // Replayed difficulties pass null costs, so the button is set up without a price.
        FENLAREXResourcesCollection[] costs = !alreadyPlayed ? MatchSnapshot.costs : null;

        costButton.Initialize(costs, 0, OnAttackPaidCallback, "WORLD_MAP_ATTACK");
        // Requires the rewards clone made by InstantiateRewardsModule.
        rewards.ConfigureRewards(selectedMission.mission, selectedDifficulty, MatchSnapshot);
    }

    protected abstract MatchSnapshot GenerateMatchSnapshot(MatchDifficulties _difficulty);
}
