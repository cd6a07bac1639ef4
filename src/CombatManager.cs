/*
 * Runs one combat scene as a singleton MonoBehaviour. Initialize loads the match snapshot, music,
 * traps and intro, spawns both teams asynchronously, and then moves a finite-state machine into
 * its intro state. Nested FSM states drive the flow: intro, then idle with optional fighter
 * placement, then StartCombat into the combat state. The combat state counts kills and hands off
 * to last death and then next round, which either rebuilds the arena and returns to idle or goes
 * on to results and chests before Exit leaves the scene. Fighters gather in tempFightersList until
 * StartCombat copies them into the fighters array, and lookups read the temporary list while that
 * array is empty.
 */
using GameSparks.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Settworks.Hexagons;

public class CombatManager : MonoBehaviour
{
    /// <summary>
    /// Key of this class's CombatRandom stream. SetSeeds seeds it from the snapshot seed, and
    /// CheckMemorableDeath draws from it, so the rolls repeat for the same seed.
    /// </summary>
    public static string seedID = "Combat";
    /// <summary>
    /// Localization keys for the title and body of the error window that
    /// HandleReplayVerificationFailed opens.
    /// </summary>
    private static string REPLAY_ERROR_TITLE_KEY = "REPLAY_ERROR_TITLE";
    private static string REPLAY_ERROR_MSG_KEY = "REPLAY_ERROR_MSG";
    /// <summary>
    /// InstantiateAndInitializeFighter gives attackers the player tag and layer and defenders the
    /// enemy ones. GetFighters and FilterGladiatorsByTag read team membership back from the
    /// GameObject tag.
    /// </summary>
    public string playerTag = "Player";
    public string enemyTag = "Enemy";
    public string playerLayer = "Player";
    public string enemyLayer = "Enemy";
    /// <summary>
    /// Combat roster. StartCombat fills it from tempFightersList, and ClearAllFighters empties it.
    /// While it is empty, GetFighters and GetFighter read tempFightersList instead.
    /// </summary>
    public AbstractFighter[] fighters;
    /// <summary>
    /// Passed to Exit, to OnExit listeners and to the video recorder. Exit itself branches only on
    /// REPLAY_EXIT, MATCH_ENDED, CHAINED_MATCH_NEXT_COMBAT and MATCH_ENDED_BACK_TO_MAP, and every
    /// other value falls through to the default scene routing.
    /// </summary>
    public enum EXIT_REASON
    {
        SURRENDER_BEFORE_BATTLE,
        SURRENDER_DURING_BATTLE,
        TIME_OUT,
        CONNECTION_LOST,
        MATCH_ENDED,
        FIND_NEXT,
        REPLAY_EXIT,
        ERROR,
        EXIT,
		CHAINED_MATCH_GIVE_UP,
		CHAINED_MATCH_NEXT_COMBAT,
        MATCH_ENDED_BACK_TO_MAP,
        NO_ENERGY
    }

    public delegate void HandleFighterAdded(AbstractFighter _fighter, bool _isPlayer);
    public delegate void HandleInitialization(CombatManager _combatManager);
    public delegate void HandleLastDeathState(bool _gameOver, bool _surrender, bool _thereAreMoreRounds);
    public delegate void HandleNextRound(bool _gameOver);
    public delegate void HandleShowingChest(MatchResult _matchResult, ChestController _chest, float _animationTime);
    public delegate void HandleShowingMultiChests(MatchResult _matchResult, MultiChestsController _multiChestController, float _animationTime);
    public delegate void HandleShowingResults(MatchResult _matchResult, float _animationTime);

    /// <summary>
    /// Zero-based index into the snapshot's per-round lists. NextRoundState raises it only after a
    /// won round, so a lost round that is retried keeps the same index.
    /// </summary>
    public int RoundIndex { get; private set; }
    public FENLAREXGrid Grid { get; private set; }
    public SkillsManager SkillsManager { get; private set; }
    public TurnsManager TurnsManager { get; private set; }
    public CombatTimeController CombatTimeController { get; private set; }
    /// <summary>
    /// Fighters collected before combat: scene fighters, fighters loaded from the snapshot, and
    /// manually placed ones. StartCombat copies it into fighters and then clears it, and
    /// RemoveFighterFromTempList takes entries out during placement.
    /// </summary>
    private List<AbstractFighter> tempFightersList = new List<AbstractFighter>();
    public BaseMatch BaseMatch { get; private set; }
    public MatchSnapshot MatchSnapshot { get; private set; }
    public SerializableChainedMatch ChainedMatch { get; private set; }
    /// <summary>
    /// A chained match exists only when InitializeForChainedMatch set ChainedMatch before
    /// Initialize ran.
    /// </summary>
    public bool IsChainedMatch => ChainedMatch != null;
    public MatchResult MatchResults { get; private set; }
    public CombatDebugCamera CombatCamera { get; private set; }
    public bool ExploreMode { get; set; }
    public CombatStats Stats { get; set; }
    public List<FighterClassRestrictionsSV> ClassRestrictions { get; private set; }
    public ReplayManager ReplayManager { get; private set; }
    /// <summary>
    /// Non-null only after InitializeForReplay. IsReplayAvailable derives from it, and it switches
    /// results, exit and event tracking to replay behaviour.
    /// </summary>
    public MatchResult ReplayMatchResult { get; private set; }
    public bool CombatPaused { get; private set; }
    public bool IsReplayAvailable => ReplayMatchResult != null;
    /// <summary>
    /// Set by NextRoundState when a lost round is replayed. StartCombat and SelectPowerUpState then
    /// initialize only the player's skill points, and they do so as a first round.
    /// </summary>
    public bool IsRoundRetry { get; private set; }
    public FSM Fsm { get; private set; }

	public float defaultTimeScale = 1f;
    public float stepStartDelay = 0.35f;
	public AnimationCurve damageArmorRelation;
    public float damagePercentBecauseOfTraps = 20f;
    public float damagePercentBecauseHitOnWall = 10f;
    public float memorableDeathDebugProbability = 0.5f;
	public MatchIntro MatchIntro { get; private set; }
	/// <summary>
	/// NextRoundState appends one result per finished round. ShowingResultsState reads the last
	/// entry, and AddPlayerFighterManually scans it backwards for a fighter's health.
	/// </summary>
	public List<MatchResult.RoundResult> RoundResults { get; private set; }

    /// <summary>
    /// Read by SetControlMode at combat start. PLAYER_MANUAL splits the teams, DEFINED_BY_STATE
    /// leaves each fighter's mode untouched, and any other value is applied to every fighter.
    /// </summary>
    public enum AUTO_MODE
    {
        DEFINED_BY_STATE,
        MANUAL,
        SEMI_AUTO,
        FULL_AUTO,
        PLAYER_MANUAL,
        NONE
    }

    /// <summary>
    /// Maps a match type to the combat module prefab that SearchAndInitializeModule instantiates.
    /// The first entry with a matching type wins, and defaultModule covers types with no entry.
    /// </summary>
    [System.Serializable]
    public class ModuleTypeAndPrefab
    {
        public MatchTypes type;
        public CombatModule modulePrefab;
    }

	public AUTO_MODE autoMode;
    public AudioClip mainMusic;
    public AudioClip musicForDefensiveConfig;
    public bool skipIntro;
    public AudioClip surrenderSound;
    public FighterStatSO healthStat;
    public AudioClip mapJingleFx;
    public ModuleTypeAndPrefab[] moduleTypesAndPrefabs;
    public CombatModule defaultModule;
    public ScreenResolutionChanger screenResolutionChanger;
    public string dragFighterAreaTag = "DragFighterArea";
    /// <summary>
    /// World distance used twice. It is the minimum gap between a placed fighter and any enemy, and
    /// it is the world radius of the NavMesh obstacle carved around each enemy in
    /// UpdateDraggingArea.
    /// </summary>
    public float placeFighterSecurityMargin = 5f;
    public int debugSeed = -1;
    /// <summary>
    /// In development or debug builds, a non-null value is appended to the active skills of every
    /// fighter spawned through InstantiateAndInitializeFighter.
    /// </summary>
    public ActiveSkillSO testTargetSkillForAllFighters;
    public SkillPointsManager skillPointsManagerPlayer;
    public SkillPointsManager skillPointsManagerEnemy;

	/// <summary>
	/// Singleton reference set in Awake and cleared in OnDestroy. Nested states and callbacks reach
	/// the manager through it as well as through their owner field.
	/// </summary>
	[UnityEngine.HideInInspector]
	public static CombatManager Instance;
	public float saveRollModifierByLevelDifference = 0.05f;

    /// <summary>
    /// Both dates use local time. GetCombatLengthInSeconds measures from combatStartedDate and
    /// freezes the end at combatEndDate once results or chests are showing.
    /// </summary>
    private DateTime combatStartedDate;
    private DateTime combatEndDate;

    /// <summary>
    /// True from the moment an enemy NavMesh obstacle is added until UpdateVisibleMeshArea has
    /// rebuilt the drag mesh. Placement clicks are rejected during that window.
    /// </summary>
    private bool updatingNavMesh;
    /// <summary>
    /// Raised when AddPlayerFighterManually starts spawning and lowered in the arena-enter
    /// animation callback. CanStartCombat returns false while it is set.
    /// </summary>
    private bool instantiatingPlayerFighter;

	private CombatModule CombatModule { get; set; }

    private NewCombatHud newCombatHud;
    /// <summary>
    /// Tagged scene object whose mesh shows where fighters may be dropped. UpdateVisibleMeshArea
    /// rebuilds it from the NavMesh, idle shows it, and the intro and combat start hide it.
    /// </summary>
    private GameObject dragVisibleArea;


    //dictionary to save dead fighters per team. String is the db fighter id and int the round they died.
    Dictionary<string, int> deadAttackerFighters = new Dictionary<string, int>();
    /// <summary>
    /// Written by CombatState.HandleOnKill: player-side kills go to the attacker dictionary above
    /// and all others go here. Only a fighter's first death is stored, and IsFighterDead picks
    /// between the two dictionaries with its flag.
    /// </summary>
    Dictionary<string, int> deadDefenderFighters = new Dictionary<string, int>();
    /// <summary>
    /// Fighters removed from play but still needed for lookups. Surrender and NextRoundState add to
    /// it, GetFighter searches it when asked to include the dead, and a won round clears it.
    /// </summary>
    List<AbstractFighter> deadPlayerFightersInThisRound = new List<AbstractFighter>();
    /// <summary>
    /// Reusable buffer for FilterGladiatorsByTag. Each call clears it, and callers get their own
    /// array from ToArray.
    /// </summary>
    List<AbstractFighter> filteredFightersCache = new List<AbstractFighter>();



    // NEW FSM
    public SkillsAIDirector skillsAIDirector;

    /// <summary>
    /// Serialized state objects. Awake registers all nine with the FSM, and transitions pass these
    /// exact instances to ChangeState.
    /// </summary>
    public IntroState introState;
    public IdleState idleState;
    public PlaceFighterState placeFighterState;
    public LastDeathState lastDeathState;
    public ShowingResultsState shwoingResultsState;
    public CombatState combatState;
    public ShowingChestState chestState;
    public NextRoundState nextRoundState;
    public SelectPowerUpState selectPowerUpState;

    /// <summary>
    /// Entry state after fighters load. It plays either the camera's built-in intro or a campaign
    /// MatchIntro, then moves to idle or straight into combat.
    /// </summary>
    [System.Serializable]
    public class IntroState : FSM.FSMState
    {
        private CombatManager myOwner;

        public override void Init()
        {
            base.Init();
            myOwner = owner as CombatManager;
        }

        public override void Enter(Hashtable _hashtable)
        {
            // The drop area stays hidden while the intro plays. IdleState turns its renderer back
            // on.
            myOwner.dragVisibleArea.GetComponent<Renderer>().enabled = false;

            // Without a MatchIntro the camera runs its own intro and returns its length. The state
            // waits that long, or zero seconds when skipIntro is set, before switching to idle.
            if (myOwner.MatchIntro == null)
            {
                if (!myOwner.skipIntro)
                {
                    float introDuration = Camera.main.GetComponent<CombatDebugCamera>().StartIntro(null);
                    myOwner.StartCoroutine(DelayedChangeState(introDuration));
                }
                else
                {
                    myOwner.StartCoroutine(DelayedChangeState(0f));
                }
            }
            else
            {
                // With a campaign intro, fighters switch to intro status and the intro's end event
                // decides the next state instead of a timer.
                Camera.main.GetComponent<CombatDebugCamera>().StartIntro(myOwner.MatchIntro);

                foreach(AbstractFighter f in myOwner.GetFighters())
                {
                    f.ChangeStatusToIntro();
                }

                myOwner.MatchIntro.OnIntroEnds += HandleOnIntroEnds;
                myOwner.MatchIntro.InitializeIntro();
            }
        }

