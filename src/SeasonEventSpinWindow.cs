/*
 * Runs the window for a season-event spin minigame. Open hides the city HUD, shows only the event
 * resources, locks the camera at the spin position, finds the scene's SpinMinigameFsm and
 * SpinCharacterController and builds the round indicators. After that, static events from the FSM
 * and the round components drive the UI: collected rewards, death with its retry offer, new rounds
 * and the end of the game. Collecting, exiting and confirmed giving up all go through
 * FinishMinigame, which tears the game down and calls Close to restore the HUD and camera. The two
 * component lists are created in Open, and the handlers that add to them rely on that.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SeasonEventSpinWindow : FENLAREXWindow
{
    private const string SEASON_SPIN_NOT_RESOURCES_ERROR_TICKET = "SEASON_SPIN_NOT_RESOURCES_ERROR_TICKET";
    private const string SEASON_SPIN_NOT_CONTINUE_TITLE = "SEASON_SPIN_NOT_CONTINUE_TITLE";
    private const string SEASON_SPIN_NOT_CONTINUE_DESCRIPTION = "SEASON_SPIN_NOT_CONTINUE_DESCRIPTION";
    public SpinMinigameFsm spinMinigameFsm;
    public Transform rewardsContent;
    public SpinRewardsComponent spinRewardTemplate;
    public Transform roundsContent;
    public SpinRoundComponent spinRoundComponent;
    public SpinRoundComponent specialRoundsComponent;
    public ParticleSystem specialRoundFinishedParticle;
    public AudioClip confettiSound;
    public Text specialRoundNumber;
    public Text specialSuperRoundNumber;
    public FENLAREXMultiResourceButton startSpinButton;
    public Text spinCostTextX;
    public RebornButton collectButton;
    public FENLAREXBuyHardButton retryButton;
    public RebornButton finishButton;
    public GameObject tutorialHand;
    public Image selectedRewardImage;
    public YesNoWindow miniGameYesNoWindow;
    public AudioClip rewardAnimationClip;

    /// <summary>
    /// Tickets charged per spin, used both for the start button's price and for the subtraction in
    /// StartSpinTry. Being a public field, the inspector value can replace this default.
    /// </summary>
    public int spinCost = 2;
    /// <summary>
    /// Hard-currency price per retry, indexed by the controller's retry count and clamped to the
    /// last entry. So retries 0, 1 and 2 cost 30, 50 and 75, and every later retry costs 100.
    /// </summary>
    public int[] retryCosts = new int[] { 30, 50, 75, 100 };

    SpinCharacterController spinCharacterController;
    List<SpinRoundComponent> roundsComponentList;
    List<SpinRewardsComponent> rewardsComponentList;

    protected override void OnEnable()
    {
        base.OnEnable();
        // These events are static, so the window must remove each handler in OnDisable. Otherwise
        // a disabled window would keep receiving callbacks and stay referenced by the delegates.
        SpinMinigameFsm.OnRewardCollected += AddRewardToList;
        SpinMinigameFsm.OnDeadCollected += SpinMinigameFsm_OnDeadCollected;
        SpinMinigameFsm.OnSpinStartRunning += SpinMinigameFsm_OnSpinStartRunning;
        SpinMinigameFsm.OnNewRoundGenerated += SetNextRound;
        // Fires after the idle state has gone long enough without input, and shows the tutorial
        // hand as a hint.
        SpinMinigameFsm.SpinMinigameFsmIdleState.OnInactiveTimeReached += SpinMinigameFsm_SpinMinigameFsmIdleState_OnInactiveTimeReached;
        SpinMinigameFsm.OnMiniGameFinished += SpinMinigameFsm_OnMiniGameFinished;
        SpinRoundComponent.OnTweenFinished += SpinRoundComponent_OnTweenFinished;
        collectButton.OnClickEvent += CollectRewards;
        finishButton.OnClickEvent += ResetMinigame;
        // closeButton is inherited from the base window; here it exits the minigame instead of
        // just closing.
        closeButton.OnClickEvent += ExitMiniGame;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        SpinMinigameFsm.OnRewardCollected -= AddRewardToList;
        SpinMinigameFsm.OnSpinStartRunning -= SpinMinigameFsm_OnSpinStartRunning;
        SpinMinigameFsm.OnDeadCollected -= SpinMinigameFsm_OnDeadCollected;
        SpinMinigameFsm.OnNewRoundGenerated -= SetNextRound;
        SpinMinigameFsm.SpinMinigameFsmIdleState.OnInactiveTimeReached -= SpinMinigameFsm_SpinMinigameFsmIdleState_OnInactiveTimeReached;
        SpinMinigameFsm.OnMiniGameFinished -= SpinMinigameFsm_OnMiniGameFinished;
        SpinRoundComponent.OnTweenFinished -= SpinRoundComponent_OnTweenFinished;
        finishButton.OnClickEvent -= ResetMinigame;
        closeButton.OnClickEvent -= ExitMiniGame;
        collectButton.OnClickEvent -= CollectRewards;
    }

    public override void Open()
    {
        // Hide everything
        CityHud.Instance.HideCityHud(false);
        CityHud.Instance.HideFloatingBack(false);
        CityHud.Instance.HideFloatingFront(false);

        ResourceTypes seasonEventTicketResource = SeasonEventsManager.Instance.GetResourceTypeForSeasonResource(SeasonResourcesType.Ticket);
        ResourceTypes seasonEventKeyResource = SeasonEventsManager.Instance.GetResourceTypeForSeasonResource(SeasonResourcesType.NormalKey);
        ResourceTypes seasonSpecialKeyResource = SeasonEventsManager.Instance.GetResourceTypeForSeasonResource(SeasonResourcesType.SpecialKey);

        // Activate only the event resources
        CityHud.Instance.EnableSpecificResources(seasonEventKeyResource, seasonSpecialKeyResource, seasonEventTicketResource);

        // Disable free camera move
        Camera.main.GetComponent<RTSCamera>().enabled = false;
        // Move to spin position
        Camera.main.GetComponent<CameraBehaviour>().MoveToSpinPosition();

        // Fresh lists each time the window opens. They must exist before ConfigureRoundsComponent
        // or AddRewardToList add to them.
        roundsComponentList = new List<SpinRoundComponent>();
        rewardsComponentList = new List<SpinRewardsComponent>();
        collectButton.interactable = false;
        closeButton.gameObject.SetActive(true);
        closeButton.interactable = true;
        ConfigureStartSpinButton();

        // Reports the active theme together with the player's current ticket balance.
        EventTracker.Instance.RouletteEvent(SeasonEventsManager.Instance.ActiveSeasonEvent.theme.ToString(), FENLAREXResourcesManager.Instance.GetResource(seasonEventTicketResource));

        base.Open();

        // Both lookups can return null when no such object is active. The FSM init and the
        // indicator build below are skipped in that case.
        spinMinigameFsm = (SpinMinigameFsm)FindObjectOfType(typeof(SpinMinigameFsm));
        spinCharacterController = (SpinCharacterController)FindObjectOfType(typeof(SpinCharacterController));

        // Switches the city state machine to its minigame state; Close switches it back to idle.
        CityManager.Instance.Fsm.ChangeState(CityManager.Instance.minigameState);

        if (spinMinigameFsm != null)
        {
            spinMinigameFsm.Init();
            ConfigureRoundsComponent();
        }

        if (spinCharacterController != null)
        {
            spinCharacterController.Init();
        }
    }

    public override void Close(bool _withAnimation = true)
    {
        tutorialHand.SetActive(false);
        CityHud.Instance.HideFloatingBack(true);
        CityHud.Instance.HideCityHud(true);
        CityHud.Instance.HideFloatingFront(true);
        spinCharacterController.ClearDialog();
        Camera.main.GetComponent<CameraBehaviour>().ResetPosition();
        CityManager.Instance.Fsm.ChangeState(CityManager.Instance.idleState);
        // Enable free camera move
        Camera.main.GetComponent<RTSCamera>().enabled = true;
        // Hide the event resources to return to original state
        CityHud.Instance.RestoreResources();
        base.Close(_withAnimation);
    }

    private void SpinMinigameFsm_SpinMinigameFsmIdleState_OnInactiveTimeReached()
    {
        tutorialHand.SetActive(true);
    }

    private void SpinMinigameFsm_OnDeadCollected()
    {
        retryButton.gameObject.SetActive(true);
        // The price follows the current retry count. The button later calls TryAgain with a
        // success flag.
        int retryCost = GetRetryCost();
        retryButton.Initialize(string.Empty, string.Empty, TryAgain, retryCost);
        closeButton.gameObject.SetActive(false);
        finishButton.gameObject.SetActive(true);
    }

    private int GetRetryCost()
    {
        // Clamps the index to the table. For example, with actualRetrys at 6 and four costs,
        // Min(3, 6) = 3 and the price is 100.
        int index = Mathf.Min(retryCosts.Length - 1, spinMinigameFsm.spinController.actualRetrys);
        return retryCosts[index];
    }

    private void SpinMinigameFsm_OnSpinStartRunning()
    {
        tutorialHand.SetActive(false);
        closeButton.interactable = false;
        collectButton.interactable = false;
    }

    /// <summary>
    /// Lets the player leave or collect only once the FSM reports the game is over; spinning turns
    /// both off again.
    /// </summary>
    private void SpinMinigameFsm_OnMiniGameFinished()
    {
        collectButton.interactable = true;
        closeButton.interactable = true;
    }

    /// <summary>
    /// Adds an entry to the collected-rewards strip and flies a copy of the prize icon into it. The
    /// flight's completion advances the FSM to the next round.
    /// </summary>
    private void AddRewardToList(SpinPiece _piece)
    {
        var rewardComponent = Instantiate<SpinRewardsComponent>(spinRewardTemplate);
        // SetParent keeps world scale by default, so the local scale is reset to one afterwards.
        // SetAsFirstSibling puts the newest reward before the older ones.
        rewardComponent.transform.SetParent(rewardsContent);
        rewardComponent.transform.SetAsFirstSibling();
        rewardComponent.transform.localScale = Vector3.one;
        rewardComponent.ConfigureRewardComponent(_piece.rewardCollection);
        rewardsComponentList.Add(rewardComponent);
        _piece.Glow.PlayGlowEffect();
        // The wheel piece's own icon is hidden while the copy made in ActivateSelectedImageReward
        // does the animation.
        _piece.prizeTypeImage.gameObject.SetActive(false);

        ActivateSelectedImageReward(_piece.prizeTypeImage);
    }

    /// <summary>
    /// Rebuilds the indicators from actualRound onward. Each normal round gets a cloned component,
    /// and the first special round at or after actualRound fills the single shared special
    /// component, which stops the loop. For example, rounds [N, N, S, N, N, S] with actualRound 0
    /// give indicators for 0 and 1 and a special labelled "3". A later rebuild from round 3 gives
    /// indicators for 3 and 4 and a special labelled "6".
    /// </summary>
    public void ConfigureRoundsComponent()
    {
        CleanRoundComponents();

        List<SpinRound> rounds = spinMinigameFsm.spinController.SpinConfigurator.rounds;
        foreach (var round in rounds)
        {
            // Rounds already played get no indicator. Positions come from IndexOf, which gives the
            // first matching entry.
            if (rounds.IndexOf(round) >= spinMinigameFsm.spinController.actualRound)
            {
                if (round.isSpecialRound == false)
                {
                    var component = Instantiate<SpinRoundComponent>(spinRoundComponent);
                    component.gameObject.SetActive(true);
                    component.transform.SetParent(roundsContent);
                    component.transform.localScale = Vector3.one;
                    component.roundIndex = rounds.IndexOf(round);
                    // Every indicator gets the current round so it can show its state relative to
                    // it.
                    component.ConfigureComponent(spinMinigameFsm.spinController.actualRound);
                    roundsComponentList.Add(component);
                }
                else
                {
                    specialRoundsComponent.gameObject.SetActive(true);
                    specialRoundsComponent.roundIndex = rounds.IndexOf(round);
                    // Labels are 1-based, so index 2 shows "3".
                    specialRoundNumber.text = (rounds.IndexOf(round) + 1).ToString();
                    specialSuperRoundNumber.text = (specialRoundNumber.text);
                    specialRoundsComponent.indicator.gameObject.SetActive(false);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Only acts when the FSM holds collected rewards. The registry is read before FinishMinigame,
    /// because that method calls LosePrizes.
    /// </summary>
    private void CollectRewards(GameObject _source)
    {
        if (spinMinigameFsm.rewardsCollected.Count > 0)
        {
            EventTracker.Instance.EndRoulette(spinMinigameFsm.spinController.actualRound, "Success", spinMinigameFsm.spinController.actualRetrys);
            RewardsRegistry rewardReg = spinMinigameFsm.GetRewardRegistryCollected();
            string chestReward = SeasonEventsManager.Instance.ActiveSeasonEvent.GetSmallChestPath();
            CityHud.Instance.merchantRewardsWindow.Open(rewardReg, chestReward);
            FinishMinigame();

            // Saves after the rewards window opens and the game is torn down.
            SaveGameManager.Instance.SaveGameAndUpload("CollectRewards_Minigame");
        }
    }

    /// <summary>
    /// Safe to call before any indicator exists. Destroy removes each object at the end of the
    /// frame, and Clear drops the references at once.
    /// </summary>
    public void CleanRoundComponents()
    {
        if (roundsComponentList != null && roundsComponentList.Count > 0)
        {
            foreach (SpinRoundComponent round in roundsComponentList)
            {
                Destroy(round.gameObject);
            }
            roundsComponentList.Clear();
        }
    }

    public void CleanRewardsComponnets()
    {
        if (rewardsComponentList != null && rewardsComponentList.Count > 0)
        {
            foreach (SpinRewardsComponent round in rewardsComponentList)
            {
                Destroy(round.gameObject);
            }
            rewardsComponentList.Clear();
        }
    }

    /// <summary>
    /// Looks at the round before the new one, at index round - 1 (index 0 when round is 0). For
    /// round 3 that is rounds[2]. If that round was special, the window plays confetti and rebuilds
    /// the indicators from the controller's actualRound; otherwise it updates the existing ones in
    /// place.
    /// </summary>
    public void SetNextRound(int round)
    {
        // Nothing changes on the final round.
        if (!spinMinigameFsm.spinController.IsFinalRound())
        {
            SpinRound newRound = null;
            if (round > 0)
            {
                newRound = spinMinigameFsm.spinController.SpinConfigurator.rounds[round - 1];
            }
            else
            {
                newRound = spinMinigameFsm.spinController.SpinConfigurator.rounds[0];
            }

            if (newRound.isSpecialRound)
            {
                specialRoundFinishedParticle.Play();
                SoundManager.Instance.Play2DSound(confettiSound, SoundManager.SoundMangerAudiomixers.EFFECTS);
                ConfigureRoundsComponent();
            }
            else
            {
                foreach (SpinRoundComponent goToRound in roundsComponentList)
                {
                    goToRound.ConfigureComponent(round);
                }
            }

        }
    }

    /// <summary>
    /// Callback from the start button, whose flag tells whether the spin may start. On success the
    /// game advances, spinCost tickets are taken and the button hides until FinishMinigame shows it
    /// again. On failure the player sees a localized error.
    /// </summary>
    private void StartSpinTry(bool _success)
    {
        if (_success)
        {
            EventTracker.Instance.UIInteraction("TryPlay", "Spin_" + SeasonEventsManager.Instance.ActiveSeasonEvent.theme.ToString(), "Yes");
            spinMinigameFsm.GoToNextRound();
            FENLAREXResourcesManager.Instance.TrySubstract(new FENLAREXResourcesCollection(
                SeasonEventsManager.Instance.GetResourceTypeForSeasonResource(SeasonResourcesType.Ticket), 
                spinCost), 
                null);
            spinCharacterController.ClearDialog();
            closeButton.interactable = false;
            collectButton.interactable = false;
            startSpinButton.gameObject.SetActive(false);
        }
        else
        {
            ErrorMessageManager.Instance.ShowError(RebornLocalization.Get(SEASON_SPIN_NOT_RESOURCES_ERROR_TICKET));
            EventTracker.Instance.UIInteraction("TryPlay", "Spin_" + SeasonEventsManager.Instance.ActiveSeasonEvent.theme.ToString(), "No");
        }
    }

    /// <summary>
    /// Resumes after death when the retry purchase succeeds. GetRetryCost is read before AddRetry,
    /// so the tracked amount uses the same retry count as the price shown on the button.
    /// </summary>
    private void TryAgain(bool _success)
    {
        if (_success)
        {
            EventTracker.Instance.UIInteraction("TryAgain", "Spin_" + SeasonEventsManager.Instance.ActiveSeasonEvent.theme.ToString(), "ContinuePlaying");
            int retryCost = GetRetryCost();
            EventTracker.Instance.RemoveResource(ResourceTypes.HARD_COIN, retryCost, EventTracker.ResourcesEventsTypes.City, "Spin Minigame Retry");
            retryButton.gameObject.SetActive(false);
            finishButton.gameObject.SetActive(false);
            spinMinigameFsm.StartMinigame();
            spinMinigameFsm.spinController.AddRetry();
            closeButton.gameObject.SetActive(true);
            closeButton.interactable = true;
            // The buttons are re-enabled here because the FSM restarts without a spin in progress.
            collectButton.interactable = true;
            SaveGameManager.Instance.SaveGameAndUpload("Continue_Minigame");
        }
    }

    /// <summary>
    /// The finish button asks for confirmation first; only a yes in ResertMiniGameResponse ends the
    /// game as a failure.
    /// </summary>
    private void ResetMinigame(GameObject _source)
    {
        miniGameYesNoWindow.Open(ResertMiniGameResponse, SEASON_SPIN_NOT_CONTINUE_TITLE, SEASON_SPIN_NOT_CONTINUE_DESCRIPTION);
    }

    public void ResertMiniGameResponse(bool _success)
    {
        if (_success)
        {
            EventTracker.Instance.EndRoulette(spinMinigameFsm.spinController.actualRound, "Fail", spinMinigameFsm.spinController.actualRetrys);
            closeButton.interactable = true;
            FinishMinigame();
        }
    }


    /// <summary>
    /// Handles the close button. If any reward entries are shown, it opens the rewards window with
    /// the FSM's collected registry before FinishMinigame discards the prizes.
    /// </summary>
    private void ExitMiniGame(GameObject _source)
    {
        if (rewardsComponentList != null && rewardsComponentList.Count > 0)
        {
            RewardsRegistry rewardRwg = spinMinigameFsm.GetRewardRegistryCollected();
            string chestReward = SeasonEventsManager.Instance.ActiveSeasonEvent.GetSmallChestPath();

            CityHud.Instance.merchantRewardsWindow.Open(rewardRwg, chestReward);
        }
        FinishMinigame();
    }

    /// <summary>
    /// Shared teardown: resets the buttons, ends the FSM and drops its prizes, destroys both
    /// component lists, restores the wheel decoration and spin state, then closes the window, which
    /// restores the HUD and camera.
    /// </summary>
    private void FinishMinigame()
    {
        spinCharacterController.ClearDialog();
        spinCharacterController.ActiveCharacter(false);
        retryButton.gameObject.SetActive(false);
        finishButton.gameObject.SetActive(false);
        startSpinButton.gameObject.SetActive(true);
        spinMinigameFsm.EndMinigame();
        spinMinigameFsm.LosePrizes();
        CleanRoundComponents();
        CleanRewardsComponnets();
        spinMinigameFsm.colourDecoration.SetActive(true);
        spinMinigameFsm.spinController.GoBackSpin();
        Close();
    }

    /// <summary>
    /// Prices the start button at spinCost tickets. The cost text turns red when the balance is
    /// short, so 1 ticket against a cost of 2 shows red. This runs only in Open, so the colour is
    /// not refreshed during play.
    /// </summary>
    private void ConfigureStartSpinButton()
    {
        FENLAREXResourcesCollection[] resourcesToCollect = new FENLAREXResourcesCollection[]
        {
            new FENLAREXResourcesCollection(SeasonEventsManager.Instance.GetResourceTypeForSeasonResource(SeasonResourcesType.Ticket), spinCost)
        };
        startSpinButton.Initialize(resourcesToCollect, 0, StartSpinTry, "SPIN_WHEEL");
        startSpinButton.resourceIconPairs[0].gameObject.SetActive(true);
        startSpinButton.gameObject.SetActive(true);

        if(FENLAREXResourcesManager.Instance.GetResource(SeasonEventsManager.Instance.GetResourceTypeForSeasonResource(SeasonResourcesType.Ticket)) < spinCost)
        {
            spinCostTextX.color = Color.red;
        }
        else
        {
            spinCostTextX.color = Color.white;
        }
    }

    /// <summary>
    /// Re-enables leaving and collecting after an indicator tween finishes, unless the wheel is
    /// still in its slowing-down state.
    /// </summary>
    private void SpinRoundComponent_OnTweenFinished()
    {
        if(spinMinigameFsm.fsm.GetCurrentState() != spinMinigameFsm.slowingDown)
        {
            closeButton.interactable = true;
            collectButton.interactable = true;
        }
    }

    /// <summary>
    /// Places the reward image over the prize icon on screen. The viewport point (0 to 1) is scaled
    /// to canvas size and shifted to the centre. On a 1080x1920 canvas, viewport (0.75, 0.5)
    /// becomes (810 - 540, 960 - 960) = (270, 0). That offset matches anchoredPosition when the
    /// image is anchored at the canvas centre.
    /// </summary>
    private void ActivateSelectedImageReward(Image _image)
    {
        //Find distance from prize image to move the reward image
        RectTransform canvasRect = GetComponent<RectTransform>();
        Vector2 viewportPosition = Camera.main.WorldToViewportPoint(_image.transform.position);
        Vector2 proportionalPosition = new Vector2((viewportPosition.x * canvasRect.rect.width) - (canvasRect.rect.width * 0.5f), (viewportPosition.y * canvasRect.rect.height) - (canvasRect.rect.height * 0.5f));

        //Assign sprite and prepare reward image for animation
        selectedRewardImage.overrideSprite = _image.overrideSprite;
        selectedRewardImage.color = _image.color;
        selectedRewardImage.gameObject.SetActive(true);
        selectedRewardImage.rectTransform.anchoredPosition = proportionalPosition;

        // Starts the coroutine by name.
        StartCoroutine("MoveRewardImageCoroutine");
    }

    /// <summary>
    /// Builds a one-second DOTween sequence: it scales the image to 1.5 and back to 1 over 0.25 s
    /// each, then moves it with InQuint over 0.5 s to the reward template's world position. On
    /// completion it hides the image and advances the FSM. The coroutine yields once and exits,
    /// while the sequence keeps running under DOTween.
    /// </summary>
    private IEnumerator MoveRewardImageCoroutine()
    {
        SoundManager.Instance.Play2DSound(rewardAnimationClip, SoundManager.SoundMangerAudiomixers.EFFECTS);
        Sequence imageSequence = DOTween.Sequence();
        Tweener imageScaleTween = selectedRewardImage.transform.DOScale(1.5f, 0.25f);
        imageSequence.Append(imageScaleTween);
        Tweener imageScaleNomalTween = selectedRewardImage.transform.DOScale(1, 0.25f);
        imageSequence.Append(imageScaleNomalTween);
        Tweener moveToListTween = selectedRewardImage.gameObject.transform.DOMove(spinRewardTemplate.transform.position, 0.5f).SetEase(Ease.InQuint);
        imageSequence.Append(moveToListTween);
        imageSequence.OnComplete(() =>
        {   
            selectedRewardImage.gameObject.SetActive(false);
            spinMinigameFsm.GoToNextRound();
        });

        imageSequence.Play();

        yield return null;
    }
}
