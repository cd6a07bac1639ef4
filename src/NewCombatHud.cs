/*
 * Runs the combat screen's UI as a state machine that follows the combat manager's states:
 * ListenCombatStateChanges maps each combat state change to a nested HUD state, whose Enter shows
 * and wires its widgets and whose Exit hides and unwires them. The nested states reach the
 * NewCombatHud through myOwner and share its per-fighter pools of world markers, name labels and
 * skill feedback groups. The owner fills and clears those pools as fighters are added, removed or
 * killed. Placement states build a roster once and refresh it later; combat and targeting states
 * drive markers, slow motion and auto mode; closing states open windows after delays.
 */
using DG.Tweening;
using ElmeNex;
using Reborn;
using Reborn.TaskManaging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The MonoBehaviour that owns the HUD FSM, the UI windows it instantiates in Awake, and the
/// per-fighter pools that every nested state reads through its myOwner reference.
/// </summary>
public class NewCombatHud : MonoBehaviour
{
	/// <summary>
	/// Shared base for the three placement screens (single-player, multiplayer event config and
	/// multiplayer). It builds the fighter roster, class counters and stat bonus rows on the first
	/// Enter only, and later Enters just refresh them. Subclasses react to placement through the
	/// OnFighterAdded and OnFighterRemoved hooks, which this base subscribes in Enter and
	/// unsubscribes in Exit.
	/// </summary>
	[Serializable]
	public class BasePlaceFightersState : FSM.FSMState
	{
		/// <summary>
		/// Target length of the roster: when fewer fighters than this exist, the gap is filled with
		/// empty slot placeholders. For example, 4 fighters leave 2 empty slots, and 6 or more
		/// leave none.
		/// </summary>
		public int fillWithEmptySlotsQuantity = 6;

		/// <summary>
		/// Hidden template cloned once per fighter into scrollContent. It is active only while the
		/// cloning runs, so the clones start active while the template itself stays hidden.
		/// </summary>
		public CombatFighterInfo referenceFighterInfo;

		public GameObject emptyFighterSlotTemplate;

		[HideInInspector]
		public List<CombatFighterInfo> fightersScroll;

		public RectTransform scrollContent;

		/// <summary>
		/// Template counter cloned for each class restriction other than ALL. Its parent transform
		/// is also the container that Enter shows and Exit hides.
		/// </summary>
		public FighterQuantityCounter referenceFighterCounter;

		/// <summary>
		/// Counter already present in the layout, reused for the ALL restriction instead of cloning
		/// the template.
		/// </summary>
		public FighterQuantityCounter generalFighterCounter;

		public GameObject fighterCountersParent;

		public GameObject statBonusesParent;

		public GameObject background;

		public GameObject clanDonationActive;

		public Image clanDonationIcon;

		public FighterStatBonus statBonusesTemplate;

		/// <summary>
		/// Set to false at the end of every Enter, so the roster, counters and bonus rows are built
		/// once per state instance and only refreshed afterwards.
		/// </summary>
		protected bool firstTime = true;

		protected NewCombatHud myOwner;

		/// <summary>
		/// Every counter initialized by CreateFighterClassCounters, including
		/// generalFighterCounter, so later Enters can refresh them all in one loop.
		/// </summary>
		protected List<FighterQuantityCounter> fighterQuantitiesCounters = new List<FighterQuantityCounter>();

		public override void Init()
		{
			base.Init();
			// Caches the owner cast to NewCombatHud; the rest of the state reaches the HUD's
			// shared widgets through it.
			myOwner = (owner as NewCombatHud);
			fightersScroll = new List<CombatFighterInfo>();
			// Hides every template and optional panel so they stay out of view until a placement
			// Enter shows the ones it needs.
			referenceFighterInfo.gameObject.SetActive(value: false);
			fighterCountersParent.SetActive(value: false);
			statBonusesParent.gameObject.SetActive(value: false);
			emptyFighterSlotTemplate.gameObject.SetActive(value: false);
			background.SetActive(value: false);
			clanDonationActive.SetActive(value: false);
		}

		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			// Subscribing here and unsubscribing in Exit keeps the virtual placement hooks active
			// only while this state is current.
			CombatManager.Instance.OnFighterAdded += OnFighterAdded;
			CombatManager.Instance.OnFighterRemoved += OnFighterRemoved;
			background.SetActive(value: true);
			myOwner.startAnimation.gameObject.SetActive(value: false);
			myOwner.fightersInfoPanel.SetActive(value: true);
			referenceFighterCounter.transform.parent.gameObject.SetActive(value: true);
			statBonusesParent.gameObject.SetActive(value: true);
			// Surrender visibility is set only when a base match exists; otherwise the button
			// keeps whatever state it already had.
			if (CombatManager.Instance.BaseMatch != null)
			{
				if (CombatManager.Instance.BaseMatch.canSurrender)
				{
					myOwner.surrenderButton.gameObject.SetActive(value: true);
				}
				else
				{
					myOwner.surrenderButton.gameObject.SetActive(value: false);
				}
			}
			GameData gameData = GameFSM.gameData;
			List<FighterData> fighterDatas = null;
			// The roster comes from the player's saved fighters when there are any. Otherwise a
			// set of AI fighter data is generated from the match snapshot.
			if (gameData.fighters != null && gameData.fighters.Count > 0)
			{
				fighterDatas = gameData.fighters;
			}
			else
			{
				int totalPower = CombatManager.Instance.MatchSnapshot.totalPower;
				int lootMetaLevel = CombatManager.Instance.MatchSnapshot.lootMetaLevel;
				// Generated fighters share the snapshot's total power equally. The default split
				// is 3, replaced by the quantity of an ALL class restriction on the example match;
				// the last such restriction wins if there are several. For example, totalPower 900
				// with quantity 3 gives 300 power per generated fighter.
				int fighterQuantity = 3;
				if (GameFSM.Instance.combatState.exampleMatch.fighterClassRestrictions != null && GameFSM.Instance.combatState.exampleMatch.fighterClassRestrictions.Length > 0)
				{
					FighterClassRestrictionsSV[] fighterClassRestrictions = GameFSM.Instance.combatState.exampleMatch.fighterClassRestrictions;
					foreach (FighterClassRestrictionsSV fighterClassRestrictionsSV in fighterClassRestrictions)
					{
						if (fighterClassRestrictionsSV.fighterType == FighterTypes.ALL)
						{
							fighterQuantity = fighterClassRestrictionsSV.quantity;
						}
					}
				}
				fighterDatas = FighterManager.Instance.GenerateBunchOfAIFighterData(FighterTypes.ALL, totalPower / fighterQuantity, 9, lootMetaLevel);
			}
			if (firstTime)
			{
				CreateFighterClassCounters();
				CreateFighterStatBonuses();
				// GetOrderedFighters sorts the list in place, so when the roster came from
				// gameData.fighters, that saved list is reordered as well.
				fighterDatas = GetOrderedFighters(fighterDatas);
				referenceFighterInfo.gameObject.SetActive(value: true);
				// Negative when there are more fighters than slots; the emptySlots > 0 check below
				// then creates no placeholders.
				int emptySlots = fillWithEmptySlotsQuantity - fighterDatas.Count;
				for (int j = 0; j < fighterDatas.Count; j++)
				{
					FighterData fighterData = fighterDatas[j];
					CreateFighterInfoCopy(fighterData);
				}
				if (emptySlots > 0)
				{
					// Activated before cloning so the placeholders are created active, and
					// deactivated again right after the loop.
					emptyFighterSlotTemplate.SetActive(value: true);
					for (int k = 0; k < emptySlots; k++)
					{
						CreateEmptySlot();
					}
				}
				emptyFighterSlotTemplate.SetActive(value: false);
				referenceFighterInfo.gameObject.SetActive(value: false);
			}
			else
			{
				// Later visits reuse the widgets built on the first visit and only ask them to
				// redraw, so changes since then show without rebuilding the scroll.
				for (int l = 0; l < fightersScroll.Count; l++)
				{
					fightersScroll[l].Refresh();
				}
				for (int m = 0; m < fighterQuantitiesCounters.Count; m++)
				{
					fighterQuantitiesCounters[m].Refresh();
				}
			}
			// On the very first round, when it is not a retry, enemy name labels are shown. On
			// later rounds or retries, life bars are shown instead for player fighters and, on a
			// retry, for enemies too.
			if (CombatManager.Instance.RoundIndex == 0 && !CombatManager.Instance.IsRoundRetry)
			{
				myOwner.ToggleNames(_toggle: true, _player: false, _enemy: true);
			}
			else
			{
				AbstractFighter[] fighters = CombatManager.Instance.GetFighters();
				foreach (AbstractFighter abstractFighter in fighters)
				{
					FighterWorldMarker fighterMarker = myOwner.GetFighterMarker(abstractFighter);
					// Fighters without a marker in the owner's pool are skipped.
					if (!(fighterMarker != null))
					{
						continue;
					}
					bool isRetriedEnemy = !abstractFighter.IsPlayer && CombatManager.Instance.IsRoundRetry;
					bool isPlayer = abstractFighter.IsPlayer;
					if (isRetriedEnemy || isPlayer)
					{
						fighterMarker.ToggleLifeBar(_toggle: true);
					}
				}
			}
			firstTime = false;
		}

		/// <summary>
		/// Mirrors Enter: it removes the event subscriptions and hides the placement panels and
		/// surrender button, but leaves the built roster in place for the next Enter.
		/// </summary>
		public override void Exit(FSM.FSMState _nextState)
		{
			base.Exit(_nextState);
			CombatManager.Instance.OnFighterAdded -= OnFighterAdded;
			CombatManager.Instance.OnFighterRemoved -= OnFighterRemoved;
			myOwner.fightersInfoPanel.SetActive(value: false);
			referenceFighterCounter.transform.parent.gameObject.SetActive(value: false);
			statBonusesParent.gameObject.SetActive(value: false);
			myOwner.surrenderButton.gameObject.SetActive(value: false);
		}

		/// <summary>
		/// Empty hooks called for every fighter added to or removed from combat while a placement
		/// state is current. PlaceFightersState and MultiplayerEventConfigState override them to
		/// update their buttons.
		/// </summary>
		protected virtual void OnFighterAdded(AbstractFighter _fighter, bool _isPlayer)
		{
		}

		protected virtual void OnFighterRemoved(AbstractFighter _fighter, bool _isPlayer)
		{
		}

		/// <summary>
		/// Clones the reference row, fills it with one fighter's data and appends it to the scroll
		/// content. Passing false for worldPositionStays keeps the clone's layout relative to its
		/// new parent.
		/// </summary>
		private void CreateFighterInfoCopy(FighterData _fighterData)
		{
			CombatFighterInfo combatFighterInfo = UnityEngine.Object.Instantiate(referenceFighterInfo);
			combatFighterInfo.Initialize(_fighterData);
			combatFighterInfo.transform.SetParent(scrollContent, false);
			fightersScroll.Add(combatFighterInfo);
		}

		private void CreateEmptySlot()
		{
			GameObject emptySlot = UnityEngine.Object.Instantiate(emptyFighterSlotTemplate);
			emptySlot.transform.SetParent(scrollContent, worldPositionStays: false);
		}

		/// <summary>
		/// Builds one counter per class restriction of the combat manager. The ALL restriction
		/// reuses generalFighterCounter. Any other restriction with a positive quantity gets a
		/// clone of the template placed as first sibling, so the clones end up in reverse
		/// restriction order ahead of the template.
		/// </summary>
		private void CreateFighterClassCounters()
		{
			int restrictionCount = 0;
			referenceFighterCounter.gameObject.SetActive(value: true);
			FighterClassRestrictionsSV[] classRestrictions = CombatManager.Instance.ClassRestrictions.ToArray();
			foreach (FighterClassRestrictionsSV fighterClassRestrictionsSV in classRestrictions)
			{
				if (fighterClassRestrictionsSV.fighterType == FighterTypes.ALL)
				{
					generalFighterCounter.Initialize(fighterClassRestrictionsSV);
					fighterQuantitiesCounters.Add(generalFighterCounter);
				}
				else if (fighterClassRestrictionsSV.quantity > 0)
				{
					FighterQuantityCounter fighterQuantityCounter = UnityEngine.Object.Instantiate(referenceFighterCounter);
					fighterQuantityCounter.transform.SetParent(referenceFighterCounter.transform.parent, worldPositionStays: false);
					fighterQuantityCounter.transform.SetAsFirstSibling();
					fighterQuantityCounter.Initialize(fighterClassRestrictionsSV);
					fighterQuantitiesCounters.Add(fighterQuantityCounter);
				}
				// Counts every restriction, including zero-quantity ones that got no counter, so
				// the counters panel is shown whenever the restriction list is not empty.
				restrictionCount++;
			}
			if (restrictionCount == 0)
			{
				fighterCountersParent.SetActive(value: false);
			}
			else
			{
				fighterCountersParent.SetActive(value: true);
			}
			referenceFighterCounter.gameObject.SetActive(value: false);
		}

		/// <summary>
		/// Orders the roster for display: first by power, highest first, then moving fighters that
		/// count as available ahead of those that do not. A fighter counts as available when its
		/// current task is NONE and its class restriction exists and is met.
		/// </summary>
		private List<FighterData> GetOrderedFighters(List<FighterData> _fightersData)
		{
			BaseMatch baseMatch = CombatManager.Instance.MatchSnapshot.LoadBaseMatch<BaseMatch>();
			// Descending comparer: for x with power 30 and y with power 50 it returns 50 − 30 =
			// 20, so the 50-power fighter sorts first.
			_fightersData.Sort((FighterData x, FighterData y) => y.power - x.power);
			for (int i = 0; i < _fightersData.Count; i++)
			{
				FighterData fighterData = _fightersData[i];
				TaskTypes fighterCurrentTask = FighterManager.Instance.GetFighterCurrentTask(fighterData);
				FighterClassRestrictionsSV fighterClassRestriction = baseMatch.GetFighterClassRestriction(fighterData.type);
				// For each position i, later positions are scanned from the end back towards i.
				// Whenever the fighter read at i when its outer pass began is unavailable and the
				// one at j is available, the two swap. Trace: with A50, B40, C30 where only B and
				// C are available, i=0 swaps with C and then with B, giving B, C, A. At i=1, C is
				// available, so nothing else moves and the available fighters lead in power order.
				for (int j = _fightersData.Count - 1; j > i; j--)
				{
					FighterData fighterData2 = _fightersData[j];
					TaskTypes fighterCurrentTask2 = FighterManager.Instance.GetFighterCurrentTask(fighterData2);
					FighterClassRestrictionsSV fighterClassRestriction2 = baseMatch.GetFighterClassRestriction(fighterData2.type);
					bool firstIsAvailable = fighterCurrentTask == TaskTypes.NONE && fighterClassRestriction != null && fighterClassRestriction.IsMeetingRestriction();
					bool secondIsAvailable = fighterCurrentTask2 == TaskTypes.NONE && fighterClassRestriction2 != null && fighterClassRestriction2.IsMeetingRestriction();
					if (!firstIsAvailable && secondIsAvailable)
					{
						FighterData swapped = _fightersData[j];
						_fightersData[j] = _fightersData[i];
						_fightersData[i] = swapped;
					}
				}
			}
			return _fightersData;
		}