        void HandleOnIntroEnds()
        {
            // Unsubscribes first, so the handler does not run again if the same intro object fires
            // its end event a second time.
            myOwner.MatchIntro.OnIntroEnds -= HandleOnIntroEnds;

            myOwner.StartCoroutine(myOwner.UpdateVisibleMeshArea());

            // The intro asset decides whether the match skips the placement phase and starts
            // combat directly.
            if (myOwner.MatchIntro.startCombatWhenEnds)
            {
                myOwner.StartCombat();
            }
            else
            {
                myOwner.GoToIdleState();
            }
        }

        private IEnumerator DelayedChangeState(float _delay)
        {
            yield return new WaitForSeconds(_delay);

            // The coroutine can outlive a destroyed manager, so the state change is skipped when
            // the owner is gone.
            if (myOwner != null)
            {
                ChangeState(myOwner.idleState);
            }
        }

        public override void Update()
        {
            base.Update();
        }

		/// <summary>
		/// However the intro ends, every fighter is returned to idle when the state is left.
		/// </summary>
		public override void Exit (FSM.FSMState _nextState)
		{
			base.Exit (_nextState);

            foreach(AbstractFighter f in myOwner.GetFighters())
            {
                f.ChangeStateToIdle();
            }
		}
    }

    /// <summary>
    /// Waiting state between phases. Placement, power-up selection and StartCombat are all entered
    /// from here by outside calls.
    /// </summary>
    [System.Serializable]
    public class IdleState : FSM.FSMState
    {
        private CombatManager myOwner;

        public override void Init()
        {
            base.Init();
            myOwner = owner as CombatManager;
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            // The drop area is reactivated as well as made visible, because HideDragArea
            // deactivates the whole object when combat starts.
            GameObject go = myOwner.dragVisibleArea;
            if (go != null)
            {
                go.SetActive(true);
                go.GetComponent<Renderer>().enabled = true;
            }
        }

        public override void Update()
        {
            base.Update();
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
        }
    }


    public static event HandleInitialization OnCombatStarted;
    public static event HandleInitialization OnAllEnemiesInitialized;
	public event HandleShowingResults OnShowingResults;
    public event HandleLastDeathState OnLastDeathState;
    public event HandleNextRound OnNextRoundConfigured;
	public event HandleShowingChest OnShowingChest;
	public event HandleShowingMultiChests OnShowingMultiChests;
    public event HandleFighterAdded OnFighterAdded;
    public event HandleFighterAdded OnFighterRemoved;
	public event Action<EXIT_REASON> OnExit;
	public event Action<bool> OnAutoModeModified;

	/// <summary>
	/// Handles one grid click to drop a fighter. It validates the cell, starts an asynchronous
	/// spawn, and returns to idle straight away.
	/// </summary>
	[System.Serializable]
    public class PlaceFighterState : FSM.FSMState
    {
		/// <summary>
		/// Raised with true once a click passes every check, before the fighter has actually
		/// spawned.
		/// </summary>
		public event Action<FighterData, bool> OnFighterPlaced;
        /// <summary>
        /// Non-null while a validated placement is still spawning. Further clicks are ignored until
        /// the spawn callback clears it.
        /// </summary>
        public FighterData FighterBeingPlaced { get; private set; }
        public AudioClip wrongPositionClip;
		public GameObject placeFighterFeedback;
		protected CombatManager myOwner;
		protected FighterData fighterData;
        public string outisdeGridErrorKey = "OUTISDE_GRID_ERROR";
        public string occupiedCellErrorKey = "OCCUPIED_CELL_ERROR";
        public string trapCellErrorKey = "TRAP_CELL_ERROR";
        public string minimumDistanceError = "MINIMUM_DISTANCE_ERROR";
        /// <summary>
        /// Forwarded to AddPlayerFighterManually. That value becomes the attacker flag, which picks
        /// the tag and layer of the spawned fighter.
        /// </summary>
        public bool isPlayer = true;


		public override void Init()
		{
			base.Init ();
			myOwner = owner as CombatManager;
            // Pre-caches the placement feedback effect so the first click does not pay for
            // creating it.
            ParticleSystemManager.Instance.CacheParticleSystem(placeFighterFeedback, false);
		}

		public override void Enter(Hashtable _parameters)
		{
			base.Enter (_parameters);

			// Without FighterData the click handler is never subscribed, and the state ignores
			// input until something changes it.
			if (!_parameters.ContainsKey ("FighterData")) {
				return;
			}

			fighterData = _parameters ["FighterData"] as FighterData;
			myOwner.Grid.OnCellClicked += HandleOnCellClicked;
		}

		public override void Exit(FSM.FSMState _nextState)
		{
			base.Exit(_nextState);

			myOwner.Grid.OnCellClicked -= HandleOnCellClicked;
		}

		/// <summary>
		/// Checks run in order, and each later check runs only while validPosition is still true,
		/// so the first failure sets the message. For example, a cell outside the grid never
		/// reaches the trap or distance checks.
		/// </summary>
		void HandleOnCellClicked (HexCoord _point)
		{
            // Clicks that land while a UI element is selected, or when no EventSystem exists, are
            // treated as UI clicks and ignored.
            if(EventSystem.current == null)
            {
                return;
            }

            GameObject goUi = EventSystem.current.currentSelectedGameObject;
            if (goUi != null)
            {
                return;
            }

            if(FighterBeingPlaced != null)
            {
                return;
            }

            bool validPosition = true;
            string errorMessage = string.Empty;

			if (!myOwner.Grid.IsInsideGrid (_point)) {
                errorMessage = RebornLocalization.Get(outisdeGridErrorKey);
                validPosition = false;
			}

            FENLAREXGridCell cell = null;

            if (validPosition)
            {
                cell = myOwner.Grid.GetCell(_point);
            }

			if (validPosition && !cell.IsAccessible (null)) {
                errorMessage = RebornLocalization.Get(occupiedCellErrorKey);
				validPosition = false;
			}

			// A cell that cannot be stood on reports the outside-grid message, not a separate one.
			if (validPosition && !cell.CanStay) {
                errorMessage = RebornLocalization.Get(outisdeGridErrorKey);
                validPosition = false;
			}

            if (validPosition && cell.IsATrap())
            {
                //Not allowed to stay in a cell with a trap, even when is not active
                errorMessage = RebornLocalization.Get(trapCellErrorKey);
                // Trap cells are rejected whatever state the trap is in.
                validPosition = false;
            }

            // While the NavMesh is being re-carved the sampling check below would use stale data,
            // so the click is refused with the occupied message.
            if(validPosition && myOwner.updatingNavMesh)
            {
                errorMessage = RebornLocalization.Get(occupiedCellErrorKey);
                validPosition = false;
            }

            if(validPosition)
            {
                // Distance is measured in world units from the cell centre to each living
                // enemy-tagged fighter. With a margin of 5, an enemy 4.8 units away rejects the
                // cell.
                foreach(AbstractFighter f in myOwner.GetFighters(false))
                {
                    Vector3 distance = _point.Position3D() - f.transform.position;
                    float distanceMagnitude = distance.magnitude;

                    if(distanceMagnitude <= myOwner.placeFighterSecurityMargin)
                    {
                        errorMessage = RebornLocalization.Get(minimumDistanceError);
                        validPosition = false;
                        break;
                    }
                }

                if (validPosition)
                {
                    NavMeshHit hit = new NavMeshHit();
                    // Samples the NavMesh near floor height within 0.3 units. Enemy obstacles
                    // carve holes of the security margin's radius, so this fails near enemies as
                    // well as off the walkable area, and both cases report the distance message.
                    if (!NavMesh.SamplePosition(new Vector3(_point.Position3D().x, 0.03f, _point.Position3D().z), out hit, 0.3f, NavMesh.AllAreas))
                    {
                        errorMessage = RebornLocalization.Get(minimumDistanceError);
                        validPosition = false;
                    }
                }
            }

            if(!validPosition)
            {
                ErrorMessageManager.Instance.ShowError(errorMessage, true);

                SoundManager.Instance.Play2DSound(wrongPositionClip, SoundManager.SoundMangerAudiomixers.Combat);
                return;
            }

			ParticleSystemManager.Instance.Emit (placeFighterFeedback, _point.Position3D() + Vector3.up * 0.1f, false);

			// New fighters face the arena centre at hex (0,0) until the spawn callback turns them
			// toward the nearest enemy.
			Quaternion intialRotation = Quaternion.LookRotation (new HexCoord (0, 0).Position3D() - _point.Position3D());

            // Set before the asynchronous spawn, so clicks arriving before the callback clears it
            // are dropped.
            FighterBeingPlaced = fighterData;

			if (OnFighterPlaced != null) {
				OnFighterPlaced (fighterData, true);
			}

            // The callback runs when the instance is ready. It releases the placement lock and
            // aims the body and IK at the nearest enemy-tagged fighter.
            CombatManager.Instance.AddPlayerFighterManually(fighterData, _point.Position3D(), intialRotation, isPlayer, (AbstractFighter _newFighter) =>
            {
                FighterBeingPlaced = null;
                GameObject[] enemies = GameObject.FindGameObjectsWithTag(myOwner.enemyTag);
                AbstractFighter[] fighters = new AbstractFighter[enemies.Length];
                for (int i = 0; i < enemies.Length; i++)
                {
                    fighters[i] = enemies[i].GetComponent<AbstractFighter>();
                }

                AbstractFighter nearestEnemy = myOwner.Grid.GetNearestEnemy(_newFighter, fighters);
                if (nearestEnemy != null)
                {
                    _newFighter.FighterMovementRotation.LookAtPoint(nearestEnemy.GetPoint().Position3D(), rotate: true);
                    _newFighter.MyIk.SetTarget(nearestEnemy.MyTransform, true);
                }
            });

			// The state returns to idle at once, and Exit unsubscribes the click handler. The
			// spawn callback above finishes later regardless.
			ChangeState (myOwner.idleState);
		}
    }




    /// <summary>
    /// Active while fighters battle. It counts living fighters per side from the roster and
    /// switches to LastDeathState when either count reaches zero.
    /// </summary>
    [System.Serializable]
    public class CombatState : FSM.FSMState
    {
        public AudioClip crowdBoo;
        public AudioClip crowdCheers;

        /// <summary>
        /// Extra wait, in seconds, before the first turn holder acts in each combat.
        /// </summary>
        private static readonly float INITIAL_DELAY = 1.4f;

        private CombatManager myOwner;

        /// <summary>
        /// Not reset in Enter, so these totals keep counting across rounds. NextRoundState compares
        /// the player total with the number of fighters able to fight.
        /// </summary>
        public int TotalPlayerKilledFighters { get; private set; }
        public int TotalEnemyKilledFighters { get; private set; }

        /// <summary>
        /// Living fighters per side for the current round. Enter recounts them from the roster, and
        /// HandleOnKill decrements them.
        /// </summary>
        private int remainingPlayerFighters;
        private int remainingEnemyFighters;


        public override void Init()
        {
            base.Init();
            myOwner = owner as CombatManager;
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            bool playerIsAttacker = myOwner.PlayerIsAttacker();

            // The skills AI is re-initialized on every entry with both sides' difficulties and the
            // side the local user plays.
            myOwner.skillsAIDirector.Initialize(myOwner.BaseMatch, myOwner, myOwner.BaseMatch.skillsAIDifficultyForPlayer, myOwner.BaseMatch.skillsAIDifficultyForEnemy, playerIsAttacker);

            remainingPlayerFighters = 0;
            remainingEnemyFighters = 0;
            // Every roster fighter is counted by IsPlayer, subscribed for its death, and reset to
            // idle.
            foreach (AbstractFighter fighter in myOwner.fighters)
            {
                if (fighter.IsPlayer)
                {
                    this.remainingPlayerFighters++;
                }
                else
                {
                    remainingEnemyFighters++;
                }

                fighter.MyLifeModule.OnKill += HandleOnKill;
                fighter.ChangeStateToIdle();
            }

            // The first turn target gets the initial delay. The list is expected to hold at least
            // one fighter.
            AbstractFighter attacker = myOwner.TurnsManager.GetListOfTurnTargets()[0] as AbstractFighter;
            attacker.SetDelayWhenStepStarts(INITIAL_DELAY);

            // When steps do not advance on their own, nothing starts the first step here.
            if (myOwner.TurnsManager.autoStepsIncrease)
            {
                myOwner.TurnsManager.StartNextStep();
            }

            myOwner.CombatCamera.GoToCombat();
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            // Unsubscribes every roster fighter, including fighters that HandleOnKill already
            // unsubscribed.
            foreach (AbstractFighter fighter in myOwner.fighters)
            {
                fighter.MyLifeModule.OnKill -= HandleOnKill;
            }
        }

