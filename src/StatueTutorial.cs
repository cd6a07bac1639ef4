/*
 * Leads the player to hire a first gladiator from the gladiator residence and then points at the
 * map button. Init skips the tutorial once MissionOneTutorial is done, and otherwise hides the map
 * button until stage 12. TutorialBegin caches the residence and zeroes the owned count of
 * statueToOpen before the base begins the stages. UpdateStages runs stages 0 to 12 and jumps to 11
 * when fighters already exist. Handlers on residence selection, the hiring window and the
 * presentation window call Resume. Deselecting the residence or closing the hiring window early
 * rewinds to stage 1 through ResetToSafeState.
 */
using System.Collections;
using UnityEngine;

public class StatueTutorial : BuildingsCompletedTutorial
{
    /// <summary>
    /// Its owned count is set to 0 in TutorialBegin whenever it is not already 0.
    /// </summary>
    public StatueSO statueToOpen;

    /// <summary>
    /// Cached in TutorialBegin and used in stages 1 and 3 and by every handler, which all expect it
    /// to be non-null.
    /// </summary>
    Building gladiatorResidence;

    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);
        if (!consumed)
        {
            if (myManager.isTutorialDone<MissionOneTutorial>())
                Skip();
            else
                CityHud.Instance.mapButton.gameObject.SetActive(false);
        }
    }

    public override void TutorialBegin()
    {
        CityManager.Instance.UnselectBuilding();

        gladiatorResidence = CityManager.Instance.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE);

        if (GameFSM.gameData.GetOwnedStatues(statueToOpen) != 0)
            GameFSM.gameData.SetStatues(statueToOpen, 0);

        base.TutorialBegin();
    }

    protected override void UpdateStages()
    {
        if (!consumed)
        {
            switch (CurrentStage)
            {
                case 0:
                    CityManager.Instance.UnselectBuilding();
                    FENLAREXWindow.CloseAll();
                    // Players who already have fighters skip hiring: the stage is set to 11 and
                    // run at once through a recursive call.
                    if (GameFSM.gameData.fighters != null && GameFSM.gameData.fighters.Count > 0)
                    {
                        CurrentStage = 11;
                        UpdateStages();
                    }
                    else
                    {
                        ShowDialog(0);
                    }

                    break;
                case 1:
                    RaiseEvent(1);
                    // The arrow targets the first entry of buildingsToWatch, while the selection
                    // handler is attached to the cached gladiator residence.
                    GameFSM.tutorialHelper.ShowArrow3D(CityManager.Instance.FindBuilding(buildingsToWatch[0].GetOriginalPrefabName()).gameObject, this);
                    gladiatorResidence.onSelectBuilding += SelectedBuildingHandler;

                    break;
                case 2:
                    RaiseEvent(2);
                    GameFSM.tutorialHelper.exception = null;
                    GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildingSelectedButtons.hireGladiatorButton, this, 75f);
                    // Opening the hiring window resumes to stage 3; stage 4 removes this
                    // subscription so a later opening does not advance again.
                    CityHud.Instance.gladiatorHiringWindow.OnInitialize += Resume;
                    break;
                case 3:
                    RaiseEvent(3);
                    // From here until stage 6, closing the hiring window rewinds to stage 1.
                    gladiatorResidence.onSelectBuilding -= SelectedBuildingHandler;
                    CityHud.Instance.gladiatorHiringWindow.OnClose += ResetToSafeState;

                    break;
                case 4:
                    CityHud.Instance.gladiatorHiringWindow.OnInitialize -= Resume;
                    ShowDialog(1);
                    break;
                case 5:
                    // From stage 5 on, RaiseEvent receives the stage number minus one, because
                    // stage 4 raises no event.
                    RaiseEvent(4);
                    Resume();
                    break;
                case 6:
                    RaiseEvent(5);
                    // Scrolling stays off until stage 8, and closing the window no longer rewinds.
                    CityHud.Instance.gladiatorHiringWindow.scroll.enabled = false;
                    CityHud.Instance.gladiatorHiringWindow.OnClose -= ResetToSafeState;

                    // raise quantity of hard coins to avoid opening the store window
                    int totalHardCost = CityHud.Instance.gladiatorHiringWindow.hardButton.TotalHardCost;

                    // With 30 hard coins and a cost of 50 the difference is -20, so 20 are added
                    // and the balance reaches exactly 50; with 80 coins nothing is added.
                    int difference = FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN) - totalHardCost;

                    if (difference < 0)
                        FENLAREXResourcesManager.Instance.TryAdd(ResourceTypes.HARD_COIN, Mathf.Abs(difference));

                    GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.gladiatorHiringWindow.hardButton.buyHardButton, this);
                    break;
                case 7:
                    RaiseEvent(6);
                    GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.gladiatorHiringWindow.openButton, this);
                    break;
                case 8:
                    RaiseEvent(7);
                    CityHud.Instance.gladiatorHiringWindow.scroll.enabled = true;
                    // Stage 8 waits until the presentation window's state machine enters
                    // addOrRetireState.
                    CityHud.Instance.gladiatorPresentationWindow.Fsm.OnStateChange += CityHud_Instance_gladiatorPresentationWindow_Fsm_OnStateChange;
                    break;
                case 9:
                    RaiseEvent(8);
                    GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.gladiatorPresentationWindow.addOrRetireState.hireFighterButton, this);
                    break;
                case 10:
                    RaiseEvent(9);
                    // Stage 10 waits for the presentation window to close, then resumes one frame
                    // later.
                    CityHud.Instance.gladiatorPresentationWindow.OnClose += CityHud_Instance_gladiatorPresentationWindow_OnClose;
                    break;
                case 11:
                    // Reached after stage 10 or straight from stage 0; the achievement is reported
                    // only for an authenticated local user.
                    if (Social.localUser.authenticated)
                        Social.ReportProgress("ACHIEVEMENT_ID_2", 100, (bool success) => { });
                    GameFSM.tutorialHelper.exception = null;
                    FENLAREXWindow.CloseAll();
                    ShowDialog(2);
                    break;
                case 12:
                    {
                        CityHud.Instance.mapButton.gameObject.SetActive(true);
                        GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.mapButton, this);
                        // The click handler only removes itself, so no stage follows 12 in this
                        // class.
                        CityHud.Instance.mapButton.OnClickEvent += CityHud_Instance_mapButton_OnClickEvent;
                    }
                    break;
            }
        }
    }

    void CityHud_Instance_gladiatorPresentationWindow_OnClose()
    {
        CityHud.Instance.gladiatorPresentationWindow.OnClose -= CityHud_Instance_gladiatorPresentationWindow_OnClose;
        // The coroutine runs on GameFSM.Instance and resumes at the end of the frame.
        GameFSM.Instance.StartCoroutine(DelayedResume());
    }

    IEnumerator DelayedResume()
    {
        yield return new WaitForEndOfFrame();
        Resume();
    }

    void CityHud_Instance_gladiatorPresentationWindow_Fsm_OnStateChange(FSM.FSMState _oldState, FSM.FSMState _newState)
    {
        // Other state changes are ignored and the subscription stays in place.
        if (_newState == CityHud.Instance.gladiatorPresentationWindow.addOrRetireState)
        {
            CityHud.Instance.gladiatorPresentationWindow.Fsm.OnStateChange -= CityHud_Instance_gladiatorPresentationWindow_Fsm_OnStateChange;
            Resume();
        }
    }

    void CityHud_Instance_mapButton_OnClickEvent(GameObject _source)
    {
        CityHud.Instance.mapButton.OnClickEvent -= CityHud_Instance_mapButton_OnClickEvent;
    }

    protected void SelectedBuildingHandler(Building _building, bool _isSelected)
    {
        // The real handling is deferred to the end of the frame through a coroutine on
        // GameFSM.Instance.
        GameFSM.Instance.StartCoroutine(DelayedSelectedBuildingHandler(_building, _isSelected));
    }

    protected IEnumerator DelayedSelectedBuildingHandler(Building _building, bool _isSelected)
    {
        // We wait the inter frame because this event is raised befor some dialogs are enabled and this screw the logic.
        yield return new WaitForEndOfFrame();
        // Selections of other buildings are ignored; deselecting the residence rewinds, and
        // selecting it ends the arrow and resumes.
        if (_building == gladiatorResidence)
        {
            if (!_isSelected)
                ResetToSafeState();
            else
                GameFSM.tutorialHelper.EndArrowAndResume(null);
        }
    }

    /// <summary>
    /// Unselects the residence and drops all three subscriptions before rerunning stage 1, which
    /// subscribes to selection again, so handlers are not attached twice.
    /// </summary>
    void ResetToSafeState()
    {
        if (gladiatorResidence.IsSelected())
            CityManager.Instance.UnselectBuilding();

        gladiatorResidence.onSelectBuilding -= SelectedBuildingHandler;
        CityHud.Instance.gladiatorHiringWindow.OnClose -= ResetToSafeState;
        CityHud.Instance.gladiatorHiringWindow.OnInitialize -= Resume;
        // Let's revert to one step earlier
        CurrentStage = 1;
        UpdateStages();
    }
}
