/*
 * Runs the screen where the player spends keys on a set of chests. Open slides an upper and a
 * lower panel into place, builds one rarity card per rewarded item of rarity R1 to R5 and one icon
 * per initial key, and only then lets the controller accept chest openings. Each
 * MultiChestsController.OnChestOpened shows a reward info card over the chest, consumes one card
 * and one key icon, and dims the chest. When the remaining keys reach zero it offers more keys
 * (hard coins, or one rewarded video) and shows exit buttons chosen from the match type. Close
 * unsubscribes, logs tracking and asks the controller to claim the rewards.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MultiChestsRewardsWindow : FENLAREXWindow {
	public RebornButton nextButton;
	public Text nextButtonText;
	public RebornButton checkpointExitButton;
	public RebornButton giveUpButton;
	public RebornButton backToMapButton;
	public RectTransform upperTr;
	public RectTransform lowerTr;

	public RarityCard referenceRarityCard;

	public ChestKey referenceKey;

	public RectTransform buyMoreKeysParent;
	public FENLAREXBuyHardButton buyMoreKeys;
	public Text hardCoinsText;
	public RebornButton buyMoreButton;
	public RebornButton watchVideo;

	public ChestRewardInfo resourceRewardInfo;
	public ChestRewardInfo orbRewardInfo;
	public ChestRewardInfo equipableRewardInfo;
	public ChestRewardInfo statueRewardInfo;
	public ChestRewardInfo consumableRewardInfo;

	MultiChestsController multiChestController;
	/// <summary>
	/// Key icons in creation order. ConsumeKey removes the icon at the controller's AvailableKeys
	/// index, so this list is expected to line up with the remaining key count.
	/// </summary>
	List<ChestKey> keys = new List<ChestKey>();
	Camera hudCamera;
	Camera mainCamera;
	Vector3 buyMoreKeysParentOriginalPosition;
	/// <summary>
	/// Slide-in tween of the buy-more panel, checked so a second show request does not restart it
	/// while it plays; cleared when the panel is hidden.
	/// </summary>
	Tween keysPanelAnimation;
	/// <summary>
	/// Holds the rewards grouped by rarity. CreateRarityCards adds the keys from R5 down to R1, and
	/// cards are created in this dictionary's enumeration order.
	/// </summary>
	Dictionary<Rarity, List<RewardCollection>> orderedRarityCards = new Dictionary<Rarity, List<RewardCollection>>();
	List<RarityCard> rarityCards = new List<RarityCard>();

	/// <summary>
	/// Number of paid key purchases so far. It indexes buyKeysHardCoinCost, clamped to the last
	/// entry.
	/// </summary>
	int buyKeysCount;

	/// <summary>
	/// Set after the first successful rewarded video. It stops later videos from granting keys and
	/// disables the video button.
	/// </summary>
	public bool VideoAlreadyWatched { get; private set; }

	/// <summary>
	/// True from ShowVideo until the OnRewardedVideo callback, so repeated taps do not start a
	/// second video.
	/// </summary>
	bool watchingVideo;

	protected override void Awake() {
		base.Awake();

		// If no object carries the HudCamera tag, hudCamera stays null.
		GameObject hudCameraObj = GameObject.FindGameObjectWithTag("HudCamera");
		if (hudCameraObj != null) {
			hudCamera = hudCameraObj.GetComponent<Canvas>().worldCamera;
		}
		mainCamera = Camera.main;

		VideoAlreadyWatched = false;
	}

	/********************************************************************/

	protected override void OnEnable() {
		base.OnEnable();

		nextButton.OnClickEvent += OnClaimTouch;
		watchVideo.OnClickEvent += WatchVideoHandler;
		buyMoreButton.OnClickEvent += BuyMoreClickHandler;
		FENLAREXAdsManager.OnRewardedVideo += HandleOnRewardedVideo;

		checkpointExitButton.OnClickEvent += CheckpointExitButton_OnClickEvent;
		giveUpButton.OnClickEvent += GiveUpButton_OnClickEvent;
		backToMapButton.OnClickEvent += BackToMapButton_OnClickEvent;

		FENLAREXResourcesManager.Instance.OnResourcesModified += HandleOnResourcesModified;
	}

	protected override void OnDisable() {
		base.OnDisable();

		// Mirrors every subscription made in OnEnable.
		nextButton.OnClickEvent -= OnClaimTouch;
		watchVideo.OnClickEvent -= WatchVideoHandler;
		buyMoreButton.OnClickEvent -= BuyMoreClickHandler;
		FENLAREXAdsManager.OnRewardedVideo -= HandleOnRewardedVideo;

		checkpointExitButton.OnClickEvent -= CheckpointExitButton_OnClickEvent;
		giveUpButton.OnClickEvent -= GiveUpButton_OnClickEvent;
		backToMapButton.OnClickEvent -= BackToMapButton_OnClickEvent;

		// Instance is checked here, unlike in OnEnable, so disabling does not fail when the
		// resources manager no longer exists.
		if (FENLAREXResourcesManager.Instance != null) {
			FENLAREXResourcesManager.Instance.OnResourcesModified -= HandleOnResourcesModified;
		}
	}

	/********************************************************************/

	public void Open(MatchResult _result, MultiChestsController _multiChestController) {
		base.Open();
		// The reference card and key are templates that are cloned later, so they start hidden.
		referenceRarityCard.transform.parent.gameObject.SetActive(false);
		referenceKey.gameObject.SetActive(false);

		multiChestController = _multiChestController;

		// Hides the buy-more panel instantly; the animated path would need
		// buyMoreKeysParentOriginalPosition, which is only stored below.
		ToggleMoreKeysGroup(false, false);

		// Stores the resting positions, pushes the upper panel up and the lower panel down by
		// their own heights, then tweens both back over 0.5 s with an OutBack ease.
		Vector3 upperHeroesClaimTargetPosition = upperTr.localPosition;
		Vector3 lowerHeroesClaimTargetPosition = lowerTr.localPosition;
		upperTr.localPosition += new Vector3(0, upperTr.rect.height, 0);
		lowerTr.localPosition -= new Vector3(0, lowerTr.rect.height, 0);
		lowerTr.gameObject.SetActive(false);

		float upAndDownDisplacementsAnimationDuration = 0.5f;
		upperTr.DOLocalMove(upperHeroesClaimTargetPosition, upAndDownDisplacementsAnimationDuration).SetEase(Ease.OutBack);
		lowerTr.DOLocalMove(lowerHeroesClaimTargetPosition, upAndDownDisplacementsAnimationDuration).SetEase(Ease.OutBack).
			OnStart(() => {
				// Cards and keys are built when the lower panel starts moving. Chest opening is
				// enabled only when CreateKeys reports that the last key has appeared.
				lowerTr.gameObject.SetActive(true);

				CreateRarityCards();
				CreateKeys(multiChestController.initialKeys, () => { _multiChestController.ToggleCanOpenChests(true); });

			}).OnComplete(() => {
			});

		multiChestController.OnChestOpened += HandleOnChestOpened;

		// The first offer uses price tier 0.
		buyMoreKeys.Initialize("GET_MORE_KEYS", "MultiChests Buy More Keys", BuyMoreKeysHandler, multiChestController.buyKeysHardCoinCost[0]);

		hardCoinsText.text = FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN).ToString();

		// Remembered so each animated reveal of the buy-more panel restarts from the same spot.
		buyMoreKeysParentOriginalPosition = buyMoreKeysParent.localPosition;

		//The exit buttons are not active until the player open the keys
		ToggleExitButtons(false);

	}

	/********************************************************************/

	void HandleOnChestOpened(ChestController _chest, RewardCollection _reward, int _keys) {
		// Uses exact type comparison, so a subclass of these reward types matches no branch and
		// gets no info card.
		if (_reward.rewardType.GetType() == typeof(ResourceReward)) {
			CreateRewardInfoCard<ResourceReward>(_reward, resourceRewardInfo, _chest.transform.position);

		} else if (_reward.rewardType.GetType() == typeof(EquipableReward)) {
			CreateRewardInfoCard<EquipableReward>(_reward, equipableRewardInfo, _chest.transform.position);

		} else if (_reward.rewardType.GetType() == typeof(OrbReward)) {
			CreateRewardInfoCard<OrbReward>(_reward, orbRewardInfo, _chest.transform.position);

		} else if (_reward.rewardType.GetType() == typeof(StatueSO)) {
			CreateRewardInfoCard<StatueSO>(_reward, statueRewardInfo, _chest.transform.position);

		} else if (_reward.rewardType.GetType() == typeof(ConsumableReward)) {
			CreateRewardInfoCard<ConsumableReward>(_reward, consumableRewardInfo, _chest.transform.position);
		}

		// A card and a key are consumed on every opening, whatever the reward type.
		ConsumeRarityCard(_reward);
		ConsumeKey();

		// _keys is the count left after this opening. At zero, more keys are offered only if
		// chests remain, but the exit buttons are always shown.
		if (_keys == 0) {
			bool thereAreMoreChests = multiChestController.ThereAreMoreChests();
			if (thereAreMoreChests) {
				ToggleMoreKeysGroup(true);
			}

			ToggleExitButtons(true);
		}

		// Marks the chest as used: 90% scale and grey over 0.15 s, and its plane is hidden.
		_chest.transform.DOScale(_chest.transform.localScale * 0.9f, 0.15f);
		_chest.chestRenderer.GetComponent<Renderer>().material.DOColor(Color.grey, 0.15f);
		_chest.plane.gameObject.SetActive(false);

	}

	void WatchVideoHandler(GameObject _source) {
		if (watchingVideo) {
			return;
		} else {
			bool videoAvailable = FENLAREXAdsManager.Instance.IsVideoAvailable();
			// If no video is available nothing happens and watchingVideo stays false.
			if (videoAvailable) {
				FENLAREXAdsManager.Instance.ShowVideo();
				watchingVideo = true;
				EventTracker.Instance.UIInteraction("Button", "Video_Watch", "True");
			}
		}
	}

	void BuyMoreKeysHandler(bool _paid) {

		// An unpaid result changes nothing.
		if (_paid) {

			// Move on to the next price tier before re-initialising the button below. The next
			// offer then uses the cost for this purchase count, the last tier once all are used.
			buyKeysCount++;
			ExtraKeysAdquired(false, true);

			bool canBuyMoreCards = !VideoAlreadyWatched && FENLAREXAdsManager.Instance.IsVideoAvailable();
			EventTracker.Instance.KeysPurchased(CombatManager.Instance, false, true, rarityCards.Count, canBuyMoreCards);
			EventTracker.Instance.RemoveResource(ResourceTypes.HARD_COIN, buyMoreKeys.TotalHardCost, EventTracker.ResourcesEventsTypes.Combat, "Multichest");

			buyMoreKeys.Initialize("GET_MORE_KEYS", "MultiChests Buy More Keys", BuyMoreKeysHandler, multiChestController.buyKeysHardCoinCost[Mathf.Min(buyKeysCount, multiChestController.buyKeysHardCoinCost.Length - 1)]);
		}
	}

	void HandleOnRewardedVideo(bool _success) {
		// Cleared on any result so the button works again. Keys are granted only for the first
		// successful video.
		watchingVideo = false;
		if (_success && !VideoAlreadyWatched) {
			ExtraKeysAdquired(true, false);

			bool canBuyMoreCards = !VideoAlreadyWatched && FENLAREXAdsManager.Instance.IsVideoAvailable();
			EventTracker.Instance.KeysPurchased(CombatManager.Instance, true, false, rarityCards.Count, canBuyMoreCards);

			VideoAlreadyWatched = true;
		}
	}

	void HandleOnResourcesModified(ResourceTypes _resource, int _oldQuantity, int _newQuantity, Transform _source) {
		if (_resource == ResourceTypes.HARD_COIN) {
			hardCoinsText.text = _newQuantity.ToString();
		}
	}

	void BuyMoreClickHandler(GameObject _source) {
		GladiatorShopWindows.Instance.Open("MultiChests Window", true);
	}

	void OnClaimTouch(GameObject _source) {
		// Close runs first, so rewards are claimed before the match exit.
		Close(false);

		//Do we have a new map? Just load it
		if (CombatManager.Instance.IsChainedMatch) {
			MatchSnapshot snapshot = CombatManager.Instance.MatchSnapshot;
			int nextStageIndex = snapshot.stageIndex;
			SinglePlayerEventData spDef = GameFSM.gameData.GetSinglePlayerEventData(snapshot.singlePlayerEventId);
			int hqLevel = spDef != null ? spDef.playerHqLevelWhenJoined : GameFSM.gameData.GetHqLevel();
			bool thereIsAnotherStage = CombatManager.Instance.ChainedMatch.ThereIsAnotherStage(nextStageIndex, hqLevel);

			if (thereIsAnotherStage) {
				if (snapshot.IsPartOfSinglePlayerEvent()) {
					//Destroy current map and load a new one
					CombatManager.Instance.Exit(CombatManager.EXIT_REASON.CHAINED_MATCH_NEXT_COMBAT);
				}
			} else {
				CombatManager.Instance.Exit(CombatManager.EXIT_REASON.MATCH_ENDED);
			}
		} else {
			CombatManager.Instance.Exit(CombatManager.EXIT_REASON.MATCH_ENDED);
		}

	}

	void CheckpointExitButton_OnClickEvent(GameObject _source) {
		Close(false);
		CombatManager.Instance.Exit(CombatManager.EXIT_REASON.MATCH_ENDED);
	}

	void GiveUpButton_OnClickEvent(GameObject _source) {
		Close(false);
		CombatManager.Instance.Exit(CombatManager.EXIT_REASON.CHAINED_MATCH_GIVE_UP);
	}

	void BackToMapButton_OnClickEvent(GameObject _source) {
		Close(false);
		CombatManager.Instance.Exit(CombatManager.EXIT_REASON.MATCH_ENDED_BACK_TO_MAP);
	}

	void CreateRarityCards() {
		List<RewardCollectionMonobehavior> rewards = multiChestController.GetRewards();
		// The card container is shown first so the clones are created under an active parent.
		referenceRarityCard.transform.parent.gameObject.SetActive(true);

		orderedRarityCards.Add(Rarity.R5, new List<RewardCollection>());
		orderedRarityCards.Add(Rarity.R4, new List<RewardCollection>());
		orderedRarityCards.Add(Rarity.R3, new List<RewardCollection>());
		orderedRarityCards.Add(Rarity.R2, new List<RewardCollection>());
		orderedRarityCards.Add(Rarity.R1, new List<RewardCollection>());

		foreach (RewardCollectionMonobehavior reward in rewards) {
			// Rewards with no rarity, or below R1, get no card.
			if (reward.reward.rarity != Rarity.NONE) {
				if (reward.reward.rarity >= Rarity.R1) {
					orderedRarityCards[reward.reward.rarity].Add(reward.reward);
				}
			}
		}


		foreach (KeyValuePair<Rarity, List<RewardCollection>> card in orderedRarityCards) {
			foreach (RewardCollection reward in card.Value) {
				RarityCard rarityCard = Instantiate(referenceRarityCard) as RarityCard;
				rarityCard.Initialize(reward);
				rarityCard.transform.SetParent(referenceRarityCard.transform.parent, false);
				rarityCards.Add(rarityCard);
			}
		}

		// With no cards the whole container is hidden; otherwise only the template is hidden.
		if (rarityCards.Count == 0) {
			referenceRarityCard.transform.parent.gameObject.SetActive(false);
		} else {
			referenceRarityCard.gameObject.SetActive(false);
		}
	}

	void ConsumeKey() {
		// With 3 icons, an opening that leaves AvailableKeys at 2 consumes keys[2], the last icon,
		// leaving 2. An index past the end does nothing.
		int index = multiChestController.AvailableKeys;
		if (index >= keys.Count) {
			return;
		}
		ChestKey chestKey = keys[index];
		chestKey.ConsumeKey();
		keys.RemoveAt(index);
	}

	void ConsumeRarityCard(RewardCollection _reward) {
		// Consumes the first card whose rarity matches the reward. If no card matches, nothing is
		// removed.
		for (int i = 0; i < rarityCards.Count; i++) {
			RarityCard rarityCard = rarityCards[i];
			if (rarityCard.Rarity == _reward.rarity) {

				rarityCard.Consume(() => {
				});
				rarityCards.RemoveAt(i);
				break;
			}
		}
	}

	void CreateKeys(int _quantity, Action _creationCompleted) {
		// The template is activated only while cloning, so the clones start active.
		referenceKey.gameObject.SetActive(true);
		for (int i = 0; i < _quantity; i++) {
			ChestKey key = Instantiate(referenceKey) as ChestKey;
			key.transform.SetParent(referenceKey.transform.parent, false);
			// The for loop variable is shared by all the lambdas, so each lambda needs its own
			// copy. Only the last key's Appear callback invokes _creationCompleted; with _quantity
			// 0 it is never invoked.
			int auxIndex = i;
			key.Appear(i, () => {
				if (auxIndex == _quantity-1) {
					if (_creationCompleted != null) {
						_creationCompleted();
					}
				}

			});
			keys.Add(key);
		}
		referenceKey.gameObject.SetActive(false);
	}

	void CreateRewardInfoCard<T>(RewardCollection _reward, ChestRewardInfo _infoPrefab, Vector3 _position) where T : RewardSO {
		try {
			ChestRewardInfo chestRewardInfo = Instantiate(_infoPrefab);
			chestRewardInfo.gameObject.name = _reward.rewardType.name;
			// Placed under the window's parent as the first sibling, so it draws behind this
			// window.
			chestRewardInfo.transform.SetParent(transform.parent, false);
			chestRewardInfo.transform.SetAsFirstSibling();

			chestRewardInfo.Initialize(_reward, true, true);

			// Maps the chest's world position to viewport coordinates through the main camera,
			// then back to world space through the HUD camera. The window's z is kept so the card
			// sits on the UI plane.
			Vector3 chestViewportCoord = mainCamera.WorldToViewportPoint(_position);
			chestViewportCoord.z = mainCamera.nearClipPlane;
			Vector3 tempPosition = hudCamera.ViewportToWorldPoint(chestViewportCoord);
			tempPosition.z = transform.position.z;
			chestRewardInfo.transform.position = tempPosition;
			chestRewardInfo.GetComponent<MultiChestsRewardInfo>().FlipAnimation();

		} catch (Exception) {
			if (_reward != null) {
				if (_reward.rewardType == null) {
				}
			}
		}
	}

	void ToggleMoreKeysGroup(bool _toggle, bool _withAnimation = true) {
		// Without animation the panel is only shown or hidden.
		if (!_withAnimation) {
			buyMoreKeysParent.gameObject.SetActive(_toggle);
		}

		if (_withAnimation) {
			if (_toggle) {
				if (keysPanelAnimation != null && keysPanelAnimation.IsPlaying()) {
					return;
				}

				buyMoreKeysParent.gameObject.SetActive(true);


				// Resets the panel to its stored origin, then tweens From a point 600 units to the
				// right back to that origin over 0.3 s.
				buyMoreKeysParent.localPosition = buyMoreKeysParentOriginalPosition;
				keysPanelAnimation = DOTween.To(() => buyMoreKeysParent.localPosition, x => buyMoreKeysParent.localPosition = x, buyMoreKeysParent.transform.localPosition + Vector3.right * 600, 0.3f).From();

				// The video button is hidden when video ads are disabled. It is clickable only
				// when a video is available and none has been watched yet.
				if (!FENLAREXAdsManager.Instance.IsVideoAdsEnable()) {
					watchVideo.gameObject.SetActive(false);
				} else {
					watchVideo.gameObject.SetActive(true);

					if (!FENLAREXAdsManager.Instance.IsVideoAvailable() || VideoAlreadyWatched) {
						watchVideo.interactable = false;
					} else {
						watchVideo.interactable = true;
					}
				}

			} else {
				keysPanelAnimation = null;
				// Hiding slides the panel 600 units right but leaves it active.
				DOTween.To(() => buyMoreKeysParent.localPosition, x => buyMoreKeysParent.localPosition = x, buyMoreKeysParent.transform.localPosition + Vector3.right * 600, 0.3f);
			}
		}
	}

	void ExtraKeysAdquired(bool _video, bool _purchased) {
		// The new keys must be used before exit buttons return. This runs when no keys remain, so
		// icons are built for the whole new AvailableKeys count.
		ToggleExitButtons(false);
		multiChestController.AddKeysPack(_video, _purchased);
		CreateKeys(multiChestController.AvailableKeys, null);
		ToggleMoreKeysGroup(false);
	}

	/********************************************************************/

	public override void Close(bool _withAnimation) {
		base.Close(_withAnimation);

		multiChestController.OnChestOpened -= HandleOnChestOpened;
		// The tracking event is sent only when at most 3 keys were used.
		if (multiChestController.UsedKeys <= 3) {
			bool canBuyMoreCards = !VideoAlreadyWatched && FENLAREXAdsManager.Instance.IsVideoAvailable();
			EventTracker.Instance.KeysPurchased(CombatManager.Instance, false, false, rarityCards.Count, canBuyMoreCards);
		}

		const bool OPEN_REWARDS_WINDOW = true;
		multiChestController.TryToClaimRewards(OPEN_REWARDS_WINDOW);
	}

	private void ToggleExitButtons(bool _toggle) {

		// Hiding clears all four exit buttons; showing enables only the ones that fit the match.
		if (!_toggle) {
			nextButton.gameObject.SetActive(false);
			giveUpButton.gameObject.SetActive(false);
			checkpointExitButton.gameObject.SetActive(false);
			backToMapButton.gameObject.SetActive(false);

		} else {
			bool isPVP = ((CombatManager.Instance.MatchSnapshot.type == MatchTypes.MULTIPLAYER) && (CombatManager.Instance.BaseMatch.GetType() == typeof(ClanWarMultiplayerEvent)));
			bool isMultiplayer = CombatManager.Instance.MatchSnapshot.type == MatchTypes.MULTIPLAYER;

			if (CombatManager.Instance.IsChainedMatch) {
				int nextStageIndex = CombatManager.Instance.MatchSnapshot.stageIndex;
				SinglePlayerEventData spDef = GameFSM.gameData.GetSinglePlayerEventData(CombatManager.Instance.MatchSnapshot.singlePlayerEventId);
				int hqLevel = spDef != null ? spDef.playerHqLevelWhenJoined : GameFSM.gameData.GetHqLevel();
				SerializableChainedMatch.Stage stage = CombatManager.Instance.ChainedMatch.GetStage(nextStageIndex, hqLevel);


				// A checkpoint stage shows Next, plus the checkpoint exit when another stage
				// follows.
				if (stage.isCheckpoint) {
					bool thereIsAnotherStage = CombatManager.Instance.ChainedMatch.ThereIsAnotherStage(nextStageIndex, hqLevel);


					if (thereIsAnotherStage) {
						checkpointExitButton.gameObject.SetActive(true);
					}

					nextButton.gameObject.SetActive(true);
					nextButtonText.text = RebornLocalization.Get("_NEXT");
					nextButtonText.ArabicFix();

				} else {
					int stageCounts = CombatManager.Instance.ChainedMatch.GetStagesCount(true, hqLevel);

					// Give up is hidden on the last stage: with 5 stages, stage index 4 shows only
					// To City.
					if (stageCounts - 1 == nextStageIndex) {
						nextButton.gameObject.SetActive(true);
						nextButtonText.text = RebornLocalization.Get("BUTTON_TO_CITY");
						nextButtonText.ArabicFix();
						giveUpButton.gameObject.SetActive(false);

					} else {
						nextButton.gameObject.SetActive(true);
						nextButtonText.text = RebornLocalization.Get("BUTTON_TO_CITY");
						nextButtonText.ArabicFix();
						giveUpButton.gameObject.SetActive(true);
					}
				}
			} else if (isMultiplayer && !isPVP || GameFSM.Instance.IsTutorialActive()) {
                nextButton.gameObject.SetActive(true);
                nextButtonText.text = RebornLocalization.Get("BUTTON_TO_CITY");
                nextButtonText.ArabicFix();

                backToMapButton.gameObject.SetActive(false);

			} else {
				nextButton.gameObject.SetActive(true);
				nextButtonText.text = RebornLocalization.Get("BUTTON_TO_CITY");
				nextButtonText.ArabicFix();
				backToMapButton.gameObject.SetActive(true);

			}
		}
	}
}
