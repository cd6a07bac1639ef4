/*
 * Statue hiring window that shows one statue at a time, picked by statueIndex: its name, rarity
 * stars, stats text, owned count and cost, plus a grid of gladiator-type tiles filled from the
 * unlock table. The scroll callback changes the index, and the index carries over between openings
 * unless the tutorial or openAlwaysinTheSameStatue resets it. Buying adds a statue to the game
 * data and saves. Opening a statue rolls a fighter, closes all windows and shows the presentation
 * window. statues and statueIcons are read with the same index, so their entries must line up.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GladiatorsHiringWindow : FENLAREXWindow, IScrollIndex {

    public delegate void Initialize();
    /// <summary>
    /// Raised at the start of every Open, before the statue and tiles are refreshed.
    /// </summary>
    public event Initialize OnInitialize;

    public static bool isAnimatingStatues;
    public bool openAlwaysinTheSameStatue;
    public int statueIndexToStart = 0;

    public List<StatueSO> statues = new List<StatueSO>();
    public List<GladiatorUnlockedUI> gladiatorsType;
    public GameObject starTemplate;
    public FighterTypeUnlockSO fighterTypesUnlocks;

    public List<Sprite> statueIcons = new List<Sprite>();

    public Image openStatueImage;
    public GameObject starsBar;

    public ScrollRect scroll;
    public RectTransform scrollContent;

    public Text stauteTypeText;
    public Text statsText;

    public Text availableStatues;
    public Text maxGladiators;

    public RebornButton openButton;
    public FENLAREXBuyHardButton hardButton;

    [SerializeField] private StatueSO currentStatue;

    private GameObject statue;
    /// <summary>
    /// Star clones made by InstantiateStar, kept so CleanStars can destroy them before the next
    /// redraw.
    /// </summary>
    private List<GameObject> garbage = new List<GameObject>();

    private int statueIndex = 0;

    protected override void OnEnable() {
        base.OnEnable();
        openButton.OnClickEvent += HandleOnOpenStatue;
    }

    protected override void OnDisable() {
        base.OnDisable();
        openButton.OnClickEvent -= HandleOnOpenStatue;
    }

    public override void Open() {
        base.Open();

        if (OnInitialize != null) {
            OnInitialize();
        }

        // The tutorial always starts on the first statue, with the scroll content placed at a
        // fixed x.
        if (GameFSM.Instance.IsTutorialActive()) {
            statueIndex = 0;
            scrollContent.localPosition = new Vector3(651, scrollContent.localPosition.y, scrollContent.localPosition.z);
        } else {
            if (openAlwaysinTheSameStatue) {
                statueIndex = statueIndexToStart;
            }
        }

        SetStatueInfo();
        SetUnlockGladiatorsState();
    }

    public override void Close(bool _withAnimation) {
        base.Close(_withAnimation);
    }

    private void SetStatue() {
        // statueIndex must be a valid position in statues; every refresh passes through here.
        currentStatue = statues[statueIndex];
    }

    private void SetStatueInfo() {
        SetStatue();

        stauteTypeText.text = RebornLocalization.Get(currentStatue.key);
        RebornLocalizationExt.ArabicFix(stauteTypeText);
        uint availableStatues = GameFSM.gameData.GetOwnedStatues(currentStatue);

        SetRarity(currentStatue.minRarity, currentStatue.maxRarity);

        statsText.text = currentStatue.stadisticsImprovent;
        RebornLocalizationExt.ArabicFix(statsText);
        SetStatueButtonsState(availableStatues);
    }

    private void SetUnlockGladiatorsState() {
        FighterTypeUnlockSO.UnlockGroupSerializableContent[] contents = fighterTypesUnlocks.GetUnlocksGroups();
        // Tile i is filled from unlock group i, so gladiatorsType needs at least as many entries
        // as the table returns.
        for (int i = 0; i < contents.Length; i++) {
            FighterTypeUnlockSO.UnlockGroupSerializableContent content = contents[i];
            gladiatorsType[i].Initialize(fighterTypesUnlocks, content);
        }
    }

    private void SetStatueButtonsState(uint _quantity) {
        // The result is shown as a localization key. The open button works only when the result is
        // empty or null and at least one statue is owned.
        string maxGladiatorState = CityManager.Instance.CanHireFighter();
        maxGladiators.text = RebornLocalization.Get(maxGladiatorState);
        RebornLocalizationExt.ArabicFix(maxGladiators);
        availableStatues.text = _quantity.ToString();

        hardButton.gameObject.SetActive(false);

        if (string.IsNullOrEmpty(maxGladiatorState) && _quantity > 0) {
            openButton.interactable = true;
        } else {
            openButton.interactable = false;
        }

        FENLAREXResourcesCollection resources = currentStatue.GetCurrentCost();

        hardButton.gameObject.SetActive(true);
        // The buy button gets the statue's current cost quantity and calls AddBoughtStatue with
        // the purchase result.
        hardButton.Initialize("STATUE", "TEST_CONTEXT", AddBoughtStatue, resources.quantity);

        openStatueImage.sprite = statueIcons[statueIndex];
    }

    private void SetRarity(Rarity _minRarity, Rarity _maxRarity) {

        CleanStars();

        // Each bound's star count is its enum value plus one. Equal bounds give a single row and
        // hide the bar. Otherwise the row holds the min stars, then the bar moved to the end, then
        // the max stars; for example, values 0 and 2 give one star, the bar, then three stars.
        int j = (int) _minRarity + 1;
        int i = (int) _maxRarity + 1;

        if (j == i) {
            for (int r = 0; r < i; r++) {
                InstantiateStar();
            }

            starsBar.SetActive(false);
        } else {
            for (int r = 0; r < j; r++) {
                InstantiateStar();
            }

            starsBar.SetActive(true);
            starsBar.transform.SetAsLastSibling();

            for (int r = 0; r < i; r++) {
                InstantiateStar();
            }
        }
    }

    public void InstantiateStar() {

        // The template is briefly activated so the clone starts active, then hidden again so only
        // the clones show; SetParent appends each clone after the existing siblings.
        starTemplate.SetActive(true);

        GameObject star = (GameObject) Instantiate(starTemplate);

        star.transform.SetParent(starTemplate.transform.parent);

        star.transform.localScale = Vector3.one;

        garbage.Add(star);

        starTemplate.SetActive(false);
    }

    public void CleanStars() {

        for (int i = 0; i < garbage.Count; i++) {
            Destroy(garbage[i]);
        }

        garbage.Clear();
    }

    /// <summary>
    /// Only a successful purchase adds one statue, refreshes the count and buttons, logs the spent
    /// cost and saves; a false result changes nothing.
    /// </summary>
    private void AddBoughtStatue(bool _bought) {
        if (_bought) {
            GameFSM.gameData.AddStatue(currentStatue, 1u);

            uint availablestatues = GameFSM.gameData.GetOwnedStatues(currentStatue);

            SetStatueButtonsState(availablestatues);

            FENLAREXResourcesCollection resources = currentStatue.GetCurrentCost();
            EventTracker.Instance.RemoveResources
            (
                new FENLAREXResourcesCollection[] { resources },
                EventTracker.ResourcesEventsTypes.Gladiator,
                currentStatue.ToString()
            );

            SaveGameManager.Instance.SaveGame();
        }
    }

    private void HandleOnOpenStatue(GameObject _source) {
        int hqLevel = GameFSM.gameData.GetHqLevel();
        // The roll uses the player's real HQ level and passes no type list.
        FighterData currentFighter = FighterManager.Instance.GetRandomStatueFighter(currentStatue, hqLevel, null);

        EventTracker.Instance.GladiatorStatueOpen(currentStatue, currentFighter);

        FENLAREXWindow.CloseAll(null);
        CityHud.Instance.OpenGladiatorPresentationWindow(currentFighter, false, currentStatue, true);
    }

    /// <summary>
    /// Scrolling refreshes only the statue details; the gladiator tiles stay as Open set them.
    /// </summary>
    public void OnScrollChangeIndex(int _index) {
        this.statueIndex = _index;
        SetStatueInfo();
    }
}