		/// <summary>
		/// Creates one bonus row for each base stat of the SWORD_SHIELD fighter type that carries a
		/// nonzero bonus for the player. The template is active only while cloning, and each clone
		/// moves to first sibling, so the rows appear in reverse stat order.
		/// </summary>
		private void CreateFighterStatBonuses()
		{
			statBonusesTemplate.gameObject.SetActive(value: true);
			FighterStats fighterStats = FighterManager.Instance.GetFighterStats(FighterTypes.SWORD_SHIELD).GetComponent<FighterStatsMonobehaviourWrapper>().fighterStats;
			MatchSnapshot.MatchPlayerInfo playerInfo = CombatManager.Instance.MatchSnapshot.playerInfo;
			for (int i = 0; i < fighterStats.baseStats.Length; i++)
			{
				FighterStatSO.SerializableFighterStat serializableFighterStat = fighterStats.baseStats[i];
				float statBonus = playerInfo.GetStatBonus(serializableFighterStat.stat.statType);
				if (statBonus != 0f)
				{
					FighterStatBonus fighterStatBonus = UnityEngine.Object.Instantiate(statBonusesTemplate);
					fighterStatBonus.transform.SetParent(statBonusesTemplate.transform.parent, worldPositionStays: false);
					fighterStatBonus.transform.SetAsFirstSibling();
					fighterStatBonus.Initialize(serializableFighterStat.stat, statBonus);
				}
			}
			statBonusesTemplate.gameObject.SetActive(value: false);
			// The clan donation badge is shown only while the player has an active donation. Its
			// icon is replaced only when the resource manager returns an icon for the donated
			// resource.
			if (playerInfo.HasClanDonationActive())
			{
				clanDonationActive.SetActive(value: true);
				FENLAREXResourcesIcons resourceIcon = FENLAREXResourcesManager.Instance.GetResourceIcon(playerInfo.clanDonationResource);
				if (resourceIcon != null)
				{
					clanDonationIcon.sprite = resourceIcon.sprite;
				}
			}
			else
			{
				clanDonationActive.SetActive(value: false);
			}
		}
	}

	/// <summary>
	/// Explore-mode screen: shows a pay button listing the snapshot's costs. The HUD moves on to
	/// placement only after payment succeeds while explore mode is still on.
	/// </summary>
	[Serializable]
	public class ExploringState : FSM.FSMState
	{
		public FENLAREXMultiResourceButton toCombatButtonWithCosts;

		private NewCombatHud myOwner;

		public override void Init()
		{
			base.Init();
			toCombatButtonWithCosts.gameObject.SetActive(value: false);
			myOwner = (owner as NewCombatHud);
		}

		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			toCombatButtonWithCosts.gameObject.SetActive(value: true);
			FENLAREXResourcesCollection[] costs = CombatManager.Instance.MatchSnapshot.costs;
			// PayButtonHandler is called back with whether the listed costs were paid.
			toCombatButtonWithCosts.Initialize(costs, 0f, PayButtonHandler, "TO_COMBAT");
		}

		public override void Exit(FSM.FSMState _nextState)
		{
			base.Exit(_nextState);
			toCombatButtonWithCosts.gameObject.SetActive(value: false);
		}

		private void PayButtonHandler(bool _paid)
		{
			// Both branches require explore mode. A successful payment clears it before changing
			// to placement, while a failed one shows the missing-resources error; outside explore
			// mode the callback does nothing.
			if (_paid && CombatManager.Instance.ExploreMode)
			{
				CombatManager.Instance.ExploreMode = false;
				ChangeState(myOwner.placeFightersState);
			}
			else if (!_paid && CombatManager.Instance.ExploreMode)
			{
				ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("NEED_RESOURCES_COMBAT_ERROR"));
			}
		}
	}

	/// <summary>
	/// Single-player placement screen on top of the shared roster. It adds the start, record and AR
	/// buttons, a difficulty bar driven by the power of placed fighters, and the skill point
	/// display on rounds after the first.
	/// </summary>
	[Serializable]
	public class PlaceFightersState : BasePlaceFightersState
	{
		public DifficultyBar difficultybar;

		public RebornButton toCombatButton;

		public RebornButton recordCombatButton;

		public RebornButton arButton;

		public GameObject skillPointsParent;

		public Text skillPointsLabel;

		public override void Init()
		{
			base.Init();
			recordCombatButton.gameObject.SetActive(value: false);
			toCombatButton.gameObject.SetActive(value: false);
			difficultybar.gameObject.SetActive(value: false);
			arButton.gameObject.SetActive(value: false);
		}

		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			difficultybar.gameObject.SetActive(value: false);
			toCombatButton.gameObject.SetActive(value: true);
			if (CombatManager.Instance.RoundIndex == 0)
			{
				recordCombatButton.gameObject.SetActive(value: true);
			}
			EnableARButtonIfPossible();
			toCombatButton.OnClickEvent += ToCombatButton_OnClickEvent;
			arButton.OnClickEvent += ArButton_OnClickEvent;
			recordCombatButton.OnClickEvent += RecordCombatButton_OnClickEvent;
			recordCombatButton.gameObject.SetActive(RecordVideoManager.Instance.IsRecordVideoAvilable());
			// Skill points are hidden on the first round and shown with the player's current count
			// from round 1 onward.
			if (CombatManager.Instance.RoundIndex == 0)
			{
				skillPointsParent.gameObject.SetActive(value: false);
			}
			else
			{
				skillPointsParent.gameObject.SetActive(value: true);
				skillPointsLabel.text = CombatManager.Instance.skillPointsManagerPlayer.SkillPoints.ToString();
			}
			// Counts living fighters among objects tagged "Player". With none alive and explore
			// mode off, starting combat and AR are disabled until OnFighterAdded enables them
			// again.
			GameObject[] playerObjects = GameObject.FindGameObjectsWithTag("Player");
			int aliveCount = 0;
			for (int i = 0; i < playerObjects.Length; i++)
			{
				if (!playerObjects[i].GetComponent<AbstractFighter>().IsDead())
				{
					aliveCount++;
				}
			}
			if (aliveCount == 0 && !CombatManager.Instance.ExploreMode)
			{
				toCombatButton.interactable = false;
				arButton.interactable = false;
			}
		}

		public override void Exit(FSM.FSMState _nextState)
		{
			base.Exit(_nextState);
			toCombatButton.OnClickEvent -= ToCombatButton_OnClickEvent;
			arButton.OnClickEvent -= ArButton_OnClickEvent;
			recordCombatButton.OnClickEvent -= RecordCombatButton_OnClickEvent;
			skillPointsParent.gameObject.SetActive(value: false);
			recordCombatButton.gameObject.SetActive(value: false);
			arButton.gameObject.SetActive(value: false);
		}

		/// <summary>
		/// Each placement recomputes the difficulty bar. Start and AR become interactable once
		/// GetFighters(true) returns any fighter, and OnFighterRemoved turns them off again when it
		/// returns none.
		/// </summary>
		protected override void OnFighterAdded(AbstractFighter _fighter, bool _isPlayer)
		{
			RecalculateDifficultyBar();
			AbstractFighter[] fighters = CombatManager.Instance.GetFighters(true);
			if (fighters.Length > 0)
			{
				toCombatButton.interactable = true;
				arButton.interactable = true;
			}
		}

		protected override void OnFighterRemoved(AbstractFighter _fighter, bool _isPlayer)
		{
			RecalculateDifficultyBar();
			AbstractFighter[] fighters = CombatManager.Instance.GetFighters(true);
			if (fighters.Length == 0)
			{
				toCombatButton.interactable = false;
				arButton.interactable = false;
			}
		}

		/// <summary>
		/// Sums the power of the fighters from GetFighters(true, FighterTypes.ALL) and asks
		/// MatchsFactory for the XP multiplier against the combat power. With zero summed power the
		/// bar is toggled off and given float.MaxValue, since no multiplier is requested.
		/// </summary>
		private void RecalculateDifficultyBar()
		{
			difficultybar.gameObject.SetActive(value: true);
			int combatPower = CombatManager.Instance.GetCombatPower();
			int playerPower = 0;
			foreach (AbstractFighter item in CombatManager.Instance.GetFighters(true, FighterTypes.ALL))
			{
				playerPower += item.MyStats.GetPower();
			}
			float _fillAmount = float.MaxValue;
			if (playerPower != 0)
			{
				difficultybar.Toggle(_toggle: true);
				_fillAmount = MatchsFactory.Instance.GetXpMultiplierBasedOnDifficulty(combatPower, playerPower, CombatManager.Instance.BaseMatch);
			}
			else
			{
				difficultybar.Toggle(_toggle: false);
			}
			difficultybar.UpdateBar(_fillAmount);
		}

		/// <summary>
		/// Shows the AR button only for campaign or challenge matches in default or random mode, on
		/// devices where AR is supported. It never hides the button; Init, Exit and
		/// ToggleCombatPanel do that.
		/// </summary>
		private void EnableARButtonIfPossible()
		{
			MatchMode mode = CombatManager.Instance.MatchSnapshot.mode;
			MatchTypes type = CombatManager.Instance.MatchSnapshot.type;
			bool validType = type == MatchTypes.CAMPAIGN || type == MatchTypes.CHALLENGE;
			bool validMode = mode == MatchMode.DEFAULT || mode == MatchMode.RANDOM;
			if (validType && validMode && ARController.IsSupported())
			{
				arButton.gameObject.SetActive(value: true);
			}
		}

		/// <summary>
		/// Ignored unless the combat manager allows starting. After the first round, unless
		/// retrying, the click goes to power-up selection, whose own button later calls
		/// StartCombat; otherwise combat starts at once.
		/// </summary>
		private void ToCombatButton_OnClickEvent(GameObject _source)
		{
			if (CombatManager.Instance.CanStartCombat())
			{
				if (CombatManager.Instance.RoundIndex > 0 && !CombatManager.Instance.IsRoundRetry)
				{
					CombatManager.Instance.GoToSelectPowerUpState();
				}
				else
				{
					myOwner.StartCombat();
				}
			}
		}

		/// <summary>
		/// One-shot: the button hides itself and removes its own handler before recording starts,
		/// so a second click cannot start another recording during this visit.
		/// </summary>
		public void RecordCombatButton_OnClickEvent(GameObject _source)
		{
			_source.SetActive(value: false);
			recordCombatButton.OnClickEvent -= RecordCombatButton_OnClickEvent;
			RecordVideoManager.Instance.StartRecord();
		}

		private void ArButton_OnClickEvent(GameObject _source)
		{
			ArFsm.Instance.StartAr();
		}
	}

	/// <summary>
	/// Placement screen for setting up a defensive layout for a multiplayer event. Instead of
	/// starting combat, its save button uploads the configuration and leaves combat.
	/// </summary>
	[Serializable]
	public class MultiplayerEventConfigState : BasePlaceFightersState
	{
		public delegate void EnableSanveConfigButton();

		private static readonly string CONFIGURE_EVENT_TITLE_KEY = "CONFIGURE_EVENT_TITLE_KEY";

		public RebornButton saveConfigButton;

		public Text eventName;

		public Text eventDetail;

		/// <summary>
		/// Raised whenever the save button becomes interactable: on Enter when fighters are already
		/// placed, and each time a fighter is added while any are placed.
		/// </summary>
		public event EnableSanveConfigButton OnSaveButtonActive;

		public override void Init()
		{
			base.Init();
			saveConfigButton.gameObject.SetActive(value: false);
			eventName.gameObject.SetActive(value: false);
			eventDetail.gameObject.SetActive(value: false);
		}

		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			saveConfigButton.gameObject.SetActive(value: true);
			eventName.gameObject.SetActive(value: true);
			// The base Enter may show the surrender button, so it is hidden again here for this
			// screen.
			myOwner.surrenderButton.gameObject.SetActive(value: false);
			eventName.text = RebornLocalization.Get(CONFIGURE_EVENT_TITLE_KEY);
			eventName.ArabicFix();
			saveConfigButton.OnClickEvent += SaveConfigButton_OnClickEvent;
			// The save button starts interactable only when GetFighters(true) already returns
			// fighters, for example on re-entry after fighters were placed.
			AbstractFighter[] fighters = CombatManager.Instance.GetFighters(true);
			if (fighters.Length > 0)
			{
				saveConfigButton.interactable = true;
				if (this.OnSaveButtonActive != null)
				{
					this.OnSaveButtonActive();
				}
			}
			else
			{
				saveConfigButton.interactable = false;
			}
		}

		public override void Exit(FSM.FSMState _nextState)
		{
			base.Exit(_nextState);
			saveConfigButton.gameObject.SetActive(value: false);
			eventName.gameObject.SetActive(value: false);
			eventDetail.gameObject.SetActive(value: false);
			saveConfigButton.OnClickEvent -= SaveConfigButton_OnClickEvent;
		}

		protected override void OnFighterAdded(AbstractFighter _fighter, bool _isPlayer)
		{
			base.OnFighterAdded(_fighter, _isPlayer);
			AbstractFighter[] fighters = CombatManager.Instance.GetFighters(true);
			if (fighters.Length > 0)
			{
				saveConfigButton.interactable = true;
				if (this.OnSaveButtonActive != null)
				{
					this.OnSaveButtonActive();
				}
			}
		}

		protected override void OnFighterRemoved(AbstractFighter _fighter, bool _isPlayer)
		{
			base.OnFighterRemoved(_fighter, _isPlayer);
			AbstractFighter[] fighters = CombatManager.Instance.GetFighters(true);
			if (fighters.Length == 0)
			{
				saveConfigButton.interactable = false;
			}
		}

		/// <summary>
		/// Hides every HUD panel before uploading, so nothing stays clickable while the combat
		/// manager uploads and exits.
		/// </summary>
		private void SaveConfigButton_OnClickEvent(GameObject _source)
		{
			myOwner.DisableAll();
			CombatManager.Instance.UploadDefensiveConfigurationAndExit();
		}
	}

	/// <summary>
	/// Multiplayer placement screen: everything PlaceFightersState shows, plus the opponent's
	/// profile, victory rewards, resource bars and a next-opponent button. It subscribes a second
	/// pair of fighter handlers that only control the next button.
	/// </summary>
	[Serializable]
	public class MultiplayerState : PlaceFightersState
	{
		public GameObject multiplayerParent;

		public DivisionLogo divisionIcon;

		public UIClanBanner uiClanBanner;

		public Text enemyNameLabel;

		public Text eventName;

		public Text goldCostLabel;

		public Text enemyCityLevel;

		public Text enemyFame;

		public Text nextButtonLabel;

		public Text enemyClanName;

		public FENLAREXResourceIconPair victoryRewardTemplate;

		public FENLAREXResourcesBar woodBar;

		public FENLAREXResourcesBar goldBar;

		public FENLAREXResourcesBar stoneBar;

		public FENLAREXResourcesBar ironBar;

		public FENLAREXResourcesBar hardCoinsBar;

		public RebornButton nextButton;

		public GameObject chestReward;

		public GameObject clanInfoParent;

		public RectTransform topRightButtonsParent;

		/// <summary>
		/// Snapshot cached on Enter, so the fighter-removed handler can check for a revenge match.
		/// </summary>
		private MatchSnapshot matchSnapshot;

		public RebornButton nextButtonLimitReached;

		public Text nextButtonLimitReachedLabel;

		public override void Init()
		{
			base.Init();
			multiplayerParent.gameObject.SetActive(value: false);
		}

		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			// Keeps the current X position and puts the top-right buttons at Y −200.
			topRightButtonsParent.anchoredPosition = new Vector2(topRightButtonsParent.anchoredPosition.x, -200f);
			CombatManager.Instance.OnFighterAdded += CombatManager_Instance_OnFighterAdded;
			CombatManager.Instance.OnFighterRemoved += CombatManager_Instance_OnFighterRemoved;
			matchSnapshot = CombatManager.Instance.MatchSnapshot;
			multiplayerParent.gameObject.SetActive(value: true);
			enemyNameLabel.text = matchSnapshot.enemyInfo.name;
			enemyNameLabel.ArabicFix();
			eventName.text = RebornLocalization.Get(matchSnapshot.missionNameKey);
			eventName.ArabicFix();
			divisionIcon.Initialize(myOwner.leagueEvent, matchSnapshot.enemyInfo.division);
			enemyFame.text = matchSnapshot.enemyInfo.fame.ToString();
			// City levels are displayed one higher than stored, so a stored 0 shows as "1";
			// ReplayIdleState does the same.
			enemyCityLevel.text = (matchSnapshot.enemyInfo.cityLevel + 1).ToString();
			if (matchSnapshot.enemyInfo.HasClan())
			{
				clanInfoParent.SetActive(value: true);
				uiClanBanner.RefreshContent(matchSnapshot.enemyInfo.clanBanner, Clan.CalculateLevel(matchSnapshot.enemyInfo.clanXP));
				enemyClanName.text = matchSnapshot.enemyInfo.clanName;
				enemyClanName.ArabicFix();
			}
			else
			{
				clanInfoParent.SetActive(value: false);
			}
			// One icon is created per fixed resource reward. The first reward found for wood,
			// gold, stone or iron sets that resource's flag, so only those resource bars are
			// shown; the hard-coin bar's visibility is not changed here.
			victoryRewardTemplate.gameObject.SetActive(value: true);
			bool hasStone = false;
			bool hasWood = false;
			bool hasGold = false;
			bool hasIron = false;
			foreach (KeyValuePair<ResourceReward, RewardCollection> item in matchSnapshot.fixedRewardsRegistry.LoadRegistry().GetRegisteredRewardIfExist<ResourceReward>())
			{
				FENLAREXResourceIconPair fenlaRexResourceIconPair = UnityEngine.Object.Instantiate(victoryRewardTemplate);
				fenlaRexResourceIconPair.transform.SetParent(victoryRewardTemplate.transform.parent, worldPositionStays: false);
				fenlaRexResourceIconPair.Initialize();
				fenlaRexResourceIconPair.SetReward(item.Value);
				// Each flag latches once true, so later rewards of another resource type cannot
				// turn it back off.
				if (!hasWood)
				{
					hasWood = (item.Key.resourceType == ResourceTypes.WOOD);
				}
				if (!hasGold)
				{
					hasGold = (item.Key.resourceType == ResourceTypes.GOLD);
				}
				if (!hasStone)
				{
					hasStone = (item.Key.resourceType == ResourceTypes.STONE);
				}
				if (!hasIron)
				{
					hasIron = (item.Key.resourceType == ResourceTypes.IRON);
				}
			}
			victoryRewardTemplate.gameObject.SetActive(value: false);
			// Moved after the reward icons so the chest entry comes last in the row.
			chestReward.transform.SetAsLastSibling();
			string lootMetaLevelQuality = myOwner.leagueEvent.GetLootMetaLevelQuality(matchSnapshot);
			Text componentInChildren = chestReward.GetComponentInChildren<Text>();
			componentInChildren.text = lootMetaLevelQuality;
			componentInChildren.ArabicFix();
			woodBar.gameObject.SetActive(hasWood);
			goldBar.gameObject.SetActive(hasGold);
			stoneBar.gameObject.SetActive(hasStone);
			ironBar.gameObject.SetActive(hasIron);
			woodBar.ManualUpdate(FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.WOOD));
			goldBar.ManualUpdate(FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.GOLD));
			stoneBar.ManualUpdate(FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.STONE));
			ironBar.ManualUpdate(FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.IRON));
			hardCoinsBar.ManualUpdate(FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN));
			// Shows the quantity of the first NORMAL-difficulty cost of the league event;
			// NextButton_OnClickEvent checks the same cost list.
			goldCostLabel.text = myOwner.leagueEvent.GetCosts(MatchDifficulties.NORMAL)[0].quantity.ToString();
			// Revenge matches hide the next button; otherwise it is configured and wired.
			if (!matchSnapshot.IsRevenge())
			{
				ConfigureNextButton();
				nextButton.OnClickEvent += NextButton_OnClickEvent;
			}
			else
			{
				nextButton.gameObject.SetActive(value: false);
			}
		}

		/// <summary>
		/// The next button is hidden as soon as any fighter is placed, so the opponent cannot be
		/// skipped with fighters on the field.
		/// </summary>
		private void CombatManager_Instance_OnFighterAdded(AbstractFighter _fighter, bool _isPlayer)
		{
			int fighterCount = CombatManager.Instance.GetFighters(true).Length;
			if (fighterCount > 0)
			{
				nextButton.gameObject.SetActive(value: false);
			}
		}

		private void CombatManager_Instance_OnFighterRemoved(AbstractFighter _fighter, bool _isPlayer)
		{
			int fighterCount = CombatManager.Instance.GetFighters(true).Length;
			MultiplayerEvent multiplayerEvent = CombatManager.Instance.BaseMatch as MultiplayerEvent;
			// Shown again only when every fighter is removed, the event allows changing enemy, the
			// match is not a revenge and the search limit has not been reached.
			if (fighterCount == 0 && multiplayerEvent.canChangeEnemy && !matchSnapshot.IsRevenge() && !IsLastCandidate())
			{
				nextButton.gameObject.SetActive(value: true);
			}
		}

		public override void Exit(FSM.FSMState _nextState)
		{
			base.Exit(_nextState);
			multiplayerParent.gameObject.SetActive(value: false);
			nextButton.OnClickEvent -= NextButton_OnClickEvent;
			CombatManager.Instance.OnFighterAdded -= CombatManager_Instance_OnFighterAdded;
			CombatManager.Instance.OnFighterRemoved -= CombatManager_Instance_OnFighterRemoved;
		}

		/// <summary>
		/// On the last candidate the search goes ahead without checking costs. Otherwise the NORMAL
		/// costs are compared with current resources. If every difference is positive the search
		/// proceeds; if not, the buy window opens with the differences, and the search proceeds
		/// only when the purchase succeeds.
		/// </summary>
		private void NextButton_OnClickEvent(GameObject _source)
		{
			EventTracker.Instance.UIInteraction("Button", "FindNewEnemy", "Multiplayer");
			if (IsLastCandidate())
			{
				FindNextEnemy();
				return;
			}
			FENLAREXResourcesCollection[] costs = myOwner.leagueEvent.GetCosts(MatchDifficulties.NORMAL);
			ResourcesCollection<ResourceTypes>[] resourcesDiff = FENLAREXResourcesManager.Instance.GetResourcesDiff(costs);
			if (ResourcesCollection<ResourceTypes>.AllPositives(resourcesDiff))
			{
				FindNextEnemy();
			}
			else
			{
				FENLAREXBuyHardWindow.Instance.Open("BUY_RESOURCES_TO_COMBAT", delegate(bool _paid)
				{
					if (_paid)
					{
						FindNextEnemy();
					}
				}, null, resourcesDiff);
			}
		}

		private void FindNextEnemy()
		{
			CombatManager.Instance.ExitAndFindNextMultiplayerEnemy();
		}

		/// <summary>
		/// Hides both buttons when the event forbids changing enemy. With a search limit, the label
		/// gets " count/limit", where count is the handshake's new-opponent counter plus one. For
		/// example, counter 2 and limit 3 give " 3/3", and since 3 &gt;= 3 the next button is
		/// swapped for the non-interactable limit-reached button.
		/// </summary>
		private void ConfigureNextButton()
		{
			MultiplayerEvent multiplayerEvent = CombatManager.Instance.BaseMatch as MultiplayerEvent;
			if (!multiplayerEvent.canChangeEnemy)
			{
				nextButton.gameObject.SetActive(value: false);
				nextButtonLimitReached.gameObject.SetActive(value: false);
				return;
			}
			nextButton.gameObject.SetActive(value: true);
			MatchDifficulties difficulty = CombatManager.Instance.MatchSnapshot.difficulty;
			if (multiplayerEvent.HasOpponentSearchLimit(difficulty))
			{
				int opponentSearchLimit = multiplayerEvent.GetOpponentSearchLimit(difficulty);
				int newOpponentCounter = GameFSM.Instance.multiplayerCombatHandshakeState.GetNewOpponentCounter();
				// The suffix is appended to whatever text the label currently holds rather than
				// replacing it.
				nextButtonLabel.text = nextButtonLabel.text + $" {newOpponentCounter + 1}/{opponentSearchLimit}";
				if (newOpponentCounter + 1 >= opponentSearchLimit)
				{
					nextButton.gameObject.SetActive(value: false);
					nextButtonLimitReached.gameObject.SetActive(value: true);
					nextButtonLimitReachedLabel.text = nextButtonLimitReachedLabel.text + $" {newOpponentCounter + 1}/{opponentSearchLimit}";
					nextButtonLimitReached.interactable = false;
				}
			}
		}

		/// <summary>
		/// True only when the event has a search limit for the snapshot's difficulty and the
		/// counter plus one has reached it. For example, counter 1 with limit 3 gives 2 &lt; 3, so
		/// the result is false; without a limit it is always false.
		/// </summary>
		public bool IsLastCandidate()
		{
			bool result = false;
			MultiplayerEvent multiplayerEvent = CombatManager.Instance.BaseMatch as MultiplayerEvent;
			MatchDifficulties difficulty = CombatManager.Instance.MatchSnapshot.difficulty;
			if (multiplayerEvent.HasOpponentSearchLimit(difficulty))
			{
				int opponentSearchLimit = multiplayerEvent.GetOpponentSearchLimit(difficulty);
				int newOpponentCounter = GameFSM.Instance.multiplayerCombatHandshakeState.GetNewOpponentCounter();
				if (newOpponentCounter + 1 >= opponentSearchLimit)
				{
					result = true;
				}
			}
			return result;
		}
	}

	/// <summary>
	/// Live combat screen: markers follow turn steps, condition feedback is attached to every
	/// fighter, and the auto and speed buttons are shown. Selecting a skill moves the HUD to
	/// ApplyingSkillState.
	/// </summary>
	[Serializable]
	public class CombatState : FSM.FSMState
	{
		public FighterWorldMarker skillAreaMarker;

		public CombatToggle combatToggleForAutoButton;

		private NewCombatHud myOwner;

		/// <summary>
		/// The auto-button, skill-status and auto-mode subscriptions made here are not undone in
		/// Exit. Selecting a skill therefore turns auto mode off, and the toggle tracks auto mode
		/// even outside this state.
		/// </summary>
		public override void Init()
		{
			base.Init();
			myOwner = (owner as NewCombatHud);
			myOwner.ToggleAutoButton(_toggle: false);
			myOwner.autoButton.OnClickEvent += AutoButtonClicked;
			SkillCombatInfo.OnSkillStatusChanged += SkillCombatInfo_OnSkillStatusChanged;
			CombatManager.Instance.OnAutoModeModified += CombatManager_Instance_OnAutoModeModified;
		}

		public override void Enter(Hashtable _parameters)
		{
			myOwner.introState.ToggleCombatModeLogo(_toggle: false);
			SkillCombatInfo.OnSkillStatusChanged += HandleOnSkillStatusChanged;
			TurnsManager.OnTurnStepStarts += HandleOnTurnStepStarts;
			TurnsManager.OnTurnStepEnds += HandleOnTurnStepEnds;
			// Called directly because the current step may have started before the subscription,
			// so the current target's marker is reset on entry.
			HandleOnTurnStepStarts(CombatManager.Instance.TurnsManager.StepTarget);
			if (CombatManager.Instance.BaseMatch.canSurrender)
			{
				myOwner.surrenderButton.gameObject.SetActive(value: true);
			}
			else
			{
				myOwner.surrenderButton.gameObject.SetActive(value: false);
			}
			myOwner.surrenderButtonText.SetKey("_SURRENDER");
			AbstractFighter[] fighters = CombatManager.Instance.GetFighters();
			foreach (AbstractFighter abstractFighter in fighters)
			{
				// Each fighter present on entry gets a condition handler; Exit removes it from the
				// fighters present at that time.
				abstractFighter.OnConditionAdded += Fighter_OnConditionAdded;
			}
			UpdateAutoModeStatus(CombatManager.Instance.IsAutoModeEnabled());
			myOwner.ToggleAutoButton(_toggle: true);
			myOwner.ToggleSpeedButton(_toggle: true);
			myOwner.skillPointsParent.gameObject.SetActive(value: true);
		}

		public override void Exit(FSM.FSMState _nextState)
		{
			base.Exit(_nextState);
			SkillCombatInfo.OnSkillStatusChanged -= HandleOnSkillStatusChanged;
			TurnsManager.OnTurnStepStarts -= HandleOnTurnStepStarts;
			TurnsManager.OnTurnStepEnds -= HandleOnTurnStepEnds;
			AbstractFighter[] fighters = CombatManager.Instance.GetFighters();
			foreach (AbstractFighter abstractFighter in fighters)
			{
				abstractFighter.OnConditionAdded -= Fighter_OnConditionAdded;
			}
			myOwner.ToggleSpeedButton(_toggle: false);
			myOwner.ToggleAutoButton(_toggle: false);
		}

		private void HandleOnSkillStatusChanged(SkillCombatInfo _skillInfo, SkillScriptableObject _activeSkill, bool _selected)
		{
			if (_selected)
			{
				// The keys "skill" and "skillCombatInfo" must match the ones
				// ApplyingSkillState.Enter reads.
				Hashtable hashtable = new Hashtable();
				hashtable.Add("skill", _activeSkill);
				hashtable.Add("skillCombatInfo", _skillInfo);
				ChangeState(myOwner.applyingSkillState, hashtable);
			}
		}

		private void HandleOnTurnStepStarts(ITurnTarget _target)
		{
			if (_target == null)
			{
				return;
			}
			AbstractFighter abstractFighter = _target as AbstractFighter;
			FighterWorldMarker fighterMarker = myOwner.GetFighterMarker(abstractFighter);
			if (fighterMarker != null)
			{
				fighterMarker.DefaultMarker();
			}
		}

		/// <summary>
		/// When a step ends, the marker gets DefaultMarker(0.5f) unless the fighter has died, so a
		/// dead fighter's marker is left as it is.
		/// </summary>
		private void HandleOnTurnStepEnds(ITurnTarget _target)
		{
			if (_target != null)
			{
				AbstractFighter abstractFighter = _target as AbstractFighter;
				FighterWorldMarker fighterMarker = myOwner.GetFighterMarker(abstractFighter);
				if (fighterMarker != null && !abstractFighter.IsDead())
				{
					fighterMarker.DefaultMarker(0.5f);
				}
			}
		}

		/// <summary>
		/// Creates or reuses the feedback icon for the condition and keeps it in step with the
		/// condition: each update refreshes it with the new remaining time, and removal refreshes
		/// it with 0 and negative.
		/// </summary>
		private void Fighter_OnConditionAdded(ConditionController _condition, int _quantity)
		{
			SkillUiFeedback uiFeedback = myOwner.CreateDamageConditionUiFeedback(_condition, _condition.GetTime(), _positive: true);
			if (uiFeedback != null)
			{
				_condition.OnUpdated += delegate(ConditionController _condition1, bool _added)
				{
					uiFeedback.Refresh(_condition1.GetTime(), _added);
				};
				_condition.OnRemoved += delegate
				{
					uiFeedback.Refresh(0f, _positive: false);
				};
			}
		}

		/// <summary>
		/// Only flips auto mode; the toggle visuals follow through OnAutoModeModified and
		/// UpdateAutoModeStatus.
		/// </summary>
		private void AutoButtonClicked(GameObject _source)
		{
			CombatManager.Instance.SwitchAutoMode();
		}

		private void SkillCombatInfo_OnSkillStatusChanged(SkillCombatInfo _skillInfo, SkillScriptableObject _activeSkill, bool _selected)
		{
			if (_selected)
			{
				CombatManager.Instance.ToggleAutoMode(_toggle: false);
			}
		}

		private void CombatManager_Instance_OnAutoModeModified(bool _enabled)
		{
			UpdateAutoModeStatus(_enabled);
		}

		public void UpdateAutoModeStatus(bool _enabled)
		{
			if (_enabled)
			{
				combatToggleForAutoButton.ToggleOn();
			}
			else
			{
				combatToggleForAutoButton.ToggleOff();
			}
		}
	}

	/// <summary>
	/// Skill-targeting screen entered when a skill is selected. It highlights executer candidates
	/// until one is picked, then target candidates, and shows a finger marker at the pointer or at
	/// the selected target. Holding the pointer for timeTouchingUmbral seconds enters slow motion.
	/// It returns to CombatState when the player's skill is applied or cancelled, the skill is
	/// deselected, or the executer dies.
	/// </summary>
	[Serializable]
	public class ApplyingSkillState : FSM.FSMState
	{
		public FighterWorldMarker fingerMarker;

		public SkillLineController lineController;

		public float timeScaleWhenDrag = 0.1f;

		public AudioClip targetSelectedSound;

		public AudioClip slomotionEnterSound;

		public GameObject executerSelectedParticles;

		private SkillScriptableObject skill;

		private SkillCombatInfo skillCombatInfo;

		private SkillsManager skillsManager;

		/// <summary>
		/// Hold time in seconds before slow motion starts; at 60 frames per second that is about 30
		/// frames of holding.
		/// </summary>
		private float timeTouchingUmbral = 0.5f;

		private NewCombatHud myOwner;

		/// <summary>
		/// True once an executer is chosen; Update switches between executer highlighting and
		/// target display on this flag.
		/// </summary>
		private bool executerSelected;

		private float originalLineYScale;

		private int skillArea;

		/// <summary>
		/// Area of the skill at the executer's level, set in HandleOnExecuterSelected. Values above
		/// zero show an area ring instead of a plain marker.
		/// </summary>
		private float area;

		private float timeTouchingCounter;

		private bool slowMotion;

		public override void Init()
		{
			base.Init();
			myOwner = (owner as NewCombatHud);
			// Replaces the serialized references with scene instances, so the rest of this state
			// moves and toggles its own copies.
			fingerMarker = UnityEngine.Object.Instantiate(fingerMarker);
			fingerMarker.name = "Finger Marker";
			fingerMarker.Initialize(myOwner, FighterWorldMarker.ColorScheme.Neutral);
			lineController = UnityEngine.Object.Instantiate(lineController);
			fingerMarker.gameObject.SetActive(value: false);
		}

		public override void Enter(Hashtable _parameters)
		{
			// Both keys must be present; CombatState and this state's own
			// HandleOnSkillStatusChanged build the table with them.
			skill = (_parameters["skill"] as SkillScriptableObject);
			skillCombatInfo = (_parameters["skillCombatInfo"] as SkillCombatInfo);
			skillsManager = CombatManager.Instance.SkillsManager;
			// Self-targeted skills do not listen for executer selection; Update picks the executer
			// up from the skills manager instead.
			if (skill.skillTarget != SkillTarget.MYSELF)
			{
				skillsManager.OnExecuterSelected += HandleOnExecuterSelected;
			}
			myOwner.ToggleSpeedButton(_toggle: true);
			myOwner.ToggleAutoButton(_toggle: true);
			SkillCombatInfo.OnSkillStatusChanged += HandleOnSkillStatusChanged;
			skillsManager.OnSkillApplied += HandleOnSkillApplied;
			skillsManager.OnSkillCancelled += HandleOnSkillCancelled;
			skillsManager.OnSkillTargetChange += HandleOnSkillTargetChange;
			executerSelected = false;
			AbstractFighter.OnKilled += HandleOnKilled;
			if (skill.skillTarget == SkillTarget.FLOOR)
			{
				CombatManager.Instance.CombatCamera.GoToApplySkill();
			}
		}

		public override void Exit(FSM.FSMState _nextState)
		{
			base.Exit(_nextState);
			SkillCombatInfo.OnSkillStatusChanged -= HandleOnSkillStatusChanged;
			skillsManager.OnSkillApplied -= HandleOnSkillApplied;
			skillsManager.OnSkillCancelled -= HandleOnSkillCancelled;
			skillsManager.OnSkillTargetChange -= HandleOnSkillTargetChange;
			// Removing a handler that was never added leaves a C# event unchanged, which covers
			// the self-targeted case where Enter skipped the subscription.
			skillsManager.OnExecuterSelected -= HandleOnExecuterSelected;
			fingerMarker.gameObject.SetActive(value: false);
			myOwner.ToggleSpeedButton(_toggle: false);
			myOwner.ToggleAutoButton(_toggle: false);
			ResetMarkers();
			AbstractFighter.OnKilled -= HandleOnKilled;
			// Reset leaves slow motion if it was active and hides the drag line before the next
			// state begins.
			Reset();
			// The floor camera set in Enter is returned to combat only when going back to
			// CombatState or into another skill; other next states keep the camera as it is.
			if (skill.skillTarget == SkillTarget.FLOOR && (_nextState == myOwner.combatState || _nextState == myOwner.applyingSkillState))
			{
				CombatManager.Instance.CombatCamera.GoToCombat();
			}
		}

		/// <summary>
		/// Sets up the finger marker for the chosen executer. It uses the skill's area at the
		/// executer's level (level 0 when the fighter has no data) and the color scheme for the
		/// target kind. It shows an area ring, or a default marker at distance 0.5, or 1 for floor
		/// skills. A null fighter only clears the selection flag.
		/// </summary>
		private void HandleOnExecuterSelected(AbstractFighter _fighter)
		{
			if (_fighter != null)
			{
				fingerMarker.gameObject.SetActive(value: true);
				float distanceFromFighter = 0.5f;
				if (skill.skillTarget == SkillTarget.FLOOR)
				{
					distanceFromFighter = 1f;
				}
				executerSelected = true;
				int skillLevel = 0;
				if (_fighter.HasData())
				{
					skillLevel = _fighter.Data.GetSkillLevel(skill.ID());
				}
				area = skill.GetArea(skillLevel);
				FighterWorldMarker.ColorScheme colorScheme = GetColorScheme(skill.skillTarget);
				fingerMarker.Initialize(myOwner, colorScheme);
				if (area > 0f)
				{
					fingerMarker.SetArea(area, colorScheme);
				}
				else
				{
					fingerMarker.DefaultMarker(distanceFromFighter);
				}
				// Particles are emitted 0.1 units above the executer's position.
				ParticleSystemManager.Instance.Emit(executerSelectedParticles, _fighter.transform.position + Vector3.up * 0.1f);
			}
			else
			{
				executerSelected = false;
			}
		}

		/// <summary>
		/// Maps the skill's target kind to a marker scheme: ENEMY to Enemy, MYSELF or SOME_ALLY to
		/// Friend, FLOOR to Neutral, and any other kind to NoChange.
		/// </summary>
		private FighterWorldMarker.ColorScheme GetColorScheme(SkillTarget _skillTargetType)
		{
			FighterWorldMarker.ColorScheme result = FighterWorldMarker.ColorScheme.NoChange;
			if (skill.skillTarget == SkillTarget.ENEMY)
			{
				result = FighterWorldMarker.ColorScheme.Enemy;
			}
			else if (skill.skillTarget == SkillTarget.MYSELF || skill.skillTarget == SkillTarget.SOME_ALLY)
			{
				result = FighterWorldMarker.ColorScheme.Friend;
			}
			else if (skill.skillTarget == SkillTarget.FLOOR)
			{
				result = FighterWorldMarker.ColorScheme.Neutral;
			}
			return result;
		}

		/// <summary>
		/// Selecting any skill restarts targeting with that skill. Deselecting the skill being
		/// applied, matched by id, returns to combat, and deselecting another skill is ignored.
		/// </summary>
		private void HandleOnSkillStatusChanged(SkillCombatInfo _skillInfo, SkillScriptableObject _activeSkill, bool _selected)
		{
			if (_selected)
			{
				Hashtable hashtable = new Hashtable();
				hashtable.Add("skill", _activeSkill);
				hashtable.Add("skillCombatInfo", _skillInfo);
				ChangeState(myOwner.applyingSkillState, hashtable);
			}
			else if (_skillInfo.GetId() == skillCombatInfo.GetId())
			{
				ChangeState(myOwner.combatState);
			}
		}

		/// <summary>
		/// Only skills executed by player fighters end targeting; enemy skill events are ignored.
		/// </summary>
		private void HandleOnSkillApplied(SkillScriptableObject _skill, ActionController _action, bool _duplicated, bool _interrupted, bool _inmediate)
		{
			if (_action.Executer.IsPlayer)
			{
				ChangeState(myOwner.combatState);
			}
		}

		private void HandleOnSkillCancelled(SkillScriptableObject _skill, ActionController _action)
		{
			if (_action.Executer.IsPlayer)
			{
				ChangeState(myOwner.combatState);
			}
		}

		private void HandleOnKilled(AbstractFighter obj)
		{
			if (obj == skillsManager.SelectedExecuter)
			{
				ChangeState(myOwner.combatState);
			}
		}

		/// <summary>
		/// Plays the selection sound for a new target and returns the previous target's marker to
		/// its default look.
		/// </summary>
		private void HandleOnSkillTargetChange(AbstractFighter _new, AbstractFighter _old)
		{
			if (_new != null)
			{
				SoundManager.Instance.Play2DSound(targetSelectedSound);
			}
			if (_old != null)
			{
				ResetMarker(_old, myOwner.GetFighterMarker(_old));
			}
		}

		/// <summary>
		/// Runs every frame while targeting. Before an executer is chosen, living executer
		/// candidates are highlighted. Afterwards it resets markers of uninvolved fighters, updates
		/// the executer marker, places the finger marker and tracks how long the pointer is held.
		/// </summary>
		public override void Update()
		{
			base.Update();
			// Catches an executer chosen without the selection event, as with self-targeted
			// skills, so the flag and finger marker get set up on this frame.
			if (!executerSelected && skillsManager.SelectedExecuter != null)
			{
				HandleOnExecuterSelected(skillsManager.SelectedExecuter);
			}
			if (!executerSelected)
			{
				List<AbstractFighter> skillExecuterCandidates = skillsManager.SkillExecuterCandidates;
				foreach (AbstractFighter item in skillExecuterCandidates)
				{
					if (!item.IsDead())
					{
						FighterWorldMarker fighterMarker = myOwner.GetFighterMarker(item);
						if (fighterMarker != null)
						{
							fighterMarker.SelectedMarker();
						}
					}
				}
			}
			else
			{
				AbstractFighter[] fighters = CombatManager.Instance.GetFighters();
				foreach (AbstractFighter abstractFighter in fighters)
				{
					// A marker is reset only for living fighters that are not a target candidate,
					// the executer or the selected target, so the highlights on those three stay.
					if (!skillsManager.SkillTargetCandidates.Contains(abstractFighter) && abstractFighter != skillsManager.SelectedExecuter && abstractFighter != skillsManager.SelectedSkillTarget && !abstractFighter.IsDead())
					{
						ResetMarker(abstractFighter, myOwner.GetFighterMarker(abstractFighter));
					}
				}
				// SOME_ALLY skills leave the executer marker alone. For other skills, the executer
				// is treated as having targets when candidates exist or the skill targets the
				// floor.
				if (skill.skillTarget != SkillTarget.SOME_ALLY)
				{
					UpdateExecuterMarker(skillsManager.SkillTargetCandidates.Count > 0 || skill.skillTarget == SkillTarget.FLOOR);
				}
				if (skillsManager.SelectedSkillTarget == null)
				{
					List<AbstractFighter> skillTargetCandidates = skillsManager.SkillTargetCandidates;
					foreach (AbstractFighter candidate in skillTargetCandidates)
					{
						if (candidate.IsDead())
						{
							continue;
						}
						FighterWorldMarker fighterMarker2 = myOwner.GetFighterMarker(candidate);
						if (!(fighterMarker2 == null))
						{
							// With showAreaInExecuter, an executer that is also a target candidate
							// shows the skill area on its selectable marker.
							if (skill.showAreaInExecuter && candidate == skillsManager.SelectedExecuter)
							{
								fighterMarker2.CanBeSelectedMarker(area);
							}
							else
							{
								fighterMarker2.CanBeSelectedMarker();
							}
						}
					}
					// The pointer is raycast onto the floor. Non-floor skills check the hit point
					// with CheckSkillValidPosition without showing errors, while floor skills
					// treat an empty or null CanApplySkill error string as valid. The finger
					// marker turns negative when the point is invalid.
					RaycastHit skillHit = skillsManager.GetSkillHit(SkillTarget.FLOOR);
					bool isValid = false;
					if (skill.skillTarget != SkillTarget.FLOOR)
					{
						isValid = skillsManager.CheckSkillValidPosition(skill, skillHit.point, skillsManager.SelectedExecuter, _showErrors: false);
						if (isValid)
						{
							fingerMarker.DefaultMarker(0.5f);
						}
						else
						{
							fingerMarker.NegativeMarker();
						}
					}
					else
					{
						string error = skillsManager.CanApplySkill(skill, skillHit.point, null);
						isValid = string.IsNullOrEmpty(error);
						if (isValid)
						{
							fingerMarker.SelectedMarker();
						}
						else
						{
							fingerMarker.NegativeMarker();
						}
					}
					// Lifted 0.1 units above the hit point, the same offset used for the executer
					// particles.
					fingerMarker.UpdatePosition(skillHit.point + Vector3.up * 0.1f);
				}
				else
				{
					// A dead selected target ends this frame's work early, including the hold
					// timing below.
					if (skillsManager.SelectedSkillTarget.IsDead())
					{
						return;
					}
					fingerMarker.SelectedMarker();
					fingerMarker.UpdatePosition(skillsManager.SelectedSkillTarget.MyTransform.position);
				}
				// Holding button 0 adds frame time until the threshold triggers slow motion once.
				// Releasing it zeros the counter and, if slow motion was on, restores time and
				// hides the line.
				bool mouseButton = Input.GetMouseButton(0);
				if (mouseButton && !slowMotion)
				{
					timeTouchingCounter += Time.deltaTime;
					if (timeTouchingCounter >= timeTouchingUmbral)
					{
						Slowmotion();
					}
				}
				else if (!mouseButton)
				{
					timeTouchingCounter = 0f;
					if (slowMotion)
					{
						Reset();
					}
				}
			}
		}

		/// <summary>
		/// Starts the tactic view: draws the line from the executer's marker to the finger marker
		/// (except for self-targeted skills), switches the combat time controller to TACTIC_VIEW
		/// and plays the enter sound. It does nothing without a skill or a line controller.
		/// </summary>
		private void Slowmotion()
		{
			if (skill == null || lineController == null)
			{
				return;
			}
			slowMotion = true;
			if (skill.skillTarget != SkillTarget.MYSELF)
			{
				lineController.Enable(myOwner.GetFighterMarker(skillsManager.SelectedExecuter), fingerMarker, 0f);
			}
			CombatManager.Instance.CombatTimeController.ChangeToState(CombatTimeController.CombatTimeControllerStates.TACTIC_VIEW);
			SoundManager.Instance.Play2DSound(slomotionEnterSound);
		}

		/// <summary>
		/// Restores the combat time controller only if slow motion was entered, then hides the line
		/// in every case. It is called on pointer release and on Exit.
		/// </summary>
		private void Reset()
		{
			if (slowMotion)
			{
				CombatManager.Instance.CombatTimeController.Restore();
				slowMotion = false;
			}
			lineController.Disable();
		}

		public override void LateUpdate()
		{
			base.LateUpdate();
		}

		/// <summary>
		/// With an area, the executer marker shows the ring and takes the target scheme, or
		/// Disabled when nothing can be targeted. Without an area it shows the selected look in the
		/// Friend scheme. A dead executer or missing marker is left alone.
		/// </summary>
		private void UpdateExecuterMarker(bool _thereAreTargets)
		{
			AbstractFighter selectedExecuter = skillsManager.SelectedExecuter;
			if (selectedExecuter.IsDead())
			{
				return;
			}
			FighterWorldMarker fighterMarker = myOwner.GetFighterMarker(selectedExecuter);
			if (fighterMarker == null)
			{
				return;
			}
			FighterWorldMarker.ColorScheme colorScheme = FighterWorldMarker.ColorScheme.Friend;
			if (area > 0f)
			{
				colorScheme = ((!_thereAreTargets) ? FighterWorldMarker.ColorScheme.Disabled : GetColorScheme(skill.skillTarget));
				fighterMarker.SetArea(area, FighterWorldMarker.ColorScheme.NoChange);
			}
			else
			{
				fighterMarker.SelectedMarker();
			}
			fighterMarker.SetScheme(colorScheme);
		}

		private void ResetMarkers()
		{
			foreach (KeyValuePair<AbstractFighter, FighterWorldMarker> worldMarkers in myOwner.worldMarkersPool)
			{
				ResetMarker(worldMarkers.Key, worldMarkers.Value);
			}
		}

		/// <summary>
		/// Puts a living fighter's marker back to its side's colors, Friend for player fighters and
		/// Enemy otherwise, with the default look. A missing marker or dead fighter is skipped.
		/// </summary>
		private void ResetMarker(AbstractFighter _fighter, FighterWorldMarker _marker)
		{
			if (!(_marker == null) && !_fighter.IsDead())
			{
				FighterWorldMarker.ColorScheme colorScheme = _fighter.IsPlayer ? FighterWorldMarker.ColorScheme.Friend : FighterWorldMarker.ColorScheme.Enemy;
				_marker.SetScheme(colorScheme);
				_marker.DefaultMarker(0.5f);
			}
		}
	}

	/// <summary>
	/// End-of-match screen: hides the HUD and fighter feedback at once, then opens the end game
	/// window after the delay passed by HandleOnGameFinishes.
	/// </summary>
	[Serializable]
	public class GameOverState : FSM.FSMState
	{
		private NewCombatHud myOwner;

		public override void Init()
		{
			base.Init();
			myOwner = (owner as NewCombatHud);
		}

		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			MatchResult matchResult = _parameters["MatchResult"] as MatchResult;
			// The unboxing cast needs the "Delay" entry to hold a boxed float, which
			// HandleOnGameFinishes supplies from its float time argument.
			float delay = (float)_parameters["Delay"];
			myOwner.DisableAll();
			myOwner.GetComponent<Canvas>().pixelPerfect = true;
			// The coroutine runs on the owner MonoBehaviour, and the window opens only after the
			// delay elapses.
			myOwner.StartCoroutine(DelayedEnter(matchResult, delay));
			foreach (AbstractFighter item in CombatManager.Instance.GetFighters())
			{
				myOwner.RemoveUiSkillsFeedbackGroup(item);
			}
			myOwner.ToggleAutoButton(_toggle: false);
			myOwner.ToggleSpeedButton(_toggle: false);
		}

		private IEnumerator DelayedEnter(MatchResult _matchResult, float _delay)
		{
			yield return new WaitForSeconds(_delay);
			myOwner.endGameWindow.Open(_matchResult, CombatManager.Instance.IsReplayAvailable);
		}
	}

	/// <summary>
	/// Intro screen: hides names, markers and life bars, including those of fighters added during
	/// the intro. It shows the combat mode logo animated at once or, when a match intro exists,
	/// without animation once that intro ends.
	/// </summary>
	[Serializable]
	public class IntroState : FSM.FSMState
	{
		public RectTransform combatModeLogoParent;

		public RectTransform combatModeLogoFinalPosition;

		public CombatModeInfo comabtModeInfo;

		private NewCombatHud myOwner;

		public override void Init()
		{
			base.Init();
			myOwner = (owner as NewCombatHud);
			combatModeLogoParent.gameObject.SetActive(value: false);
		}

		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			myOwner.ToggleNames(_toggle: false, _player: true, _enemy: true);
			foreach (KeyValuePair<AbstractFighter, FighterWorldMarker> worldMarkers in myOwner.worldMarkersPool)
			{
				worldMarkers.Value.ToggleOff();
				worldMarkers.Value.ToggleLifeBar(_toggle: false);
			}
			CombatManager.Instance.OnFighterAdded += HandleOnFighterAdded;
			if (CombatManager.Instance.MatchIntro != null)
			{
				// With a match intro, the logo waits for its OnIntroEnds event; the handler
				// unsubscribes itself, so it runs once.
				CombatManager.Instance.MatchIntro.OnIntroEnds += HandleOnIntroEnds;
			}
			else
			{
				CombatModeIntro(_withAnimation: true);
			}
		}

		public override void Exit(FSM.FSMState _nextState)
		{
			base.Exit(_nextState);
			CombatManager.Instance.OnFighterAdded -= HandleOnFighterAdded;
		}

		private void HandleOnFighterAdded(AbstractFighter _fighter, bool _isPlayer)
		{
			// Indexes the name pool directly, so the label must already exist. The owner's
			// HandleOnFighterAdded is subscribed in OnEnable, before this handler, so on round 0
			// it creates the label before this handler runs.
			myOwner.fighterNameInfoPool[_fighter].gameObject.SetActive(value: false);
			FighterWorldMarker fighterMarker = myOwner.GetFighterMarker(_fighter);
			fighterMarker.ToggleOff();
			fighterMarker.ToggleLifeBar(_toggle: false);
		}

		private void HandleOnIntroEnds()
		{
			CombatManager.Instance.MatchIntro.OnIntroEnds -= HandleOnIntroEnds;
			CombatModeIntro(_withAnimation: false);
		}

		/// <summary>
		/// Shows and initializes the logo only when the mode info allows it for this snapshot. When
		/// animated, the logo plays its out animation after the enter time; after the out time it
		/// moves to the final spot at half scale and plays its in animation. For example, enter 1 s
		/// and out 0.5 s place it at 1.5 s; without animation it goes straight there.
		/// </summary>
		private void CombatModeIntro(bool _withAnimation)
		{
			MatchSnapshot matchSnapshot = CombatManager.Instance.MatchSnapshot;
			if (comabtModeInfo.CanBeToggled(matchSnapshot))
			{
				ToggleCombatModeLogo(_toggle: true);
				comabtModeInfo.Initialize(matchSnapshot, _withAnimation, CombatManager.Instance.ChainedMatch, CombatManager.Instance.MatchSnapshot.stageIndex);
				if (_withAnimation)
				{
					float enterAnimationTime = comabtModeInfo.GetEnterAnimationTime();
					float outAnimationTime = comabtModeInfo.GetOutAnimationTime();
					typeCombatTitleSequence = DOTween.Sequence();
					typeCombatTitleSequence.AppendInterval(enterAnimationTime).AppendCallback(delegate
					{
						comabtModeInfo.OutAnimation();
					})
						.AppendInterval(outAnimationTime)
						.AppendCallback(delegate
						{
							PlaceLogoInFinalPosition();
							comabtModeInfo.InAnimation();
						});
				}
				else
				{
					PlaceLogoInFinalPosition();
				}
			}
			else
			{
				ToggleCombatModeLogo(_toggle: false);
			}
		}

		private void PlaceLogoInFinalPosition()
		{
			combatModeLogoParent.transform.position = combatModeLogoFinalPosition.position;
			combatModeLogoParent.transform.localScale = Vector3.one * 0.5f;
		}

		public void ToggleCombatModeLogo(bool _toggle)
		{
			combatModeLogoParent.gameObject.SetActive(_toggle);
		}

		/// <summary>
		/// Holds the logo tween sequence built by CombatModeIntro.
		/// </summary>
		private DG.Tweening.Sequence typeCombatTitleSequence;
	}

	/// <summary>
	/// Pre-replay screen showing both sides' profiles, a cup on the winner, a start button, and the
	/// surrender button relabeled GO_BACK.
	/// </summary>
	[Serializable]
	public class ReplayIdleState : FSM.FSMState
	{
		public RebornButton startReplay;

		public GameObject replayPanel;

		public GameObject playerWinnerCup;

		public GameObject enemyWinnerCup;

		public GameObject enemyClanInfo;

		public DivisionLogo enemyDivisionIcon;

		public DivisionLogo playerDivisionIcon;

		public UIClanBanner enemyUiClanBanner;

		public Text enemyNameLabel;

		public Text playerNameLabel;

		public Text eventName;

		public Text enemyCityLevel;

		public Text playerCityLevel;

		public Text enemyFame;

		public Text playerFame;

		public Text enemyClanName;

		private MatchSnapshot matchSnapshot;

		private MatchResult matchResult;

		private NewCombatHud myOwner;

		public override void Init()
		{
			base.Init();
			replayPanel.gameObject.SetActive(value: false);
			myOwner = (owner as NewCombatHud);
		}

		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			startReplay.OnClickEvent += StartReplay_OnClickEvent;
			replayPanel.gameObject.SetActive(value: true);
			matchResult = CombatManager.Instance.ReplayMatchResult;
			matchSnapshot = CombatManager.Instance.ReplayMatchResult.matchSnapshot;
			eventName.text = RebornLocalization.Get(matchSnapshot.missionNameKey);
			eventName.ArabicFix();
			ConfigurePlayerAndEnemyInfo();
			startReplay.gameObject.SetActive(value: true);
			myOwner.surrenderButton.gameObject.SetActive(value: true);
			myOwner.surrenderButtonText.SetKey("GO_BACK");
			myOwner.ToggleNames(_toggle: true, _player: true, _enemy: true);
		}

		public override void Exit(FSM.FSMState _nextState)
		{
			base.Exit(_nextState);
			startReplay.OnClickEvent -= StartReplay_OnClickEvent;
			replayPanel.gameObject.SetActive(value: false);
			startReplay.gameObject.SetActive(value: false);
			myOwner.surrenderButton.gameObject.SetActive(value: false);
		}

		/// <summary>
		/// The start button hides itself before the replay starts through the owner.
		/// </summary>
		private void StartReplay_OnClickEvent(GameObject _source)
		{
			startReplay.gameObject.SetActive(value: false);
			myOwner.StartCombatReplay();
		}

		/// <summary>
		/// When the local user is the snapshot's enemy, the two sides are swapped, so the player
		/// labels always show the local user. Each cup is shown by comparing that side's id with
		/// the recorded winner's id.
		/// </summary>
		public void ConfigurePlayerAndEnemyInfo()
		{
			MatchSnapshot.MatchPlayerInfo ownInfo;
			MatchSnapshot.MatchPlayerInfo opponentInfo = null;
			if (matchSnapshot.enemyInfo.ItsMe(GameFSM.userSaveGame.GetUserInfo()))
			{
				ownInfo = matchSnapshot.enemyInfo;
				opponentInfo = matchSnapshot.playerInfo;
			}
			else
			{
				ownInfo = matchSnapshot.playerInfo;
				opponentInfo = matchSnapshot.enemyInfo;
			}
			enemyNameLabel.text = opponentInfo.name;
			enemyNameLabel.ArabicFix();
			enemyFame.text = opponentInfo.fame.ToString();
			enemyCityLevel.text = (opponentInfo.cityLevel + 1).ToString();
			enemyDivisionIcon.Initialize(myOwner.leagueEvent, opponentInfo.division);
			if (opponentInfo.HasClan())
			{
				enemyClanInfo.gameObject.SetActive(value: true);
				enemyClanName.text = opponentInfo.clanName;
				enemyClanName.ArabicFix();
				enemyUiClanBanner.RefreshContent(opponentInfo.clanBanner, Clan.CalculateLevel(opponentInfo.clanXP));
			}
			else
			{
				enemyClanInfo.gameObject.SetActive(value: false);
			}
			if (opponentInfo.id == matchResult.winner.id)
			{
				enemyWinnerCup.gameObject.SetActive(value: true);
			}
			else
			{
				enemyWinnerCup.gameObject.SetActive(value: false);
			}
			playerNameLabel.text = ownInfo.name;
			playerNameLabel.ArabicFix();
			playerFame.text = ownInfo.fame.ToString();
			playerCityLevel.text = (ownInfo.cityLevel + 1).ToString();
			playerDivisionIcon.Initialize(myOwner.leagueEvent, ownInfo.division);
			if (ownInfo.id == matchResult.winner.id)
			{
				playerWinnerCup.gameObject.SetActive(value: true);
			}
			else
			{
				playerWinnerCup.gameObject.SetActive(value: false);
			}
		}
	}

	/// <summary>
	/// Replay playback screen with the same turn and condition feedback as CombatState. The speed
	/// button is available, auto is hidden and the surrender button is shown.
	/// </summary>
	[Serializable]
	public class ReplayState : FSM.FSMState
	{
		public GameObject replayPanel;

		private NewCombatHud myOwner;

		public override void Init()
		{
			base.Init();
			myOwner = (owner as NewCombatHud);
		}

		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			myOwner.ToggleSpeedButton(_toggle: true);
			myOwner.ToggleAutoButton(_toggle: false);
			replayPanel.gameObject.SetActive(value: true);
			myOwner.surrenderButton.gameObject.SetActive(value: true);
			TurnsManager.OnTurnStepStarts += HandleOnTurnStepStarts;
			TurnsManager.OnTurnStepEnds += HandleOnTurnStepEnds;
			HandleOnTurnStepStarts(CombatManager.Instance.TurnsManager.StepTarget);
			AbstractFighter[] fighters = CombatManager.Instance.GetFighters();
			foreach (AbstractFighter abstractFighter in fighters)
			{
				abstractFighter.OnConditionAdded += Fighter_OnConditionAdded;
			}
		}

		private void HandleOnTurnStepStarts(ITurnTarget _target)
		{
			if (_target == null)
			{
				return;
			}
			AbstractFighter abstractFighter = _target as AbstractFighter;
			FighterWorldMarker fighterMarker = myOwner.GetFighterMarker(abstractFighter);
			if (fighterMarker != null)
			{
				fighterMarker.DefaultMarker();
			}
		}

		private void HandleOnTurnStepEnds(ITurnTarget _target)
		{
			if (_target != null)
			{
				AbstractFighter abstractFighter = _target as AbstractFighter;
				FighterWorldMarker fighterMarker = myOwner.GetFighterMarker(abstractFighter);
				if (fighterMarker != null && !abstractFighter.IsDead())
				{
					fighterMarker.DefaultMarker(0.5f);
				}
			}
		}

		private void Fighter_OnConditionAdded(ConditionController _condition, int _quantity)
		{
			SkillUiFeedback uiFeedback = myOwner.CreateDamageConditionUiFeedback(_condition, _condition.GetTime(), _positive: true);
			if (uiFeedback != null)
			{
				_condition.OnUpdated += delegate(ConditionController _condition1, bool _added)
				{
					uiFeedback.Refresh(_condition1.GetTime(), _added);
				};
				_condition.OnRemoved += delegate
				{
					uiFeedback.Refresh(0f, _positive: false);
				};
			}
		}

		public override void Exit(FSM.FSMState _nextState)
		{
			base.Exit(_nextState);
			myOwner.ToggleSpeedButton(_toggle: false);
			myOwner.ToggleAutoButton(_toggle: false);
			replayPanel.gameObject.SetActive(value: false);
			TurnsManager.OnTurnStepStarts -= HandleOnTurnStepStarts;
			TurnsManager.OnTurnStepEnds -= HandleOnTurnStepEnds;
			AbstractFighter[] fighters = CombatManager.Instance.GetFighters();
			foreach (AbstractFighter abstractFighter in fighters)
			{
				abstractFighter.OnConditionAdded -= Fighter_OnConditionAdded;
			}
		}
	}

	/// <summary>
	/// Between-round screen: unless the combat manager's next-round state reports game over, it
	/// plays the next-round animation and shows skill points. It then shows the combat mode logo
	/// again with animation and sets the speed toggle off.
	/// </summary>
	[Serializable]
	public class NextRoundState : FSM.FSMState
	{
		public NextRoundAnimatedUI nextRoundAnimatedUI;

		private NewCombatHud myOwner;

		public override void Init()
		{
			base.Init();
			myOwner = (owner as NewCombatHud);
			nextRoundAnimatedUI.Toggle(_toggle: false);
		}

		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			int roundIndex = CombatManager.Instance.RoundIndex;
			bool gameOver = CombatManager.Instance.nextRoundState.GameOver;
			if (!gameOver)
			{
				nextRoundAnimatedUI.NextRoundAnimation(roundIndex);
				myOwner.skillPointsParent.gameObject.SetActive(value: true);
			}
			myOwner.introState.ToggleCombatModeLogo(_toggle: true);
			myOwner.introState.comabtModeInfo.Initialize(CombatManager.Instance.MatchSnapshot, _withAnimation: true, CombatManager.Instance.ChainedMatch, CombatManager.Instance.MatchSnapshot.stageIndex);
			myOwner.speedButtonToggle.ToggleOff();
		}

		public override void Exit(FSM.FSMState _nextState)
		{
			base.Exit(_nextState);
			myOwner.skillPointsParent.gameObject.SetActive(value: false);
		}
	}

	[Serializable]
	public class SelectPowerUpState : FSM.FSMState
	{
		private NewCombatHud myOwner;

		public override void Init()
		{
			base.Init();
			myOwner = (owner as NewCombatHud);
		}

		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			myOwner.skillPointsParent.gameObject.SetActive(value: true);
			// The subscription lasts only for this visit; Exit removes it along with the skill
			// point display.
			myOwner.selectPowerUpWindow.OnCombatButtonClicked += MyOwner_selectPowerUpWindow_OnCombatButtonClicked;
			CombatPowerUpManager component = CombatManager.Instance.GetComponent<CombatPowerUpManager>();
			myOwner.selectPowerUpWindow.Open(component, CombatManager.Instance.RoundIndex);
		}

		public override void Exit(FSM.FSMState _nextState)
		{
			base.Exit(_nextState);
			myOwner.skillPointsParent.gameObject.SetActive(value: false);
			myOwner.selectPowerUpWindow.OnCombatButtonClicked -= MyOwner_selectPowerUpWindow_OnCombatButtonClicked;
		}

		private void MyOwner_selectPowerUpWindow_OnCombatButtonClicked()
		{
			myOwner.selectPowerUpWindow.Close();
			myOwner.StartCombat();
		}
	}

	/// <summary>
	/// Blank state with no UI of its own, entered on combat exit and while AR mode is on.
	/// </summary>
	[Serializable]
	public class EmptyState : FSM.FSMState
	{
		public override void Init()
		{
			base.Init();
		}
	}

	public bool showPassiveSkillNegativeFeedback = true;

	[Header("Combat UI Prefabs")]
	public EndGameWindow endGameWindow;

	public CombatChestRewardsWindow chestRewardsWindow;

	public MultiChestsRewardsWindow multiChestsRewardsWindow;

	public FighterWorldMarker fighterWorldMarkerPrefab;

	public FighterNameInfo fighterNameInfoPrefab;

	public ActionWorldIcon actionWorldIconPrefab;

	public FENLAREXBuyHardWindow buyHardWindow;

	public ErrorInfoWindow errorInfoWindow;

	public SelectPowerUpWindow selectPowerUpWindow;

	[Header("UI References")]
	public FighterSkillsInfo fighterReferenceSkillsInfo;

	public RebornButton speedButton;

	public RebornButton autoButton;

	public CombatToggle speedButtonToggle;

	public RebornButton surrenderButton;

	public CustomLocalization surrenderButtonText;

	public Text skillPointsText;

	public GameObject skillPointsParent;

	public GameObject combatPanel;

	public GameObject fightersInfoPanel;

	public CombatStartAnimation startAnimation;

	public BossPresentation bossPresentation;

	public Color skillPointsAddedColor = Color.green;

	public Color skillPointsRemovedColor = Color.red;

	public Color bonusColor;

	public AudioClip skillPointsAdded;

	public SkillsUiFeedbackGroup skillsUIFeedbackGroupPrefab;

	public SkillLineController skillLineControllerPrefab;

	/// <summary>
	/// Y offset given to skill feedback groups during combat, replacing the prefab's Y. It is
	/// applied to new groups created with _combatOffset and to all existing groups when combat
	/// starts.
	/// </summary>
	private static readonly float SKILLS_UI_FEEDBACK_GROUP_Y_OFFSET_COMBAT = 1.25f;

	public FighterTooltip fighterTooltip;

	public LeagueEvent leagueEvent;

	public TacticTextController tacticViewText;

	public IntroState introState;

	public ExploringState exploringState;

	public PlaceFightersState placeFightersState;

	public MultiplayerEventConfigState multiplayerEventConfigState;

	public MultiplayerState multiplayerState;

	public CombatState combatState;

	public ApplyingSkillState applyingSkillState;

	public GameOverState gameOverState;

	public ReplayIdleState replayIdleState;

	public ReplayState replayState;

	public NextRoundState nextRoundState;

	public SelectPowerUpState selectpowerUpState;

	public EmptyState emptyState;

	public FSM Fsm;

	/// <summary>
	/// Per-fighter world markers. Entries are created when a fighter is added or combat starts, and
	/// removed when the fighter is removed or killed.
	/// </summary>
	private Dictionary<AbstractFighter, FighterWorldMarker> worldMarkersPool = new Dictionary<AbstractFighter, FighterWorldMarker>();

	/// <summary>
	/// Per-fighter name labels, created only for fighters added on round 0.
	/// </summary>
	private Dictionary<AbstractFighter, FighterNameInfo> fighterNameInfoPool = new Dictionary<AbstractFighter, FighterNameInfo>();

	/// <summary>
	/// Per-fighter holders of skill and condition feedback icons. They are created on first need
	/// and deactivated and dropped on removal, death or game over.
	/// </summary>
	private Dictionary<AbstractFighter, SkillsUiFeedbackGroup> skillsUiFeedbackGroups = new Dictionary<AbstractFighter, SkillsUiFeedbackGroup>();

	/// <summary>
	/// Skill panels of the current combat, rebuilt each time combat starts and hidden when the last
	/// death is reached.
	/// </summary>
	private List<FighterSkillsInfo> fighterSkillInfoCopies = new List<FighterSkillsInfo>();

	private void Awake()
	{
		// The windows are instantiated as children of the HUD here, so every later use refers to
		// these instances rather than the prefabs.
		endGameWindow = InstantiateUIPrefab(endGameWindow);
		chestRewardsWindow = InstantiateUIPrefab(chestRewardsWindow);
		multiChestsRewardsWindow = InstantiateUIPrefab(multiChestsRewardsWindow);
		bossPresentation = InstantiateUIPrefab(bossPresentation);
		buyHardWindow = InstantiateUIPrefab(buyHardWindow);
		errorInfoWindow = InstantiateUIPrefab(errorInfoWindow);
		selectPowerUpWindow = InstantiateUIPrefab(selectPowerUpWindow);
		// Registers the thirteen state fields with a new FSM owned by this HUD; the states reach
		// the HUD through their owner.
		Fsm = FSM.CreateFSM(this);
		Fsm.AddFSMState(exploringState, placeFightersState, multiplayerEventConfigState, multiplayerState, combatState, applyingSkillState, gameOverState, introState, replayIdleState, replayState, nextRoundState, selectpowerUpState, emptyState);
		GameFSM.SceneInitialized += Initialize;
		speedButton.gameObject.SetActive(value: false);
		tacticViewText.gameObject.SetActive(value: false);
	}

	private T InstantiateUIPrefab<T>(T _originalPrefab) where T : MonoBehaviour
	{
		T instance = UnityEngine.Object.Instantiate(_originalPrefab);
		instance.transform.SetParent(base.transform, worldPositionStays: false);
		return instance;
	}

	public void OnEnable()
	{
		ToggleCombatPanel(_toggle: false);
		fightersInfoPanel.gameObject.SetActive(value: false);
		surrenderButton.gameObject.SetActive(value: false);
		placeFightersState.recordCombatButton.gameObject.SetActive(value: false);
		placeFightersState.arButton.gameObject.SetActive(value: false);
		// Combat manager events are wired while the HUD is enabled. OnDisable unwires them, after
		// checking that the manager still exists.
		CombatManager.Instance.OnFighterAdded += HandleOnFighterAdded;
		CombatManager.Instance.OnFighterRemoved += HandleOnFighterRemoved;
		CombatManager.Instance.OnShowingResults += HandleOnGameFinishes;
		CombatManager.Instance.OnShowingChest += HandleOnShowingChest;
		CombatManager.Instance.OnShowingMultiChests += HandleOnShowingMultiChests;
		CombatManager.Instance.Fsm.OnStateChange += ListenCombatStateChanges;
		CombatManager.Instance.SkillsManager.OnSkillApplied += HandleOnSkillApplied;
		CombatManager.Instance.SkillsManager.OnPassiveSkillApplied += HandleOnPassiveSkillApplied;
		CombatManager.Instance.skillPointsManagerPlayer.OnPointsModified += HandleOnPointsModified;
		CombatManager.Instance.OnExit += HandleOnCombatExit;
		speedButton.OnClickEvent += SpeedButtonClicked;
		surrenderButton.OnClickEvent += SurrenderButtonCliked;
	}

	public void OnDisable()
	{
		GameFSM.SceneInitialized -= Initialize;
		if (CombatManager.Instance != null)
		{
			CombatManager.Instance.OnFighterAdded -= HandleOnFighterAdded;
			CombatManager.Instance.OnFighterRemoved -= HandleOnFighterRemoved;
			CombatManager.Instance.OnShowingResults -= HandleOnGameFinishes;
			CombatManager.Instance.OnShowingChest -= HandleOnShowingChest;
			CombatManager.Instance.OnShowingMultiChests -= HandleOnShowingMultiChests;
			CombatManager.Instance.skillPointsManagerPlayer.OnPointsModified -= HandleOnPointsModified;
			CombatManager.Instance.Fsm.OnStateChange -= ListenCombatStateChanges;
			CombatManager.Instance.SkillsManager.OnSkillApplied -= HandleOnSkillApplied;
			CombatManager.Instance.SkillsManager.OnPassiveSkillApplied -= HandleOnPassiveSkillApplied;
			CombatManager.Instance.OnExit -= HandleOnCombatExit;
		}
		speedButton.OnClickEvent -= SpeedButtonClicked;
		surrenderButton.OnClickEvent -= SurrenderButtonCliked;
	}

	private void Initialize(UserInfo _user)
	{
		GameFSM.SceneInitialized -= Initialize;
	}

	/// <summary>
	/// Mirrors the combat manager's state machine onto the HUD. Intro, next round and power-up
	/// selection map one to one; idle picks a placement screen; combat picks live or replay display
	/// after building fighter UI. The last death tears down fighter UI without changing the HUD
	/// state, and other combat states are ignored.
	/// </summary>
	private void ListenCombatStateChanges(FSM.FSMState _oldState, FSM.FSMState _newState)
	{
		if (_newState == CombatManager.Instance.introState)
		{
			Fsm.ChangeState(introState);
			return;
		}
		if (_newState == CombatManager.Instance.nextRoundState)
		{
			Fsm.ChangeState(nextRoundState);
			return;
		}
		if (_newState == CombatManager.Instance.selectPowerUpState)
		{
			Fsm.ChangeState(selectpowerUpState);
			return;
		}
		// Idle is ignored while already placing fighters (in any placement state), so a repeated idle
		// notification does not re-enter the placement state and rebuild it. Among the idle
		// destinations, explore mode takes priority, then replay, then the match type.
		if (!(Fsm.GetCurrentState() is BasePlaceFightersState) && _newState == CombatManager.Instance.idleState)
		{
			if (CombatManager.Instance.ExploreMode)
			{
				Fsm.ChangeState(exploringState);
			}
			else if (CombatManager.Instance.IsReplayAvailable)
			{
				Fsm.ChangeState(replayIdleState);
			}
			else if (CombatManager.Instance.MatchSnapshot.type == MatchTypes.MULTIPLAYER_EVENT_CONFIG)
			{
				Fsm.ChangeState(multiplayerEventConfigState);
			}
			else if (CombatManager.Instance.MatchSnapshot.type == MatchTypes.MULTIPLAYER)
			{
				Fsm.ChangeState(multiplayerState);
			}
			else
			{
				Fsm.ChangeState(placeFightersState);
			}
			return;
		}
		if (_newState == CombatManager.Instance.combatState)
		{
			// Replays skip the skill panels and combat panel, while live combat builds both.
			if (CombatManager.Instance.IsReplayAvailable)
			{
				SetupFightersUIWhenCombatStartsForReplay();
				Fsm.ChangeState(replayState);
			}
			else
			{
				SetupFightersUIWhenCombatStarts();
				Fsm.ChangeState(combatState);
			}
		}
		else if (_newState == CombatManager.Instance.lastDeathState)
		{
			// Unhooks kill handlers and hides skill panels, then hides the HUD with its auto and
			// speed buttons while the HUD stays in its current state.
			SetupFightersUIWhenCombatEnds();
			DisableAll();
			ToggleAutoButton(_toggle: false);
			ToggleSpeedButton(_toggle: false);
		}
	}

	public void OpenErrorWindow(string _localizedTitle, string _localizedBody, Action _whenClosed)
	{
		errorInfoWindow.Open(_localizedTitle, _localizedBody, _whenClosed);
	}

	private void ToCombatClickHandler(GameObject _source)
	{
		StartCombat();
	}

	/// <summary>
	/// Nothing happens unless the combat manager allows starting. The HUD is hidden first. The
	/// start animation plays only on the first round, not on a retry and not when skipIntro is set,
	/// and the manager starts, in AR mode if requested, when the animation finishes. Otherwise only
	/// the battle start sound plays and the manager starts right away.
	/// </summary>
	public void StartCombat(bool _arMode = false)
	{
		if (!CombatManager.Instance.CanStartCombat())
		{
			return;
		}
		DisableAll();
		if (!CombatManager.Instance.skipIntro && CombatManager.Instance.RoundIndex == 0 && !CombatManager.Instance.IsRoundRetry)
		{
			startAnimation.DoAnimation(delegate
			{
				if (!_arMode)
				{
					CombatManager.Instance.StartCombat();
				}
				else
				{
					CombatManager.Instance.StartCombatInARMode();
				}
			});
		}
		else
		{
			SoundManager.Instance.Play2DSound(startAnimation.battleStart);
			if (!_arMode)
			{
				CombatManager.Instance.StartCombat();
			}
			else
			{
				CombatManager.Instance.StartCombatInARMode();
			}
		}
	}

	/// <summary>
	/// Same flow as StartCombat for replays, gated only by skipIntro.
	/// </summary>
	private void StartCombatReplay()
	{
		DisableAll();
		if (!CombatManager.Instance.skipIntro)
		{
			startAnimation.DoAnimation(delegate
			{
				CombatManager.Instance.StartReplay();
			});
		}
		else
		{
			CombatManager.Instance.StartReplay();
		}
	}

	/// <summary>
	/// On round 0 each new fighter gets a name label; from round 1 on, the value passed as
	/// _toggleLife shows the new marker's life bar at once. Enemy fighters also get a click handler
	/// that shows the tooltip during idle or placement. It is anchored to the name label when one
	/// exists, otherwise to the marker's life bar.
	/// </summary>
	private void HandleOnFighterAdded(AbstractFighter _fighter, bool _isPlayer)
	{
		bool skipAnimation = false;
		if (CombatManager.Instance.RoundIndex == 0)
		{
			CreateFighterNameInfoCopy(_fighter);
		}
		else
		{
			skipAnimation = true;
		}
		CreateOrInitializeMarker(_fighter, _create: true, skipAnimation);
		if (!_fighter.IsPlayer)
		{
			_fighter.OnClickedUp += delegate(AbstractFighter _who)
			{
				if (CombatManager.Instance.Fsm.GetCurrentState() == CombatManager.Instance.idleState || CombatManager.Instance.Fsm.GetCurrentState() == CombatManager.Instance.placeFighterState)
				{
					RectTransform target = null;
					if (fighterNameInfoPool.ContainsKey(_who))
					{
						target = fighterNameInfoPool[_who].GetComponent<RectTransform>();
					}
					else
					{
						FighterWorldMarker fighterMarker = GetFighterMarker(_who);
						if (fighterMarker != null)
						{
							target = fighterMarker.lifeBar.GetComponent<RectTransform>();
						}
					}
					ToolTipManager.Instance.ShowToolTip(fighterTooltip, target, Vector2.zero, ToolTipManager.TOOLTIP_POSITION.MiddleLeft);
				}
			};
		}
	}

	/// <summary>
	/// Destroys the name label and marker and deactivates the feedback group of a removed fighter;
	/// each step is skipped if the fighter has no entry.
	/// </summary>
	private void HandleOnFighterRemoved(AbstractFighter _fighter, bool _isPlayer)
	{
		if (fighterNameInfoPool.ContainsKey(_fighter))
		{
			UnityEngine.Object.Destroy(fighterNameInfoPool[_fighter].gameObject);
			fighterNameInfoPool.Remove(_fighter);
		}
		RemoveMarker(_fighter);
		RemoveUiSkillsFeedbackGroup(_fighter);
	}

	/// <summary>
	/// Passes the result and delay under the "MatchResult" and "Delay" keys that
	/// GameOverState.Enter reads.
	/// </summary>
	private void HandleOnGameFinishes(MatchResult _matchResult, float _time)
	{
		Fsm.ChangeState(gameOverState, new Hashtable
		{
			{
				"MatchResult",
				_matchResult
			},
			{
				"Delay",
				_time
			}
		});
	}

	/// <summary>
	/// The rewards window waits first for the chest to be opened and then for the delay.
	/// </summary>
	private void HandleOnShowingChest(MatchResult _matchResult, ChestController _chest, float _time)
	{
		_chest.OnChestOpened += delegate(ChestController _chest1)
		{
			StartCoroutine(HandleOnShowingChestCoroutine(_matchResult, _chest, _time));
		};
	}

	private IEnumerator HandleOnShowingChestCoroutine(MatchResult _matchResult, ChestController _chest, float _delay)
	{
		yield return new WaitForSeconds(_delay);
		chestRewardsWindow.Open(_matchResult);
	}

	private void HandleOnShowingMultiChests(MatchResult _matchResult, MultiChestsController _multiChests, float _time)
	{
		StartCoroutine(HandleOnShowingMultiChestsCoroutine(_matchResult, _multiChests, _time));
	}

	private IEnumerator HandleOnShowingMultiChestsCoroutine(MatchResult _matchResult, MultiChestsController _multiChestController, float _delay)
	{
		yield return new WaitForSeconds(_delay);
		multiChestsRewardsWindow.Open(_matchResult, _multiChestController);
	}

	/// <summary>
	/// Chooses how to leave from the combat manager's state. In combat it exits a replay or
	/// surrenders. In idle or placement it surrenders on later rounds or retries, exits a replay,
	/// or otherwise leaves before battle to the last scene with the match's returnMoney. In any
	/// other state it exits as a surrender during battle without returning to the last scene.
	/// </summary>
	private void SurrenderButtonCliked(GameObject _source)
	{
		FSM.FSMState currentState = CombatManager.Instance.Fsm.GetCurrentState();
		if (currentState == CombatManager.Instance.combatState)
		{
			if (CombatManager.Instance.IsReplayAvailable)
			{
				CombatManager.Instance.Exit(CombatManager.EXIT_REASON.REPLAY_EXIT);
			}
			else
			{
				CombatManager.Instance.Surrender();
			}
		}
		else if (currentState == CombatManager.Instance.idleState || currentState == CombatManager.Instance.placeFighterState)
		{
			if (CombatManager.Instance.RoundIndex > 0 || CombatManager.Instance.IsRoundRetry)
			{
				CombatManager.Instance.Surrender();
			}
			else if (CombatManager.Instance.IsReplayAvailable)
			{
				CombatManager.Instance.Exit(CombatManager.EXIT_REASON.REPLAY_EXIT);
			}
			else
			{
				CombatManager.Instance.Exit(CombatManager.EXIT_REASON.SURRENDER_BEFORE_BATTLE, _toLastScene: true, CombatManager.Instance.BaseMatch.returnMoney);
			}
		}
		else
		{
			CombatManager.Instance.Exit(CombatManager.EXIT_REASON.SURRENDER_DURING_BATTLE, _toLastScene: false);
		}
	}

	/// <summary>
	/// Toggles between NORMAL and X2 speed, recording speed mode use when switching up. In any
	/// other time state, such as TACTIC_VIEW, the click does nothing.
	/// </summary>
	private void SpeedButtonClicked(GameObject _source)
	{
		CombatTimeController combatTimeController = CombatManager.Instance.CombatTimeController;
		switch (combatTimeController.GetCurrentState())
		{
		case CombatTimeController.CombatTimeControllerStates.NORMAL:
			CombatManager.Instance.CombatTimeController.ChangeToState(CombatTimeController.CombatTimeControllerStates.X2);
			CombatManager.Instance.Stats.speedModeUsed = true;
			speedButtonToggle.ToggleOn();
			break;
		case CombatTimeController.CombatTimeControllerStates.X2:
			CombatManager.Instance.CombatTimeController.ChangeToState(CombatTimeController.CombatTimeControllerStates.NORMAL);
			speedButtonToggle.ToggleOff();
			break;
		}
	}

	/// <summary>
	/// The counter text always shows the new value. Unless the change is silent, the counter pulses
	/// to 1.2 scale and back, and a floating copy shows the difference; an unchanged value spawns
	/// no copy.
	/// </summary>
	private void HandleOnPointsModified(int _new, int _old, bool _silently)
	{
		int difference = _new - _old;
		skillPointsText.text = _new.ToString();
		if (_silently)
		{
			return;
		}
		// Killing running tweens first keeps repeated changes from stacking scale pulses.
		skillPointsParent.transform.DOKill();
		skillPointsParent.transform.DOScale(1.2f, 0.2f).SetLoops(2, LoopType.Yoyo);
		// Gains show "+n" in the added color, so 3 to 5 shows "+2". The copy rises 75 units over 1
		// s, fades during the second half, shrinks from double size, and is destroyed when done.
		if (difference > 0)
		{
			Text newText = UnityEngine.Object.Instantiate(skillPointsText);
			newText.transform.SetParent(skillPointsText.transform.parent, worldPositionStays: false);
			newText.text = $"+{difference}";
			newText.color = skillPointsAddedColor;
			Sequence addedSequence = DOTween.Sequence();
			addedSequence.SetAutoKill(false);
			float duration = 1f;
			Tweener moveTween = newText.transform.DOLocalMoveY(newText.transform.localPosition.y + 75f, duration).SetEase(Ease.OutExpo);
			addedSequence.Append(moveTween);
			Tweener fadeTween = newText.DOFade(0f, duration / 2f).SetEase(Ease.InExpo).SetDelay(duration / 2f);
			addedSequence.Join(fadeTween);
			Tweener scaleTween = newText.transform.DOScale(2f, duration).From();
			addedSequence.Join(scaleTween);
			addedSequence.Play();
			addedSequence.OnComplete(delegate
			{
				UnityEngine.Object.Destroy(newText.gameObject);
			});
		}
		else if (difference < 0)
		{
			// Losses show the negative difference as is, so 5 to 2 shows "-3". The copy rises 50
			// units while fading over 1 s, the counter flashes the removed color, and the copy is
			// destroyed when done.
			Text newText2 = UnityEngine.Object.Instantiate(skillPointsText);
			newText2.transform.SetParent(skillPointsText.transform.parent, worldPositionStays: false);
			newText2.text = $"{difference}";
			newText2.color = skillPointsRemovedColor;
			Sequence sequence = DOTween.Sequence();
			float duration2 = 1f;
			skillPointsText.DOKill(true);
			skillPointsText.DOColor(skillPointsRemovedColor, 0.2f).SetLoops(2, LoopType.Yoyo);
			Tweener moveTween2 = newText2.transform.DOLocalMoveY(newText2.transform.localPosition.y + 50f, duration2).SetEase(Ease.OutExpo);
			sequence.Append(moveTween2);
			Tweener fadeTween2 = newText2.DOFade(0f, duration2).SetEase(Ease.OutExpo);
			sequence.Join(fadeTween2);
			sequence.Play();
			sequence.OnComplete(delegate
			{
				UnityEngine.Object.Destroy(newText2.gameObject);
			});
		}
	}

	/// <summary>
	/// Cleanup on a fighter's kill event, called with the fighter's GameObject: the feedback group
	/// is dropped, the marker hidden and destroyed, and the name label destroyed if it is still
	/// there.
	/// </summary>
	private void HandleFighterKilled(GameObject _who)
	{
		AbstractFighter fighter = _who.GetComponent<AbstractFighter>();
		FighterWorldMarker fighterMarker = GetFighterMarker(fighter);
		RemoveUiSkillsFeedbackGroup(fighter);
		if (fighterMarker != null)
		{
			fighterMarker.ToggleOff();
			fighterMarker.ToggleLifeBar(_toggle: false);
			RemoveMarker(fighter);
		}
		if (fighterNameInfoPool.ContainsKey(fighter))
		{
			if (fighterNameInfoPool[fighter] != null)
			{
				UnityEngine.Object.Destroy(fighterNameInfoPool[fighter].gameObject);
			}
			fighterNameInfoPool.Remove(fighter);
		}
	}

	/// <summary>
	/// Skills that need feedback get an icon on the target, updated on every action refresh; a
	/// duplicated application adds nothing. Otherwise, an enemy skill, or a single-target ally
	/// skill (level-0 area not above 0), used on someone other than the executer shows its icon
	/// above the executer. Enemy and ally skills also draw a line from executer to target.
	/// </summary>
	private void HandleOnSkillApplied(SkillScriptableObject _skill, ActionController _action, bool _duplicated, bool _interrupted, bool _inmediate)
	{
		if (_skill.requireSkillUiFeedback && !_duplicated)
		{
			// float.Parse reads the readable effect text using the current culture.
			float _effect = float.Parse(_action.GetReadableEffect(_positive: true));
			SkillUiFeedback skillUiFeedback = CreateSkillUiFeedback(_skill, _action.Target, _action.Executer, _effect, _positive: true, _isPercentage: false);
			if (skillUiFeedback != null)
			{
				_action.OnRefresh += delegate(ActionController _skillConctroller, bool _positive)
				{
					if (!(skillUiFeedback == null))
					{
						float _effect2 = float.Parse(_skillConctroller.GetReadableEffect(_positive));
						skillUiFeedback.Refresh(_effect2, _positive);
					}
				};
			}
		}
		else if ((_action.Executer != _action.Target && _skill.skillTarget == SkillTarget.ENEMY) || (_action.Executer != _action.Target && _skill.skillTarget == SkillTarget.SOME_ALLY && _skill.GetArea(0) <= 0f))
		{
			FENLAREXLabelManager.Instance.ShowIcon(_action.Executer.transform, _skill.spriteIcon);
		}
		if (_skill.skillTarget == SkillTarget.SOME_ALLY || _skill.skillTarget == SkillTarget.ENEMY)
		{
			CreateLineFeedback(_skill, _action.Target, _action.Executer, _positive: true);
		}
	}

	/// <summary>
	/// Silent passives and passives without feedback are skipped. Effects below 1 are shown as
	/// percentages, so 0.25 is a percentage and 5 is not. When the action finishes, the icon is
	/// hidden if the target has died or otherwise refreshed as negative, and passives with area
	/// above 1 draw a fading line.
	/// </summary>
	private void HandleOnPassiveSkillApplied(PassiveSkillSO _skill, PassiveActionController _action, AbstractFighter _executer, AbstractFighter _target, bool _positive, string readableEffect)
	{
		if (_skill.silently || !_skill.requireSkillUiFeedback)
		{
			return;
		}
		float effect = float.Parse(_action.GetReadableEffect(_positive));
		bool _isPercentage = effect < 1f;
		SkillUiFeedback skillUiFeedback = CreateSkillUiFeedback(_skill, _action.Target, _action.Executer, effect, _positive, _isPercentage);
		if (skillUiFeedback != null)
		{
			_action.OnActionFinishes += delegate(ActionController _skillConctroller)
			{
				if (_skillConctroller.Target.IsDead())
				{
					skillUiFeedback.gameObject.SetActive(value: false);
				}
				else
				{
					float _effect = float.Parse(_skillConctroller.GetReadableEffect(_positive: false));
					skillUiFeedback.Refresh(_effect, _positive: false, _isPassive: true);
				}
				if (_skill.GetArea(0) > 1f)
				{
					CreateLineFeedback(_skill, _action.Target, _action.Executer, _positive: false);
				}
			};
			_action.OnRefresh += delegate(ActionController _refreshedAction, bool _isRefreshPositive)
			{
				float _effect = float.Parse(_refreshedAction.GetReadableEffect(_isRefreshPositive));
				skillUiFeedback.Refresh(_effect, _isRefreshPositive, _isPassive: true);
			};
		}
	}

	private void GiveUpButton_OnClickEvent(GameObject _source)
	{
	}

	private void CheckpointExitButton_OnClickEvent(GameObject _source)
	{
	}

	private void HandleOnCombatExit(CombatManager.EXIT_REASON _reason)
	{
		Fsm.ChangeState(emptyState);
	}

	/// <summary>
	/// Builds fighter UI when live combat starts: skill panels, markers with life bars for every
	/// fighter (reusing placement markers), kill handlers and feedback groups, then the combat
	/// panel.
	/// </summary>
	private void SetupFightersUIWhenCombatStarts()
	{
		CreateSkillCombatInfoCopies();
		CreateMarkersPoolWhenCombatStart(CombatManager.Instance.GetFighters());
		AbstractFighter[] fighters = CombatManager.Instance.GetFighters();
		foreach (AbstractFighter abstractFighter in fighters)
		{
			abstractFighter.MyLifeModule.OnKill += HandleFighterKilled;
			CreateSkillsUiFeedbackGroup(abstractFighter, _combatOffset: true);
		}
		ToggleCombatPanel(_toggle: true, _animation: true);
		// Groups created before combat with the prefab offset are moved to the combat Y offset as
		// well.
		foreach (KeyValuePair<AbstractFighter, SkillsUiFeedbackGroup> skillsUiFeedbackGroup in skillsUiFeedbackGroups)
		{
			Vector3 offset = skillsUiFeedbackGroup.Value.offset;
			offset.y = NewCombatHud.SKILLS_UI_FEEDBACK_GROUP_Y_OFFSET_COMBAT;
			skillsUiFeedbackGroup.Value.offset = offset;
		}
	}

	private void SetupFightersUIWhenCombatEnds()
	{
		AbstractFighter[] fighters = CombatManager.Instance.GetFighters();
		foreach (AbstractFighter abstractFighter in fighters)
		{
			abstractFighter.MyLifeModule.OnKill -= HandleFighterKilled;
		}
		for (int j = 0; j < fighterSkillInfoCopies.Count; j++)
		{
			fighterSkillInfoCopies[j].StopAll();
			fighterSkillInfoCopies[j].gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// Replay counterpart of SetupFightersUIWhenCombatStarts, without skill panels or the combat
	/// panel.
	/// </summary>
	private void SetupFightersUIWhenCombatStartsForReplay()
	{
		CreateMarkersPoolWhenCombatStart(CombatManager.Instance.GetFighters());
		AbstractFighter[] fighters = CombatManager.Instance.GetFighters();
		foreach (AbstractFighter abstractFighter in fighters)
		{
			abstractFighter.MyLifeModule.OnKill += HandleFighterKilled;
			CreateSkillsUiFeedbackGroup(abstractFighter, _combatOffset: true);
		}
		foreach (KeyValuePair<AbstractFighter, SkillsUiFeedbackGroup> skillsUiFeedbackGroup in skillsUiFeedbackGroups)
		{
			Vector3 offset = skillsUiFeedbackGroup.Value.offset;
			offset.y = NewCombatHud.SKILLS_UI_FEEDBACK_GROUP_Y_OFFSET_COMBAT;
			skillsUiFeedbackGroup.Value.offset = offset;
		}
	}

	/// <summary>
	/// Returns null for fighters with no marker in the pool.
	/// </summary>
	public FighterWorldMarker GetFighterMarker(AbstractFighter _who)
	{
		return worldMarkersPool.ContainsKey(_who) ? worldMarkersPool[_who] : null;
	}

	/// <summary>
	/// Whether the panel is shown or hidden, the record and AR buttons are hidden, and skill points
	/// follow the panel's visibility.
	/// </summary>
	public void ToggleCombatPanel(bool _toggle, bool _animation = false)
	{
		combatPanel.SetActive(_toggle);
		placeFightersState.recordCombatButton.gameObject.SetActive(value: false);
		placeFightersState.arButton.gameObject.SetActive(value: false);
		skillPointsParent.gameObject.SetActive(_toggle);
	}

	public void DisableAll()
	{
		ToggleCombatPanel(_toggle: false);
		surrenderButton.gameObject.SetActive(value: false);
		fightersInfoPanel.SetActive(value: false);
		multiplayerState.multiplayerParent.SetActive(value: false);
	}

	/// <summary>
	/// Entering AR parks the HUD in the empty state; leaving AR brings back placement only when the
	/// combat manager is idle.
	/// </summary>
	public void ToggleARMode(bool _toggle)
	{
		if (_toggle)
		{
			Fsm.ChangeState(emptyState);
			return;
		}
		FSM.FSMState currentState = CombatManager.Instance.Fsm.GetCurrentState();
		if (currentState == CombatManager.Instance.idleState)
		{
			Fsm.ChangeState(placeFightersState);
		}
	}

	private void CreateMarkersPoolWhenCombatStart(AbstractFighter[] _allFighters)
	{
		foreach (AbstractFighter abstractFighter in _allFighters)
		{
			CreateOrInitializeMarker(abstractFighter, _create: false, _toggleLife: true);
		}
	}

	/// <summary>
	/// With _create, a marker is always instantiated and added, so a fighter already in the pool
	/// makes Dictionary.Add throw. Without it, an existing marker is reused and one is created only
	/// if missing. Either way it is initialized with Friend or Enemy colors, and its life bar is
	/// set from _toggleLife.
	/// </summary>
	private void CreateOrInitializeMarker(AbstractFighter _fighter, bool _create, bool _toggleLife)
	{
		FighterWorldMarker fighterWorldMarker = null;
		if (_create)
		{
			fighterWorldMarker = UnityEngine.Object.Instantiate(fighterWorldMarkerPrefab);
			worldMarkersPool.Add(_fighter, fighterWorldMarker);
		}
		else
		{
			fighterWorldMarker = GetFighterMarker(_fighter);
			if (fighterWorldMarker == null)
			{
				fighterWorldMarker = UnityEngine.Object.Instantiate(fighterWorldMarkerPrefab);
				worldMarkersPool.Add(_fighter, fighterWorldMarker);
			}
		}
		FighterWorldMarker.ColorScheme colorScheme = FighterWorldMarker.ColorScheme.Neutral;
		colorScheme = ((!_fighter.IsPlayer) ? FighterWorldMarker.ColorScheme.Enemy : FighterWorldMarker.ColorScheme.Friend);
		fighterWorldMarker.Initialize(this, colorScheme, _fighter);
		fighterWorldMarker.ToggleLifeBar(_toggleLife);
	}

	public void RemoveMarker(AbstractFighter _who)
	{
		if (worldMarkersPool.ContainsKey(_who))
		{
			UnityEngine.Object.Destroy(worldMarkersPool[_who].gameObject);
			worldMarkersPool.Remove(_who);
		}
	}

	/// <summary>
	/// Rebuilds the skill panels: old copies are destroyed, then one copy is made per fighter from
	/// GetFighters(true), sorted by ascending AddedIndex so the panels follow the order of
	/// addition. Skill points are hidden when no copy reports a successful Initialize.
	/// </summary>
	private void CreateSkillCombatInfoCopies()
	{
		AbstractFighter[] fighters = CombatManager.Instance.GetFighters(true);
		AbstractFighter[] sortedFighters = new AbstractFighter[fighters.Length];
		// Sorting a copy leaves the order of the returned array untouched.
		Array.Copy(fighters, sortedFighters, fighters.Length);
		Array.Sort(sortedFighters, (AbstractFighter _fighter1, AbstractFighter _fighter2) => _fighter1.AddedIndex - _fighter2.AddedIndex);
		for (int i = 0; i < fighterSkillInfoCopies.Count; i++)
		{
			UnityEngine.Object.Destroy(fighterSkillInfoCopies[i].gameObject);
		}
		fighterSkillInfoCopies.Clear();
		fighterReferenceSkillsInfo.gameObject.SetActive(value: true);
		int initializedCount = 0;
		for (int j = 0; j < sortedFighters.Length; j++)
		{
			AbstractFighter abstractFighter = sortedFighters[j];
			FighterSkillsInfo fighterSkillsInfo = UnityEngine.Object.Instantiate(fighterReferenceSkillsInfo);
			fighterSkillsInfo.transform.SetParent(fighterReferenceSkillsInfo.transform.parent, worldPositionStays: false);
			fighterSkillInfoCopies.Add(fighterSkillsInfo);
			if (fighterSkillsInfo.Initialize(abstractFighter))
			{
				initializedCount++;
			}
		}
		if (initializedCount == 0)
		{
			skillPointsParent.gameObject.SetActive(value: false);
		}
		fighterReferenceSkillsInfo.gameObject.SetActive(value: false);
	}

	private void CreateFighterNameInfoCopy(AbstractFighter _target)
	{
		FighterNameInfo fighterNameInfo = InstantiateUIPrefab(fighterNameInfoPrefab);
		fighterNameInfo.Initialize(_target);
		fighterNameInfoPool.Add(_target, fighterNameInfo);
	}

	/// <summary>
	/// Affects only living fighters with name labels: players only when _player is set and enemies
	/// only when _enemy is set. Each matching label is shown or hidden, and its fighter's life bar
	/// is hidden in both cases. For example, (true, false, true) shows enemy names and hides enemy
	/// life bars.
	/// </summary>
	public void ToggleNames(bool _toggle, bool _player, bool _enemy)
	{
		foreach (KeyValuePair<AbstractFighter, FighterNameInfo> item in fighterNameInfoPool)
		{
			if (!item.Key.IsDead() && (!item.Key.IsPlayer || _player) && (item.Key.IsPlayer || _enemy))
			{
				item.Value.gameObject.SetActive(_toggle);
				FighterWorldMarker fighterMarker = GetFighterMarker(item.Key);
				if (fighterMarker != null)
				{
					fighterMarker.ToggleLifeBar(_toggle: false);
				}
			}
		}
	}

	public BossPresentation OpenBossPresentation(string _bossName)
	{
		bossPresentation.Open(_bossName);
		return bossPresentation;
	}

	/// <summary>
	/// Hiding always works; showing happens only when the match allows changing combat speed.
	/// </summary>
	public void ToggleSpeedButton(bool _toggle)
	{
		bool canChangeCombatSpeed = CombatManager.Instance.BaseMatch.canChangeCombatSpeed;
		speedButton.gameObject.SetActive((!_toggle) ? _toggle : canChangeCombatSpeed);
	}

	public void ToggleAutoButton(bool _toggle)
	{
		autoButton.gameObject.SetActive(_toggle);
	}

	/// <summary>
	/// Keeps at most one group per fighter, so later calls do nothing. The group's Y offset is the
	/// combat value when _combatOffset is set, otherwise the prefab's.
	/// </summary>
	public void CreateSkillsUiFeedbackGroup(AbstractFighter _fighter, bool _combatOffset)
	{
		bool exists = skillsUiFeedbackGroups.ContainsKey(_fighter);
		if (!exists)
		{
			SkillsUiFeedbackGroup skillsUiFeedbackGroup = UnityEngine.Object.Instantiate(skillsUIFeedbackGroupPrefab);
			skillsUiFeedbackGroup.transform.SetAsLastSibling();
			Vector3 offset = skillsUIFeedbackGroupPrefab.offset;
			offset.y = ((!_combatOffset) ? skillsUIFeedbackGroupPrefab.offset.y : NewCombatHud.SKILLS_UI_FEEDBACK_GROUP_Y_OFFSET_COMBAT);
			skillsUiFeedbackGroup.Init(_fighter, offset);
			skillsUiFeedbackGroups.Add(_fighter, skillsUiFeedbackGroup);
		}
	}

	public void RemoveUiSkillsFeedbackGroup(AbstractFighter _fighter)
	{
		bool exists = skillsUiFeedbackGroups.ContainsKey(_fighter);
		if (exists)
		{
			skillsUiFeedbackGroups[_fighter].gameObject.SetActive(value: false);
			skillsUiFeedbackGroups.Remove(_fighter);
		}
	}

	/// <summary>
	/// Reuses the target's feedback group, creating it with the combat offset only while the HUD is
	/// in CombatState. It also reuses this skill id's icon, initializing it on first use. Positive
	/// applications of skills with area above 1 draw a line from executer to target.
	/// </summary>
	public SkillUiFeedback CreateSkillUiFeedback(SkillScriptableObject _skill, AbstractFighter _target, AbstractFighter _executer, float _value, bool _positive, bool _isPercentage)
	{
		AbstractFighter key = _target;
		SkillsUiFeedbackGroup skillsUiFeedbackGroup = null;
		if (!skillsUiFeedbackGroups.ContainsKey(key))
		{
			CreateSkillsUiFeedbackGroup(key, Fsm.GetCurrentState() == combatState);
		}
		skillsUiFeedbackGroup = skillsUiFeedbackGroups[key];
		SkillUiFeedback existingSkillUiFeedback = skillsUiFeedbackGroup.GetExistingSkillUiFeedback(_skill.ID());
		if (!existingSkillUiFeedback.IsInitialized())
		{
			existingSkillUiFeedback.Initialize(_skill.ID(), _skill.spriteIcon);
		}
		if (_skill.GetArea(0) > 1f && _positive)
		{
			CreateLineFeedback(_skill, _target, _executer, _positive);
		}
		existingSkillUiFeedback.Refresh(_value, _positive, _isPercentage);
		return existingSkillUiFeedback;
	}

	/// <summary>
	/// Needs markers for both executer and target; otherwise nothing is drawn. Positive lines start
	/// at speed 0.3 and get 1.5 for AutoDestroy, others start at 0 and get 0.5. Enemy skills use
	/// the prefab's enemy color, and all other skills its friendly color.
	/// </summary>
	public void CreateLineFeedback(SkillScriptableObject _skill, AbstractFighter _target, AbstractFighter _executer, bool _positive)
	{
		FighterWorldMarker fighterMarker = GetFighterMarker(_executer);
		FighterWorldMarker fighterMarker2 = GetFighterMarker(_target);
		if (fighterMarker != null && fighterMarker2 != null)
		{
			SkillLineController skillLineController = UnityEngine.Object.Instantiate(skillLineControllerPrefab);
			float initSpeed = _positive ? 0.3f : 0f;
			skillLineController.Enable(fighterMarker, fighterMarker2, initSpeed);
			if (_skill.skillTarget == SkillTarget.ENEMY)
			{
				skillLineController.SetCustomColor(fighterWorldMarkerPrefab.enemyVars.color);
			}
			else
			{
				skillLineController.SetCustomColor(fighterWorldMarkerPrefab.friendlyVars.color);
			}
			float destroyDelay = _positive ? 1.5f : 0.5f;
			skillLineController.AutoDestroy(destroyDelay);
		}
	}

	/// <summary>
	/// Works like CreateSkillUiFeedback but is keyed by the damage condition asset's name and uses
	/// its icon. A new group always gets the combat offset.
	/// </summary>
	public SkillUiFeedback CreateDamageConditionUiFeedback(ConditionController _conditionController, float _value, bool _positive)
	{
		AbstractFighter target = _conditionController.Target;
		SkillsUiFeedbackGroup skillsUiFeedbackGroup = null;
		if (!skillsUiFeedbackGroups.ContainsKey(target))
		{
			CreateSkillsUiFeedbackGroup(target, _combatOffset: true);
		}
		skillsUiFeedbackGroup = skillsUiFeedbackGroups[target];
		string skillID = _conditionController.damageModifierValuePair.damageCondition.name;
		SkillUiFeedback existingSkillUiFeedback = skillsUiFeedbackGroup.GetExistingSkillUiFeedback(skillID);
		if (!existingSkillUiFeedback.IsInitialized())
		{
			existingSkillUiFeedback.Initialize(skillID, _conditionController.damageModifierValuePair.damageCondition.icon);
		}
		existingSkillUiFeedback.Refresh(_value, _positive);
		return existingSkillUiFeedback;
	}

	/// <summary>
	/// Always activates the tactic view text, then passes the option to its Toggle.
	/// </summary>
	public void ToogleTacticView(bool _option)
	{
		tacticViewText.gameObject.SetActive(value: true);
		tacticViewText.Toggle(_option);
	}
}
