/*
 * Shows a chest's rewards as cards built from the RewardsRegistry passed in, in its order. Opening
 * clears any previous cards and hides the close button. OpenAndShowAll runs one DOTween sequence
 * that pops every card in turn and then shows the close button. OpenOneByOne queues the rewards,
 * and each ShowNextReward creates one card at the chest exit and moves it to its rest position.
 * currentAnimation and currentCard always refer to the latest sequence and card, which the query
 * and control methods act on. Clicking close claims through the registry and may ask the player
 * about errors before raising OnClose.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The reward cards of an opened chest: all at once, or one by one (each ShowNextReward brings the
/// next card out of the chest). Its close button claims the rewards: what cannot be applied now
/// (no room) is claimed anyway or kept pending, as the player chooses; then OnClose is raised.
/// </summary>
public class ChestRewardsWindow : MonoBehaviour
{
    public event Action OnClose;

    /// <summary>
    /// Seconds for a card to scale from 0 to 1, and for a one-by-one card to travel to its rest
    /// position.
    /// </summary>
    public float quickAppearTime = 0.3f;
    public float oneByOneMoveTime = 0.4f;

    /// <summary>
    /// One card prefab per reward class; GetCardPrefab chooses among them.
    /// </summary>
    public ChestRewardInfo resourceRewardInfo;
    public ChestRewardInfo orbRewardInfo;
    public ChestRewardInfo equipableRewardInfo;
    public ChestRewardInfo statueRewardInfo;
    public ChestRewardInfo consumableRewardInfo;

    public Transform rewardsParent;
    public RectTransform chestExitAnchor;
    public RectTransform oneByOneAnchor;
    public RebornButton closeButton;
    public ApplyRewardsErrorsWindow applyRewardsErrorsWindow;

    private RewardsRegistry rewardsRegistry;
    private string context;
    /// <summary>
    /// Rewards not yet shown in one-by-one mode; ShowNextReward takes them from the front.
    /// </summary>
    private List<RewardCollection> rewardsToOpen = new List<RewardCollection>();
    /// <summary>
    /// Every card created since the last clear, so ClearAllRewards can destroy them all.
    /// </summary>
    private List<ChestRewardInfo> cards = new List<ChestRewardInfo>();
    private ChestRewardInfo currentCard;
    private Sequence currentAnimation;

    /// <summary>
    /// The close handler is attached only while the window is enabled.
    /// </summary>
    private void OnEnable()
    {
        this.closeButton.OnClickEvent += this.HandleCloseClicked;
    }

    private void OnDisable()
    {
        this.closeButton.OnClickEvent -= this.HandleCloseClicked;
    }

    #region Opening

    public void OpenAndShowAll(RewardsRegistry _rewardsRegistry, string _context)
    {
        this.OpenAndShowAll(_rewardsRegistry, _context, 0f, false);
    }

    /// <summary>
    /// Shows every card after _delay, one quickly after the other; _alreadyRevealed (cards seen
    /// one by one before) skips their sounds and particles.
    /// </summary>
    public void OpenAndShowAll(RewardsRegistry _rewardsRegistry, string _context, float _delay, bool _alreadyRevealed)
    {
        this.Prepare(_rewardsRegistry, _context);
        // The delay is the first step of the sequence, so every card waits for it.
        this.currentAnimation = DOTween.Sequence().AppendInterval(_delay);
        foreach (RewardCollection reward in _rewardsRegistry.GetAllRewardsInOrder())
        {
            ChestRewardInfo card = this.CreateCard(reward, this.rewardsParent);
            if (card == null)
            {
                continue;
            }
            // A card starts at scale 0 and its reveal runs after its own scale tween, so cards
            // appear strictly one after another.
            card.transform.localScale = Vector3.zero;
            this.currentAnimation.Append(card.transform.DOScale(1f, this.quickAppearTime));
            this.currentAnimation.AppendCallback(() => this.Reveal(card, !_alreadyRevealed));
        }
        // The close button appears only once the last card has been revealed, so rewards cannot be
        // claimed halfway through.
        this.currentAnimation.AppendCallback(() => this.closeButton.gameObject.SetActive(true));
    }

    /// <summary>
    /// Brings out the first card; the following ones come with ShowNextReward.
    /// </summary>
    public void OpenOneByOne(RewardsRegistry _rewardsRegistry, string _context)
    {
        this.Prepare(_rewardsRegistry, _context);
        // The queue is filled after Prepare, because Prepare's clear empties rewardsToOpen.
        this.rewardsToOpen = _rewardsRegistry.GetAllRewardsInOrder();
        this.ShowNextReward();
    }

    /// <summary>
    /// Brings the next card out of the chest (a special one plays its special animation first);
    /// returns how many are left after it.
    /// </summary>
    public int ShowNextReward()
    {
        // Rewards with no matching card prefab are skipped without a card, so the loop moves on
        // until one card is made or the queue is empty.
        while (this.rewardsToOpen.Count > 0)
        {
            RewardCollection reward = this.rewardsToOpen[0];
            this.rewardsToOpen.RemoveAt(0);
            ChestRewardInfo card = this.CreateCard(reward, this.oneByOneAnchor);
            if (card == null)
            {
                continue;
            }
            this.currentCard = card;
            // The rest position is read from the card's place under the anchor before the card is
            // moved to the chest exit; the tween then brings it back there.
            Vector3 restPosition = card.transform.localPosition;
            if (this.chestExitAnchor != null)
            {
                card.transform.position = this.chestExitAnchor.position;
            }
            card.transform.localScale = Vector3.zero;

            this.currentAnimation = DOTween.Sequence();
            if (card.IsSpecial())
            {
                this.currentAnimation.AppendCallback(card.SpecialAnimation);
                // The interval holds the scale tween back until the special animation has had its
                // length.
                this.currentAnimation.AppendInterval(card.GetSpecialAnimationLength());
            }
            this.currentAnimation.Append(card.transform.DOScale(1f, this.quickAppearTime));
            this.currentAnimation.Append(card.transform.DOLocalMove(restPosition, this.oneByOneMoveTime));
            this.currentAnimation.AppendCallback(() => this.Reveal(card, true));
            break;
        }
        // With an empty queue nothing new is created, and currentCard and currentAnimation keep
        // their previous values.
        return this.GetRewardsLeftToOpen(false);
    }

    #endregion

    #region Queries and control

    /// <summary>
    /// Cards still in the chest; _withoutGems leaves hard coins out of the count.
    /// </summary>
    public int GetRewardsLeftToOpen(bool _withoutGems)
    {
        // For example, a queue of a hard-coin reward and two others gives 3, or 2 with
        // _withoutGems.
        return this.rewardsToOpen.FindAll(x => !_withoutGems || !IsHardCoin(x)).Count;
    }

    public bool IsAnimationStillPlaying()
    {
        return this.currentAnimation != null && this.currentAnimation.IsActive() && this.currentAnimation.IsPlaying();
    }

    public bool PlayingAnimationIsSpecial()
    {
        return this.IsAnimationStillPlaying() && this.currentCard != null && this.currentCard.IsSpecial();
    }

    public void FinishCurrentAnimation()
    {
        // Complete jumps the sequence to its end; a killed or finished sequence is no longer
        // active and is left alone.
        if (this.currentAnimation != null && this.currentAnimation.IsActive())
        {
            this.currentAnimation.Complete();
        }
    }

    public void HideLastReward()
    {
        if (this.currentCard != null)
        {
            this.currentCard.gameObject.SetActive(false);
        }
    }

    public void ClearAllRewards()
    {
        // The sequence is killed before the cards are destroyed, so its callbacks never reach a
        // destroyed card.
        if (this.currentAnimation != null)
        {
            this.currentAnimation.Kill();
            this.currentAnimation = null;
        }
        foreach (ChestRewardInfo card in this.cards)
        {
            if (card != null)
            {
                Destroy(card.gameObject);
            }
        }
        this.cards.Clear();
        this.rewardsToOpen.Clear();
        this.currentCard = null;
    }

    /// <summary>
    /// Hides the window; it claims nothing (the close button does).
    /// </summary>
    public void Close()
    {
        this.ClearAllRewards();
        this.gameObject.SetActive(false);
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Leaves the close button hidden; in OpenAndShowAll the sequence shows it at the end.
    /// </summary>
    private void Prepare(RewardsRegistry _rewardsRegistry, string _context)
    {
        this.ClearAllRewards();
        this.rewardsRegistry = _rewardsRegistry;
        this.context = _context;
        this.gameObject.SetActive(true);
        this.closeButton.gameObject.SetActive(false);
    }

    private ChestRewardInfo CreateCard(RewardCollection _reward, Transform _parent)
    {
        ChestRewardInfo prefab = this.GetCardPrefab(_reward.rewardType);
        if (prefab == null)
        {
            return null;
        }
        // The card is named after its reward type so it can be found in the hierarchy. SetParent
        // with false keeps its prefab layout relative to the new parent.
        ChestRewardInfo card = Instantiate(prefab);
        card.gameObject.name = _reward.rewardType.name;
        card.transform.SetParent(_parent, false);
        card.Initialize(_reward, false, true);
        this.cards.Add(card);
        return card;
    }

    private ChestRewardInfo GetCardPrefab(RewardSO _rewardType)
    {
        // The match is on the exact runtime type, so a subclass of these reward types gets no card
        // and is skipped.
        Type type = _rewardType.GetType();
        if (type == typeof(ResourceReward))
        {
            return this.resourceRewardInfo;
        }
        if (type == typeof(EquipableReward))
        {
            return this.equipableRewardInfo;
        }
        if (type == typeof(OrbReward))
        {
            return this.orbRewardInfo;
        }
        if (type == typeof(StatueSO))
        {
            return this.statueRewardInfo;
        }
        if (type == typeof(ConsumableReward))
        {
            return this.consumableRewardInfo;
        }
        return null;
    }

    private void Reveal(ChestRewardInfo _card, bool _withFxs)
    {
        // Turns the card face up: the back is hidden, the border and elements are shown, and the
        // content is refreshed.
        _card.backImage.gameObject.SetActive(false);
        _card.border.enabled = true;
        _card.HideElements(false);
        _card.Refresh();
        if (_withFxs)
        {
            _card.AppearEndsFxs(true, true);
        }
    }

    private void HandleCloseClicked(GameObject _source)
    {
        // The registry is kept in a local so the error window's callback still claims from it even
        // though FinishClaim clears the field.
        RewardsRegistry registry = this.rewardsRegistry;
        if (registry == null)
        {
            // Nothing to claim, for example on a second click after a claim; the window only
            // reports closing.
            this.RaiseOnClose();
            return;
        }
        registry.TryToClaimAllRewards(this.context);
        string[] errors = registry.CheckApplyRewardErrors();
        // Without an errors window the rewards that failed cannot be asked about, so the registry
        // goes to pending while the others were still claimed.
        if (errors.Length == 0 || this.applyRewardsErrorsWindow == null)
        {
            this.FinishClaim(registry, errors.Length == 0);
            return;
        }
        this.applyRewardsErrorsWindow.Open(errors, (bool _claimAnyway) =>
        {
            if (_claimAnyway)
            {
                // The second argument is passed only when the player chooses to claim despite the
                // errors.
                registry.TryToClaimAllRewards(this.context, true);
            }
            this.FinishClaim(registry, _claimAnyway);
        });
    }

    /// <summary>
    /// A fully claimed registry leaves the pending rewards; otherwise it stays pending.
    /// </summary>
    private void FinishClaim(RewardsRegistry _registry, bool _allClaimed)
    {
        // When everything was claimed the registry is dropped from the game data. Otherwise it is
        // stored as pending so it can be claimed later.
        if (_allClaimed)
        {
            GameFSM.gameData.RemoveRewardsReigstry(_registry);
        }
        else
        {
            _registry.StoreInPendingRewards();
        }
        // Cleared so a later close click does not claim the same registry again.
        this.rewardsRegistry = null;
        this.RaiseOnClose();
    }

    private void RaiseOnClose()
    {
        if (this.OnClose != null)
        {
            this.OnClose();
        }
    }

    /// <summary>
    /// True only for a resource reward of HARD_COIN; any other reward class counts as not a hard
    /// coin.
    /// </summary>
    private static bool IsHardCoin(RewardCollection _reward)
    {
        ResourceReward resource = _reward.rewardType as ResourceReward;
        return resource != null && resource.resourceType == ResourceTypes.HARD_COIN;
    }

    #endregion
}
