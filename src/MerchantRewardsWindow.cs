/*
 * Runs a chest-opening reward screen. Open hides two HUD layers, loads the chest through the
 * loader helper and, once it arrives, turns on the click area, hooks the chest's opened and shake
 * events and starts the blinking touch prompt. Each click on the area moves the screen along: the
 * first opens the chest; later clicks finish a playing reward animation, shake the chest to reveal
 * the next reward, or, when none are left, fade the chest out and show every reward at once. The
 * click handler and the chest event handlers share the waitingShake, skipNextReward and
 * chestRewardWindowIsOpen flags, and closing the child rewards window closes this screen.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MerchantRewardsWindow : FENLAREXWindow
{
    [SerializeField] public RectTransform chestAnchor = null;
    [SerializeField] public RectTransform rewardsWindowAnchor = null;
    [SerializeField] public ChestRewardsWindow chestRewardsWindowPrefab = null;
    [SerializeField] public GameObject touchToOpenMsg = null;
    [SerializeField] public RebornButton areaToClickAndOpenChest = null;
    [SerializeField] public RewardsWindowLoadAndRenderChestHelper chestLoaderHelper;
    [SerializeField] public Text rewardsLeftLabel = null;

    private ChestController chestControllerInstance = null;
    protected RewardsRegistry rewardsRegistry = null;
    private ChestRewardsWindow chestRewardsWindowInstance = null;
    private Coroutine enableTouchToOpenMsgCoroutine = null;
    private Tween touchToopenMsgFadeTween = null;
    private DateTime openRewardAnimationInterruptedDate;
    static readonly double MIN_TIME_BETWEEN_INTERRUPTION = -1d;

    /// <summary>
    /// True from the moment a shake is requested until the chest reports it; while set, clicks
    /// speed up the shake instead of requesting another.
    /// </summary>
    private bool waitingShake;
    /// <summary>
    /// Set by a click during a shake and cleared in HandleOnChestShake, where it makes the next
    /// reward's animation finish at once unless that reward is special.
    /// </summary>
    private bool skipNextReward;
    private Tween quantityCardTween = null;

    /// <summary>
    /// Set when the final click shows all rewards, after which clicks do nothing; Open resets it.
    /// </summary>
    private bool chestRewardWindowIsOpen = false;

    protected override void Awake()
    {
        base.Awake();
        // Background clicks open and advance the chest here, so they must not close the window.
        closeIfBackgroundIsClicked = false;

        // prepare prefab
        chestRewardsWindowInstance = Instantiate(chestRewardsWindowPrefab);
        chestRewardsWindowInstance.transform.SetParent(rewardsWindowAnchor, false);
        chestRewardsWindowInstance.gameObject.SetActive(false);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        areaToClickAndOpenChest.OnClickEvent += HandleBackgroundClicked;
        chestRewardsWindowInstance.OnClose += HandleOnClose;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        areaToClickAndOpenChest.OnClickEvent -= HandleBackgroundClicked;

        // The chest controller only exists after the loader callback has run, so it may still be
        // null here.
        if (chestControllerInstance != null)
        {
            chestControllerInstance.OnChestOpened -= HandleOnChestOpened;
            chestControllerInstance.OnChestShake -= HandleOnChestShake;
        }
        
        if (chestRewardsWindowInstance != null)
        {
            chestRewardsWindowInstance.OnClose -= HandleOnClose;
        }
    }

    public void Open(RewardsRegistry _rewardsRegistry, string _chestPath)
    {
        // close all
        CloseAll(null);
        CityHud.Instance.buildingSelectedButtons.Close();
        CityHud.Instance.obstacleSelectedButtons.Close();

        // hide hud
        CityHud.Instance.GetHudLayerGroup(ResourceHud.CanvasLayer.FLOATING_BACK).alpha = 0f;
        CityHud.Instance.GetHudLayerGroup(ResourceHud.CanvasLayer.FLOATING_FRONT).alpha = 0f;

        base.Open();

        rewardsRegistry = _rewardsRegistry;

        // The click area stays off until the chest has loaded, so HandleBackgroundClicked is not
        // reached with a null controller from here.
        areaToClickAndOpenChest.gameObject.SetActive(false);
        // Restores the chest image, which the last click of a previous opening faded to zero.
        chestLoaderHelper.renderTextureImageForChest.rawImg.Alpha(1f);
        ToggleQuantityText(false);
        chestRewardWindowIsOpen = false;

        // load and open chest
        chestLoaderHelper.Initialize((ChestController _chestController) =>
        {
            chestControllerInstance = _chestController;
            chestControllerInstance.animationNotifier.gameObject.GetComponent<Animator>().enabled = true;

            areaToClickAndOpenChest.gameObject.SetActive(true);
            chestControllerInstance.OnChestOpened += HandleOnChestOpened;
            chestControllerInstance.OnChestShake += HandleOnChestShake;

            touchToOpenMsg.gameObject.SetActive(true);
            CanvasGroup touchTOOpenCanvasGroup = touchToOpenMsg.GetComponent<CanvasGroup>();
            // With -1 loops and Yoyo, the prompt fades to 0.4 alpha and back every second without
            // end; the tween is kept so DelayedEnableTouchToOpenMsg can restart it.
            touchToopenMsgFadeTween = touchTOOpenCanvasGroup.DOFade(0.4f, 1f).SetLoops(-1, LoopType.Yoyo);
            ToggleQuantityText(true);
            SetQuantityText(rewardsRegistry.GetTotalNumberOfRewards(false), false);
        }, _chestPath);
    }

    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);

        // show hud
        CityHud.Instance.GetHudLayerGroup(ResourceHud.CanvasLayer.FLOATING_BACK).alpha = 1f;
        CityHud.Instance.GetHudLayerGroup(ResourceHud.CanvasLayer.FLOATING_FRONT).alpha = 1f;

        if (chestControllerInstance != null)
        {
            Destroy(chestControllerInstance.gameObject);
        }
        chestRewardsWindowInstance.Close();
        chestLoaderHelper.Close();
    }

    private void HandleBackgroundClicked(GameObject _sender)
    {
        // Clicks are handled only when the chest is not mid-opening: a closed chest is opened, an
        // opened one advances through its rewards.
        if (chestControllerInstance.IsAlreadyOpen == false
            && chestControllerInstance.IsOpening == false)
        {
            chestControllerInstance.Open();
            touchToOpenMsg.gameObject.SetActive(false);
        }
        else if (chestControllerInstance.IsAlreadyOpen == true
            && chestControllerInstance.IsOpening == false)
        {
            if (SecondsSinceLastInterruption() < MIN_TIME_BETWEEN_INTERRUPTION)
            {
                return;
            }

            bool reward_opening_animation_is_playing = chestRewardsWindowInstance.IsAnimationStillPlaying();
            bool a_special_reward_is_being_shown = chestRewardsWindowInstance.PlayingAnimationIsSpecial();
            // A special reward's animation cannot be cut short by a click.
            if (reward_opening_animation_is_playing )
            {
                if (a_special_reward_is_being_shown)
                {
                    return;
                }
            }

            // if next reward animation is playing, finish it
            if (reward_opening_animation_is_playing)
            {
                chestRewardsWindowInstance.FinishCurrentAnimation();
                // The time of this skip is what SecondsSinceLastInterruption measures from.
                openRewardAnimationInterruptedDate = DateTime.UtcNow;

                return;
            }
            else if ( reward_opening_animation_is_playing == false && waitingShake == false)
            {
                // If there are still rewards to be shown, make the chest shake
                if (chestRewardWindowIsOpen)
                {
                    return;
                }

                int rewardsLeft = chestRewardsWindowInstance.GetRewardsLeftToOpen(false);

                touchToOpenMsg.gameObject.SetActive(false);

                if (rewardsLeft > 0)
                {
                    // With rewards left, for example 3, the current reward is hidden and the chest
                    // shakes; HandleOnChestShake then shows the next one.
                    chestRewardsWindowInstance.HideLastReward();
                    chestControllerInstance.Shake();
                    waitingShake = true;
                }
                else
                {
                    chestRewardsWindowInstance.ClearAllRewards();
                    areaToClickAndOpenChest.gameObject.SetActive(false);
                    ToggleQuantityText(false);

                    // Stops a pending prompt re-enable so the prompt does not come back over the
                    // final list.
                    if (enableTouchToOpenMsgCoroutine != null)
                    {
                        StopCoroutine(enableTouchToOpenMsgCoroutine);
                    }

                    // The chest image fades out over 0.35 s after a 0.3 s delay, and only then is
                    // the full list shown.
                    chestLoaderHelper.renderTextureImageForChest.rawImg.DOFade(0f, 0.35f).SetDelay(0.3f).OnComplete(() =>
                    {
                        chestRewardsWindowInstance.OpenAndShowAll(rewardsRegistry, GetType().ToString(), 0.4f, true);
                    });

                    chestRewardWindowIsOpen = true;
                }
            }
            else if (reward_opening_animation_is_playing == false && waitingShake == true)
            {
                // A click during a shake speeds the animator to 10; HandleOnChestShake puts it
                // back to 1.
                chestControllerInstance.Animator.SetFloat("ShakeSpeed", 10);
                skipNextReward = true;
            }
        }
    }

    private void HandleOnChestOpened(ChestController _chest)
    {
        // Cancels any earlier prompt timer so only one is running.
        if (enableTouchToOpenMsgCoroutine != null)
        {
            StopCoroutine(enableTouchToOpenMsgCoroutine);
        }

        chestRewardsWindowInstance.OpenOneByOne(rewardsRegistry, GetType().ToString());
        SetQuantityText(chestRewardsWindowInstance.GetRewardsLeftToOpen(true), true);

        // The prompt comes back once the reward has appeared and moved, plus half a second:
        // quickAppearTime 0.3 and oneByOneMoveTime 0.4 give 1.2 s. These values are read from the
        // prefab.
        float delay = chestRewardsWindowPrefab.quickAppearTime + chestRewardsWindowPrefab.oneByOneMoveTime + 0.5f;
        this.enableTouchToOpenMsgCoroutine = StartCoroutine(DelayedEnableTouchToOpenMsg(delay));
    }

    private void HandleOnChestShake(ChestController _chest)
    {
        // The shake is done, so the next click may request another.
        waitingShake = false;

        chestControllerInstance.Animator.SetFloat("ShakeSpeed", 1);

        if (enableTouchToOpenMsgCoroutine != null)
        {
            StopCoroutine(enableTouchToOpenMsgCoroutine);
        }

        int numRewards = chestRewardsWindowInstance.GetRewardsLeftToOpen(false);
        if (numRewards > 0)
        {
            // Reveals the next reward, then restarts the prompt timer and updates the remaining
            // count with a pulse.
            numRewards = chestRewardsWindowInstance.ShowNextReward();
            float delay = chestRewardsWindowPrefab.quickAppearTime + chestRewardsWindowPrefab.oneByOneMoveTime + 0.5f;
            this.enableTouchToOpenMsgCoroutine = StartCoroutine(DelayedEnableTouchToOpenMsg(delay));
            SetQuantityText(chestRewardsWindowInstance.GetRewardsLeftToOpen(true), true);

            if( skipNextReward == true)
            {
                bool special_reward_is_being_shown = chestRewardsWindowInstance.PlayingAnimationIsSpecial();
                if (special_reward_is_being_shown == false)
                {
                    chestRewardsWindowInstance.FinishCurrentAnimation();
                }
                skipNextReward = false;
            }
        }
    }

    private IEnumerator DelayedEnableTouchToOpenMsg(float _delay)
    {
        yield return new WaitForSeconds(_delay);

        // The prompt was hidden by a click, so its fade is replayed from the start.
        touchToopenMsgFadeTween.Restart();
        touchToOpenMsg.gameObject.SetActive(true);
    }

    private void HandleOnClose()
    {
        // Closing the child rewards window closes this whole screen.
        Close();
    }

    private double SecondsSinceLastInterruption()
    {
        // Before any interruption the date holds DateTime's default, which gives a very large
        // value here.
        return (DateTime.UtcNow - openRewardAnimationInterruptedDate).TotalSeconds;
    }

    private void SetQuantityText(int _quantity, bool _withAnimation)
    {
        // A zero count hides the label rather than showing "x0".
        if( _quantity == 0)
        {
            ToggleQuantityText(false);
            return;
        }

        if (quantityCardTween != null)
        {
            // Finishing the previous pulse applies its pending text before a new one starts.
            quantityCardTween.Complete();
        }

        if (_withAnimation)
        {
            // The label's parent shrinks to 0.75 and grows back in 0.1 s steps; the text changes
            // after each step, so for 3 the label already reads "x3" at the smallest point.
            quantityCardTween = rewardsLeftLabel.transform.parent.DOScale(0.75f, 0.1f).SetLoops(2, LoopType.Yoyo).OnStart(() => {})
                .OnStepComplete(() => rewardsLeftLabel.text = string.Format("x{0}", _quantity));
        }
        else
        {
            rewardsLeftLabel.text = string.Format("x{0}", _quantity);
        }
    }

    private void ToggleQuantityText(bool _toggle)
    {
        rewardsLeftLabel.transform.parent.gameObject.SetActive(_toggle);
    }
}