        public override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// The dead fighter is unsubscribed at once, so a repeated kill event from it is not
        /// counted twice.
        /// </summary>
        private void HandleOnKill(GameObject _who)
        {
            AbstractFighter fighter = _who.GetComponent<AbstractFighter>();
            _who.GetComponent<LifeModule>().OnKill -= HandleOnKill;
            if (fighter.IsPlayer)
            {
                TotalPlayerKilledFighters += 1;
                remainingPlayerFighters--;

                SoundManager.Instance.Play2DSound(crowdBoo, SoundManager.SoundMangerAudiomixers.Combat);

                // Only the first death of a fighter id is stored, together with the round it
                // happened in.
                if (!myOwner.deadAttackerFighters.ContainsKey(fighter.GetFighterId()))
                {
                    myOwner.deadAttackerFighters.Add(fighter.GetFighterId(), CombatManager.Instance.RoundIndex);
                }
            }
            else
            {
                TotalEnemyKilledFighters += 1;
                remainingEnemyFighters--;

                SoundManager.Instance.Play2DSound(crowdCheers, SoundManager.SoundMangerAudiomixers.Combat);

                if (!myOwner.deadDefenderFighters.ContainsKey(fighter.GetFighterId()))
                {
                    myOwner.deadDefenderFighters.Add(fighter.GetFighterId(), CombatManager.Instance.RoundIndex);
                }
            }

            // The enemy side is tested first. The last enemy dying leads to gameOver false, and
            // the last player fighter dying leads to gameOver true.
            if (remainingEnemyFighters == 0)
            {
                ChangeState(myOwner.lastDeathState, new Hashtable
                {
                    {"gameOver", false}
                });
            }
            else if (remainingPlayerFighters == 0)
            {
                ChangeState(myOwner.lastDeathState, new Hashtable
                {
                    {"gameOver", true}
                });
            }
        }
    }

    /// <summary>
    /// Short pause after a side is wiped out or the player surrenders. It stops the AI and camera,
    /// lets the winners celebrate, then hands off to NextRoundState.
    /// </summary>
    [System.Serializable]
	public class LastDeathState : FSM.FSMState
	{
		private CombatManager myOwner;
		private bool gameOver;
        private bool surrender;

        public override void Init ()
		{
			base.Init ();
			myOwner = owner as CombatManager;
        }

		public override void Enter(Hashtable _parameters)
		{
			base.Enter (_parameters);
            // gameOver must be present in the parameters, while surrender is optional and defaults
            // to false.
            gameOver = (bool)_parameters["gameOver"];
            surrender = false;
            if (_parameters.ContainsKey("surrender"))
            {
                surrender = (bool)_parameters["surrender"];
            }


            myOwner.skillsAIDirector.StopAllAndReset();
            
            // The combat camera's own FSM is frozen for this state and re-enabled in Exit.
            myOwner.CombatCamera.Fsm.enabled = false;
            OnGoingMatchController.Instance.EndOnGoingMatch();
            // After a win the next index is tested, and after a loss the current one is. With
            // maxRounds 3 and RoundIndex 2, a win gives 3 < 3, which is false, so no rounds
            // remain.
            bool thereAreMoreRounds = myOwner.ThereAreMoreRounds (!gameOver);
            if (myOwner.OnLastDeathState != null) {
                myOwner.OnLastDeathState (gameOver, surrender, thereAreMoreRounds);
            }

            // The final round or a surrender waits 2.5 seconds before moving on, and a round that
            // continues waits 1.5.
            if(surrender || !thereAreMoreRounds)
            {
                myOwner.StartCoroutine(DelayedStateChange(2.5f, surrender));
            }
            else
            {
                myOwner.StartCoroutine(DelayedStateChange(1.5f, surrender));
            }

            AbstractFighter[] winningFighters;

            // Picks the winning side: enemy-tagged fighters if the player lost, otherwise
            // player-tagged. Conditions are ignored because FilterGladiatorsByTag returns nobody
            // while this state is active.
            if (gameOver)
            {
                winningFighters = CombatManager.Instance.GetFighters(false, null, true);
            }
            else
            {
                winningFighters = CombatManager.Instance.GetFighters(true, null, true);
            }

            // Hacky condition to prevent dancing for fighters with active proc.conds
            foreach (AbstractFighter fighter in winningFighters)
            {
              if (fighter.IsConditionActive() == false) {
                Celebration(fighter);
              }
            }
        }

		public override void Exit(FSM.FSMState _nextState)
		{
			base.Exit (_nextState);

			myOwner.CombatCamera.Fsm.enabled = true;
		}

		/// <summary>
		/// Carries the stored gameOver and the given surrender flag into NextRoundState under its
		/// parameter keys.
		/// </summary>
		private IEnumerator DelayedStateChange(float _delay, bool _surrender)
		{
			yield return new WaitForSeconds (_delay);

            ChangeState(myOwner.nextRoundState, new Hashtable
            {
                {NextRoundState.GAME_OVER_PARAM_KEY, gameOver},
                {NextRoundState.SURRENDER_PARAM_KEY, _surrender}
            });
        }

        /// <summary>
        /// Dead fighters are skipped, and any living one is sent the win trigger.
        /// </summary>
        private void Celebration(AbstractFighter _fighter)
        {
            if (!_fighter.IsDead())
            {
                if (_fighter.MyAnimator.GetCurrentAnimatorStateInfo(0).IsTag("IdleAnimationStateTag"))
                {
                    _fighter.MyAnimator.SetTrigger("win");
                }
                else
                {
                    _fighter.MyAnimator.SetTrigger("win");
                }
            }
        }
    }

    /// <summary>
    /// Final screen. It ends the match, or reads the recorded result in a replay, then lines up the
    /// player's fighters between two anchors and clears the rest of the arena.
    /// </summary>
    [System.Serializable]
    public class ShowingResultsState : FSM.FSMState
    {
        public string fighterPositionLeftAnchorTag = "ShowingResultsFighterPositionLeft";
        public string fighterPositionRightAnchorTag = "ShowingResultsFighterPositionRight";
        public ParticleSystem levelUpParticles;
        private CombatManager myOwner;
        private bool gameOver;

        public override void Init()
        {
            base.Init();
            myOwner = owner as CombatManager;
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            // Freezes the combat end time that GetCombatLengthInSeconds uses from now on.
            myOwner.combatEndDate = DateTime.Now;
            EndGameFighterInfo.OnLevelUp += HandleAnimationLevelUp;
            float currentMusicVolume = SoundManager.Instance.GetMusicVolume();
            // Halves the current music volume. A value of 0.8 becomes 0.4.
            SoundManager.Instance.SetMusicVolume(currentMusicVolume * 0.5f);
            gameOver = (bool)_parameters["gameOver"];
            bool surrender = false;
            if(_parameters.ContainsKey("surrender"))
            {
                surrender = (bool)_parameters["surrender"];
            }

            // Any step still running is interrupted and the turns manager is disabled, so no
            // action continues behind the results screen.
            if (myOwner.TurnsManager.StepTarget != null)
            {
                myOwner.TurnsManager.InterruptCurrentStep(myOwner.TurnsManager.StepTarget);
                myOwner.TurnsManager.enabled = false;
            }

            RecordVideoManager.Instance.RecordCombatFinish(CombatManager.EXIT_REASON.MATCH_ENDED);

            MatchResult result = null;
            // In a replay the recorded result decides the outcome, overriding the gameOver flag
            // that was passed in.
            if (myOwner.IsReplayAvailable)
            {
                result = myOwner.ReplayMatchResult;
                myOwner.ReplayManager.StopReplay();

                if (result.IAmTheWinner())
                {
                    gameOver = false;
                }
                else
                {
                    gameOver = true;
                }
            }
            else
            {
                // A live match builds its result here. The callback stops replay recording with
                // the final result when recording is enabled.
                result = MatchsFactory.Instance.EndMatch(myOwner, myOwner.RoundResults, myOwner.MatchSnapshot, gameOver, surrender, (MatchResult _result) =>
                {
                    if (myOwner.RecordReplay())
                    {
                        myOwner.ReplayManager.StopRecording(_result);
                    }
                });


                GameFSM.Instance.combatState.lastCombatResult = result;

                EventTracker.Instance.CombatEnd(myOwner, result);
            }

            myOwner.MatchResults = result;

            float animTime = myOwner.CombatCamera.GoToShowingResultsState();

            if (myOwner.OnShowingResults != null)
            {
                myOwner.OnShowingResults(result, animTime);
            }

            // Only the count of player-side fighters matters here: it sets how far apart the
            // lineup slots are.
            AbstractFighter[] quieroReanimarme = myOwner.GetFighters(true);

            GameObject fighterPositionLeft = GameObject.FindGameObjectWithTag(fighterPositionLeftAnchorTag);
            GameObject fighterPositionRight = GameObject.FindGameObjectWithTag(fighterPositionRightAnchorTag);

            // Without both anchors the method stops here. Lineup, enemy removal, trap hiding and
            // the time-scale lock are all skipped.
            if (fighterPositionLeft == null || fighterPositionRight == null)
            {
                return;
            }

            // The direction points from the right anchor to the left one, and the distance is
            // split into count+1 gaps. With anchors 6 apart and 2 fighters, slots fall 2 and 4
            // units from the left anchor toward the right.
            Vector3 direction = fighterPositionLeft.transform.position - fighterPositionRight.transform.position;
            float distance = direction.magnitude;

            float incrementDistance = distance / (quieroReanimarme.Length + 1);

            int lastRoundIndex = myOwner.RoundResults.Count - 1;
            MatchResult.RoundResult roundResult = myOwner.RoundResults[lastRoundIndex];

            // The last round's winner or loser dictionary is used, depending on whether the local
            // user won that round.
            Dictionary<string, MatchResult.FighterResult> listFighters = roundResult.IAmTheWinner(GameFSM.userSaveGame.GetUserInfo().GetUserId()) ? roundResult.winnerFightersResults : roundResult.loserFighterResults;

            int counter = 0;
            foreach (KeyValuePair<string, MatchResult.FighterResult> item in listFighters)
            {
                // Dead fighters are included in the search. Missing or inactive fighters are
                // skipped without using a slot, because counter only advances for fighters that
                // are placed.
                AbstractFighter fighter = CombatManager.Instance.GetFighter(item.Key, true);

                if (fighter == null)
                    continue;

                if (!fighter.gameObject.activeSelf)
                    continue;

                Vector3 fighterPosition = fighterPositionLeft.transform.position - direction.normalized * incrementDistance * (counter + 1);
                Quaternion fighterOrientation = fighterPositionLeft.transform.rotation;

                fighter.ToShowingResults(result.IAmTheWinner(), fighterPosition, fighterOrientation);

                counter++;
            }

            // Living enemy-tagged fighters fade out, and every trap in the scene is stopped and
            // hidden.
            foreach (AbstractFighter f in myOwner.GetFighters(false))
            {
                f.ToDissapearState(true);
            }

            foreach (TrapController tc in FindObjectsOfType<TrapController>())
            {
                tc.StopAndHideTrap(true);
            }

            myOwner.CombatTimeController.GuaranteeNormalTimeAndBlock();
        }

        /// <summary>
        /// Raised for a fighter id that levelled up. The particle plays in every case, but the
        /// level-up animation only plays after a win.
        /// </summary>
        private void HandleAnimationLevelUp(string _id)
        {
            AbstractFighter f = ((CombatManager)CombatManager.Instance).GetFighter(_id);
            ParticleSystemManager.Instance.Emit(levelUpParticles.gameObject, f.transform.position, true);
            if (!gameOver)
                f.MyAnimator.SetTrigger("doLevelUp");
        }


        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            EndGameFighterInfo.OnLevelUp -= HandleAnimationLevelUp;
        }

        public override void Update()
        {
            base.Update();
        }

