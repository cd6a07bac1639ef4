/*
 * Lets the player drag an active skill from a skill widget onto a fighter or a floor cell, checks
 * whether the skill can be used there, and then applies it. Applying a skill builds one action
 * controller per affected fighter, charges skill points, and updates per-fighter use counts. Those
 * counts make repeated uses cost more. Passive skills are hooked to fighter, combat and turn
 * events when a fighter is registered, and they go through a similar affect-and-apply path. Two
 * dictionaries keyed by an executer-target-skill string hold the running actions, so a repeat
 * application can be merged into the running one or rejected. Stat and damage modifiers are added
 * when an action starts and removed when it finishes.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Settworks.Hexagons;

public class SkillsManager : MonoBehaviour
{
	#region Inner classes
	/// <summary>
	/// Per-fighter usage record for one active skill. GetSkillFinalCost reads uses to price the
	/// next cast, and IncreaseSkillUsesAndLastCost bumps uses and stores the price after each
	/// successful ApplyActiveSkill.
	/// </summary>
	public class SkillRegistry {
		public ActiveSkillSO skill;
		public int uses;
		public int lastCost;

		public SkillRegistry( ActiveSkillSO _skill ) {
			skill = _skill;
		}
	}
	#endregion
	#region Constants
	/// <summary>
	/// Localization key shown by ApplyActiveSkill when the executer reports it is already executing
	/// a skill.
	/// </summary>
	private const string SKILL_IN_USE_ERROR = "SKILLS_IN_USE_ERROR";
	#endregion
	#region Members
	/// <summary>
	/// _isDuplicated is true when the new action was merged into one already running. _interrupted
	/// is what InterruptAndExecuteSkill returned. _inmediate is true when the action was started
	/// directly or merged.
	/// </summary>
	public delegate void HandleSkillApplied(SkillScriptableObject _skill, ActionController _action, bool _isDuplicated, bool _interrupted, bool _inmediate);
	public delegate void HandlePassiveSkillEvaluated(PassiveSkillSO _skill, AbstractFighter _executer, AbstractFighter[] _targets);
	public delegate void HandlePassiveSkillApplied(PassiveSkillSO _skill, PassiveActionController _action, AbstractFighter _executer, AbstractFighter _target, bool _positive, string _effectText);
	public delegate void HandleSkillCancelled(SkillScriptableObject _skill, ActionController _skillAction);
	public delegate void HandleFighterSelected(AbstractFighter _fighter);
	public delegate void HandleActiveSkillActionCreated(ActionController _action);
	public event HandleSkillApplied OnSkillApplied;
	public event HandlePassiveSkillEvaluated OnPassiveSkillEvaluated;
	public event HandlePassiveSkillApplied OnPassiveSkillApplied;
	public event HandleSkillCancelled OnSkillCancelled;
	public event HandleFighterSelected OnExecuterSelected;
	public event HandleActiveSkillActionCreated OnActiveSkillActionCreated;

	/// <summary>
	/// Raised from Update with the new target first and the previous target second; either may be
	/// null.
	/// </summary>
	public event Action<AbstractFighter, AbstractFighter> OnSkillTargetChange;

	public LayerMask playerGladiatorsMask;
	public LayerMask enemyGladiatorsMask;
	public LayerMask floorMask;
	[SerializeField]
	public AudioClip cantApplySkill;
	/// <summary>
	/// Evaluated at the current use count to give the extra-cost factor used by GetSkillFinalCost.
	/// </summary>
	[SerializeField]
	public AnimationCurve skillCostModifierByUses;

	/// <summary>
	/// Keyed by GetFighterId and filled by RegisterSkills with one SkillRegistry per active skill.
	/// A fighter registered twice gets a second set of entries, and GetSkillRegistry returns the
	/// first match.
	/// </summary>
	public Dictionary<string, List<SkillRegistry>> playerSkills = new Dictionary<string, List<SkillRegistry>>();
	//The object with the given tag will be able to drag and drop skills
	public string playerGladiatorsTag = "Player";
	//timeScale for the game when player is dragging and droping skills
	public float timeScaleWhenDrag = 0.1f;
	//time scale that will be set when player stops dragging skills
	public float draggingCalculousDelay = 0.5f;
	public bool skillsBelongsToPlayer = true;
	public float attackRangeMult = 1;
	public float movementRangeMult = 1;
	//larger = more snap visual
	public float snapUmbral = 4;
	public bool limitSkillsByClass = true;

	/// <summary>
	/// Both maps are keyed by GetActionId and hold the action currently running for that executer,
	/// target and skill. Each entry removes itself when its action raises OnActionFinishes.
	/// </summary>
	private Dictionary<string, ActionController> passiveSkillsDuplicateList = new Dictionary<string, ActionController>();
	private Dictionary<string, ActionController> activeSkillsDuplicateList = new Dictionary<string, ActionController>();

	/// <summary>
	/// Set by Update on the first frame after a skill is selected, and cleared on a new selection
	/// or a new round. CanApplySkill falls back to these two when no fighters are passed in.
	/// </summary>
	public AbstractFighter SelectedExecuter { get; private set; }
	public AbstractFighter SelectedSkillTarget { get; private set; }

	public List<AbstractFighter> SkillTargetCandidates { get; private set; }
	//all fighters that can be selected as skill executer
	public List<AbstractFighter> SkillExecuterCandidates { get; private set; }
	/// <summary>
	/// The widget whose skill is being dragged, set by SkillStatusModified. Update reads its Skill
	/// and Fighter every frame while skillClickDragUpdate is true.
	/// </summary>
	SkillCombatInfo draggingSkillCombatInfo;
	int executerIndex;
	#endregion
	#region Methods
	/// <summary>
	/// Subscribes to the static skill-widget event here, because SkillCombatInfo does not depend on
	/// the combat singleton. The candidate lists are created here so they exist before any Update
	/// or CanApplySkill call.
	/// </summary>
	private void Awake()
	{
		SkillCombatInfo.OnSkillStatusChanged += new SkillCombatInfo.SkillClickedHandler(SkillStatusModified);
		SkillTargetCandidates = new List<AbstractFighter>();
		SkillExecuterCandidates = new List<AbstractFighter>();
	}

	void Start()
	{
		// These four subscriptions are removed in OnDisable, not in OnDestroy.
		CombatManager.Instance.OnFighterAdded += new CombatManager.HandleFighterAdded(HandleOnFighterAdded);
		CombatManager.Instance.OnFighterRemoved += new CombatManager.HandleFighterAdded(HandleOnFighterRemoved);
		CombatManager.Instance.OnLastDeathState += new CombatManager.HandleLastDeathState(HandleOnLastDeathState);
		CombatManager.Instance.OnNextRoundConfigured += new CombatManager.HandleNextRound(CombatManager_Instance_OnNextRoundConfigured);
	}

	void OnDestroy()
	{
		SkillCombatInfo.OnSkillStatusChanged -= new SkillCombatInfo.SkillClickedHandler(SkillStatusModified);
		// Nulling the events drops every external subscriber at once, so listeners do not have to
		// unsubscribe one by one.
		OnActiveSkillActionCreated = null;
		OnSkillApplied = null;
		OnPassiveSkillEvaluated = null;
		OnSkillCancelled = null;
		OnSkillTargetChange = null;
		OnExecuterSelected = null;
	}

	void OnDisable()
	{
		// The null check covers teardown order, where the combat singleton may already be gone
		// when this component is disabled.
		if (CombatManager.Instance != null)
		{
			CombatManager.Instance.OnFighterAdded -= new CombatManager.HandleFighterAdded(HandleOnFighterAdded);
			CombatManager.Instance.OnFighterRemoved -= new CombatManager.HandleFighterAdded(HandleOnFighterRemoved);
			CombatManager.Instance.OnLastDeathState -= new CombatManager.HandleLastDeathState(HandleOnLastDeathState);
			CombatManager.Instance.OnNextRoundConfigured -= new CombatManager.HandleNextRound(CombatManager_Instance_OnNextRoundConfigured);
		}
	}

	/// <summary>
	/// Gates the whole drag logic in Update. It is changed only through ToggleSkillsClickAndDrag.
	/// </summary>
	bool skillClickDragUpdate = false;

	/// <summary>
	/// Drives the drag one frame at a time. The first frame only fixes the executer as the widget's
	/// fighter. Later frames rebuild the target candidates, snap the pointer's floor hit to the
	/// nearest candidate, and on release hand off to DragSkillEnds.
	/// </summary>
	void Update()
	{
		if (skillClickDragUpdate)
		{
			SkillScriptableObject activeSkill = draggingSkillCombatInfo.Skill;

			// Candidates are reset to just the widget's fighter, so the executer is never chosen
			// by the pointer.
			if (SelectedExecuter == null)
			{
				SkillExecuterCandidates.Clear();
				SkillExecuterCandidates.Add(draggingSkillCombatInfo.Fighter);

				SelectedExecuter = draggingSkillCombatInfo.Fighter;

				if (OnExecuterSelected != null)
				{
					OnExecuterSelected(SelectedExecuter);
				}
			}
			else
			{

				SkillTargetCandidates.Clear();
				AbstractFighter[] availableTargets = null;
				//enemies from players POV
				if (activeSkill.skillTarget != SkillTarget.FLOOR)
				{
					// Skills aimed at a fighter use their primary target type. Floor skills with a
					// secondary type list fighters of that type. A plain floor skill leaves
					// availableTargets null and the candidate list empty.
					availableTargets = GetAvailableTargets(activeSkill, SelectedExecuter, activeSkill.skillTarget);

					SkillTargetCandidates.AddRange(availableTargets);
				}
				else if (activeSkill.skillTarget == SkillTarget.FLOOR && activeSkill.secondarySkillTarget != SkillTarget.NONE)
				{
					availableTargets = GetAvailableTargets(activeSkill, SelectedExecuter, activeSkill.secondarySkillTarget);

					SkillTargetCandidates.AddRange(availableTargets);

				}


				// The pointer is always cast against the floor mask here, whatever the skill's
				// target type. The fighter is then found by snapping that floor point.
				RaycastHit hit = GetSkillHit(SkillTarget.FLOOR, false);
				if (hit.transform != null)
				{
					// For example, with snapUmbral 4, a hit point 5 units from the nearest
					// candidate yields null.
					AbstractFighter target = SelectTargetIfAny(hit.point, availableTargets);

					//si el target cambia con respecto al anterior informamos del evento
					if (SelectedSkillTarget != target)
					{
						if (OnSkillTargetChange != null)
						{
							OnSkillTargetChange(target, SelectedSkillTarget);
						}
						SelectedSkillTarget = target;
					}
				}
				else
				{
					// A miss clears the target without raising OnSkillTargetChange.
					SelectedSkillTarget = null;
				}

				// A press that lands on a UI element ends this frame's handling. In the editor the
				// mouse pointer is tested; on device the first touch is tested.
				if (Input.GetMouseButtonDown(0))
				{
					bool pointerOverGameObject = false;
					if (Application.isEditor)
					{
						pointerOverGameObject = EventSystem.current.IsPointerOverGameObject();
					}
					else if (Input.touchCount > 0)
					{
						pointerOverGameObject = EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
					}

					if (pointerOverGameObject)
					{
						return;
					}
				}
				else if (Input.GetMouseButtonUp(0))
				{
					// On release, the skill is applied when a target was snapped, or when it is a
					// floor skill that needs no fighter target.
					if (SelectedExecuter != null && SelectedSkillTarget != null)
					{
						DragSkillEnds(draggingSkillCombatInfo, activeSkill);
					}
					else if (SelectedExecuter != null && SelectedSkillTarget == null && activeSkill.skillTarget == SkillTarget.FLOOR)
					{
						DragSkillEnds(draggingSkillCombatInfo, activeSkill);
					}
					else
					{
						DragSkillEnds(draggingSkillCombatInfo, activeSkill, false);
					}

					return;
				}
			}
		}
	}

	public void Initialize(params AbstractFighter[] _fighters)
	{

	}

	/// <summary>
	/// Deselecting a widget other than the one being dragged is ignored. Otherwise the current drag
	/// is ended and input is disabled. If this was a selection, the new widget becomes the drag
	/// source with no executer or target, and input is enabled again.
	/// </summary>
	void SkillStatusModified(SkillCombatInfo _info, SkillScriptableObject _activeSkill, bool _selected)
	{
		if (!_selected && _info != draggingSkillCombatInfo)
		{
			return;
		}


		//if a skill was being selected and we select other skill we need to remove icon showing
		DragSkillEnds(draggingSkillCombatInfo, null);

		//this is the last skill selected unselect flag
		//cancel skill usage
		ToggleSkillsClickAndDrag(false);

		if (_selected)
		{
			//if a skill is selected we set new draggingSkillCombatInfo for updates
			draggingSkillCombatInfo = _info;
			SelectedExecuter = null;
			SelectedSkillTarget = null;
			//activate skill usage
			ToggleSkillsClickAndDrag(true);
		}
	}

	/// <summary>
	/// Does nothing when _activeSkill is null or _forceEnd is true. Otherwise it validates the
	/// pointer position, applies or plays the failure sound, and records the attempt. Validation
	/// goes through CanApplySkill with errors shown, and applying goes through ApplyActiveSkill.
	/// </summary>
	void DragSkillEnds(SkillCombatInfo _info, SkillScriptableObject _activeSkill, bool _forceEnd = false)
	{
		if (_activeSkill != null && _forceEnd == false)
		{

			bool stop = false;
			RaycastHit hit;
			hit = default(RaycastHit);
			// Unlike Update, this cast uses the mask for the skill's own target type. A
			// fighter-targeted skill may therefore miss, and fall back to the fighter positions
			// below.
			hit = GetSkillHit(_activeSkill.skillTarget);

			Vector3 target = Vector3.zero;
			// Passing null fighters makes CanApplySkill use SelectedExecuter and
			// SelectedSkillTarget. An empty string means the skill may be applied.
			string error = CanApplySkill(_activeSkill, hit.point, null, null, true);

			stop = string.IsNullOrEmpty(error);

			if (stop == true)
			{
				// Without a hit, the position comes from the executer or the chosen target. A
				// floor skill with no hit keeps Vector3.zero.
				if (hit.transform == null)
				{

					if (_activeSkill.skillTarget == SkillTarget.MYSELF)
					{
						target = SelectedExecuter.MyTransform.position;
					}
					else if (_activeSkill.skillTarget == SkillTarget.ENEMY || _activeSkill.skillTarget == SkillTarget.SOME_ALLY)
					{
						target = SelectedSkillTarget.MyTransform.position;
					}
				}
				else
				{
					target = hit.point;
				}

				ApplyActiveSkill(_activeSkill as ActiveSkillSO, SelectedExecuter, SelectedSkillTarget, target, false);
			}
			else
			{
				SoundManager.Instance.Play2DSound(cantApplySkill, SoundManager.SoundMangerAudiomixers.SFX);
			}

			//record usage of skills only for players
			if (_info.Fighter.HasData() && !CombatManager.Instance.IsReplayAvailable)
			{
				// The attempt is tracked whether it succeeded or not, with error empty on success.
				// Fighters without data are skipped, and so is any match where a replay is
				// available.
				EventTracker.Instance.SkillUsed(_info.Fighter.Data,
				                                CombatManager.Instance.MatchSnapshot,
				                                _activeSkill,
				                                CombatManager.Instance,
				                                error);
			}
		}
	}
	#endregion

	#region Event Handlers

	/// <summary>
	/// Every fighter the combat manager adds gets its passive hooks and active skill registries set
	/// up here.
	/// </summary>
	void HandleOnFighterAdded(AbstractFighter _fighter, bool _isPlayer)
	{
		RegisterSkills(_fighter, true);
	}

	void HandleOnFighterRemoved(AbstractFighter _fighter, bool _isPlayer)
	{
	}

	private void HandleOnLastDeathState(bool _gameOver, bool _surrender, bool _thereAreMorerounds)
	{
		// Leaves drag mode when the last death state is reached, so no skill can be dropped after
		// the fight resolves.
		ToggleSkillsClickAndDrag(false);
	}

	private void CombatManager_Instance_OnNextRoundConfigured(bool _gameOver)
	{
		// New list instances are created, so any code still holding the old lists keeps their
		// previous contents.
		SelectedExecuter = null;
		SelectedSkillTarget = null;

		SkillTargetCandidates = new List<AbstractFighter>();
		SkillExecuterCandidates = new List<AbstractFighter>();
	}
	#endregion

	#region Methods
	/// <summary>
	/// Wires each passive skill to the event named by its applyEvent, so that ApplyPassiveSkill
	/// runs when that event fires. OnCombatStart skills run at once, and Area skills get a helper
	/// object. Each active skill is then given a usage registry.
	/// </summary>
	public void RegisterSkills(AbstractFighter _fighter, bool _combatNotStarted)
	{
		foreach (PassiveSkillSO passiveSkill1 in _fighter.passiveSkills)
		{
			// Copying the loop variable gives each lambda below its own captured skill.
			PassiveSkillSO passiveSkill = passiveSkill1;
			switch (passiveSkill.applyEvent)
			{
				case PassiveSkillSO.APPLY_EVENT.OnAttackHit:
					//until attack action error dont show any pasive skill error.
					//until OnAttack not called received damage will be 0
					_fighter.OnAttack += _attackResult =>
					{
						// The attack result is returned unchanged; the handler only triggers the
						// passive skill.
						ApplyPassiveSkill(passiveSkill, _fighter);
						return _attackResult;
					};
					break;
				case PassiveSkillSO.APPLY_EVENT.OnAttackReceived:
					_fighter.OnAttackReceived += (_attacker, _attackType, _totalDamage) =>
					{
						// The attacker becomes the optional target, so a skill that does not
						// target MYSELF affects the fighter that hit this one.
						ApplyPassiveSkill(passiveSkill, _fighter, _attacker);
					};
					break;
				case PassiveSkillSO.APPLY_EVENT.OnCity:
					break;
				case PassiveSkillSO.APPLY_EVENT.OnCombatEnds:
					CombatManager.HandleShowingResults showingResultsHandler = (_matchResult, _time) =>
					{
						ApplyPassiveSkill(passiveSkill, _fighter);
					};
					CombatManager.Instance.OnShowingResults += showingResultsHandler;

					// Declared as null first so the lambda can refer to itself and unsubscribe.
					// Both handlers are removed when this fighter is removed from combat.
					CombatManager.HandleFighterAdded onFighterRemoved = null;
					onFighterRemoved = (_removedFighter, _isPlayer) =>
					{
						if (_removedFighter.GetGameObject() == _fighter.GetGameObject()) {
							CombatManager.Instance.OnShowingResults -= showingResultsHandler;
							CombatManager.Instance.OnFighterRemoved -= onFighterRemoved;
						}
					};
					CombatManager.Instance.OnFighterRemoved += onFighterRemoved;
					break;
				case PassiveSkillSO.APPLY_EVENT.OnCombatStart:
					// Runs during registration itself, so the effect is in place before any combat
					// event.
					ApplyPassiveSkill(passiveSkill, _fighter);
					break;
				case PassiveSkillSO.APPLY_EVENT.OnDie:
					// Subscribed without any removal, unlike the OnCombatEnds and OnEndStep hooks.
					_fighter.MyLifeModule.OnKill += _who =>
					{
						ApplyPassiveSkill(passiveSkill, _fighter);
					};
					break;
				case PassiveSkillSO.APPLY_EVENT.OnEndStep:
					TurnsManager.TurnStepHandler turnStepHandler = _target =>
					{
						// TurnsManager raises this for every fighter's step, so the GameObject
						// comparison keeps the skill to its owner's steps.
						if (_target.GetGameObject() == _fighter.GetGameObject()) {
							ApplyPassiveSkill(passiveSkill, _fighter);
						}
					};
					TurnsManager.OnTurnStepEnds += turnStepHandler;
					CombatManager.HandleFighterAdded removedFighterHandler = null;
					removedFighterHandler = (_removedFighter, _isPlayer) =>
					{
						if (_removedFighter.GetGameObject() == _fighter.GetGameObject())
						{
							TurnsManager.OnTurnStepEnds -= turnStepHandler;
							CombatManager.Instance.OnFighterRemoved -= removedFighterHandler;
						}
					};
					CombatManager.Instance.OnFighterRemoved += removedFighterHandler;
					break;
				case PassiveSkillSO.APPLY_EVENT.Area:
					PassiveAreaActionHelper.CreatePassiveAreaActionHelper(_fighter, passiveSkill);
					break;
				default:
					break;
			}
		}
		foreach (ActiveSkillSO activeSkill in _fighter.activeSkills)
		{
			string id = _fighter.GetFighterId();
			if (!playerSkills.ContainsKey(id))
				playerSkills.Add(id, new List<SkillRegistry>());

			// One registry per active skill, starting at zero uses.
			playerSkills[id].Add(new SkillsManager.SkillRegistry(activeSkill));
		}
		// HandleOnKill removes this same subscription when the fighter dies.
		_fighter.MyLifeModule.OnKill += new LifeModule.KilledHandler(HandleOnKill);
	}
	void HandleOnKill(GameObject _who)
	{
		var fighter = _who.GetComponent<AbstractFighter>();
		fighter.MyLifeModule.OnKill -= new LifeModule.KilledHandler(HandleOnKill);
	}

	AbstractFighter SelectTargetIfAny(AbstractFighter fighterInCell, AbstractFighter[] availableExecuters)
	{
		return SelectTargetIfAny(fighterInCell.MyTransform.position, availableExecuters);
	}
	/// <summary>
	/// Asks the grid for the candidate nearest to the hex containing _position. The result is
	/// discarded when that fighter stands farther than snapUmbral in world units from the point.
	/// </summary>
	AbstractFighter SelectTargetIfAny(Vector3 _position, AbstractFighter[] _availableTargets)
	{
		AbstractFighter target = null;

		var grid = CombatManager.Instance.Grid;
		target = grid.GetNearestFighter(HexCoord.AtPosition(_position), _availableTargets);

		if (target != null)
		{
			//is the target close to the hited place
			if ((target.MyTransform.position - _position).magnitude > snapUmbral)
			{
				target = null;
			}
		}

		return target;
	}


	/// <summary>
	/// Determines whether this instance is skill valid position the specified _skill _position.
	/// </summary>
	public string CanApplySkill(
			SkillScriptableObject _skill,
			Vector3 _position,
			AbstractFighter _executer = null,
			AbstractFighter _target = null,
			bool _showErrors = false)
	{
		// stop is true while the skill may still proceed. Each check below runs only while it is
		// true, and the last failing check decides the returned key. An empty return means
		// success.
		bool stop = true;
		string error = string.Empty;
		//can excecute skill
		if (_executer == null)
		{
			_executer = SelectedExecuter;
		}

		if (_target == null)
		{
			_target = SelectedSkillTarget;
		}

		if (_executer != null)
		{
			stop = _executer.IsReadyToExecuteSkill();

			if (stop == false)
			{
				error = "CANT_EXECUTE_SKILL";
			}
		}

		if (stop == true)
		{
			// Fighter-targeted skills need both an executer and a target. Every missing case
			// returns the same key.
			if (_skill.skillTarget == SkillTarget.MYSELF || _skill.skillTarget == SkillTarget.ENEMY || _skill.skillTarget == SkillTarget.SOME_ALLY)
			{
				//skill target is this fighter and target is not
				if (_executer == null || _target == null)
				{
					if (_executer == null && SkillExecuterCandidates.Count == 0)
					{
						error = "SKILL_TARGET_ERROR";
					}
					else if (_target == null && SkillTargetCandidates.Count == 0)
					{
						error = "SKILL_TARGET_ERROR";
					}
					else
					{
						error = "SKILL_TARGET_ERROR";
					}
					stop = false;
				}
			}
		}

		if (stop == true)
		{
			// MYSELF and SOME_ALLY require executer and target on the same side. Range and grid
			// are checked only for SOME_ALLY.
			if (_skill.skillTarget == SkillTarget.MYSELF || _skill.skillTarget == SkillTarget.SOME_ALLY)
			{
				//si el target no es de nuestro color dont do it
				if (_executer.IsPlayer != _target.IsPlayer)
				{
					error = "SKILL_TARGET_ERROR";
					stop = false;
				}
				else
				{
					//need to check in this case cause if skill target is myself its ussually lower than area
					if (_skill.skillTarget == SkillTarget.SOME_ALLY)
					{
						stop = CheckSkillValidPosition(_skill, _position, _executer, _showErrors);

						if (!stop)
						{
							error = "SKILL_POSITION_ERROR";
						}
					}
				}
			}
			else if (stop == true && _skill.skillTarget == SkillTarget.ENEMY)
			{
				//soy_enemigo y target->soy_enemigo dont do it
				if (_executer.IsPlayer == _target.IsPlayer)
				{
					error = "SKILL_TARGET_ERROR";
					stop = false;
				}

				// Checked even after the side check failed, so this key can replace the one set
				// above.
				if (_target.CantBeInterrupted())
				{
					error = "TARGET_EXECUTING_SKILL_ERROR";
					stop = false;
				}

				if (stop == true)
				{
					stop = CheckSkillValidPosition(_skill, _position, _executer, _showErrors);

					if (!stop)
					{
						error = "SKILL_POSITION_ERROR";
					}
				}
			}
			else if (stop == true && _skill.skillTarget == SkillTarget.FLOOR)
			{
				//cant throw fly throw skill
				if (_executer == null)
				{
					error = "SKILL_TARGET_ERROR";
					stop = false;
				}
				else
				{
					stop = CheckSkillValidPosition(_skill, _position, _executer, _showErrors);

					if (!stop)
					{
						error = "SKILL_POSITION_ERROR";
					}
				}
			}
		}

		// Only the localized message is shown; the caller still receives the raw key.
		if (_showErrors && !string.IsNullOrEmpty(error))
		{
			string errorTranslated = RebornLocalization.Get(error);
			ErrorMessageManager.Instance.ShowError(errorTranslated);
		}

		return error;
	}

	/// <summary>
	/// A positive area is the maximum hex distance from the executer. For example, area 2 with the
	/// point 3 hexes away is invalid. A zero or negative area skips the range test. The point must
	/// also lie inside the grid, and for floor skills its cell must allow standing.
	/// </summary>
	public bool CheckSkillValidPosition(SkillScriptableObject _skill, Vector3 _position, AbstractFighter _executer, bool _showErrors = false)
	{
		bool valid = true;
		float area = -1;
		int level = 0;
		if (_executer.HasData())
		{
			level = _executer.Data.GetSkillLevel(_skill.ID());
		}
		HexCoord point = HexCoord.AtPosition(_position);
		area = _skill.GetArea(level);
		if (area > 0)
		{
			float distance = HexCoord.Distance(_executer.GetPoint(), point);

			if (distance > area)
			{
				valid = false;
			}
		}

		if (valid && !CombatManager.Instance.Grid.IsInsideGrid(point))
		{
			valid = false;
		}
		
		if(valid && _skill.skillTarget == SkillTarget.FLOOR) {
			var cell = CombatManager.Instance.Grid.GetCell(point);
			if(!cell.CanStay) {
				valid = false;
			}
		}
		return valid;
	}

	/// <summary>
	/// Builds the affected-fighter list from the skill's area and creates and pre-checks one action
	/// per fighter. If nothing passes, it shows the error and returns false. Otherwise it spends
	/// the cost, records the use, and merges or starts each action. It returns true once at least
	/// one action has been dispatched.
	/// </summary>
	public bool ApplyActiveSkill(ActiveSkillSO _skill,
	                              AbstractFighter _executer,
	                              AbstractFighter _target,
	                              Vector3 _position,
	                              bool _auto)
	{
		bool applied = false;

		bool isExcecutingASkill = _executer.IsExecutingASkill();
		if (isExcecutingASkill)
		{
			ErrorMessageManager.Instance.ShowError(RebornLocalization.Get(SKILL_IN_USE_ERROR));
			return applied;
		}

		Vector3 position = _position;

		int level = 0;
		if (_executer.HasData())
		{
			level = _executer.Data.GetSkillLevel(_skill.ID());
		}
		float area = _skill.GetArea(level);
		// allies selects the side to affect: the executer's own side for MYSELF and SOME_ALLY, and
		// the opposite side otherwise.
		bool allies = _skill.skillTarget == SkillTarget.MYSELF || _skill.skillTarget == SkillTarget.SOME_ALLY ? _executer.IsPlayer : !_executer.IsPlayer;
		AbstractFighter[] fighterInArea = null;

		// An area of -1 means every fighter on the chosen side, and 0 means a single fighter. Any
		// other positive value is treated as a range around the executer.
		if (area == -1)
		{
			//target all
			fighterInArea = CombatManager.Instance.GetFighters(allies, _executer);
		}
		else if (area == 0)
		{
			if (_skill.skillTarget == SkillTarget.MYSELF || _skill.skillTarget == SkillTarget.FLOOR)
			{
				fighterInArea = new AbstractFighter[] { _executer };
			}
			else
			{
				fighterInArea = new AbstractFighter[] { _target };
			}
		}
		else if (area > 0)
		{
			// Without the all-targets flag, a ranged skill still hits only the chosen target.
			if (_skill.applySkillToAllTargetsInsideArea == false) {
				fighterInArea = new AbstractFighter[] { _target };
			} else {
				var grid = CombatManager.Instance.Grid;
				var roundedArea = Mathf.CeilToInt(_skill.GetArea(level));
				var targets = grid.InAttackRange(_executer, roundedArea, !allies);
				// For ally skills the executer is placed first, ahead of the fighters found in
				// range.
				if (allies) {
					fighterInArea = new AbstractFighter[targets.Length + 1];
					fighterInArea[0] = _executer;
					Array.Copy(targets, 0, fighterInArea, 1, targets.Length);
				}
				else {
					fighterInArea = targets;
				}
			}
		}

		List<ActionController> actions = new List<ActionController>();
		string message = null;
		bool continoue = true;
		// Failed actions are cancelled. continoue stays true only while every action so far has
		// failed with the same error as the first one. Any success sets it to false.
		for (int i = 0; i < fighterInArea.Length; i++)
		{
			AbstractFighter fighter = fighterInArea[i];
			var action = CreateNewActionController<ActionController>(_executer, fighter, _skill, position);

			string error = action.DoErrorsCheckBeforeApply();

			if (i == 0)
			{
				message = error;
			}

			if (!string.IsNullOrEmpty(error))
			{
				continoue = continoue && message == error;
				action.CancelAction();
			}
			else
			{
				continoue = false;
				actions.Add(action);
			}
		}

		// When every action failed with one shared error, that error is shown and nothing is
		// charged.
		if (continoue)
		{
			ErrorMessageManager.Instance.ShowError(message);
			return applied;
		}

		//START EXECUTING
		_executer.Fx.OnSkill();

		// The cost is computed before the use count is incremented, so the first cast pays the
		// base price.
		int finalCost = GetSkillFinalCost(_executer, _skill);
		IncreaseSkillUsesAndLastCost(_executer, _skill, finalCost);

		if (_executer.IsPlayer)
		{
			CombatManager.Instance.skillPointsManagerPlayer.SubstractSkillPoints(finalCost);
		}
		else
		{
			CombatManager.Instance.skillPointsManagerEnemy.SubstractSkillPoints(finalCost);
		}

		for (int i = 0; i < actions.Count; i++)
		{
			var action = actions[i];
			// Same id scheme as GetActiveSkillIfExist, so the lookup and the dictionary key always
			// agree.
			string duplicateId = GetActionId(_executer, action.Target, _skill);

			bool duplicatedSkill = false;
			duplicatedSkill = GetActiveSkillIfExist(action.Executer, action.Target, _skill) != null;
			if (!duplicatedSkill)
			{
				activeSkillsDuplicateList.Add(duplicateId, action);
				action.OnActionFinishes += (ActionController _skillConctroller) => { activeSkillsDuplicateList.Remove(duplicateId); };
			}
			// A mergeable repeat folds the new action into the running one and destroys the new
			// object. The running action is then reported in its place and does not re-register
			// stats.
			bool duplicatedSkillAndCanBeMerged = duplicatedSkill && _skill.canBeMerged;
			if (duplicatedSkillAndCanBeMerged)
			{

				ActionController otherAction = activeSkillsDuplicateList[duplicateId];
				otherAction.MergeWith(action);

				//Destroy self
				Destroy(action.gameObject);

				action = otherAction;
			}
			else
			{
				// Stat modifiers go on while the action runs, and the OnActionFinishes handler
				// below takes them off.
				RegisterOrUnregisterSkillStats(_skill, _executer, action.Target, true, false);

				//record for animation purposes. This way we can control wich animation to send to server
				int activeIndex = _executer.GetActiveSkillIndex(_skill);
				action.animationSelectionIndex = activeIndex;

				if (OnActiveSkillActionCreated != null) {
					OnActiveSkillActionCreated(action);
				}

				action.OnActionFinishes += delegate {
					RegisterOrUnregisterSkillStats(_skill, _executer, action.Target, false, false);
				};
			}

			// Automatic casts always interrupt. Manual casts use the skill's flag and otherwise
			// ask the action whether it should interrupt.
			bool interrupt = !_auto ? _skill.interrupt : true;
			bool interrupted = false;
			bool inmediate = duplicatedSkillAndCanBeMerged;

			//si no ha interrumpido a otro y quiere interrumpir o ya lo hizo el servidor tendremos que ser interrumpidos
			//si no se interrumpe solo meter en la cola
			if (!interrupt) {
				interrupt = action.ShouldInterrupt();
			}

			// Only the first action can interrupt the executer's current work. Later ones in an
			// area start at once and are marked immediate.
			if (interrupt && i == 0)
			{
				interrupted = action.Executer.InterruptAndExecuteSkill(_skill, action, duplicatedSkillAndCanBeMerged);
			}
			else if (!_skill.interrupt && !duplicatedSkillAndCanBeMerged && i == 0)
			{
				action.StartExecutingAction();
				inmediate = true;
			}
			else if (i >= 1)
			{
				action.StartExecutingAction();
				inmediate = true;
			}

			string actionDescription = null;

			if (OnSkillApplied != null)
			{
				OnSkillApplied(_skill, action, duplicatedSkillAndCanBeMerged, interrupted, inmediate);
			}

			applied = true;

			CombatManager.Instance.Stats.IncreaseSkillUses(_skill);

			CombatManager.Instance.ReplayManager.IncrementTickCount(actionDescription);
		}

		return applied;
	}

	/// <summary>
	/// Picks the affected fighters from the skill's area, then builds one passive action per
	/// fighter. Actions that fail CanApplyActionForCombat, or duplicate a running one when
	/// avoidDuplicates is set, are destroyed. The survivors are announced, get their stat
	/// modifiers, and start; the modifiers come off in the start callback.
	/// </summary>
	public void ApplyPassiveSkill(PassiveSkillSO _skill,
									  AbstractFighter _executer,
									  AbstractFighter _optionalTarget = null,
									  bool _positive = true,
									  bool _refreshed = false)
	{


		if (_executer.IsDead())
		{
			return;
		}

		_optionalTarget = _optionalTarget != null ? _optionalTarget : _executer;
		int level = 0;
		if (_executer.HasData())
		{
			level = _executer.Data.GetSkillLevel(_skill.ID(), true);
		}
		AbstractFighter[] fightersAffected = null;
		float area = _skill.GetArea(level);
		// Only MYSELF counts as the executer's own side here; any other target type affects the
		// opposite side.
		bool allies = _skill.skillTarget == SkillTarget.MYSELF ? _executer.IsPlayer : !_executer.IsPlayer;
		if (area == -1)
		{
			//target all
			fightersAffected = CombatManager.Instance.GetFighters(allies, _executer);
		}
		else if (area >= 0 && area <= 1)
		{
			// An area from 0 to 1 inclusive affects one fighter: the executer for MYSELF,
			// otherwise the optional target.
			if (_skill.skillTarget == SkillTarget.MYSELF)
			{
				fightersAffected = new AbstractFighter[] { _executer };
			}
			else
			{
				fightersAffected = new AbstractFighter[] { _optionalTarget };
			}
		}
		else if (area > 1)
		{
			// For example, an area of 2.3 is rounded up to 3 for the range query.
			var grid = CombatManager.Instance.Grid;
			var roundedArea = Mathf.CeilToInt(_skill.GetArea(level));
			fightersAffected = grid.InAttackRange(_executer, roundedArea, !allies);
		}

		List<PassiveActionController> availablePassiveActions = new List<PassiveActionController>(10);

		foreach (AbstractFighter fighter in fightersAffected)
		{

			PassiveActionController action = CreateNewActionController<PassiveActionController>(_executer, fighter, _skill, _executer.MyTransform.position, true);
			action.PassiveSkillSO = _skill;

			bool apply = action.CanApplyActionForCombat(fighter);

			// Only actions that will actually run are entered in the duplicate map, so a rejected
			// action leaves no stale id behind.
			if (_skill.avoidDuplicates)
			{
				string duplicateId = null;

				if (!IsPassiveSkillAlreadyApplied(_executer, fighter, _skill, out duplicateId))
				{
					if (apply)
					{
						passiveSkillsDuplicateList.Add(duplicateId, action);
						action.OnActionFinishes += (ActionController _skillConctroller) => { passiveSkillsDuplicateList.Remove(duplicateId); };
					}
				}
				else
				{
					apply = false;
				}
			}

			if (apply)
			{
				availablePassiveActions.Add(action);
			}
			else
			{
				Destroy(action.gameObject);
			}
		}
		// Raised once per call with every fighter in the area, before the per-action events, and
		// only if at least one action survived.
		if (availablePassiveActions.Count > 0 && OnPassiveSkillEvaluated != null)
		{
			OnPassiveSkillEvaluated(_skill, _executer, fightersAffected);
		}
		//actions are ready to start executing
		foreach (PassiveActionController action in availablePassiveActions)
		{

			AbstractFighter target = action.Target;

			if (OnPassiveSkillApplied != null)
			{
				string effectText = action.GetReadableEffect(_positive);
				OnPassiveSkillApplied(_skill, action, _executer, target, _positive, effectText);
			}

			RegisterOrUnregisterSkillStats(_skill, _executer, target, true, true);

			//refreshing a skill is basically removing the effect, resarting time countdown and reapply effect again
			if (_refreshed)
			{
				action.SetAsRefreshed();
			}

			// The callback undoes the stat registration made just above when the action ends.
			action.StartExecutingAction(delegate ()
			{
				RegisterOrUnregisterSkillStats(_skill, _executer, target, false, true);
			});
		}
	}

	/// <summary>
	/// Stat modifiers go on the target, while damage conditions go on the executer. Both come from
	/// the skill level the executer holds. Null entries in either list are skipped.
	/// </summary>
	void RegisterOrUnregisterSkillStats(SkillScriptableObject _skill, AbstractFighter _executer, AbstractFighter _target, bool _register, bool _passive)
	{
		var skillLevelIndex = 0;
		if (_executer.HasData())
		{
			skillLevelIndex = _executer.Data.GetSkillLevel(_skill.ID(), _passive);
		}
		SkillScriptableObject.SkillLevel skillLevel = _skill[skillLevelIndex];

		//apply other statModifiers
		foreach (FighterStatModifierSO.SerializableFighterStatModifier fighterStatModifier in skillLevel.statsModifiers)
		{

			if (fighterStatModifier == null) 
			{
				continue;
			}

			if (_register)
			{
				_target.MyStats.RegisterStatModifier(fighterStatModifier);
			}
			else
			{
				_target.MyStats.UnregisterStatModifier(fighterStatModifier);
			}
		}

		//apply some weakness or strength
		foreach (DamageCondition.DamageConditionSerializable damageConditionRule in skillLevel.damageModifiers)
		{

			if (damageConditionRule == null) 
			{
				continue;
			}

			if (_register)
			{
				_executer.RegisterDamageCondition(damageConditionRule);
			}
			else
			{
				_executer.UnregisterDamageConditions(damageConditionRule);
			}
		}
	}

	/// <summary>
	/// Lists the fighters a dragged skill may snap to, filtered by AddFighterIfAvailable. An area
	/// of -1 or 0 accepts every fighter on the chosen side. A positive area keeps only those in
	/// range. For example, 1.6 rounds to 2 hexes.
	/// </summary>
	AbstractFighter[] GetAvailableTargets(SkillScriptableObject skill, AbstractFighter _executer, SkillTarget _skillTarget)
	{
		List<AbstractFighter> availableFightersList = new List<AbstractFighter>();
		if (_skillTarget == SkillTarget.FLOOR)
		{
			// Floor skills consider every fighter returned by GetFighters(true).
			AbstractFighter[] allTargets = CombatManager.Instance.GetFighters(true);
			foreach (AbstractFighter fighter in allTargets)
			{
				AddFighterIfAvailable(fighter, ref availableFightersList);
			}
		}
		//ally
		else if (_skillTarget == SkillTarget.MYSELF)
		{
			// A non-player executer gets no candidates for a self-targeted skill.
			if (_executer.IsPlayer == false)
			{
				return availableFightersList.ToArray();
			}
			AddFighterIfAvailable(_executer, ref availableFightersList);
		}
		//enemy or ally
		else if (_skillTarget == SkillTarget.ENEMY || _skillTarget == SkillTarget.SOME_ALLY)
		{
			// For ENEMY the flag is the inverse of the executer's side, and for SOME_ALLY it is
			// the same side.
			bool enemies = _skillTarget != SkillTarget.SOME_ALLY ? !_executer.IsPlayer : _executer.IsPlayer;
			int level = 0;
			if (_executer.HasData())
			{
				level = _executer.Data.GetSkillLevel(skill.ID());
			}
			int skillArea = Mathf.RoundToInt(skill.GetArea(level));

			AbstractFighter[] allTargets = CombatManager.Instance.GetFighters(enemies);
			foreach (AbstractFighter fighter in allTargets)
			{
				bool applyAction = false;

				if (skillArea == -1 || skillArea == 0)
				{
					applyAction = true;
				}
				else
				{
					applyAction = CombatManager.Instance.Grid.CheapInAttackRange(_executer, fighter, skillArea, enemies);
				}
				if (applyAction)
				{
					AddFighterIfAvailable(fighter, ref availableFightersList);
				}
			}
		}
		return availableFightersList.ToArray();
	}

	/// <summary>
	/// Skips fighters for which IsGrounded is true, and fighters involved in a memorable death as
	/// either executer or receiver.
	/// </summary>
	void AddFighterIfAvailable(AbstractFighter _fighter, ref List<AbstractFighter> _availableFighters)
	{
		bool _dead = _fighter.IsGrounded();
		bool _terrified = _fighter.MemorableDeathExecuter != AbstractFighter.MEMORABLE_DEATHS.None ||
						  _fighter.MemorableDeathReceiver != AbstractFighter.MEMORABLE_DEATHS.None;
		if (!_dead && !_terrified)
		{
			_availableFighters.Add(_fighter);
		}
	}

	#region ACTION_CONTROLLERS
	/// <summary>
	/// Snaps the position to the centre of its hex and picks the action data for the executer's
	/// skill level. The skill is stored under "Skill" in the context, which is the entry
	/// GetAllActiveSkills and GetAllPassiveSkills read back.
	/// </summary>
	public T CreateNewActionController<T>(AbstractFighter _executer, AbstractFighter _target, SkillScriptableObject _skill, Vector3 _positon = new Vector3(), bool _passive = false) where T : ActionController
	{
		_positon = HexCoord.AtPosition(_positon).Position3D();
		int level = 0;
		if (_executer.HasData())
		{
			level = _executer.Data.GetSkillLevel(_skill.ID(), _passive);
		}
		ActionController.SerializableAction action = _skill.GetAcion(level);
		AbstractFighter receiver = _executer;
		AbstractFighter target = _target;
		Vector3 positon = _positon;
		Hashtable extraContext = new Hashtable();
		extraContext.Add("Skill", _skill);


		T actionController = ActionController.CreateNewActionController<T>(action, receiver, target, positon, extraContext);

		return actionController;
	}
	#endregion

	/// <summary>
	/// Uses the first touch when any touch exists, otherwise the mouse position. Target types
	/// without a case keep mask 0, which hits nothing.
	/// </summary>
	public RaycastHit GetSkillHit(SkillTarget _skillTarget, bool _hitExecuter = false)
	{
		Vector2 touchPosition = Vector2.zero;
		if (Input.touches.Length > 0)
		{
			Touch touch = Input.GetTouch(0);
			touchPosition = touch.position;
		}
		else
		{
			touchPosition = Input.mousePosition;
		}

		var ray = ScreenResolutionChanger.RtCamera.ScreenPointToRay(touchPosition);

		//When sending only a message, it checks if the ray ray hits a game object, not looking for any Component. However, 
		//if the detected object has one attached, the Message will be sent to the Component.
		LayerMask mask = 0;
		switch (_skillTarget)
		{
			case SkillTarget.MYSELF:
				mask = playerGladiatorsMask;
				break;
			case SkillTarget.SOME_ALLY:
				mask = playerGladiatorsMask;
				break;
			case SkillTarget.ENEMY:
				mask = _hitExecuter ? playerGladiatorsMask : enemyGladiatorsMask;
				break;
			case SkillTarget.FLOOR:
				mask = floorMask;
				break;
		}

		RaycastHit hit;
		hit = default(RaycastHit);
		// On a miss the default hit is returned, whose transform is null; callers test that before
		// using the point.
		Physics.SphereCast(ray, 0.25f, out hit, 99f, mask);

		return hit;
	}

	/// <summary>
	/// Returns null when the fighter has no registries or none holds this exact skill object.
	/// </summary>
	SkillRegistry GetSkillRegistry(AbstractFighter _who, ActiveSkillSO _skill) {
		SkillRegistry skillRegistry = null;
		string id = _who.GetFighterId();
		if (playerSkills.ContainsKey(id))
		{
			foreach (SkillRegistry sSkillRegistry in playerSkills[id])
			{
				if (sSkillRegistry.skill == _skill)
				{
					skillRegistry = sSkillRegistry;
					break;
				}
			}
		}
		return skillRegistry;
	}
	
	public int GetSkillUses(AbstractFighter _who, ActiveSkillSO _skill)
	{
		// -1 signals that no registry exists for this fighter and skill.
		int uses = -1;
		SkillRegistry skillRegistry = GetSkillRegistry(_who, _skill);
		if (skillRegistry != null)
		{
			uses = skillRegistry.uses;
		}
		return uses;
	}

	void IncreaseSkillUsesAndLastCost(AbstractFighter _who, ActiveSkillSO _skill, int _lastCost)
	{
		SkillRegistry skillRegistry = GetSkillRegistry(_who, _skill);
		if (skillRegistry != null)
		{
			skillRegistry.uses++;
			skillRegistry.lastCost = _lastCost;
		}
	}

	/// <summary>
	/// Skills without a registry, and first uses, cost the base points for the level. Otherwise the
	/// cost is base + floor(base × curve(uses) × uses). For example, base 10, uses 2 and a curve
	/// value of 0.25 give 10 + 5 = 15.
	/// </summary>
	public int GetSkillFinalCost(AbstractFighter _who, ActiveSkillSO _skill)
	{
		int skillLevel = 0;
		if (_who.HasData())
		{
			skillLevel = _who.Data.GetSkillLevel(_skill.ID());
		}
		SkillRegistry skillRegistry = GetSkillRegistry(_who, _skill);
		if (skillRegistry == null)
		{
			return _skill.GetSkillPoints(skillLevel);
		}
		int uses = skillRegistry.uses;
		int finalCost = 0;

		if (uses == 0)
		{
			finalCost = _skill.GetSkillPoints(skillLevel);
		}
		else
		{
			int baseCost = _skill.GetSkillPoints(skillLevel);
			finalCost = baseCost + Mathf.FloorToInt(baseCost * skillCostModifierByUses.Evaluate(uses) * uses);
		}

		return finalCost;
	}

	/// <summary>
	/// Always returns the id through _actionId, even when the result is false, so the caller can
	/// use it as the map key.
	/// </summary>
	private bool IsPassiveSkillAlreadyApplied(AbstractFighter _executer, AbstractFighter _target, PassiveSkillSO _skill, out string _actionId)
	{
		_actionId = GetActionId(_executer, _target, _skill);

		return _skill.avoidDuplicates && passiveSkillsDuplicateList.ContainsKey(_actionId);
	}

	/// <summary>
	/// Concatenates executer id, target id and skill id with no separator. A fighter without data
	/// uses its object name, and a null target reuses the executer id. For example, "12", "3" and
	/// "x" give "123x".
	/// </summary>
	string GetActionId(AbstractFighter _executer, AbstractFighter _target, SkillScriptableObject _skill)
	{
		string ownId = !_executer.HasData() ? _executer.name : _executer.Data.id;
		string tarId = null;

		if (_target != null)
		{
			tarId = !_target.HasData() ? _target.name : _target.Data.id;
		}
		else
		{
			tarId = ownId;
		}
		string skillId = _skill.ID();
		string actionId = string.Format("{0}{1}{2}", ownId, tarId, skillId);

		return actionId;
	}

	/// <summary>
	/// Returns an active skill if it exist. "Exist" means just there is an action controller holding it.
	/// </summary>
	public ActionController GetActiveSkillIfExist(AbstractFighter _executer, AbstractFighter _target, SkillScriptableObject _skill)
	{
		// Returns null when no running action holds this executer, target and skill.
		ActionController activeSkill = null;

		string actionId = GetActionId(_executer, _target, _skill);

		if (activeSkillsDuplicateList.ContainsKey(actionId))
		{
			activeSkill = activeSkillsDuplicateList[actionId];
		}

		return activeSkill;
	}

	/// <summary>
	/// Returns all active skill instance with same type that is being applied to the given target
	/// </summary>
	public List<ActionController> GetAllActiveSkills(AbstractFighter _target, SkillScriptableObject _skill)
	{
		// Matches on the target instance and on skill ID, so running copies of the skill from any
		// executer are collected.
		List<ActionController> skills = new List<ActionController>();
		foreach (KeyValuePair<string, ActionController> skillPair in activeSkillsDuplicateList)
		{
			ActionController skill = skillPair.Value;
			if(skill.Target == _target)
			{
				ActiveSkillSO contextEntry = skill.GetContextEntry<ActiveSkillSO>("Skill");
				if(contextEntry != null && contextEntry.ID() == _skill.ID())
				{
					skills.Add(skill);
				}
			}
		}
		return skills;
	}

	/// <summary>
	/// Returns all passive skill instance with same type that is being applied to the given target
	/// </summary>
	public List<ActionController> GetAllPassiveSkills(AbstractFighter _target, SkillScriptableObject _skill)
	{
		// Same matching as GetAllActiveSkills, over the passive duplicate map. That map only holds
		// skills with avoidDuplicates set.
		List<ActionController> skills = new List<ActionController>();
		foreach (KeyValuePair<string, ActionController> skillPair in passiveSkillsDuplicateList)
		{
			ActionController skill = skillPair.Value;
			if (skill.Target == _target)
			{
				PassiveSkillSO contextEntry = skill.GetContextEntry<PassiveSkillSO>("Skill");
				if (contextEntry != null && contextEntry.ID() == _skill.ID())
				{
					skills.Add(skill);
				}
			}
		}
		return skills;
	}

	/// <summary>
	/// Toggles the skills for the click and the drag of skills.
	/// </summary>
	/// <param name="_toggle">If set to <c>true</c> _toggle.</param>
	void ToggleSkillsClickAndDrag(bool _toggle)
	{
		// Turning this off stops Update at once, but keeps the drag source and selections until
		// the next selection or round reset.
		skillClickDragUpdate = _toggle;
	}
	#endregion
}