        public bool HasWon()
        {
            return !gameOver;
        }
    }

	/// <summary>
	/// Shows reward chests after results. It spawns either one chest or a grid of chests under
	/// scene anchors, or exits the match when there is nothing to show.
	/// </summary>
	[System.Serializable]
	public class ShowingChestState : FSM.FSMState
	{
        public string chestPositionAnchorTag = "ShowingChestPositionAnchor";

        public MultiChestsAnchors MultiChestsAnchors { get; private set; }

        [Header ("Multi Chest")]
        public float probabilityToShowMultiChests = 1f;
        public float multichestRowSpace = 1f;
        public float multiChestColumnSpace = 1f;
        public int chestRowCount = 3;
        public int chestColumnCount = 3;
        public float rowExtraScaleMult = .2f;
        public float rowExtraZOffsets = .2f;

		public ChestController chestPrefab;
		private CombatManager myOwner;


		public override void Init()
		{
			base.Init ();

            myOwner = owner as CombatManager;
            // The multi-chest anchors are looked up once, when the state is initialized.
            this.MultiChestsAnchors = FindObjectOfType<MultiChestsAnchors>();
		}

		public override void Enter (Hashtable _parameters)
		{
			base.Enter (_parameters);
            // Replays show no chests and exit with MATCH_ENDED straight away.
            if(myOwner.IsReplayAvailable)
            {
                myOwner.Exit(global::CombatManager.EXIT_REASON.MATCH_ENDED);
            }
            else
            {
                if (myOwner.MatchResults.multiChests)
                {
                    EventTracker.Instance.MultiChestOpened(myOwner.MatchSnapshot);

                    // Chests spawn at 70% of the camera move. A 2-second camera animation spawns
                    // them after 1.4 seconds.
                    float camAnimationDuration = myOwner.CombatCamera.GoToShowingChestState(true);
                    myOwner.StartCoroutine(DelayedShowMultiChests(camAnimationDuration * 0.7f));
                }
                else
                {
                    // A single chest appears only when the user won and the result holds at least
                    // one saveable reward. Otherwise the match exits.
                    bool someReward = myOwner.MatchResults.randomRewardsRegistry.saveableRewards.Count > 0;
                    bool iWin = myOwner.MatchResults.IAmTheWinner();

                    if (iWin && someReward)
                    {
                        float camAnimationDuration = myOwner.CombatCamera.GoToShowingChestState(false);
                        myOwner.StartCoroutine(DelayedShowChest(camAnimationDuration * 0.7f));
                    }
                    else
                    {
                        myOwner.Exit(CombatManager.EXIT_REASON.MATCH_ENDED);
                    }
                }
            }
        }

		private IEnumerator DelayedShowChest(float _delay)
		{
			yield return new WaitForSeconds (_delay);

            // If the anchor is missing, no chest is created and OnShowingChest is not raised.
            GameObject chestAnchor = GameObject.FindGameObjectWithTag(chestPositionAnchorTag);

            if (chestAnchor != null)
			{
				ChestController chest = Instantiate (chestPrefab) as ChestController;
				chest.transform.position = chestAnchor.transform.position;
				chest.transform.rotation = chestAnchor.transform.rotation;

                if (myOwner.OnShowingChest != null)
                {
                    // Listeners receive the spawn delay as the animation time.
                    myOwner.OnShowingChest(myOwner.MatchResults, chest, _delay);
                }
            }
		}

        private IEnumerator DelayedShowMultiChests(float _delay)
        {
            yield return new WaitForSeconds(_delay);

            if(this.MultiChestsAnchors != null)
            {
                // Sized by the anchor count and filled row by row, column by column. The rows and
                // columns are expected to add up to that count.
                ChestController[] chestsArray = new ChestController[this.MultiChestsAnchors.GetAnchorsCount()];
                int counter = 0;

                for (int row = 0; row < this.MultiChestsAnchors.rows.Length; row++)
                {
                    for (int column = 0; column < this.MultiChestsAnchors.rows[row].columns.Length; column++)
                    {
                        Transform anchor = this.MultiChestsAnchors.rows[row].columns[column];

                        ChestController chest = Instantiate(chestPrefab);
                        // Chests spawn closed and waiting, and each is locked once it lands, so
                        // the multi-chest controller decides when they open.
                        chest.openAutomatically = false;
                        chest.idleSound = null; // this disables the initial play chest sound action
                        chest.Animator.SetBool("enableWait", true);
                        chest.transform.SetParent(anchor, false);
                        chest.transform.localPosition = Vector3.zero;
                        chest.transform.rotation = anchor.rotation;
                        chest.OnChestHitGround += (ChestController _chest) =>
                        {
                            _chest.ToggleCanBeOpened(false);
                        };

                        chestsArray[counter] = chest;
                        counter++;
                    }

                    // Pauses 0.3 seconds after each row so the rows drop in one after another.
                    yield return new WaitForSeconds(0.3f);
                }

                // Set the multiple chests instances for our multiple chest controller singleton instance ;).
                MatchsFactory.Instance.multiChestController.SetChests(chestsArray);

                if (myOwner.OnShowingMultiChests != null)
                {
                    myOwner.OnShowingMultiChests(myOwner.MatchResults, MatchsFactory.Instance.multiChestController,_delay);
                }
            }
        }
    }

	/// <summary>
	/// Decides what follows a finished round. It records the round result, then either goes to
	/// ShowingResultsState or resets the arena and loads the next or repeated round.
	/// </summary>
	[System.Serializable]
	public class NextRoundState : FSM.FSMState
	{
		public static readonly string GAME_OVER_PARAM_KEY = "gameOver";
		public static readonly string SURRENDER_PARAM_KEY = "surrender";

		public bool GameOver { get; private set; }
        public bool Surrender { get; private set; }

		private CombatManager myOwner;

		public override void Init()
		{
			base.Init ();
			myOwner = owner as CombatManager;
		}

		public override void Enter(Hashtable _parameters)
		{
            // Used below, IsRoundRetry ends up equal to GameOver, so a lost round that continues
            // is flagged as a retry.
            bool mustBeGameOver = true;

			base.Enter (_parameters);
			
			GameOver = (bool)_parameters[GAME_OVER_PARAM_KEY];
            Surrender = (bool)_parameters[SURRENDER_PARAM_KEY];

            bool allPlayerFightersAreDead = AreAllPlayerFightersDead();
            bool thereAreMoreRounds = myOwner.ThereAreMoreRounds(!GameOver);
            // Results are shown when the player has no fighters left to bring in, when no rounds
            // remain, or on surrender.
            bool goToShowingResults = allPlayerFightersAreDead || !thereAreMoreRounds || Surrender;


            // A round result is stored after a win or when going to results. A lost round that
            // will be retried adds nothing.
            if (!GameOver || goToShowingResults)
            {
                MatchResult.RoundResult roundResult = MatchsFactory.Instance.EndRound(myOwner, myOwner.MatchSnapshot, GameOver, Surrender, null);
                myOwner.RoundResults.Add(roundResult);
            }

            if (goToShowingResults)
            {
                ChangeState(myOwner.shwoingResultsState, new Hashtable
                {
                    { "gameOver", GameOver },
                    { "surrender", Surrender }
                });
            }
            else
            {
                myOwner.IsRoundRetry = GameOver == mustBeGameOver;

                // Every dead fighter of either side is kept for lookups and faded out before the
                // arena is cleared.
                foreach (AbstractFighter fighter in myOwner.GetFighters())
                {
                    if (!fighter.IsDead())
                    {
                        continue;
                    }

                    myOwner.deadPlayerFightersInThisRound.Add(fighter);

                    fighter.ToDissapearState(false);
                }

                // After a win the round index advances, and player skill points grow with it while
                // enemy points reset. The next round's snapshot is generated from the current
                // player positions.
                if (!GameOver)
                {
                    myOwner.RoundIndex += 1;
                    myOwner.skillPointsManagerPlayer.IncreasePointsForNewRound(myOwner.RoundIndex);
                    myOwner.skillPointsManagerEnemy.ResetSkillPoints();
                    List<Vector3> playerPositions = new List<Vector3>();

                    bool myFightersAreAttackers = CombatManager.Instance.PlayerIsAttacker();
                    AbstractFighter[] myFighters = CombatManager.Instance.GetFighters(myFightersAreAttackers);

                    for (int i = 0; i < myFighters.Length; i++)
                    {
                        playerPositions.Add(myFighters[i].GetPoint().Position3D());
                    }

                    MatchsFactory.Instance.GenerateNewRoundSnapshot(myOwner.MatchSnapshot, myOwner.BaseMatch.GetCombatModeSO<RoundsCombatMode>(),  myOwner.RoundIndex, playerPositions);
                                        
                    // Clearing here means only a retried round keeps its dead fighters available
                    // to GetFighter.
                    myOwner.deadPlayerFightersInThisRound.Clear();
                }

                myOwner.CombatTimeController.ChangeToState(global::CombatTimeController.CombatTimeControllerStates.NORMAL, true);
                myOwner.TurnsManager.Reset();
                myOwner.Grid.ResetForNewRound();
                myOwner.ToggleAutoMode(false);
                // Emptying both lists lets FightersInitializationForNewRound rebuild
                // tempFightersList from the living fighters.
                myOwner.ClearAllFighters();

                myOwner.StartCoroutine(RoundInitialization(GameOver));
            }
		}

        /// <summary>
        /// Picks the player's info by side and compares the running kill total with the fighters
        /// able to fight. A count of 0 yields false; 3 of 3 killed yields true.
        /// </summary>
        private bool AreAllPlayerFightersDead()
        {
            bool playerFightersAreAttackers = CombatManager.Instance.PlayerIsAttacker();
            MatchSnapshot.MatchPlayerInfo playerInfo = playerFightersAreAttackers ? myOwner.MatchSnapshot.playerInfo : myOwner.MatchSnapshot.enemyInfo;
            return (playerInfo.fightersCountThatCanCombat != 0 && myOwner.combatState.TotalPlayerKilledFighters == playerInfo.fightersCountThatCanCombat);
        }

        /// <summary>
        /// Waits out the camera reset, refreshes the drop area, re-initializes fighters with new
        /// enemies only after a win, notifies listeners, then returns to idle.
        /// </summary>
        private IEnumerator RoundInitialization(bool _gameOver)
		{
            float time = myOwner.CombatCamera.ResetForNewRound();

            yield return new WaitForSeconds(time);
            myOwner.StartCoroutine(myOwner.UpdateVisibleMeshArea());

            yield return myOwner.StartCoroutine(myOwner.FightersInitializationForNewRound(!_gameOver));

            if (myOwner.OnNextRoundConfigured != null)
            {
                myOwner.OnNextRoundConfigured(_gameOver);
            }

            ChangeState(myOwner.idleState);
           
		}
	}

    /// <summary>
    /// Re-initializes skill points for the upcoming round using the same rules as StartCombat.
    /// </summary>
    [System.Serializable]
    public class SelectPowerUpState : FSM.FSMState
    {
        private CombatManager myOwner;

        public override void Init()
        {
            base.Init();
            myOwner = owner as CombatManager;
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            if (!myOwner.IsRoundRetry)
            {
                myOwner.skillPointsManagerPlayer.Initialize(myOwner.FilterGladiatorsByTag("Player", myOwner.fighters), myOwner.FilterGladiatorsByTag("Enemy", myOwner.fighters), myOwner.RoundIndex == 0, myOwner.RoundIndex);
                myOwner.skillPointsManagerEnemy.Initialize(myOwner.FilterGladiatorsByTag("Enemy", myOwner.fighters), myOwner.FilterGladiatorsByTag("Player", myOwner.fighters), true, myOwner.RoundIndex);
            }
            else
            {
                myOwner.skillPointsManagerPlayer.Initialize(myOwner.FilterGladiatorsByTag("Player", myOwner.fighters), myOwner.FilterGladiatorsByTag("Enemy", myOwner.fighters), true, myOwner.RoundIndex);
            }
        }
    }

    /// <summary>
    /// Uses the first prefab entry whose type matches the snapshot and falls back to defaultModule.
    /// The instance is parented under the manager and given this manager.
    /// </summary>
    public void SearchAndInitializeModule(MatchSnapshot _matchSnapshot)
    {
        ModuleTypeAndPrefab prefab = null;

        foreach(ModuleTypeAndPrefab item in moduleTypesAndPrefabs)
        {
            if(item.type == _matchSnapshot.type)
            {
                prefab = item;
                break;
            }
        }

        CombatModule module = null;

        if (prefab != null)
        {
            module = Instantiate(prefab.modulePrefab) as CombatModule;
        }
        else
        {
            module = Instantiate(defaultModule) as CombatModule;
        }
        
        module.transform.SetParent(transform, false);
        module.Initialize(this);
    }

    /// <summary>
    /// Runs when replay verification fails. It is ignored while the game is exiting and only acts
    /// during a replay.
    /// </summary>
    public void HandleReplayVerificationFailed()
    {
        if(GameFSM.Instance.IsExitting)
        {
            return;
        }

        if (IsReplayAvailable)
        {
            TogglePause(true);

            string title = RebornLocalization.Get(REPLAY_ERROR_TITLE_KEY);
            string message = RebornLocalization.Get(REPLAY_ERROR_MSG_KEY);

            // Pauses the combat until the error window is closed. Outside developer mode it then
            // applies round 0's recorded outcome: winners get their recorded health and losers
            // drop to zero life.
            newCombatHud.OpenErrorWindow(title, message, () =>
            {
                TogglePause(false);

                bool developerMode = Debug.isDebugBuild || DeveloperMenu.DeveloperMenuEnabled;
                MatchResult.RoundResult result = ReplayMatchResult.GetRoundResult(0);

                if (!developerMode)
                {
                    foreach (KeyValuePair<string, MatchResult.FighterResult> item in result.winnerFightersResults)
                    {
                        AbstractFighter f = CombatManager.Instance.GetFighter(item.Key);

                        if (f != null)
                        {
                            f.MyLifeModule.SetLifeProgress(item.Value.normalizedHealth);
                        }
                    }

                    foreach (KeyValuePair<string, MatchResult.FighterResult> item in result.loserFighterResults)
                    {
                        AbstractFighter f = CombatManager.Instance.GetFighter(item.Key);

                        if (f != null)
                        {
                            f.MyLifeModule.SetLifeProgress(0f);
                        }
                    }
                }
            });
        }
    }

    //--------------------------------------------------UNITY MESSAGES------------------------------------------------------

    private void Awake()
    {
        // Runs before Initialize. It sets the singleton, caches scene managers and components, and
        // registers every state with a new FSM, which later state changes depend on.
        Instance = this;

        RoundResults = new List<MatchResult.RoundResult>();
        ScreenResolutionChanger resolutionChanger = Instantiate(screenResolutionChanger);
        resolutionChanger.Initialize(Camera.main, QualitySettingsConfigurator.Instance.resolutionMultiplier);
        Grid = FindObjectOfType<FENLAREXGrid>();

        SkillsManager = FindObjectOfType<SkillsManager> ();
		TurnsManager = FindObjectOfType<TurnsManager> ();
        CombatCamera = FindObjectOfType<CombatDebugCamera> ();
        CombatTimeController = GetComponent<CombatTimeController>();
        ReplayManager = GetComponent<ReplayManager> ();
        newCombatHud = FindObjectOfType<NewCombatHud>();
        
        this.Fsm = FSM.CreateFSM(this);
        this.Fsm.AddFSMState(introState, idleState, placeFighterState, lastDeathState, shwoingResultsState, combatState, chestState, nextRoundState, selectPowerUpState);

        dragVisibleArea = GameObject.FindGameObjectWithTag(dragFighterAreaTag);
        // Resets the global time scale, which persists across scenes, to this combat's default.
        Time.timeScale = defaultTimeScale;

        // Intro skipping is honoured only in debug builds.
        if (!Debug.isDebugBuild)
        {
            this.skipIntro = false;
        }
    }

    private void OnEnable()
    {
        // ReplayManager is cached in Awake, which Unity runs before OnEnable on the same object.
        ReplayManager.OnReplayVerificationFailed += HandleReplayVerificationFailed;
    }

    private void OnDisable()
    {
        ReplayManager.OnReplayVerificationFailed -= HandleReplayVerificationFailed;     
    }

    /// <summary>
    /// During combat only, Space switches speed by subtracting the current scale from the default
    /// and clamping. With a default of 1, the sequence runs 1 to 0.1, then 0.9, then back to 0.1.
    /// </summary>
    private void Update()
    {
        if (Fsm.GetCurrentState() == combatState)
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                Time.timeScale = defaultTimeScale - Time.timeScale;
                Time.timeScale = Mathf.Clamp(Time.timeScale, 0.1f, defaultTimeScale);                
            }
        }
    }

	/// <summary>
	/// Static events outlive this scene's instance, so their subscribers are dropped along with the
	/// singleton.
	/// </summary>
	void OnDestroy()
	{
		Instance = null;
		OnAllEnemiesInitialized = null;
		OnCombatStarted = null;
	}

    #region PUBLIC METHODS

    /// <summary>
    /// Entry point for a match. It loads the snapshot and base match, picks music, loads the trap
    /// preset and any season arena prefab, and sets restrictions and intro. It then starts the
    /// drop-area refresh and fighter loading and adds the combat module.
    /// </summary>
    public void Initialize(MatchSnapshot _match, bool _exploreMode)
	{
		MatchSnapshot = _match;
		ExploreMode = _exploreMode;
		BaseMatch = MatchSnapshot.LoadBaseMatch<BaseMatch>();

		Stats = new CombatStats();

		AudioClip matchMusic = null;
        // Defensive setup matches use their own music and silence the crowd.
        if (_match.type != MatchTypes.MULTIPLAYER_EVENT_CONFIG)
            matchMusic = mainMusic;
        else
            matchMusic = musicForDefensiveConfig;

		SoundManager.Instance.PlayMusic(matchMusic);

		if (_match.type == MatchTypes.MULTIPLAYER_EVENT_CONFIG)
		{
			BattleArenaSounds.Instance.StopCrowd ();
		}

        ScenarioTrapPreset.LoadPreset (MatchSnapshot.trapsConfis);

        // The season arena prefab is added only when the active season event is the one this match
        // belongs to.
        if(SeasonEventsManager.Instance.ThereIsASeasonEventActive() && MatchSnapshot.IsPartOfSinglePlayerEvent())
        {
            string eventId = this.MatchSnapshot.singlePlayerEventId;
            SerializableSeasonEvent seasonEvent = SeasonEventsManager.Instance.GetActiveSeasonEvent();
            if (seasonEvent.GetId() == eventId)
            {
                GameObject combatArenaPrefab = seasonEvent.LoadSeasonCustomPrefab(SerializableSeasonEvent.CustomPrefabType.CombatPrefab);
                Instantiate(combatArenaPrefab, Vector3.zero, Quaternion.identity);
            }
        }

		if (BaseMatch != null)
		{
			ClassRestrictions = BaseMatch.InitializeRestrictions();

            // Only campaign matches can carry an intro. Any other match, or a campaign match
            // without one, plays the arena jingle instead.
            CampaignMatch campaignMatch = BaseMatch as CampaignMatch;
			if (campaignMatch != null)
			{
				if (campaignMatch.intro != null)
				{
					MatchIntro = Instantiate (campaignMatch.intro) as MatchIntro;
					MatchIntro.transform.position = Vector3.zero;
				}
				else
				{
					BattleArenaSounds.Instance.PlayArenaJingle();
				}
			}
			else
			{
				BattleArenaSounds.Instance.PlayArenaJingle ();
			}
		}

		StartCoroutine(UpdateVisibleMeshArea());
		StartCoroutine(FightersInitialization());

        SearchAndInitializeModule(MatchSnapshot);
    }



	/// <summary>
	/// The replay result is stored before Initialize, so IsReplayAvailable already holds during
	/// loading; for example, the mission-opened event is skipped.
	/// </summary>
	public void InitializeForReplay(MatchResult _result)
	{
		ReplayMatchResult = _result;

		Initialize (_result.matchSnapshot, false);
	}

    /// <summary>
    /// ChainedMatch is set before Initialize, so IsChainedMatch already holds during loading and at
    /// combat start.
    /// </summary>
    public void InitializeForChainedMatch(SerializableChainedMatch _chainedMatch, MatchSnapshot _currentStageMatchSnapshot)
    {
        this.ChainedMatch = _chainedMatch;
        Initialize(_currentStageMatchSnapshot, false);
    }

    /// <summary>
    /// Prepares fighters already in the scene, loads both teams from the snapshot, waits for both
    /// callbacks, then enters the intro and ends the loading screen.
    /// </summary>
    private IEnumerator FightersInitialization()
    {
        bool enemyFightersInitialized = false;
        bool playerFightersInitialized = false;

        AbstractFighter[] fightersInScene = FindObjectsOfType <AbstractFighter> ();

        // Sorting by name gives the scene fighters a fixed order, which they keep in the roster.
        Array.Sort(fightersInScene, delegate (AbstractFighter fighter1, AbstractFighter fighter2)
        {
            return fighter1.name.CompareTo(fighter2.name);
        });

        foreach (AbstractFighter item in fightersInScene)
		{
			tempFightersList.Add (item);
			UpdateDraggingArea (item);
        }

        for (int i = 0; i < fightersInScene.Length; i++)
        {
            AbstractFighter gladiator = fightersInScene[i];
            // Pre-placed fighters start at full life without clamping, get fresh stats at the
            // maximum meta level, and have their skills registered.
            gladiator.Initialize(Grid, 1f, false);

			gladiator.MyStats.Initialize(0, FighterManager.GetMaxMetalevel(false), 0f, 0f);

            SkillsManager.RegisterSkills(gladiator, true);
        }


        bool playerIsAttacker = PlayerIsAttacker();
        InitializeFighters(MatchSnapshot.enemyInfo, !playerIsAttacker, (AbstractFighter[] _loadedFighters) =>
        {
            enemyFightersInitialized = true;
        });

        InitializeFighters(MatchSnapshot.playerInfo, playerIsAttacker, (AbstractFighter[] _loadedFighters) =>
        {
            playerFightersInitialized = true;
        });

        // Polls once per frame until both team callbacks have fired.
        while (!playerFightersInitialized || !enemyFightersInitialized)
        {
            yield return new WaitForEndOfFrame();
        }

        Fsm.ChangeState(introState);

        if(MatchIntro == null)
		{
			GameFSM.Instance.EndLoadingScreen ();

			SoundManager.Instance.Play2DSound(mapJingleFx, SoundManager.SoundMangerAudiomixers.Music);
		}
		else
		{
			// If the intro is still initializing, the loading screen stays up until its
			// OnInitialized event fires.
			if (MatchIntro.AlreadyInitialized)
			{
				GameFSM.Instance.EndLoadingScreen ();
			}
			else
			{
				MatchIntro.OnInitialized += delegate 
				{ 
					GameFSM.Instance.EndLoadingScreen ();
				};
			}
		}

		if (OnAllEnemiesInitialized != null)
		{
			OnAllEnemiesInitialized (this);
		}

        if(!IsReplayAvailable)
        {
            EventTracker.Instance.MissionOpened(this.MatchSnapshot);
        }
    }

	/// <summary>
	/// Resets surviving fighters for another round and rebuilds the temporary list. After a win it
	/// also spawns the next enemies and turns everyone toward their nearest opponent.
	/// </summary>
	private IEnumerator FightersInitializationForNewRound(bool _createNewEnemies)
	{
		bool enemyFightersInitialized = false;

		AbstractFighter[] fightersInScene = FindObjectsOfType <AbstractFighter> ();
        Array.Sort(fightersInScene, delegate (AbstractFighter fighter1, AbstractFighter fighter2)
        {
            return fighter1.name.CompareTo(fighter2.name);
        });


        foreach (AbstractFighter item in fightersInScene)
		{
			// Dead fighters are left out of the new round's temporary list.
			if (item.IsDead ())
			{
				continue;
            }

            item.ResetForNextRound();
            tempFightersList.Add (item);
			UpdateDraggingArea (item);
        }

		if (_createNewEnemies)
        {
            bool playerIsAttacker = PlayerIsAttacker();
            // New enemies rotate visibly toward their nearest opponent once loaded.
            InitializeFighters(MatchSnapshot.enemyInfo, !playerIsAttacker, (AbstractFighter[] _loadedFighters) =>
            {
                enemyFightersInitialized = true;
                for (int i = 0; i < _loadedFighters.Length; i++)
                {
                    AbstractFighter bastidor = _loadedFighters[i];
                    AbstractFighter nearestPlayer = Grid.GetNearestEnemy(bastidor);
                    if (nearestPlayer != null)
                    { 
                        bastidor.FighterMovementRotation.LookAtPoint(nearestPlayer.GetPoint().Position3D(), rotate: true);
                        bastidor.MyIk.SetTarget(nearestPlayer.MyTransform, false);
                    }
                }
            });

            while (!enemyFightersInitialized)
            {
                yield return new WaitForEndOfFrame();
            }

            // Survivors from the previous round are turned without the rotation animation.
            foreach (AbstractFighter bastidor in fightersInScene)
            {
                if (bastidor.IsDead())
                {
                    continue;
                }
                AbstractFighter nearestPlayer = Grid.GetNearestEnemy(bastidor);
                if (nearestPlayer != null)
                {
                    bastidor.FighterMovementRotation.LookAtPoint(nearestPlayer.GetPoint().Position3D(), rotate: false);
                    bastidor.MyIk.SetTarget(nearestPlayer.MyTransform, false);
                }
            }
        }

		if (OnAllEnemiesInitialized != null)
		{
			OnAllEnemiesInitialized (this);
		}
	}

    /// <summary>
    /// Seeds every combat random stream with the same snapshot seed. A replay that uses the same
    /// seed draws the same values from each stream.
    /// </summary>
    private void SetSeeds(uint randomSeed)
    {
        string methodName = "StartCombat";

        CombatRandom.SetSeed(CombatManager.seedID, randomSeed, methodName);
        CombatRandom.SetSeed(NewFighterAI.seedID, randomSeed, methodName);
        CombatRandom.SetSeed(SkillsAIDirector.AI_DIRECTOR_SEED_ID, randomSeed, methodName);
        CombatRandom.SetSeed(SkillsAIDirector.SEED_ID_DEFENDER_TIMER, randomSeed, methodName);
        CombatRandom.SetSeed(SkillsAIDirector.SEED_ID_ATTACKER_TIMER, randomSeed, methodName);

        CombatRandom.SetSeed(SkillsAIEvaluator.SEED_ID_FOR_ATTACKER, randomSeed, methodName);
        CombatRandom.SetSeed(SkillsAIEvaluator.SEED_ID_FOR_DEFENDER, randomSeed, methodName);
        CombatRandom.SetSeed(AbstractFighter.seedID, randomSeed, methodName);
        CombatRandom.SetSeed(DamageCondition.seedID, randomSeed, methodName);
        // The stream id is assigned before seeding, so that stream is registered under this key.
        DRAVOLIN.DependentRandom.seedID = "CombatManagerSeedId";
        CombatRandom.SetSeed(DRAVOLIN.DependentRandom.seedID, randomSeed, methodName);
        CombatRandom.SetSeed(HitActionController.seedID, randomSeed, methodName);
        CombatRandom.SetSeed("DashAction", randomSeed, methodName);
    }

    /// <summary>
    /// Applies autoMode to each fighter. In PLAYER_MANUAL, player fighters are manual and enemies
    /// full auto.
    /// </summary>
    private void SetControlMode(AbstractFighter[] _fighters)
    {
        foreach (AbstractFighter fighter in _fighters)
        {
            if (this.autoMode == AUTO_MODE.PLAYER_MANUAL)
            {
                if (fighter.IsPlayer)
                {
                    fighter.SetAutoMode(AUTO_MODE.MANUAL);
                }
                else
                {
                    fighter.SetAutoMode(AUTO_MODE.FULL_AUTO);
                }
            }
            else if (this.autoMode != AUTO_MODE.DEFINED_BY_STATE)
            {
                fighter.SetAutoMode(this.autoMode);
            }
        }
    }

    /// <summary>
    /// Spawns one side's fighters for the current round from parallel snapshot lists, where index i
    /// holds the id, position, rotation and scale of fighter i. The callback fires once the last
    /// enter animation finishes, or at once with an empty array when the round lists none.
    /// </summary>
    public void InitializeFighters(MatchSnapshot.MatchPlayerInfo _playerInfo, bool _isAttacker, Action<AbstractFighter[]> _callback)
    {
        RoundSnapshot round = _playerInfo.rounds[RoundIndex];
        List<AbstractFighter> listOfFighters = new List<AbstractFighter>();
        int fightersToLoad = round.fightersIds.Count;
        int fighterAdded = GetFighters(_isAttacker).Length;

        if(fightersToLoad == 0)
        {
            _callback(listOfFighters.ToArray());
            return;
        }

        for (int i = 0; i < round.fightersIds.Count; i++)
        {
            FighterData fightersData = _playerInfo.GetFighter(round.fightersIds[i]);

            Vector3 position = round.positions[i];
            Quaternion rotation = round.rotations[i];
            float scale = round.scales[i];
            // Defensive setup matches spawn at full health without clamping. Other matches use the
            // stored health.
            float normalizedHealth = MatchSnapshot.type != MatchTypes.MULTIPLAYER_EVENT_CONFIG ? fightersData.normalizedHealth : 1f;

            bool clampMaxHealth = MatchSnapshot.type == MatchTypes.MULTIPLAYER_EVENT_CONFIG ? false : true;
            InstantiateAndInitializeFighter(fightersData, position, rotation, scale, _isAttacker, normalizedHealth, clampMaxHealth, (AbstractFighter _fighter) =>
            {
                _fighter.ArenaEnterAnimation(()=> 
                {
                    listOfFighters.Add(_fighter);
                    tempFightersList.Add(_fighter);

                    if (OnFighterAdded != null)
                    {
                        OnFighterAdded(_fighter, _fighter.IsPlayer);
                    }
                    if (listOfFighters.Count == fightersToLoad)
                    {
                        _callback(listOfFighters.ToArray());
                    }
                }, false);
            });
        }
    }

    /// <summary>
    /// Requests an asynchronous fighter instance, then places, tags, layers, initializes and scales
    /// it before calling the callback.
    /// </summary>
    private void InstantiateAndInitializeFighter(FighterData _fightersData, Vector3 _position, Quaternion _orientation, float _scale, bool _isAttacker, float _lifeProgress, bool _clampMaxHealth, Action<AbstractFighter> _callback)
    {
        Action<GameObject, FighterData> onGetFighterInstance = (GameObject newFighter, FighterData fighterData) =>
        {
            newFighter.transform.position = _position;
            newFighter.transform.rotation = _orientation;

            AbstractFighter combatFighter = newFighter.GetComponent<AbstractFighter>();

            bool devMode = DeveloperMenu.DeveloperMenuEnabled || Debug.isDebugBuild;
            if (devMode && testTargetSkillForAllFighters != null)
            {
                combatFighter.activeSkills.Add(testTargetSkillForAllFighters);
            }

            if (combatFighter == null)
            {
                return;
            }

            // The attacker flag decides the tag and layer, and with them which team GetFighters
            // reports the fighter in.
            if (_isAttacker)
            {
                newFighter.tag = playerTag;

                newFighter.transform.MoveToLayer(LayerMask.NameToLayer(playerLayer));
            }
            else
            {
                newFighter.tag = enemyTag;

                newFighter.transform.MoveToLayer(LayerMask.NameToLayer(enemyLayer));
            }

            combatFighter.Initialize(Grid, _lifeProgress, _clampMaxHealth);


            FighterScaleHelper fighterScaleHelper = combatFighter.GetComponent<FighterScaleHelper>();
            if (fighterScaleHelper != null && !combatFighter.IsPlayer )
            {
                // Enemies at scale 1 in a match that uses combat scales take the helper's own
                // scale. Any other value is applied as given.
                bool fighterScaleFromRestriction = _scale == 1f && BaseMatch.useCombatFighterScales;

                if (fighterScaleFromRestriction)
                {
                    fighterScaleHelper.Initialize(combatFighter);
                }
                else
                {
                    fighterScaleHelper.Initialize(combatFighter, _scale);
                }
            }

            // Defenders carve a NavMesh obstacle and refresh the drop area so players cannot be
            // placed close to them.
            if (!_isAttacker)
            {
                this.UpdateDraggingArea(combatFighter);
            }

            _callback(combatFighter);
        };

        // Each side gets its stat bonus from the matching snapshot info.
        Dictionary<StatType, float> fightersStatBonus = null;

        if (_isAttacker)
        {
            fightersStatBonus = this.MatchSnapshot.playerInfo.fighterStatBonus;
        }
        else
        {
            fightersStatBonus = this.MatchSnapshot.enemyInfo.fighterStatBonus;
        }

        FighterManager.Instance.InstantiateAsyncFighter
        (_fightersData.id, _fightersData, true, true, 
            onGetFighterInstance, 
            fightersStatBonus, 
            FIGHTER_PREFABS.VISUAL, 
            FIGHTER_PREFABS.STATS, 
            FIGHTER_PREFABS.COMBAT);
    }

    /// <summary>
    /// Spawns a copy of the given fighter data at a chosen spot. Outside defensive setups, health
    /// comes from the data or the latest round result that contains the fighter.
    /// </summary>
    public void AddPlayerFighterManually(FighterData _fighterData, Vector3 _position, Quaternion _orientation, bool _isPlayer, Action<AbstractFighter> _fighterAddedCallback, bool _celebration = true)
    {
        FighterData fighterData = _fighterData.CreateCopy();

        float normalizedHealth = 1f;

        if (this.MatchSnapshot.type != MatchTypes.MULTIPLAYER_EVENT_CONFIG)
        {
            normalizedHealth = _fighterData.normalizedHealth;

            // I don't know, perhaps there is a better way to do this. Profile with care.
            if (RoundResults.Count > 0)
            {
                // Results are searched newest first. With two results where the fighter appears in
                // the last one, that entry's original health is used.
                for (int i = RoundResults.Count - 1; i >= 0; i--)
                {
                    MatchResult.RoundResult roundResult = RoundResults[i];

                    MatchResult.FighterResult fighterResult = roundResult.GetFighterResult(_fighterData.id, i, this.MatchSnapshot.playerInfo.id);

                    if (fighterResult != null)
                    {
                        normalizedHealth = fighterResult.originalNormalizedHealth;
                        break;
                    }
                }
            }
        }

        int fightersInScene = GetFighters(_isPlayer).Length;
        bool clampMaxHealth = MatchSnapshot.type == MatchTypes.MULTIPLAYER_EVENT_CONFIG ? false : true;

        instantiatingPlayerFighter = true;
        // The placement callback runs before the fighter joins the temporary list. OnFighterAdded
        // waits for the celebration animation and is not raised without it.
        InstantiateAndInitializeFighter(fighterData, _position, _orientation, 1f, _isPlayer, normalizedHealth, clampMaxHealth, (AbstractFighter _newFighter) =>
        {
			if (_fighterAddedCallback != null)
			{
				_fighterAddedCallback (_newFighter);
			}

            tempFightersList.Add(_newFighter);

			if (_celebration) 
			{
                _newFighter.ArenaEnterAnimation(() => 
                {
                    if (OnFighterAdded != null)
                    {
                        OnFighterAdded(_newFighter, _newFighter.IsPlayer);
                    }
                    instantiatingPlayerFighter = false;
                }, true);
			}
        });
    }

    /// <summary>
    /// Removes the first fighter whose data id matches. It plays the exit animation, fades its
    /// shadows and destroys it after 0.9 seconds.
    /// </summary>
    public void RemoveFighterFromTempList(string _id)
    {
        for (int i = 0; i < tempFightersList.Count; i++)
        {
            AbstractFighter fighter = tempFightersList[i];
            if (fighter.HasData() && fighter.Data.id == _id)
            {
                UpdateDraggingArea(fighter);

                tempFightersList.RemoveAt(i);
                if(OnFighterRemoved != null)
                {
                    OnFighterRemoved(fighter, fighter.IsPlayer);
                }
                fighter.MyAnimator.CrossFade("ExitArena", .2f);
                fighter.GetComponent<FloorMarksAndShadows>().FadeOutShadows();
                Destroy(fighter.gameObject, 0.9f);
                break;
            }
        }
    }

	/// <summary>
	/// Player fighters are ignored. Enemies get a carving capsule obstacle, and the drop-area
	/// rebuild is scheduled.
	/// </summary>
	void UpdateDraggingArea(AbstractFighter _fighter)
	{
		if (_fighter != null && !_fighter.IsPlayer)
		{
			NavMeshObstacle obstacle = _fighter.gameObject.AddComponent<NavMeshObstacle>();

            this.updatingNavMesh = true;

			obstacle.carving = true;
			obstacle.shape = NavMeshObstacleShape.Capsule;
			float scale = _fighter.transform.localScale.x;
			// Divides by scale so the world radius equals the margin. A scale of 2 and a margin of
			// 5 give a local radius of 2.5.
			obstacle.radius = (this.placeFighterSecurityMargin) / scale;

            StartCoroutine(UpdateVisibleMeshArea());
        }
	}


    /// <summary>
    /// Waits 0.35 seconds for carving to apply, then copies the whole NavMesh triangulation into
    /// the drop-area mesh. Each run clears updatingNavMesh when it finishes.
    /// </summary>
    private IEnumerator UpdateVisibleMeshArea()
    {
        yield return new WaitForSeconds(0.35f);

        // Unity's null check also catches a manager destroyed during the wait.
        if (this == null)
        {
            yield break;
        }

		GameObject dragVisibleAreaGO = this.dragVisibleArea;
		if(dragVisibleAreaGO != null)
		{
			NavMeshTriangulation navMesh = NavMesh.CalculateTriangulation();
			Mesh mesh = new Mesh();
			mesh.vertices = navMesh.vertices;
			mesh.triangles = navMesh.indices;
			mesh.UploadMeshData(false);

			dragVisibleAreaGO.GetComponent<MeshFilter> ().mesh = mesh;
		}

        this.updatingNavMesh = false;
    }

	/// <summary>
	/// Hides the drop area and strips the carving obstacles from every roster fighter once combat
	/// begins.
	/// </summary>
	private void HideDragArea()
	{
		GameObject go = dragVisibleArea;
		if(go != null)
		{
			go.SetActive (false);	
		}

		foreach(AbstractFighter f in this.fighters)
		{
			NavMeshObstacle obstacle = f.GetComponent<NavMeshObstacle>();
			if(obstacle != null)
			{
				Destroy (obstacle);
			}
		}
	}

	/// <summary>
	/// Leaves the combat. It notifies listeners, records the finish, optionally refunds costs,
	/// saves results and game state, then routes to the next scene according to the reason.
	/// </summary>
	public void Exit(EXIT_REASON _reason, bool _toLastScene = false, bool _returnMoney = false)
	{
		if (OnExit != null)
		{
			OnExit (_reason);
		}

        RecordVideoManager.Instance.RecordCombatFinish(_reason);

        if (_returnMoney)
        {
            foreach (FENLAREXResourcesCollection costResource in this.MatchSnapshot.costs)
            {
                FENLAREXResourcesManager.Instance.TryAdd(costResource.type , costResource.quantity);
            }
        }

        // Saves the match's game-state changes only for live matches that produced a result.
        if (MatchResults != null && !IsReplayAvailable)
		{
			this.BaseMatch.DoSaveGameOperationsBeforeExit(MatchResults);
		}

		if (_reason == CombatManager.EXIT_REASON.REPLAY_EXIT)
		{
			EventTracker.Instance.ReplayAbandonedEvent(this.ReplayMatchResult, GetCombatLengthInSeconds());
		}

		SaveGameManager.Instance.SaveGame();

        if(_reason == CombatManager.EXIT_REASON.MATCH_ENDED)
        {
            SaveGameManager.Instance.SaveGameSoftWithUpload("Match Ended");
        }

        // In a chained single-player event, an unfinished event continues to the next stage. A
        // finished one returns to the previous scene or the city.
        if (this.MatchSnapshot.IsPartOfSinglePlayerEvent() && _reason == EXIT_REASON.CHAINED_MATCH_NEXT_COMBAT)
        {
            SerializableSinglePlayerEvent singlePlayerEvent = SinglePlayerEventsManager.Instance.SearchEventInAllLists(this.MatchSnapshot.singlePlayerEventId);

            if (!singlePlayerEvent.HasFinished())
            {
                SinglePlayerEventData playerEventData = GameFSM.gameData.GetSinglePlayerEventData(singlePlayerEvent.GetId());
                MatchsFactory.GenerationDataForSnapshots generationData = null;
                // Without the player's event data the stage is picked with the current HQ level, as
                // the snapshot generation does.
                int hqLevel = GameFSM.gameData.GetHqLevel();
                if (playerEventData != null)
                {
                    generationData = playerEventData.generationDataForSnapshots;
                    hqLevel = playerEventData.playerHqLevelWhenJoined;
                }

                int newStageIndex = singlePlayerEvent.chainedMatches.GetNextStageIndex(this.MatchSnapshot.stageIndex, hqLevel);
                GameFSM.Instance.GoToSinglePlayerEventCombat(singlePlayerEvent, newStageIndex, generationData);
            }
            else if (_toLastScene )
            {
                GameFSM.Instance.ReturnToPreviousScene();
            }
            else
            {
                GameFSM.Instance.GoToCityScene(null, null);
            }
        }
        else if (_reason == EXIT_REASON.MATCH_ENDED_BACK_TO_MAP)
        {
            SaveGameManager.Instance.SaveGameSoftWithUpload("Match Ended");
            GameFSM.Instance.ReturnToPreviousScene();
        }
        else if (DeveloperMenu.DeveloperMenuEnabled && GameFSM.Instance.loadingState.PreviousScene == "DeveloperScene")
        {
            GameFSM.Instance.ReturnToPreviousScene();
        }
        else if (_toLastScene)
		{
			GameFSM.Instance.ReturnToPreviousScene ();
		}
		else
		{
			GameFSM.Instance.GoToCityScene(null, null);
		}
    }

    /// <summary>
    /// Ends this match without saving and starts another multiplayer combat at the same difficulty.
    /// BaseMatch must be a MultiplayerEvent for the cast to succeed.
    /// </summary>
    public void ExitAndFindNextMultiplayerEnemy()
    {
        if (this.OnExit != null)
        {
            this.OnExit(CombatManager.EXIT_REASON.FIND_NEXT);
        }

        RecordVideoManager.Instance.RecordCombatFinish(CombatManager.EXIT_REASON.FIND_NEXT);

        MultiplayerEvent evento = (MultiplayerEvent)this.BaseMatch;
        GameFSM.Instance.GoToMultiplayerCombat(evento, this.MatchSnapshot.difficulty, null, null, false);
    }

    /// <summary>
    /// Ends this match without saving and starts a revenge combat from the given summary.
    /// </summary>
    public void ExitAndRevengeThisCombat(MatchResultSummary _summary)
    {
        if (this.OnExit != null)
        {
            this.OnExit(CombatManager.EXIT_REASON.FIND_NEXT);
        }

        RecordVideoManager.Instance.RecordCombatFinish(CombatManager.EXIT_REASON.FIND_NEXT);

        GameFSM.Instance.GoToRevengeCombat(_summary);
    }

    /// <summary>
    /// Reloads the active scene, restarting the combat from scratch.
    /// </summary>
    public void Retry()
    {
        if (this.OnExit != null)
        {
            this.OnExit(CombatManager.EXIT_REASON.FIND_NEXT);
        }

        RecordVideoManager.Instance.RecordCombatFinish(CombatManager.EXIT_REASON.FIND_NEXT);
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

	public void GoToShowingChest()
	{
        Fsm.ChangeState (chestState);
	}

	/// <summary>
	/// The key must match the one PlaceFighterState.Enter reads.
	/// </summary>
	public void GoToPlaceFighter(FighterData _fighterData)
	{
        Fsm.ChangeState(placeFighterState, new Hashtable
        {
            { "FighterData", _fighterData }
        });
    }

	public void GoToIdleState()
	{
        Fsm.ChangeState(idleState);
    }

    public void GoToSelectPowerUpState()
    {
        Fsm.ChangeState(selectPowerUpState);
    }

    /// <summary>
    /// Every player-side fighter surrenders and is kept for dead lookups. The last-death flow then
    /// runs as a lost, surrendered match.
    /// </summary>
    public void Surrender()
    {
        foreach (AbstractFighter fighter in GetFighters(true))
        {
            fighter.ChangeStatusToSurrender();
            deadPlayerFightersInThisRound.Add(fighter);
        }
        SoundManager.Instance.Play2DSound(surrenderSound, SoundManager.SoundMangerAudiomixers.Combat);
        Fsm.ChangeState (lastDeathState,new Hashtable() {
            { "gameOver", true},
            { "surrender", true}
        });
    }
    
	/// <summary>
	/// Replaces the snapshot's player fighters with their current positions for this round, uploads
	/// it, and exits once the upload callback runs, whatever its result.
	/// </summary>
	public void UploadDefensiveConfigurationAndExit()
    {
        MatchSnapshot.ClearFightersAndRounds(true);
        foreach (AbstractFighter fighter in GetFighters(true))
        {
            if (!fighter.HasData())
                continue;

            MatchSnapshot.AddFighter(fighter.Data, fighter.transform.position, fighter.transform.rotation, 1f, RoundIndex, true);
        }

		GameFSM.Instance.SaveAndUploadMultiplayerEventData(MatchSnapshot,delegate (bool obj) 
		{ 
			Exit(CombatManager.EXIT_REASON.MATCH_ENDED, true);
		});
	}

    public bool CanStartCombat()
    {
        return instantiatingPlayerFighter == false;
    }

    /// <summary>
    /// Locks in the round. Live matches store fighter positions and power, then seeds, roster,
    /// control modes, managers and skill points are set up before the combat state starts.
    /// </summary>
    public void StartCombat()
    { 
		CombatLogger.Instance.ClearLog ();
		Resources.UnloadUnusedAssets ();

		if (!IsReplayAvailable) 
		{
            int initialPower = 0;
            // Player positions are added to the snapshot, and enemy positions are updated in
            // place. Both loops sum initial power.
            foreach (AbstractFighter fighter in GetFighters(true))
            {
                if (!fighter.HasData())
                    continue;

                MatchSnapshot.AddFighter(fighter.Data, fighter.transform.position, fighter.transform.rotation, 1f, RoundIndex, true);

                initialPower += fighter.InitialPower;
            }

            MatchSnapshot.GetRoundSnapshot(RoundIndex, true).UpdatePower(initialPower);
      
            int enemyPower = 0;
            foreach (AbstractFighter fighter in GetFighters(false))
            {
                if (!fighter.HasData())
                    continue;

                MatchSnapshot.UpdateFighterPosition(fighter.Data.id, fighter.transform.position, fighter.transform.rotation, RoundIndex, false);

                enemyPower += fighter.InitialPower;
            }



            // Total power is taken from the enemy side only while it is still zero, so the first
            // round sets it.
            if (MatchSnapshot.totalPower == 0)
            {
                MatchSnapshot.totalPower = enemyPower;
            }

            OnGoingMatchController.Instance.InitializeOnGoingMatch(this);

            if (RecordReplay ())
			{
				this.ReplayManager.StartRecording(this);
			}
		}


        this.SetSeeds((uint)this.MatchSnapshot.randomSeed);
        // The roster is copied here, before CombatState.Enter reads it; the temporary list is
        // cleared only at the end.
        this.fighters = tempFightersList.ToArray();

        SetControlMode (this.fighters);

		this.SkillsManager.Initialize (this.fighters);
		this.TurnsManager.Initialize (this.fighters);

        if (!IsRoundRetry)
        {
            skillPointsManagerPlayer.Initialize(FilterGladiatorsByTag("Player", fighters), FilterGladiatorsByTag("Enemy", fighters), RoundIndex == 0, RoundIndex);
            skillPointsManagerEnemy.Initialize(FilterGladiatorsByTag("Enemy", fighters), FilterGladiatorsByTag("Player", fighters), true, RoundIndex);
        }
        else
        {
            skillPointsManagerPlayer.Initialize(FilterGladiatorsByTag("Player", fighters), FilterGladiatorsByTag("Enemy", fighters), true, RoundIndex);
        }

        HideDragArea ();
		Fsm.ChangeState (combatState);

		// The start is tracked only on round 0 of a live match. Only a match opened in explore mode or a
		// chained event's stage its window did not pay is charged here (its first cost entry); a window charged any other start.
		if (!IsReplayAvailable && this.RoundIndex == 0)
		{
            if ((GameFSM.Instance.combatState.ExploreMode || (this.IsChainedMatch && !GameFSM.Instance.combatState.StagePaid)) && Instance.MatchSnapshot.costs != null && Instance.MatchSnapshot.costs.Length > 0)
            {
                FENLAREXResourcesCollection resourceCost = Instance.MatchSnapshot.costs[0];
                FENLAREXResourcesManager.Instance.TrySubstract(resourceCost);
                EventTracker.Instance.RemoveResource(resourceCost.type, resourceCost.quantity, EventTracker.ResourcesEventsTypes.Combat, "Start");
            }

			EventTracker.Instance.CombatStarted (MatchSnapshot, this.BaseMatch, this);
		}

        this.combatStartedDate = DateTime.Now;

		if (OnCombatStarted != null) 
		{
			OnCombatStarted (this);
		}

		this.tempFightersList.Clear ();
    }

    /// <summary>
    /// Does nothing without a replay result. Otherwise it starts playback and then the normal
    /// combat start.
    /// </summary>
    public void StartReplay()
    {
        if(!IsReplayAvailable)
        {
            return;
        }
        ReplayManager.StartReplay(ReplayMatchResult.replayInfo);
        StartCombat();
    }

    public void StartCombatInARMode()
    {
        this.StartCombat();
        this.ToggleAutoMode(true);
    }

    /// <summary>
    /// Decides whether a basic attack becomes a staged finishing kill. Skill attacks and grounded
    /// targets are excluded, and the roll must fall below the probability; with 0.5, a roll of 0.3
    /// continues.
    /// </summary>
    public bool CheckMemorableDeath(AbstractFighter.AttackResult _attackResult)
    {
        bool memorableDeathFlow = false;

        if(_attackResult.attackType == AttackTypes.SKILL 
            || _attackResult.target.IsGrounded())
        {
            return false;
        }

        float roll = CombatRandom.Range(seedID, 0f, 1f, "CheckMemorableDeath");

        if(roll >= memorableDeathDebugProbability)
        {
            return false;
        }

        // Only a blow whose damage reaches the target's current life triggers the scene.
        bool youCanKillTarget = _attackResult.damage >= _attackResult.target.MyLifeModule.GetCurrentLife();


        if (youCanKillTarget)
        {
            CombatCamera.combatState.MemorableDeathCamera(_attackResult.attacker, _attackResult.target);

            _attackResult.attacker.MarkForMemorableDeath(true, _attackResult);
            _attackResult.target.MarkForMemorableDeath(false, _attackResult);

            memorableDeathFlow = true;

            _attackResult.attacker.FighterMovementRotation.LookAtPoint(_attackResult.target.transform.position, rotate:true);
            // The target is moved onto the attacker's position and rotation, and snapping is
            // disabled so the paired animations line up.
            _attackResult.target.transform.position = _attackResult.attacker.transform.position;
            _attackResult.target.transform.rotation = _attackResult.attacker.transform.rotation;

            _attackResult.attacker.ToggleSnapToDesiredPosition(false, default(Vector3));
            _attackResult.target.ToggleSnapToDesiredPosition(false, default(Vector3));

            _attackResult.target.MyAnimator.SetInteger(_attackResult.target.animationSelectorParameter, (int)_attackResult.target.MemorableDeathReceiver);
            _attackResult.target.MyAnimator.SetTrigger(_attackResult.target.animationMemorableDeathParameter);
        }

        return memorableDeathFlow;
    }

    /// <summary>
    /// Trap damage is 40% of the health stat's minimum at the loot meta level. A minimum of 1000
    /// gives 400.
    /// </summary>
    public float GetTrapsDamage()
    {
        float damage = 0f;
        int lootMetaLevel = MatchSnapshot.lootMetaLevel;
        damage = healthStat.levels[lootMetaLevel].minValue * 0.40f;

        return damage;
    }

    /// <summary>
    /// Returns the first restriction for the fighter type, or null when none matches.
    /// </summary>
    public FighterClassRestrictionsSV GetFighterClassRestriction(FighterTypes _fighter)
    {
        FighterClassRestrictionsSV result = null;
        foreach (FighterClassRestrictionsSV item in ClassRestrictions)
        {
            if (item.fighterType == _fighter)
            {
                result = item;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Rounded seconds since combat start. While results or chests show, the end is frozen at
    /// combatEndDate.
    /// </summary>
    public int GetCombatLengthInSeconds()
    {
        DateTime startDate = combatStartedDate;
        DateTime endDate = DateTime.Now;

        if (Fsm.GetCurrentState() == shwoingResultsState || Fsm.GetCurrentState() == chestState)
        {
            endDate = combatEndDate;
        }

        float seconds = Mathf.RoundToInt((float)(endDate - startDate).TotalSeconds);

        return Mathf.RoundToInt(seconds);
    }

    /// <summary>
    /// Uses the snapshot's stored total, or sums the power of living enemy-tagged fighters when
    /// that total is zero.
    /// </summary>
    public int GetCombatPower()
    {
        int result = this.MatchSnapshot.totalPower;

        if(result == 0)
        {
            foreach(AbstractFighter fighter in this.GetFighters(false))
            {
                result += fighter.MyStats.GetPower();
            }
        }

        return result;
    }

	public void SwitchAutoMode()
	{
        if (!skillsAIDirector.attackerEvaluator.IsEnabled())
        {
            ToggleAutoMode(true);
        }
        else
        {
			ToggleAutoMode(false);
		}
	}

	/// <summary>
	/// Starting the attacker AI marks auto mode as used for stats. The event fires only when the
	/// state really changed.
	/// </summary>
	public void ToggleAutoMode(bool _toggle)
	{
        bool changed = false;

		if (_toggle && !skillsAIDirector.attackerEvaluator.IsEnabled ())
		{
            Instance.Stats.autoModeUsed = true;
			skillsAIDirector.attackerEvaluator.Resume (1f);
            changed = true;
		}
		else if(!_toggle && skillsAIDirector.attackerEvaluator.IsEnabled())
		{
			skillsAIDirector.attackerEvaluator.Stop();
            changed = true;
        }

		if (changed && OnAutoModeModified != null)
		{
			OnAutoModeModified (skillsAIDirector.attackerEvaluator.IsEnabled ());
		}
	}

    public bool IsAutoModeEnabled()
    {
        return skillsAIDirector.attackerEvaluator.IsEnabled();
    }

    /// <summary>
    /// Sum of current life over sum of max life for one side, clamped to 0..1. Lives of 50 and 100
    /// out of 100 each give 0.75.
    /// </summary>
    public float GetTeamNormalizeLife(bool _isPlayer)
    {
        AbstractFighter[] team = this.GetFighters(_isPlayer);
        float totalHealth = 0f;
        float totalMaxHealth = 0f;
        for (int i = 0; i < team.Length; i++)
        {
            totalHealth += team[i].MyLifeModule.GetCurrentLife();
            totalMaxHealth += team[i].MyLifeModule.maxLife;
        }

        float normalizedLife = Mathf.Clamp01(totalHealth / totalMaxHealth);
        return normalizedLife;
    }

    public void TogglePause(bool _pause)
    {
        CombatPaused = _pause;
        CombatTimeController.Pause(CombatPaused);
    }

    public NewCombatHud GetCombatHud()
    {
        return newCombatHud;
    }

    /// <summary>
    /// True only for round-based modes with rounds left. Horde mode counts as unlimited, and
    /// _offset adds one to test the next round.
    /// </summary>
    public bool ThereAreMoreRounds(bool _offset)
    {
        int offset = _offset ? 1 : 0;

        bool isARoundMatch = MatchSnapshot.mode == MatchMode.ROUNDS || MatchSnapshot.mode == MatchMode.ROUNDS_HORDE || MatchSnapshot.mode == MatchMode.ROUNDS_SURVIVAL;
        bool haveMoreRound = (RoundIndex + offset) < MatchSnapshot.maxRounds || MatchSnapshot.mode == MatchMode.ROUNDS_HORDE;

        return isARoundMatch && haveMoreRound;
    }

    /// <summary>
    /// Narrows one side's fighters to a type, and FighterTypes.ALL keeps them all.
    /// </summary>
    public AbstractFighter[] GetFighters(bool _isPlayer, FighterTypes _type)
	{
		AbstractFighter[] fighters = GetFighters(_isPlayer);
        List<AbstractFighter> filteredFighters = new List<AbstractFighter>();

		foreach (AbstractFighter item in fighters)
		{
			if(item.type == _type || _type == FighterTypes.ALL)
			{
				filteredFighters.Add(item);
			}
		}

		return filteredFighters.ToArray();
	}

    /// <summary>
    /// Reads the roster, or the temporary list while the roster is empty, and filters it by the
    /// side's tag.
    /// </summary>
    public AbstractFighter[] GetFighters(bool _isPlayer, AbstractFighter _excludeFighter =null, bool _ignoreConditions=false)
    {
        string tagString = _isPlayer ? playerTag : enemyTag;
        AbstractFighter[] listOfFighters = null;

        if(fighters == null || fighters.Length == 0)
        {
            listOfFighters = tempFightersList.ToArray();
        }
        else
        { 
            listOfFighters = fighters;
        }

        return FilterGladiatorsByTag(tagString, listOfFighters, _excludeFighter, _ignoreConditions);
    }

	public AbstractFighter[] GetFighters()
	{
		return (fighters.Length == 0) ? tempFightersList.ToArray() : fighters;
	}

    /// <summary>
    /// Without _ignoreConditions, the combat state keeps only living fighters and other states keep
    /// all of them. During LastDeathState nobody passes.
    /// </summary>
    public AbstractFighter[] FilterGladiatorsByTag(string _tag, AbstractFighter[] _fighters, AbstractFighter _excludeFighter=null, bool _ignoreConditions = false)
    {
        this.filteredFightersCache.Clear();

        for (int i = 0; i < _fighters.Length; i++)
        {
            bool isBusy = !_ignoreConditions ? Fsm.GetCurrentState() == combatState && !_fighters[i].IsDead() || Fsm.GetCurrentState() != combatState && Fsm.GetCurrentState() != lastDeathState : true;
            if (isBusy && _fighters[i].MyTransform.CompareTag(_tag))
            {
                if (_excludeFighter == null || _excludeFighter != null && _fighters[i] != _excludeFighter)
                {
                    filteredFightersCache.Add(_fighters[i]);
                }
            }
        }
        return filteredFightersCache.ToArray();
    }

    /// <summary>
    /// Searches the roster or the temporary list by data id. When asked, it then searches fighters
    /// removed this round.
    /// </summary>
    public AbstractFighter GetFighter(string _id, bool _includeDeadFighters = false)
    {
        AbstractFighter result = null;
        AbstractFighter[] fightersToSearch = null;

        if(fighters == null || fighters.Length == 0)
        {
            fightersToSearch = tempFightersList.ToArray();
        }
        else
        {
            fightersToSearch = fighters;
        }

        foreach(AbstractFighter f in fightersToSearch)
        {
            if(f.HasData() && f.Data.id == _id)
            {
                result = f;
                break;
            }
        }

        if(result == null)
        {
            if(_includeDeadFighters && deadPlayerFightersInThisRound.Count > 0)
            {
                foreach(AbstractFighter f in deadPlayerFightersInThisRound)
                {
                    if(f.HasData() && f.Data.id == _id)
                    {
                        result = f;
                        break;
                    }
                }
            }
        }
        return result;
    }

    public void ClearAllFighters()
    {
        this.tempFightersList.Clear();
        this.fighters = new AbstractFighter[0];
    }

    /// <summary>
    /// True if the id died in any round on the chosen side. Only fighters killed in combat are
    /// recorded.
    /// </summary>
    public bool IsFighterDead(string _fighterId, bool _isAttacker)
    {
        Dictionary<string, int> dictionaryToSearch = _isAttacker ? deadAttackerFighters : deadDefenderFighters;

        return dictionaryToSearch.ContainsKey(_fighterId);
    }

    /// <summary>
    /// The local user is the attacker when they are the snapshot's player side or in neither side,
    /// such as when watching someone else's match.
    /// </summary>
    public bool PlayerIsAttacker()
    {
        bool playerIsPlayerOne = MatchSnapshot.playerInfo.ItsMe(GameFSM.userSaveGame.GetUserInfo());
        bool playerIsPlayerTwo = MatchSnapshot.enemyInfo.ItsMe(GameFSM.userSaveGame.GetUserInfo());
        
        bool playerIsNotInThisCombat = !playerIsPlayerOne && !playerIsPlayerTwo;

        bool playerIsAttacker = playerIsPlayerOne || playerIsNotInThisCombat;
        
        return playerIsAttacker;
    }

    /// <summary>
    /// The replay manager's debug flag forces recording, and otherwise the base match decides.
    /// </summary>
    private bool RecordReplay()
    {
        bool recordReplay = false;

        if (this.ReplayManager.debugSaveReplay)
        {
            recordReplay = true;
        }
        else
        {
            recordReplay = this.BaseMatch.recordReplay;
        }

        return recordReplay; 
    }

    #endregion
}
