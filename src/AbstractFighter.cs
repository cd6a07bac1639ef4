/*
 * Runs one fighter on the hex combat grid. Initialize fetches the fighter's components and builds
 * its state machine. The fighter keeps its damage modifiers, condition controllers, per-step
 * consumable points and per-type defense multipliers, and turns each attack result into damage,
 * conditions, labels and animator parameters. A turn step moves through the nested states:
 * DoStartStepActions refills points, SelectingTarget picks a cell or enemy, MovingState and
 * FightingState act, PushedState and FleeState carry out the side effects of an attack, and
 * EndStepState hands the step back to the TurnsManager. All states share the owner's
 * desiredFixedPosition, which LateUpdate eases the fighter toward while snapping is on, and
 * Initialize must run before any of them.
 */
using DG.Tweening;
using Facebook.Unity;
using Settworks.Hexagons;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(LifeModule))]
[RequireComponent(typeof(AnimationNotifier))]
[RequireComponent(typeof(HighlightOnSkillDrag))]
[RequireComponent(typeof(FighterIK))]
[SelectionBase]
public abstract class AbstractFighter : MonoBehaviour, ITurnTarget
{
    /// <summary>
    /// Key passed to each CombatRandom.Range call in this class: the wall or spikes death choice,
    /// the win animation start time and the lose animation picks.
    /// </summary>
    public static string seedID = "AbstractFighter";



    /// <summary>
    /// Integers written to the death selector parameter by DeathState.SetAnimatorDie. The order of
    /// the members fixes those integers, from Front as 0 to Pushed as 5, so reordering them changes
    /// which death the animator plays.
    /// </summary>
    private enum DIE_ANIMATIONS
    {
        Front = 0,
        Back,
        Ground,
        Wall,
        Spikes,
        Pushed,
    }

    /// <summary>
    /// Integers written to the idle selector parameter. GetIdleAnimation picks only Normal,
    /// Stunned, Blind or Ground, and SowingResultsState sets Win. The explicit values must match
    /// the animator's transitions.
    /// </summary>
    public enum IDLE_ANIMATIONS
    {
        Normal = 0,
        Stunned = 1,
        Blind = 2,
        Ground = 3,
        WaitingExecutionWinner = 4,
        WaitingExecutionLooser = 5,
        Win = 6
    }

    /// <summary>
    /// Written to animationSelectorParameter. ProcessBlock uses Normal for a standing blocker and
    /// MoveThrough for a grounded one to pick the block variant.
    /// </summary>
    public enum MOVE_ANIMATIONS
    {
        Normal = 0,
        MoveThrough,
        DodgeLeft,
        DodgeRight,
        DodgeBack
    }

    /// <summary>
    /// Hit selector values. GetHitAnimation chooses among them in the priority Ground, Pushed,
    /// Back, Front, and ApplyDamage writes the choice to animationSelectorParameter before the hit
    /// trigger.
    /// </summary>
    public enum HIT_ANIMATIONS
    {
        Front = 0,
        Back,
        Pushed,
        Ground,
        MoveThrough
    }

    /// <summary>
    /// Attack selector values; their order fixes the integers the animator receives.
    /// </summary>
    public enum ATTACK_ANIMATIONS
    {
        FrontRange1 = 0,
        FrontRange2,
        Back,
        Run,
        Ground,
        Execute
    }

    /// <summary>
    /// Memorable-death markers. None (-1) is the resting value. While either marker is set,
    /// ToggleSnapToDesiredPosition refuses to snap, and while the receiver marker is set,
    /// ApplyDamage skips the hit animation and DeathState skips the die animation.
    /// </summary>
    public enum MEMORABLE_DEATHS
    {
        None = -1,
        FromCounter = 0,
    }

    /// <summary>
    /// Raised by ApplyDamage before currentDamageMultiplier and invulnerability are taken into
    /// account, so _totalDamage is the incoming value, not the amount finally taken.
    /// </summary>
    public delegate void AttackReceivedHandler(AbstractFighter _other, AttackTypes _attackType, float _totalDamage);
    /// <summary>
    /// These handlers return an AttackResult that replaces the one passed in. As with any multicast
    /// delegate that returns a value, when several listeners subscribe, the caller keeps only the
    /// last listener's return value.
    /// </summary>
    public delegate AttackResult AttackHandle(AttackResult _attackResult);
    public delegate AttackResult PreAttackHandle(AttackResult _attackResult);
    public delegate AttackResult PreCounterHandle(AttackResult _attackResult);
    public delegate ActionController ReadyToExecuteSkill(AbstractFighter _who);
    public delegate void ClickedHandler(AbstractFighter _who);
    public delegate void ConditionControllerHandler(ConditionController _condition, int _quantity);
    public delegate void ConditionMissHandler(DamageCondition.DamageConditionSerializable _condition, bool _byReductionModifiers);
    /// <summary>
    /// Lets listeners rewrite the success count from the dice roll for a given target. A negative
    /// count means the defender won the exchange and the roles of the result are swapped.
    /// </summary>
    public delegate int HackSuccesesHandler(int _currentSuccess, AbstractFighter _target);
    public delegate void AttackAbsorved();

    /// <summary>
    /// Matched against each active skill's animationByClass entries to choose class-specific skill
    /// clips, and used as the key into the target's per-type defense multipliers when this fighter
    /// attacks.
    /// </summary>
    public FighterTypes type;
    public List<PassiveSkillSO> passiveSkills;
    public List<ActiveSkillSO> activeSkills;
    public DamageCondition.DamageConditionSerializable[] debugDamageConditions;
    /// <summary>
    /// Drives both the idle snap in LateUpdate and the push slide in PushedState. The lerp factor
    /// is the curve evaluated at the seconds elapsed, so with the default keys it rises from 0 to 1
    /// over two seconds.
    /// </summary>
    public AnimationCurve pushCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(2f, 1f));
    /// <summary>
    /// Read on the fighter that blocked. When set, ProcessBlock empties the attack points of the
    /// fighter whose attack was blocked.
    /// </summary>
    public bool resetAttackerAttackPointsWhenBlock;

    [Tooltip("Forze fighter lvl. Use < 0 for disable")]
    public int forceLvl = -1;

    [Space(10f)]
    [Header("Animator")]
    public string hitAnimatorParameter = "hit";
    public string animationSelectorParameter = "animationSelection";
    public string animationSelectionIdleParamater = "animationSelectionIdle";
    public string animationSelectorDeathParameter = "animationSelectionDeath";
    public string animationMemorableDeathParameter = "memorableDeath";

    public int debugInitiative = -1;
    /// <summary>
    /// In debug builds a non-empty array replaces the dice. RollDiceForSucceses hands out its
    /// entries in order and wraps around at the end.
    /// </summary>
    public int[] debugSucceses;

    [Space(10f)]
    [Header("States")]
    public IntroState introState;
    public IdleState idleState;
    public FightingState fightingState;
    public PushedState pushedState;
    public MovingState movingState;
    public FleeState fleeState;
    public DeathState deathState;
    public SowingResultsState showingResultsState;
    public StunnedState stunnedState;
    public SelectingTarget selectingTarget;
    public EndStepState endStepState;
    public ExecuteManualAction executeManualAction;
    public GroundedState groundedState;
    public DissapearingState dissapearingState;
    public SurrenderState surrenderState;

    private Transform myTransform;

    /// <summary>
    /// Seconds since snapping was last turned on; the input to pushCurve in LateUpdate. It is reset
    /// each time a new snap target is set.
    /// </summary>
    private float snapCurveEvaluationtime;

    /// <summary>
    /// Where the fighter rests between actions. It is set at Initialize, at each uninterrupted step
    /// start and when a push ends. IdleState snaps back to it, and DeathState redirects it onto a
    /// wall cell for a pushed death.
    /// </summary>
    private Vector3 desiredFixedPosition;

    private bool snapToDesiredFixedPosition;
    private AbstractFighter selectedEnemy;

    /// <summary>
    /// Modifiers this fighter applies to the targets of its attacks, grouped by damage type.
    /// ApplyDamage on the target reads them through GetAllDamageModifiers and rolls each one.
    /// </summary>
    protected Dictionary<DamageTypes, List<DamageCondition.DamageConditionSerializable>> damageModifiers = new Dictionary<DamageTypes, List<DamageCondition.DamageConditionSerializable>>();
    /// <summary>
    /// Conditions currently on this fighter, grouped by damage type. A type counts as active while
    /// its list is not empty.
    /// </summary>
    protected Dictionary<DamageTypes, List<ConditionController>> conditionControllers = new Dictionary<DamageTypes, List<ConditionController>>();
    /// <summary>
    /// Points spent during a step, movement and attack. They are refilled from stats at each
    /// uninterrupted step start and never drop below zero.
    /// </summary>
    protected Dictionary<StatType, int> consumableStatPoints = new Dictionary<StatType, int>();

    /// <summary>
    /// Multiplier on this fighter's DEFENSE when it is attacked by a given fighter type. A type
    /// with no entry counts as 1.
    /// </summary>
    private Dictionary<FighterTypes, float> defenseMultipliersByType = new Dictionary<FighterTypes, float>();

    private Transform headTransform;

    private HexCoord cachedPoint;

    private HexCoord[] cachedNeighbourghs;

    /// <summary>
    /// Hex cache keyed on world position. It starts at float.MaxValue, so the first GetPoint call
    /// always computes the cell and its neighbours.
    /// </summary>
    private Vector3 cachedPosition = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);

    /// <summary>
    /// Flags for the next step start only; DoStartStepActionsFinalCall reads and clears them.
    /// </summary>
    private bool skipMyTurnVolatil;

    private float startStepDelayVolatil;

    /// <summary>
    /// Fighters that this fighter's attack sent fleeing. InterruptStep cancels their movement,
    /// ProcessFlees removes each one when its flee ends, and EndStepState clears the list.
    /// </summary>
    private List<AbstractFighter> otherFightersDoingActions = new List<AbstractFighter>();

    /// <summary>
    /// Divisor applied to ARMOR in CalculateDamage, and the offset subtracted from successes in
    /// CheckAttackResultTable.
    /// </summary>
    private const float ARMOR_NUMBER_TWEAK = 5f;

    private static readonly string HEAD_TRANSFORM_NAME = "Head";

    private static readonly int MAX_ACTIVE_SKILLS = 4;

    private static readonly float SNAP_OFFSET_WHEN_WALL_BORDER = 3.5f;

    private static readonly int IDLE_TAG_HASH = Animator.StringToHash("IdleAnimationStateTag");

    private static readonly string DEFAULT_SKILL_ANIMATION_FILE = "Sword_Habilities_Animations";
    private static readonly string DEFAULT_SKILL_ANIMATION_CLIP_NAME = "Skills_General_Invoque_Tactic";

    private float currentDamageMultiplier = 1f;

    /// <summary>
    /// Per-side counters that give each fighter a 1-based AddedIndex in Initialize order. Nothing
    /// in this class resets them.
    /// </summary>
    private static int totalPlayerFightersInitialized = 0;
    private static int totalEnemyFightersInitialized = 0;


    EventTrigger myEventTrigger;


    public event AttackReceivedHandler OnAttackReceived;
    public event AttackHandle OnAttack;
    public event PreAttackHandle OnPreAttack;
    public event PreCounterHandle OnCounterReceived;
    public event ReadyToExecuteSkill OnReadyToExecuteSkill;

    public event ClickedHandler OnClickedUp;
    public event ClickedHandler OnClickedDown;
    public event EventHandler OnReadyToStartStep;
    public event ConditionControllerHandler OnConditionAdded;
    public event ConditionControllerHandler OnConditionRemoved;
    public event ConditionMissHandler OnConditionMiss;
    public event HackSuccesesHandler OnSuccesesCalculated;

    /// <summary>
    /// Static: shared by all fighters, and set to null by any fighter's OnExit.
    /// </summary>
    public static event Action<AbstractFighter> OnKilled;

    public event AttackAbsorved OnAttackAbsorved;

    /// <summary>
    /// Caches transform on first use. Several nested states read the myTransform field directly;
    /// Initialize reaches this getter before them, which fills the field.
    /// </summary>
    public Transform MyTransform
    {
        get
        {
            if (myTransform == null)
            {
                myTransform = transform;
            }
            return myTransform;
        }

        private set
        {
            myTransform = value;
        }
    }

    public LifeModule MyLifeModule { get; private set; }

    public Animator MyAnimator { get; private set; }

    public FighterRotationMovement FighterMovementRotation { get; private set; }

    public NewFighterAI MyAI { get; private set; }

    /// <summary>
    /// The fighter is on the player's side when its GameObject has the Player tag. This decides
    /// enemy lists, the AddedIndex counter used and whether IdleState subscribes to fighter events.
    /// </summary>
    public bool IsPlayer
    {
        get
        {
            return MyTransform.CompareTag("Player");
        }
    }

    public FSM Fsm { get; private set; }

    public AbstractFighter SelectedEnemy
    {
        get
        {
            return selectedEnemy;
        }
        // Also aims the IK at the chosen enemy, or clears the IK target when given null.
        private set
        {
            selectedEnemy = value;
            if (value != null)
            {
                MyIk.SetTarget(value.MyTransform);
            }
            else
            {
                MyIk.SetTarget(null);
            }
        }
    }

    public FighterStats MyStats { get; private set; }

    public AbstractFighterFXAndSound Fx { get; private set; }

    public AnimationNotifier AnimationNotifier { get; private set; }

    public FighterData Data { get; set; }

    public FighterEquipment Equipment
    {
        get;
        private set;
    }

    public FighterIK MyIk { get; private set; }

    public CombatStatistics MyCombatStatistics { get; private set; }

    public Transform Hip { get; private set; }

    /// <summary>
    /// Cleared at an uninterrupted step start, and set when SelectingTarget exits to moving or
    /// fighting.
    /// </summary>
    public bool DidSomethingOnLastTurnStep { get; private set; }

    public int AddedIndex { get; private set; }

    public int Kills { get; private set; }

    public MEMORABLE_DEATHS MemorableDeathExecuter { get; set; }

    public MEMORABLE_DEATHS MemorableDeathReceiver { get; protected set; }

    public int InitialPower { get; set; }

    private FENLAREXGrid MyGrid { get; set; }

    /// <summary>
    /// The maximum and the current life follow a change of HEALTH by its ratio, so the share of life left stays.
    /// </summary>
    private void MyStats_OnStatChanged(FighterStats.StatEntry _entry, float _oldValue)
    {
        // Example: HEALTH goes from 100 to 120, giving a ratio of 1.2, so a maximum of 100 becomes
        // 120 and a current life of 50 becomes 60. An old value of 0 is skipped so nothing is
        // divided by it.
        if (_entry.Stat.statType == StatType.HEALTH && _oldValue > 0f)
        {
            float ratio = _entry.GetTotalValue() / _oldValue;
            MyLifeModule.maxLife *= ratio;
            MyLifeModule.SetLife(MyLifeModule.GetCurrentLife() * ratio);
        }
    }

    private void HandleOnKill(GameObject _who)
    {
        AbstractFighter who = null;
        // The killer is passed on only when it is another object than this fighter.
        if(_who != null && _who != this.gameObject)
        {
            who = _who.GetComponent<AbstractFighter>();
        }

        // OnKilled is raised before the switch to DeathState, so listeners still see this fighter
        // in its previous state.
        if (OnKilled != null)
        {
            OnKilled(this);
        }
        
        // The killer may be null, when there is no source or this fighter killed itself;
        // DeathState counts a kill only for a killer that is not null.
        Fsm.ChangeState(deathState, new Hashtable() { { "who", who } });
    }

    protected virtual void LateUpdate()
    {
        // While snapping, each frame covers a fraction of the remaining distance to
        // desiredFixedPosition. The fraction grows with pushCurve, so the move eases in and lands
        // on the target once the curve reaches 1.
        if (snapToDesiredFixedPosition)
        {
            snapCurveEvaluationtime += Time.deltaTime;
            MyTransform.position = Vector3.Lerp(MyTransform.position, desiredFixedPosition, pushCurve.Evaluate(snapCurveEvaluationtime));
        }
    }

    public void OnPointerDownDelegate(PointerEventData data)
    {
        // Clicks on a dead fighter, or while the tutorial blocks buttons, are dropped before the
        // click events fire.
        if (IsDead() || GameFSM.tutorialHelper.blockingButtons)
        {
            return;
        }
        if (OnClickedDown != null)
        {
            OnClickedDown(this);
        }
    }

    public void OnPointerUpDelegate(PointerEventData data)
    {
        if (IsDead() || GameFSM.tutorialHelper.blockingButtons)
        {
            return;
        }
        if (OnClickedUp != null)
        {
            OnClickedUp(this);
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        // Draws a line two units behind the fighter.
        Gizmos.DrawLine(transform.position, transform.position + transform.forward * -2f);
    }

    public void RegisterDamageCondition(DamageCondition.DamageConditionSerializable _damageCondition)
    {
        // Entries without a condition asset are ignored.
        if (_damageCondition.damageCondition == null)
        {
            return;
        }
        if (!damageModifiers.ContainsKey(_damageCondition.damageCondition.damageType))
        {
            damageModifiers.Add(_damageCondition.damageCondition.damageType, new List<DamageCondition.DamageConditionSerializable>());
        }
        // Stores what Copy() returns. Several entries of one type may coexist;
        // GetAccumulatedDamageModifier merges them when they are read.
        damageModifiers[_damageCondition.damageCondition.damageType].Add(_damageCondition.Copy());
    }

    public void RegisterConditionController(ConditionController _conditionController)
    {
        if (!conditionControllers.ContainsKey(_conditionController.GetDamageType()))
        {
            conditionControllers.Add(_conditionController.GetDamageType(), new List<ConditionController>());
        }

        // The count passed to OnConditionAdded includes the new controller, so the first condition
        // of a type reports 1. Nothing stops the same controller from being registered twice.
        int many = 0;
        conditionControllers[_conditionController.GetDamageType()].Add(_conditionController);
        many = conditionControllers[_conditionController.GetDamageType()].Count;
        if (this.OnConditionAdded != null)
        {
            this.OnConditionAdded(_conditionController, many);
        }
    }

    public void UnregisterDamageConditions(DamageCondition.DamageConditionSerializable _valuePair)
    {
        // Removes the whole list for the condition's damage type, not only the given entry, so
        // every modifier of that type stops applying.
        if (damageModifiers.ContainsKey(_valuePair.damageCondition.damageType))
        {
            damageModifiers.Remove(_valuePair.damageCondition.damageType);
        }
    }

    public void UnregisterConditionControllers(ConditionController _conditionController)
    {
        int many = 0;
        if (conditionControllers.ContainsKey(_conditionController.GetDamageType()))
        {
            conditionControllers[_conditionController.GetDamageType()].Remove(_conditionController);

            many = conditionControllers[_conditionController.GetDamageType()].Count;

            // When the last STUN or BLIND controller is removed while its matching idle animation
            // plays, the forceIdle trigger takes the animator out of it. If another controller of
            // the same type remains, the condition idle is kept.
            AnimatorStateInfo _anim = MyAnimator.GetCurrentAnimatorStateInfo(0);
            bool _blindEnd = _conditionController.GetDamageType() == DamageTypes.BLIND && _anim.IsName("IdleBlind");
            bool _stunEnd = _conditionController.GetDamageType() == DamageTypes.STUN && _anim.IsName("IdleStunned");

            if (_blindEnd || _stunEnd)
            {
                if (many == 0)
                {
                    MyAnimator.SetTrigger("forceIdle");
                }
            }



            // Fired only when the type had a list, with the count left after removal; 0 means the
            // condition has ended.
            if (this.OnConditionRemoved != null)
            {
                this.OnConditionRemoved(_conditionController, many);
            }
        }
    }

    public ConditionController GetActiveConditionController(DamageTypes _damageType)
    {
        // The earliest registered controller of the type is treated as the active one.
        ConditionController activeController = null;
        if (conditionControllers.ContainsKey(_damageType) && conditionControllers[_damageType].Count > 0)
        {
            activeController = conditionControllers[_damageType][0];
        }
        return activeController;
    }

    public float GetStatValue(StatType _type)
    {
        float statValue = MyStats.GetStat(_type).GetTotalValue();
        return statValue;
    }

    /// <summary>
    /// Returns one merged modifier for each damage type that has entries; types whose lists are
    /// empty are left out.
    /// </summary>
    public DamageCondition.DamageConditionSerializable[] GetAllDamageModifiers()
    {
        List<DamageCondition.DamageConditionSerializable> _modifiers = new List<DamageCondition.DamageConditionSerializable>();
        foreach (KeyValuePair<DamageTypes, List<DamageCondition.DamageConditionSerializable>> _valuePair in damageModifiers)
        {
            if (_valuePair.Value.Count > 0)
            {
                _modifiers.Add(GetAccumulatedDamageModifier(_valuePair.Key));
            }
        }
        return _modifiers.ToArray();
    }

    /// <summary>
    /// A type with no entries yields a blank modifier. With one entry, the stored object itself is
    /// returned, so IncreasesUses called on it changes the registry. With several, a newly built
    /// object receives every entry through MergeWith.
    /// </summary>
    private DamageCondition.DamageConditionSerializable GetAccumulatedDamageModifier(DamageTypes _damageType)
    {
        DamageCondition.DamageConditionSerializable _damage = new DamageCondition.DamageConditionSerializable();
        if (damageModifiers.ContainsKey(_damageType))
        {
            List<DamageCondition.DamageConditionSerializable> _conditionModifiers = damageModifiers[_damageType];

            // Every registered modifier of the type is merged into one; the registry is kept.
            if (_conditionModifiers.Count > 1)
            {
                for (int i = 0; i < _conditionModifiers.Count; ++i)
                {
                    _damage.MergeWith(_conditionModifiers[i]);
                }
            }
            else
            {
                _damage = _conditionModifiers[0];
            }
        }
        return _damage;
    }

    public bool IsConditionActive(DamageTypes _type)
    {
        return conditionControllers.ContainsKey(_type) && conditionControllers[_type].Count > 0;
    }

    /// <summary>
    /// True as soon as any damage type has a live controller.
    /// </summary>
    public bool IsConditionActive()
    {
        bool _conditionActive = false;
        foreach (KeyValuePair<DamageTypes, List<ConditionController>> _valuePair in conditionControllers)
        {
            if (_valuePair.Value.Count > 0)
            {
                _conditionActive = true;
                break;
            }
        }

        return _conditionActive;
    }

    /// <summary>
    /// Multipliers for the same type compound: registering 0.5 twice leaves 0.25 against that
    /// attacker type.
    /// </summary>
    public void RegisterDefenseMultiplierForType(FighterTypes _type, float _quantity)
    {
        if (!defenseMultipliersByType.ContainsKey(_type))
        {
            defenseMultipliersByType.Add(_type, 1f);
        }
        defenseMultipliersByType[_type] *= _quantity;
    }

    public float GetDefenseMultiplierByType(FighterTypes _type)
    {
        float multiplier = 1f;
        if (defenseMultipliersByType.ContainsKey(_type))
        {
            multiplier = defenseMultipliersByType[_type];
        }
        return multiplier;
    }

    public virtual void Initialize(FENLAREXGrid _grid, float _lifeProgress, bool _clampMaxHealth)
    {
        // ManualAwake must run first, because every line below dereferences the components it
        // fetches.
        ManualAwake();
        MyGrid = _grid;
        // AddedIndex is 1 for the first fighter initialized on each side.
        if (IsPlayer)
        {
            totalPlayerFightersInitialized++;
            AddedIndex = totalPlayerFightersInitialized;
        }
        else
        {
            totalEnemyFightersInitialized++;
            AddedIndex = totalEnemyFightersInitialized;
        }

        // Compute fighter level
        float attack = (float)GetStatValue(StatType.ATTACK);
        float movement = (float)GetStatValue(StatType.MOVEMENT_POINTS);
        // The initiative base becomes floor(MOVEMENT_POINTS * ATTACK - ARMOR / 5). Example:
        // movement 3, attack 4 and armor 10 give 12 - 2 = 10.
        float fighterLevel = Mathf.FloorToInt(movement* attack - ((float)GetStatValue(StatType.ARMOR) / 5f));
        FighterStats.StatEntry initiative = MyStats.GetStat(StatType.INITIATIVE);
        initiative.HackBaseValue(fighterLevel);

        // Initialize simple vars
        MyGrid.Snap(MyTransform);
        // desiredFixedPosition is read after snapping, so the idle snap entered at the end of this
        // method targets the snapped position.
        desiredFixedPosition = MyTransform.position;
        MyAI.Initialize(MyGrid);


        // Apply life progress
        float maxLife = MyStats.GetStat(StatType.HEALTH).GetTotalValue();
        // SetMaxLife runs before the stat listener is attached, so this first assignment is not
        // scaled again by MyStats_OnStatChanged.
        MyLifeModule.SetMaxLife(maxLife);
        // HEALTH changed from here on (skills at combat start or on cast) moves the life with it.
        MyStats.OnStatChanged -= MyStats_OnStatChanged;
        // Removing before adding keeps a single subscription if Initialize runs again on the same
        // fighter.
        MyStats.OnStatChanged += MyStats_OnStatChanged;
        // The skills from Data must be added here, before LoadAndConfigureSkillsAnimations reads
        // activeSkills to fill the animator slots.
        if (Data != null)
        {
            // When asked for, the clamp is applied before the saved life progress.
            if (_clampMaxHealth)
            {
                MyLifeModule.ClampMaxLife(Data.normalizedHealth);
            }

            MyLifeModule.SetLifeProgress(_lifeProgress);

            // Register character skills
            foreach (var passive in Data.passiveSkills)
            {
                // Skills that LoadSkill cannot resolve are skipped; AddSkill ignores ones already
                // in the lists.
                SkillScriptableObject _skill = FighterManager.Instance.LoadSkill(passive.Key, true);
                if (_skill != null)
                {
                    AddSkill(_skill, true);
                }
            }
            foreach (var active in Data.activeSkills)
            {
                SkillScriptableObject _skill = FighterManager.Instance.LoadSkill(active.Key);
                if (_skill != null)
                {
                    AddSkill(_skill, false);
                }
            }
        }

        // The right-hand item's modifiers count whatever its type, the left-hand item's only when
        // it is a SHIELD. Either item with a Weapon component gets Initialize with this fighter's
        // AnimationNotifier.
        if (Equipment != null)
        {
            // Apply weapon DamageCondition SERIALIZED
            EquipableItem rightWeapon = Equipment.GetItem(SlotType.RightWeapon);
            if (rightWeapon != null && rightWeapon.itemPrefab != null && rightWeapon.itemPrefab.equipmentInfo != null)
            {
                foreach (DamageCondition.DamageConditionSerializable serialized in rightWeapon.itemPrefab.equipmentInfo.damageModifiers)
                {
                    RegisterDamageCondition(serialized);
                }
            }

            if(rightWeapon != null)
            {
                Weapon rightW = rightWeapon.GetComponent<Weapon>();
                if(rightW != null)
                {
                    rightW.Initialize(this.GetComponent<AnimationNotifier>());
                }
            }

            // Apply shield DamageCondition SERIALIZED
            EquipableItem leftWeapon = Equipment.GetItem(SlotType.LeftWeapon);
            if (leftWeapon != null && leftWeapon.itemPrefab != null && leftWeapon.itemPrefab.equipmentInfo != null && leftWeapon.itemPrefab.equipmentInfo.type == EquipableType.SHIELD)
            {
                foreach (DamageCondition.DamageConditionSerializable serialized in leftWeapon.itemPrefab.equipmentInfo.damageModifiers)
                {
                    RegisterDamageCondition(serialized);
                }
            }

            if (leftWeapon != null)
            {
                Weapon leftW = leftWeapon.GetComponent<Weapon>();
                if (leftW != null)
                {
                    leftW.Initialize(this.GetComponent<AnimationNotifier>());
                }
            }
        }

        // Apply Floor Marks And Shadow
        FloorMarksAndShadows _shadows = this.GetComponent<FloorMarksAndShadows>();
        if(_shadows != null)
        {
            _shadows.Initialize();
        }

        // Load the skills' animations
        LoadAndConfigureSkillsAnimations();

        InitialPower = MyStats.GetPower(false);

        // Entering idle snaps to desiredFixedPosition and fires OnReadyToStartStep.
        Fsm.ChangeState(idleState);
        // OnExit unsubscribes itself and clears the static OnKilled when combat exits.
        CombatManager.Instance.OnExit += OnExit;
    }

    private void Awake()
    {
        // Only the rotation component and the pointer listeners are set up here; the other
        // components are fetched in ManualAwake when Initialize runs.
        FighterMovementRotation = GetComponent<FighterRotationMovement>();


        // Pointer down and pointer up on this object are forwarded to the click handlers, which
        // filter out dead fighters and tutorial blocking.
        myEventTrigger = gameObject.AddComponent<EventTrigger>();

        //PONER DELEGATES
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerDown;
        entry.callback.AddListener((data) => { OnPointerDownDelegate((PointerEventData)data); });
        myEventTrigger.triggers.Add(entry);

        EventTrigger.Entry entry2 = new EventTrigger.Entry();
        entry2.eventID = EventTriggerType.PointerUp;
        entry2.callback.AddListener((data) => { OnPointerUpDelegate((PointerEventData)data); });
        myEventTrigger.triggers.Add(entry2);
    }

    protected void ManualAwake()
    {
        MyLifeModule = GetComponent<LifeModule>();
        MyAnimator = GetComponent<Animator>();
        MyAI = GetComponent<NewFighterAI>();
        MyIk = GetComponent<FighterIK>();
        MyStats = GetComponent<FighterStatsMonobehaviourWrapper>().fighterStats;
        Fx = GetComponent<AbstractFighterFXAndSound>();
        AnimationNotifier = GetComponent<AnimationNotifier>();
        Equipment = GetComponent<FighterEquipment>();
        MyCombatStatistics = new CombatStatistics();

        // A life reaching zero goes through HandleOnKill into DeathState.
        MyLifeModule.OnKill += HandleOnKill;

        // GetComponentsInChildren includes the root, so the whole hierarchy is searched. The first
        // transform named Head wins, and headTransform stays null if there is none.
        foreach (Transform t in GetComponentsInChildren<Transform>())
        {
            if (t.name.CompareTo(HEAD_TRANSFORM_NAME) == 0)
            {
                headTransform = t;
                break;
            }
        }

        // The FSM is rebuilt on each ManualAwake with every serialized state instance.
        Fsm = FSM.CreateFSM(this);
        Fsm.AddFSMState(new FSM.FSMState[]
        {
            idleState, fightingState, movingState, deathState, showingResultsState, stunnedState, selectingTarget, endStepState, pushedState, fleeState, executeManualAction, groundedState, dissapearingState, introState, surrenderState
        });

        MemorableDeathExecuter = MEMORABLE_DEATHS.None;
        MemorableDeathReceiver = MEMORABLE_DEATHS.None;

        // Inspector debug conditions are registered as if they came from equipment.
        foreach (var item in debugDamageConditions)
        {
            RegisterDamageCondition(item);
        }
    }

    public int GetFighterLevel()
    {
        return MyStats.GetLevel();
    }

    public AbstractFighter[] GetEnemiesInRange()
    {
        // Attack range is truncated to int before the grid query for this fighter's side.
        int _range = (int)GetStatValue(StatType.ATTACK_RANGE);
        AbstractFighter[] _targets = MyGrid.InAttackRange(this, _range, IsPlayer);
        return _targets;
    }

    /// <summary>
    /// A fighter cannot attack while grounded or stunned, or when the hex distance exceeds
    /// ATTACK_RANGE. Example: range 1 against an enemy two hexes away gives false, and
    /// CheckDefenseResultTable then turns the result into a BLOCK.
    /// </summary>
    public bool CanAttackTo(AbstractFighter _target)
    {
        bool _grounded = IsGrounded();
        bool _stunned = IsConditionActive(DamageTypes.STUN);
        int _attackRange = (int)GetStatValue(StatType.ATTACK_RANGE);
        int _point = HexCoord.Distance(GetPoint(), _target.GetPoint());
        return !(_grounded || _stunned || _attackRange < _point);
    }

    /// <summary>
    /// The attacker counts as behind only when it stands exactly ATTACK_RANGE hexes straight behind
    /// this fighter's facing. The yaw's grid direction is scaled by that range and subtracted from
    /// this fighter's cell. Example: with range 1, only the neighbour directly behind qualifies;
    /// the other two rear neighbours do not.
    /// </summary>
    public bool IsBack(AbstractFighter _attacker)
    {
        Vector2 _hexForward = Vector2.zero;
        Vector3 _locEuler = MyTransform.localEulerAngles;

        // Logica de los desde atras siempre mira para el norte. Por eso el Y es 0 
        // así te decide si te han pegado por alante o por detras
        _hexForward = FENLAREXGrid.GetHexForwardDirection(_locEuler.y, 0f);
        HexCoord _forwardPoint = new HexCoord((int)_hexForward.x, (int)_hexForward.y);
        HexCoord _myHexPoint = GetPoint();
        
        float _attackRange = (float)_attacker.GetStatValue(StatType.ATTACK_RANGE);

        HexCoord _backPoint = _myHexPoint - _forwardPoint.Scale(_attackRange);

        return _attacker.GetPoint() == _backPoint;
    }

    /// <summary>
    /// Memorable deaths and the results screen force snapping off whatever the caller asks. Turning
    /// it on restarts the curve time, so each new target is eased toward from the start of
    /// pushCurve. Turning it off keeps the old target.
    /// </summary>
    public void ToggleSnapToDesiredPosition(bool _toggle, Vector3 _newDesiredPosition = new Vector3())
    {
        if(MemorableDeathExecuter != MEMORABLE_DEATHS.None || MemorableDeathReceiver != MEMORABLE_DEATHS.None)
        {
            _toggle = false;
        }

        if(Fsm.GetCurrentState() == showingResultsState)
        {
            _toggle = false;
        }

        if (_toggle)
        {
            desiredFixedPosition = _newDesiredPosition;
            snapCurveEvaluationtime = 0f;
        }
        snapToDesiredFixedPosition = _toggle;
    }

    /// <summary>
    /// Falls back to the root transform when there is no Head child. The local form is relative to
    /// this fighter.
    /// </summary>
    public Vector3 GetHeadPoint(bool _local = false)
    {
        Vector3 point = Vector3.zero;
        Transform head = GetHead();
        if (head == null)
        {
            head = transform;
        }
        if (!_local)
        {
            point = head.position;
        }
        else
        {
            point = MyTransform.InverseTransformPoint(head.position);
        }
        return point;
    }

    public Transform GetHead()
    {
        return headTransform;
    }

    /// <summary>
    /// Finds only a direct child named Hip and caches it; a null result is searched for again on
    /// the next call.
    /// </summary>
    public Transform GetHips()
    {
        if (Hip == null)
        {
            Hip = transform.Find("Hip");
        }
        return Hip;
    }

    public bool IsGrounded()
    {
        return Fsm.GetCurrentState() == groundedState;
    }

    public void ToShowingResults(bool _win, Vector3 _position, Quaternion _rotation)
    {
        Fsm.ChangeState(showingResultsState, new Hashtable() { { "win", _win }, { "position", _position }, { "rotation", _rotation } });
    }

    /// <summary>
    /// Recomputes only when the sampled world position has changed, otherwise returns the cached
    /// cell. The cache is shared across offsets, so a call with a non-zero offset replaces the cell
    /// and neighbours that a later plain GetPoint compares against. The neighbour array is
    /// allocated once and refilled with the six neighbours of each new cell.
    /// </summary>
    public HexCoord GetPoint(Vector3 _offset)
    {
        Vector3 myPosition = transform.position + _offset;

        if (myPosition != cachedPosition)
        {
            cachedPosition = myPosition;
            cachedPoint = MyGrid.GetPoint(cachedPosition);
            if (cachedNeighbourghs == null)
            {
                cachedNeighbourghs = new HexCoord[6];
            }

            IEnumerable<HexCoord> _valor = cachedPoint.Neighbors();
            int current = 0;
            foreach (HexCoord item in _valor)
            {
                cachedNeighbourghs[current] = item;
                current++;
            }
        }

        return cachedPoint;
    }

    public HexCoord GetPoint()
    {
        return GetPoint(Vector3.zero);
    }

    /// <summary>
    /// Neighbours exist only after a first GetPoint, so calling it here fills the cache.
    /// </summary>
    public HexCoord[] GetNeighbours()
    {
        if (cachedNeighbourghs == null)
        {
            cachedPoint = GetPoint();
        }
        return cachedNeighbourghs;
    }

    /// <summary>
    /// Pushes the mode into the four states that branch on it.
    /// </summary>
    public void SetAutoMode(CombatManager.AUTO_MODE _autoMode)
    {
        selectingTarget.autoMode = _autoMode;
        fightingState.autoMode = _autoMode;
        fleeState.autoMode = _autoMode;
        endStepState.autoMode = _autoMode;
    }

    /// <summary>
    /// Falls back to the GameObject name when there is no Data; GetFighterId does the same.
    /// </summary>
    public string GetFighterName()
    {
        string name = string.Empty;
        if (HasData())
        {
            name = Data.name;
        }
        else
        {
            name = gameObject.name;
        }
        return name;
    }

    public string GetFighterId()
    {
        string name = string.Empty;
        if (HasData())
        {
            name = Data.id;
        }
        else
        {
            name = gameObject.name;
        }
        return name;
    }

    /// <summary>
    /// The attacking side sets the executer marker and the other side the receiver marker; both
    /// take FromCounter.
    /// </summary>
    public void MarkForMemorableDeath(bool _attacker, AttackResult _attackResult)
    {
        if (_attacker)
        {
            MemorableDeathExecuter = MEMORABLE_DEATHS.FromCounter;
        }
        else
        {
            MemorableDeathReceiver = MEMORABLE_DEATHS.FromCounter;
        }
    }

    /// <summary>
    /// Priority: grounded (unless ignored), then stunned, then blind, else normal. GroundedState
    /// passes _ignoreGrounded, so a fighter standing up picks its condition idle.
    /// </summary>
    public IDLE_ANIMATIONS GetIdleAnimation(bool _ignoreGrounded = false)
    {
        IDLE_ANIMATIONS idleAnim = IDLE_ANIMATIONS.Normal;
        if (IsGrounded() && !_ignoreGrounded)
        {
            idleAnim = IDLE_ANIMATIONS.Ground;
        }
        else if (IsConditionActive(DamageTypes.STUN))
        {
            idleAnim = IDLE_ANIMATIONS.Stunned;
        }
        else if (IsConditionActive(DamageTypes.BLIND))
        {
            idleAnim = IDLE_ANIMATIONS.Blind;
        }
        return idleAnim;
    }

    public bool HasData()
    {
        return Data != null;
    }


    public void AddedToArenaCelebration()
    {
        MyAnimator.SetTrigger("taunt");
    }

    /// <summary>
    /// The callback fires when the animation notifier reports the fighter hitting the ground.
    /// </summary>
    public void ArenaEnterAnimation(Action _callback, bool _doTaunt)
    {
        MyAnimator.SetBool("enterarenaTaunt", _doTaunt);
        MyAnimator.Play("EnterArena");
        GetComponent<FloorMarksAndShadows>().FadeInShadows();
        AnimationNotifier.RegistreHitGroundCallback(_callback);
    }

    /// <summary>
    /// Reads only the current state of layer 0. IsIdle also accepts a transition into an
    /// idle-tagged state.
    /// </summary>
    public bool IsInIdleAnimation()
    {
        return MyAnimator.GetCurrentAnimatorStateInfo(0).IsTag("IdleAnimationStateTag");
    }

    #region EventDelegates

    /// <summary>
    /// Clearing the static OnKilled drops the listeners for every fighter, not only this one.
    /// </summary>
    public void OnExit(CombatManager.EXIT_REASON _reason)
    {
        CombatManager.Instance.OnExit -= OnExit;
        OnKilled = null;
    }

    #endregion

    #region IdleState

    /// <summary>
    /// Players return -1. An enemy gets the round power split by its share of its side's power.
    /// Example: round power 300, own power 50 and side total 150 give 50/150 * 300 = 100. A round
    /// power of 0 returns the fighter's own power.
    /// </summary>
    public float GetEnemyMissionPower()
    {
        if (IsPlayer)
        {
            return -1;
        }

        float roundPower = CombatManager.Instance.MatchSnapshot.GetRoundSnapshot(CombatManager.Instance.RoundIndex, false).roundPower;
        float myPower = MyStats.GetPower(true);

        float resultPower = 0f;

        if (roundPower == 0f)
        {
            resultPower = myPower;
        }
        else
        {
            float totalFightersPower = 0f;
            AbstractFighter[] fighters = CombatManager.Instance.GetFighters(IsPlayer);
            foreach (AbstractFighter f in fighters)
            {
                totalFightersPower += f.MyStats.GetPower(true);
            }
            float myPowerPercenage = myPower / totalFightersPower;
            resultPower = myPowerPercenage * roundPower;
        }

        return resultPower;
    }

    public void SkipNextTurn()
    {
        skipMyTurnVolatil = true;
    }

    /// <summary>
    /// anyoneActive ends true only when every fighter on this side is stunned, or when the side is
    /// empty. The fighter is ignored when someone on its side is not stunned, it is stunned itself
    /// and it has more than 10 percent life. Example: this fighter stunned at 50 percent life with
    /// an ally not stunned is ignored; with the ally stunned too, it is not.
    /// </summary>
    public bool Ignore()
    {
        bool _ignore = false;

        AbstractFighter[] fighters = CombatManager.Instance.GetFighters(IsPlayer);
        bool anyoneActive = true;
        foreach (AbstractFighter f in fighters)
        {
            anyoneActive &= f.IsConditionActive(DamageTypes.STUN);
            if (!anyoneActive)
            {
                break;
            }
        }

        _ignore = !anyoneActive && IsConditionActive(DamageTypes.STUN) && MyLifeModule.GetPercentage() > 0.1f;
        return _ignore;
    }

    #endregion



    /// <summary>
    /// A grounded fighter stands up and reaches idle through its stand-up callback. Otherwise
    /// forceIdle fires only for the normal idle, leaving stunned or blind idles playing, before the
    /// state changes to idle.
    /// </summary>
    public void ResetForNextRound()
    {
        if (IsGrounded())
        {
            groundedState.StandUpAndGoToIdle();
        }
        else
        {
            IDLE_ANIMATIONS _idleAnim = GetIdleAnimation();
            if (_idleAnim == IDLE_ANIMATIONS.Normal)
            {
                MyAnimator.SetTrigger("forceIdle");
            }
            ChangeStateToIdle();
        }
    }

    /// <summary>
    /// Used once by the next step start, then reset to 0.
    /// </summary>
    public void SetDelayWhenStepStarts(float _delay)
    {
        startStepDelayVolatil = _delay;
    }

    /// <summary>
    /// Damage taken by this fighter from _attacker, based on the attacker's DAMAGE. Bonuses are
    /// offsets from 1 added together: custom multiplier, counter received, backstab received plus
    /// dealt, and critical. One plus that sum is clamped at 0 and scaled by the combat-wide armor
    /// curve. DAMAGE_CONDITION leaves the multiplier at 0 and so returns 0.
    /// </summary>
    public float CalculateDamage(AbstractFighter _attacker, AttackTypes _attackType, bool _isCritic, float _customDamageMultiplier = 1f)
    {
        float _normalInitiativeBonification = 0f;
        float _counterDamageBonification = 0f;
        float _backBonification = 0f;
        float _armorBonification = 0f;
        float _critiBonification = 0f;
        float _damageMultiplier = 0f;

        // Turns the multiplier into an offset: 1.5 becomes +0.5 in the sum below.
        _customDamageMultiplier -= 1f;

        float _initialDamage = (float)_attacker.GetStatValue(StatType.DAMAGE);
        if (_attackType != AttackTypes.DAMAGE_CONDITION)
        {
            // Example: ARMOR 25 and DAMAGE 10 give 5 / 10 = 0.5 as the input to the armor curve.
            float _armor = (float)GetStatValue(StatType.ARMOR) / ARMOR_NUMBER_TWEAK;
            float _normalizedArmorRelation = _armor / _initialDamage;
            _armorBonification = CombatManager.Instance.damageArmorRelation.Evaluate(_normalizedArmorRelation);
            if (_attackType == AttackTypes.COUNTER)
            {
                _counterDamageBonification = (float)GetStatValue(StatType.COUNTER_DAMAGE_RECEIVED_MULTIPLIER) - 1f;
            }
            if (_attackType == AttackTypes.BACK)
            {
                float _receivedBonus = (float)GetStatValue(StatType.BACKSTAB_DAMAGE_RECEIVED_MULTIPLIER) - 1f;
                float _attackerBonus = (float)_attacker.GetStatValue(StatType.BACKSTAB_DAMAGE_MULTIPLIER) - 1f;
                _backBonification = _receivedBonus + _attackerBonus;
            }
            if (_isCritic)
            {
                _critiBonification = (float)_attacker.GetStatValue(StatType.CRITICAL_DAMAGE_MULTIPLIER) - 1f;
            }

            // Example: custom 1.5, critical multiplier 2, normal attack: 1 + 0.5 + 1 = 2.5; with a
            // curve value of 0.8, 10 damage ends at 20.
            _damageMultiplier = 1f + (_customDamageMultiplier + _normalInitiativeBonification + _counterDamageBonification + _backBonification + _critiBonification);
            // The clamp keeps stacked reductions from making the multiplier negative.
            _damageMultiplier = Mathf.Clamp(_damageMultiplier, 0f, float.MaxValue);
            _damageMultiplier *= _armorBonification;
        }

        float _finalDamage = _initialDamage * _damageMultiplier;

        return _finalDamage;
    }

    /// <summary>
    /// Order matters. The replay tick and statistics come first, listeners see the raw damage, the
    /// fighter's own multiplier is applied, conditions are rolled, and only after the death
    /// decision, hit animation and label is the life lowered.
    /// </summary>
    public void ApplyDamage(AbstractFighter _attacker, AttackTypes _type, float _totalDamage, bool _isCritic = false, bool _playHitAnimation = true, HIT_ANIMATIONS _hitAnimation = HIT_ANIMATIONS.Front, DamageTypes _damageType = DamageTypes.NONE, DamageCondition.DamageConditionSerializable _damageConditions = null)
    {
        // A dead fighter ignores damage entirely, including conditions and labels.
        if (IsDead())
        {
            return;
        }

        string _counterValue = null;
        CombatManager.Instance.ReplayManager.IncrementTickCount(_counterValue);

        // Only hits from a fighter that can land and are not zero count as received attacks.
        if (_attacker != null && !MyLifeModule.invulnerable && _totalDamage != 0)
        {
            MyCombatStatistics.attacksFromFightersReceived++;
        }

        if (OnAttackReceived != null)
        {
            OnAttackReceived(_attacker, _type, _totalDamage);
        }

        if(_type != AttackTypes.DAMAGE_CONDITION)
        {
            // Condition damage bypasses currentDamageMultiplier. Example: with a multiplier of
            // 1.5, a 10 hit becomes 15.
            _totalDamage *= currentDamageMultiplier;
        }

        bool callbacksCalled = false;

        if (!MyLifeModule.invulnerable)
        {
            if(_type != AttackTypes.DAMAGE_CONDITION)
            {
                Fx.OnHit(_totalDamage);
            }


            // DAMAGE CONDITIONS CALCULS
            if ((_attacker != null && _type != AttackTypes.DAMAGE_CONDITION) || _damageConditions != null)
            {
                // Conditions come either from the attacker's modifiers on an ordinary hit, or from
                // the explicit _damageConditions as for traps. When both exist, the explicit one
                // is used.
                bool isDamageModifier = _damageConditions == null;

                DamageCondition.DamageConditionSerializable[] _conditionSerializeds = null;
                if (isDamageModifier)
                {
                    _conditionSerializeds = _attacker.GetAllDamageModifiers();
                }
                else
                {
                    _conditionSerializeds = new DamageCondition.DamageConditionSerializable[] { _damageConditions };
                }

                foreach (DamageCondition.DamageConditionSerializable _conditionSerialized in _conditionSerializeds)
                {
                    if (_conditionSerialized.damageCondition == null)
                    {
                        continue;
                    }
                    DamageTypes myDamageType = _conditionSerialized.damageCondition.damageType;

                    // El bonificador de reduccion de daño hace referencia a que cantidad del 100% de la cantidad disminuye la probabilidad de infligir un status
                    float _reductionBonification_1_100 = _conditionSerialized.targetIsExecuter ? 1 :
                        MyStats.GetDamageReduction(myDamageType).GetTotalChanceMultiplier();

                    bool reductionSaved = false;
                    bool fatedSave = false;

                    // The two powers feed the save roll. An explicit condition compares the
                    // defender's power with itself.
                    int _defenseStat = MyStats.GetPower(false);
                    int _attackStat = 0;
                    if (isDamageModifier)
                    {
                        _attackStat = _attacker.MyStats.GetPower(false);
                    }
                    else
                    {
                        _attackStat = _defenseStat;
                    }
                    
                    // DoSaveRoll returning false means the save failed and the condition lands.
                    bool _missDamageCondition = ((!_conditionSerialized.DoSaveRoll(_reductionBonification_1_100, _defenseStat, _attackStat, out reductionSaved, out fatedSave)));
                    if (_missDamageCondition)
                    {
                        callbacksCalled = true;

                        // A modifier flagged targetIsExecuter lands on the attacker itself; an
                        // explicit condition with that flag still lands on this fighter.
                        if (_conditionSerialized.targetIsExecuter && isDamageModifier)
                        {
                            ConditionController.NewCondition(_attacker, _attacker, _conditionSerialized);
                        }
                        else
                        {
                            ConditionController.NewCondition(_attacker, this, _conditionSerialized);
                        }
                            
                        

                        // Each landed modifier spends a use, and at its maximum its whole damage
                        // type is removed from the attacker.
                        if (isDamageModifier)
                        {
                            _conditionSerialized.IncreasesUses();
                            if (_conditionSerialized.MaxUsesReached())
                            {
                                _attacker.UnregisterDamageConditions(_conditionSerialized);
                            }
                        }
                    }
                    else if(reductionSaved || fatedSave)
                    {
                        // A save through damage reduction or fate also spends a use.
                        // OnConditionMiss reports it unless the condition targets the executer,
                        // and its bool tells whether reduction caused the save.
                        _conditionSerialized.IncreasesUses();
                        if(!_conditionSerialized.targetIsExecuter && OnConditionMiss != null)
                        {
                            OnConditionMiss(_conditionSerialized, reductionSaved);
                        }
                    }

                    // Checked again so that modifiers used up by a save are removed as well.
                    if (isDamageModifier)
                    {
                        if (_conditionSerialized.MaxUsesReached())
                        {
                            _attacker.UnregisterDamageConditions(_conditionSerialized);
                        }
                    }
                }
            }
        }

        // An absorbed hit (invulnerable, or zero damage) plays the blocked effect and fires
        // OnAttackAbsorved only when no condition landed in this call.
        if (MyLifeModule.invulnerable || _totalDamage == 0f)
        {
            if (!callbacksCalled)
            {
                if (OnAttackAbsorved != null)
                {
                    OnAttackAbsorved();
                }
                Fx.OnHitBlocked(true);
            }
        }


        // Death is decided before the life is actually lowered at the end of the method; an
        // invulnerable fighter absorbs the damage and does not die.
        if (MyLifeModule.invulnerable || MyLifeModule.currentLife - _totalDamage > 0f)
        {
            if (!IsDead())
            {
                if (_playHitAnimation)
                {
                    IDLE_ANIMATIONS _idleAnim = GetIdleAnimation();
                    // The idle selector is refreshed before the hit trigger fires. The hit itself
                    // is skipped while this fighter is the receiver of a memorable death.
                    MyAnimator.SetInteger(animationSelectionIdleParamater, (int)_idleAnim);

                    if (MemorableDeathReceiver == MEMORABLE_DEATHS.None)
                    {
                        MyAnimator.SetInteger(animationSelectorParameter, (int)_hitAnimation);
                        MyAnimator.SetTrigger(hitAnimatorParameter);
                    }
                }
            }
        }
        else
        {
            // Example: life 30 and damage 30 give 0, which is not above 0, so DeathState is
            // entered here and DoDamage lowers the life afterwards.
            Fsm.ChangeState(deathState, new Hashtable() { { "who", _attacker }, { "attackType", _type } });
        }

        // Es para enemigos inmunes a los condition pero que reciben un condition de daño 0, no mostraría label.
        if (!(callbacksCalled && _totalDamage == 0))
        {
            // Counters are labelled as normal hits.
            AttackTypes _labelAttackType = _type == AttackTypes.COUNTER ? AttackTypes.NORMAL : _type;

            FENLAREXLabelManager.Instance.ShowDamageLabel(MyTransform, -_totalDamage, _labelAttackType, _isCritic, _damageType);
        }

        // The life drops last, after any state change above.
        MyLifeModule.DoDamage(_totalDamage);
    }

    /// <summary>
    /// Traps have no attacker and play no hit animation, and they supply their condition
    /// explicitly.
    /// </summary>
    public void ApplyTrapDamage(float _totalDamage, DamageCondition.DamageConditionSerializable _conditions)
    {
        ApplyDamage(null, AttackTypes.TRAP, _totalDamage, false, false, HIT_ANIMATIONS.Front, DamageTypes.NONE, _conditions);
    }

    /// <summary>
    /// Each multiplier adds its offset to a running total that starts at 1 and is rounded to one
    /// decimal: 1.5 then 0.8 gives 1 + 0.5 - 0.2 = 1.3.
    /// </summary>
    public void ModifyDamageMultiplier(float _multiplier)
    {
        float _damageMultiplier = 1f;
        _damageMultiplier = _multiplier - 1f;
        currentDamageMultiplier += _damageMultiplier;
        currentDamageMultiplier = (float)System.Math.Round(currentDamageMultiplier, 1);
    }

    public HIT_ANIMATIONS GetHitAnimation(AttackResult _attackResult)
    {
        return GetHitAnimation(_attackResult.target, _attackResult.attackType, _attackResult.pushedCells);
    }

    /// <summary>
    /// Priority: a grounded target, then any push, then a back attack, else front.
    /// </summary>
    public HIT_ANIMATIONS GetHitAnimation(AbstractFighter _target, AttackTypes _type, int _pushedCells = 0)
    {
        HIT_ANIMATIONS _hitAnimation = HIT_ANIMATIONS.Front;
        if (_target.IsGrounded())
        {
            _hitAnimation = HIT_ANIMATIONS.Ground;
        }
        else if (_pushedCells > 0)
        {
            _hitAnimation = HIT_ANIMATIONS.Pushed;
        }
        else if (_type == AttackTypes.BACK)
        {
            _hitAnimation = HIT_ANIMATIONS.Back;
        }
        return _hitAnimation;
    }

    /// <summary>
    /// Called by GenerateAttackResult for negative rolls, on the fighter that won the exchange. A
    /// DODGE swaps attacker and target back before the checks.
    /// </summary>
    public virtual void CheckDefenseResultTable(ref AttackResult _attackResult)
    {
        AbstractFighter _temp;
        if (_attackResult.attackType == AttackTypes.DODGE)
        {
            _temp = _attackResult.attacker;
            _attackResult.attacker = _attackResult.target;
            _attackResult.target = _temp;
        }

        // A result the acting fighter cannot deliver becomes a BLOCK with no push.
        if (!_attackResult.attacker.CanAttackTo(_attackResult.target))
        {
            _attackResult.attackType = AttackTypes.BLOCK;
            _attackResult.pushedCells = 0;
        }

        // The push is scaled by the target's PUSH_MULTIPLIER and floored: 3 cells at 0.5 give 1,
        // and a grounded target is not pushed.
        _attackResult.pushedCells = Mathf.FloorToInt(_attackResult.pushedCells * (float)_attackResult.target.GetStatValue(StatType.PUSH_MULTIPLIER));
        if (_attackResult.target.IsGrounded())
        {
            _attackResult.pushedCells = 0;
        }
        // Flee points are scaled by this fighter's MOVEMENT_POINTS multiplier and rounded: 2 at
        // 1.5 give 3.
        float _stamMultiplier = MyStats.GetStat(StatType.MOVEMENT_POINTS).Multiplier;
        _attackResult.fleePoints = Mathf.RoundToInt(_attackResult.fleePoints * _stamMultiplier);
    }

    /// <summary>
    /// Called for non-negative rolls on the attacking fighter.
    /// </summary>
    public virtual void CheckAttackResultTable(ref AttackResult _attackResult)
    {
        if (_attackResult.successes < 0)
        {
            _attackResult.successes = 0;
        }

        // Successes above 5 raise the damage modifier: 7 gives 2, while 0 to 6 give the floor
        // value of 1. The dice alone give at most 5, so more damage here comes from
        // OnSuccesesCalculated or from COUNTER_DAMAGE_MULTIPLIER.
        _attackResult.damageModifier = Mathf.Clamp((Mathf.Abs(_attackResult.successes) - ARMOR_NUMBER_TWEAK), 1f, float.MaxValue);

        if (_attackResult.attackType == AttackTypes.COUNTER)
        {
            _attackResult.damageModifier *= (float)_attackResult.attacker.GetStatValue(StatType.COUNTER_DAMAGE_MULTIPLIER);
        }

        _attackResult.pushedCells = Mathf.FloorToInt(_attackResult.pushedCells * (float)_attackResult.target.GetStatValue(StatType.PUSH_MULTIPLIER));

        // A block cancels damage, push and flee points.
        if (_attackResult.attackType == AttackTypes.BLOCK)
        {
            _attackResult.damageModifier = 0f;
            _attackResult.pushedCells = 0;
            _attackResult.fleePoints = 0;
        }
        else if (_attackResult.target.IsGrounded())
        {
            _attackResult.pushedCells = 0;
        }

        float _stamMultiplier = MyStats.GetStat(StatType.MOVEMENT_POINTS).Multiplier;
        _attackResult.fleePoints = Mathf.RoundToInt(_attackResult.fleePoints * _stamMultiplier);
    }

    /// <summary>
    /// Does nothing outside the combat state. A fighter busy in another state waits until it next
    /// enters idle, through a one-shot FSM listener that removes itself once it has fired.
    /// </summary>
    public void DoStartStepActions(bool _interrupted)
    {
        if(CombatManager.Instance.Fsm.GetCurrentState() != CombatManager.Instance.combatState)
        {
            return;
        }

        if (Fsm.GetCurrentState() != idleState)
        {
            FSM.ChangeStateHandler onStateChangeHandlerDelegate = null;
            onStateChangeHandlerDelegate = (FSM.FSMState _oldState, FSM.FSMState _newState) =>
            {
                if (_newState == idleState)
                {
                    DoStartStepActionsFinalCall(_interrupted);
                    Fsm.OnStateChange -= onStateChangeHandlerDelegate;
                }
            };
            Fsm.OnStateChange += onStateChangeHandlerDelegate;
        }
        else
        {
            DoStartStepActionsFinalCall(_interrupted);
        }
    }

    private void DoStartStepActionsFinalCall(bool _interrupted)
    {
        // An interrupted restart keeps the points left over. Otherwise both pools are emptied and
        // refilled from stats, and under CRIPPLE ModifyConsumableStatPoints halves the movement
        // refill.
        if (!_interrupted)
        {
            desiredFixedPosition = MyTransform.position;
            ResetConsumableStatPoints(StatType.MOVEMENT_POINTS);
            ResetConsumableStatPoints(StatType.ATTACK_POINTS);

            int _movePoints = (int)GetStatValue(StatType.MOVEMENT_POINTS);
            int _attackPoints = (int)GetStatValue(StatType.ATTACK_POINTS);

            ModifyConsumableStatPoints(StatType.MOVEMENT_POINTS, _movePoints);
            ModifyConsumableStatPoints(StatType.ATTACK_POINTS, _attackPoints);
            DidSomethingOnLastTurnStep = false;
        }

        IDLE_ANIMATIONS _idleAnim = GetIdleAnimation();
        MyAnimator.SetInteger(animationSelectionIdleParamater, (int)_idleAnim);

        // A pending skip ends the step at once and clears itself; otherwise the stored delay is
        // used once and reset.
        if (!skipMyTurnVolatil)
        {
            StartCoroutine(DelayedStartStep(startStepDelayVolatil));
            startStepDelayVolatil = 0f;
        }
        else
        {
            skipMyTurnVolatil = false;
            EndStep();
        }
    }

    /// <summary>
    /// After the delay the grid highlight is cleared, and target selection starts only if the turn
    /// still belongs to this fighter.
    /// </summary>
    private IEnumerator DelayedStartStep(float _delay)
    {
        yield return new WaitForSeconds(_delay);

        MyGrid.ClearColor();

        if (IsMyTurn())
        {
            Fsm.ChangeState(selectingTarget);
        }
    }

    /// <summary>
    /// Only the fighter whose turn it is goes through EndStepState, whose exit reports the end to
    /// the TurnsManager; any other fighter returns to idle.
    /// </summary>
    public void EndStep()
    {
        if (IsMyTurn())
        {
            Fsm.ChangeState(endStepState);
        }
        else
        {
            Fsm.ChangeState(idleState);
        }
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public bool IsMyTurn()
    {
        return this == (AbstractFighter)CombatManager.Instance.TurnsManager.StepTarget;
    }

    public bool SkipMyTurn()
    {
        return IsConditionActive(DamageTypes.STUN);
    }

    /// <summary>
    /// Interrupts the current state (every state here derives from CommonFighterState). It then
    /// cancels the movement of tracked fleeing fighters still in their moving state and forgets
    /// them.
    /// </summary>
    public void InterruptStep(ITurnTarget _who)
    {
        CommonFighterState stateInTurn = Fsm.GetCurrentState() as CommonFighterState;
        stateInTurn.Interrupt(_who);

        foreach (AbstractFighter f in otherFightersDoingActions)
        {
            if(!f.IsDead() && (f.Fsm.GetCurrentState() == f.movingState))
            {
                (f.Fsm.GetCurrentState() as CommonFighterState).Interrupt(_who);
            }
        }
        otherFightersDoingActions.Clear();
    }

    /// <summary>
    /// In debug builds a non-zero debugInitiative replaces the stat.
    /// </summary>
    public float GetInitiative()
    { 
        if (Debug.isDebugBuild && debugInitiative != 0f)
        {
            return debugInitiative;
        }
        
        return MyStats.GetStat(StatType.INITIATIVE).GetTotalValue();
    }

    /// <summary>
    /// A grounded fighter can start a step as well as an idle one.
    /// </summary>
    public bool ReadyToStartStep()
    {
        bool _idle = Fsm.GetCurrentState() == idleState;
        bool _grounded = IsGrounded();
        return (_idle || _grounded);
    }

    public bool IsIdle()
    {
        bool _idle = false;
        AnimatorStateInfo _animState = MyAnimator.GetCurrentAnimatorStateInfo(0);

        _idle = _animState.tagHash == IDLE_TAG_HASH || MyAnimator.GetNextAnimatorStateInfo(0).tagHash == IDLE_TAG_HASH;

        return _idle;
    }

    public bool IsDead()
    {
        return MyLifeModule.IsDead();
    }

    /// <summary>
    /// Returns true when the fighter whose step was taken over had to be sent to idle. The step is
    /// interrupted before the skill state is entered, and the step target is read again afterwards
    /// to see whether it moved to another fighter.
    /// </summary>
    public bool InterruptAndExecuteSkill(SkillScriptableObject _skill, ActionController _action, bool _duplicated)
    {
        bool interruption = false;
        AbstractFighter _currentFighterInStep = CombatManager.Instance.TurnsManager.StepTarget as AbstractFighter;
        CombatManager.Instance.TurnsManager.InterruptCurrentStep(this);
        Fsm.ChangeState(executeManualAction, new Hashtable() { { "action", _action }, {"skill", _skill }, { "duplicated", _duplicated } });

        AbstractFighter _newFighterInStep = (AbstractFighter)CombatManager.Instance.TurnsManager.StepTarget;

        // Only a fighter that lost its step and is not in a skill is sent to idle; with no step
        // running (between steps, or once a death ended the last one) nobody lost it.
        if(_currentFighterInStep != null && _currentFighterInStep != _newFighterInStep)
        {
            if(!_currentFighterInStep.IsExecutingASkill())
            {
                if(_currentFighterInStep.Fsm.GetCurrentState() != _currentFighterInStep.idleState && _currentFighterInStep.Fsm.GetCurrentState() != _currentFighterInStep.groundedState)
                {
                    _currentFighterInStep.ChangeStateToIdle();
                    interruption = true;
                }
            }
        }
        
        return interruption;
    }

    public bool IsExecutingASkill()
    {
        bool _isInSkillState = Fsm.GetCurrentState() == executeManualAction;
        return _isInSkillState;
    }

    /// <summary>
    /// True while the fighter must not be interrupted: in a skill whose controller refuses, in a
    /// movement whose controller refuses, or grounded before the ground-hit notification. A skill
    /// state without a controller can be interrupted.
    /// </summary>
    public bool CantBeInterrupted()
    {
        bool execSkillState = IsExecutingASkill();
        bool execActionCanBeInterrupted = execSkillState && (executeManualAction.ActionController == null || (executeManualAction.ActionController != null && executeManualAction.ActionController.CanBeInterrupted()));
        bool moveState = Fsm.GetCurrentState() == movingState;
        bool movementCanBeInterrupted = movingState.MovingActionController != null && movingState.MovingActionController.CanBeInterrupted();
        bool groundState = IsGrounded() && !groundedState.GroundHit;
        return (execSkillState && !execActionCanBeInterrupted) || (moveState && !movementCanBeInterrupted) || (groundState);
    }

    /// <summary>
    /// Duplicates are ignored. The order of activeSkills decides which animator Skill slot each
    /// active skill fills.
    /// </summary>
    public void AddSkill(SkillScriptableObject _skill, bool _passive)
    {
        if (_passive)
        {
            PassiveSkillSO _ps = _skill as PassiveSkillSO;
            if (!passiveSkills.Contains(_ps))
            {
                passiveSkills.Add(_ps);
            }
        }
        else
        {
            ActiveSkillSO _as = _skill as ActiveSkillSO;
            if (!activeSkills.Contains(_as))
            {
                activeSkills.Add(_as);
            }
        }
    }

    /// <summary>
    /// Indices past the fourth collapse to 3. Example: the sixth skill (index 5) returns 3, and a
    /// skill not in the list returns -1.
    /// </summary>
    public int GetActiveSkillIndex(ActiveSkillSO _skillSO)
    {
        int index = activeSkills.IndexOf(_skillSO);

        if (index >= MAX_ACTIVE_SKILLS)
        {
            index = MAX_ACTIVE_SKILLS - 1;
        }

        return index;
    }

    /// <summary>
    /// Builds one new override controller on the base controller. A previous override is unwrapped
    /// so overrides do not nest, and its overrides are copied before the skill slots are filled.
    /// </summary>
    private void LoadAndConfigureSkillsAnimations()
    {
        RuntimeAnimatorController _baseController = MyAnimator.runtimeAnimatorController;
        AnimatorOverrideController previousOverrideController = _baseController as AnimatorOverrideController;
        if (previousOverrideController != null)
        {
            _baseController = previousOverrideController.runtimeAnimatorController;
        }

        AnimatorOverrideController overrideController = new AnimatorOverrideController();
        overrideController.name = string.Format("{0}_OverrideCopy", MyAnimator.runtimeAnimatorController.name);
        overrideController.runtimeAnimatorController = _baseController;
        
        if (previousOverrideController != null)
        {
            List<KeyValuePair<AnimationClip, AnimationClip>> overridesResult = new List<KeyValuePair<AnimationClip, AnimationClip>>();
            previousOverrideController.GetOverrides(overridesResult);
            for (int i = 0; i < overridesResult.Count; i++)
            {
                overrideController[overridesResult[i].Key.name] = overridesResult[i].Value;
            }
        }

        for (int i = 0; i < activeSkills.Count; i++)
        {
            ActiveSkillSO _activeSkill = activeSkills[i];
            
            AnimationClip[] animationFile = null;
            AnimationClip animationClip = null;

            string animFile = string.Empty;
            string clipName = string.Empty;

            // An entry for this fighter's type wins and stops the search. An ALL entry is kept as
            // a fallback, the last one seen before any exact match.
            foreach (var animationByClass in _activeSkill.animationByClass)
            {
                if (animationByClass.fighterType == type)
                {
                    animFile = animationByClass.skillAnimationsFile;
                    clipName = animationByClass.skillClipName;
                    break;
                }
                else if(animationByClass.fighterType == FighterTypes.ALL)
                {
                    animFile = animationByClass.skillAnimationsFile;
                    clipName = animationByClass.skillClipName;
                }
            }
            
            // Skills without a matching entry use the default skill clip.
            if(String.IsNullOrEmpty(clipName))
            {
                animFile = DEFAULT_SKILL_ANIMATION_FILE;
                clipName = DEFAULT_SKILL_ANIMATION_CLIP_NAME;
            }

            // Every clip under the Resources path is loaded for each skill and searched by name.
            animationFile = Resources.LoadAll<AnimationClip>(animFile);

            foreach (AnimationClip clip in animationFile)
            {
                if (clip.name == clipName)
                {
                    animationClip = clip;
                    break;
                }
            }
            
            // The i-th active skill fills the slot named Skill plus i, so the third fills Skill2.
            // When no clip is found the slot keeps whatever the copied overrides gave it.
            if (animationClip != null)
            {
                string key = "Skill" + i;
                overrideController[key] = animationClip;

                animationFile = null;
                continue;
            }
        }

        MyAnimator.runtimeAnimatorController = overrideController;
    }

    /// <summary>
    /// A grounded fighter is ready only after the ground hit, and a fighter passing through another
    /// fighter is not ready.
    /// </summary>
    public bool IsReadyToExecuteSkill()
    {
        bool _readyForSkill = true;
        if (IsGrounded())
        {
            _readyForSkill = groundedState.GroundHit;
        }

        if (Fsm.GetCurrentState() == movingState)
        {
            MoveThroughActionController _controller = movingState.MovingActionController as MoveThroughActionController;
            _readyForSkill = _controller == null;
        }

        return _readyForSkill;
    }

    /// <summary>
    /// Adds the negative of the current count; the CRIPPLE rule below applies to that as well.
    /// </summary>
    public void ResetConsumableStatPoints(StatType _statType)
    {
        ModifyConsumableStatPoints(_statType, -GetConsumableStatPoints(_statType));
    }

    public int ModifyConsumableStatPoints(StatType _statType, int _quantity)
    {
        if (!consumableStatPoints.ContainsKey(_statType))
        {
            consumableStatPoints.Add(_statType, 0);
        }

        // Under CRIPPLE every movement change, gain or loss, is halved and floored: +5 becomes +2
        // and -5 becomes -3.
        if (_statType == StatType.MOVEMENT_POINTS && IsConditionActive(DamageTypes.CRIPPLE))
        {
            _quantity = Mathf.FloorToInt(_quantity / 2f);
        }

        consumableStatPoints[_statType] += _quantity;

        // The pool never drops below zero, and the new value is returned.
        consumableStatPoints[_statType] = Mathf.Clamp(consumableStatPoints[_statType], 0, int.MaxValue);
        return consumableStatPoints[_statType];
    }

    public int GetConsumableStatPoints(StatType _statType)
    {
        if (!consumableStatPoints.ContainsKey(_statType))
        {
            return 0;
        }
        return consumableStatPoints[_statType];
    }

    /// <summary>
    /// A priority position and a priority enemy exclude each other: choosing one clears the other.
    /// </summary>
    public void SelectPosition(HexCoord _position, int _turns = -1)
    {
        UnselectEnemy();
        MyAI.SetPriorityPosition(_position);
    }

    public void SelectEnemy(AbstractFighter _enemy, int _turns = -1)
    {
        UnselectPosition();
        MyAI.SetPriorityEnemy(_enemy);
    }

    public void UnselectPosition()
    {
        MyAI.UnselectPriorityPosition();
    }

    public void UnselectEnemy()
    {
        MyAI.SetPriorityEnemy(null);
    }

    public void ChangeStateToPush(AttackResult _attackResult)
    {
        Fsm.ChangeState(pushedState, new Hashtable() { { "attackResult", _attackResult } });
    }

    public void ChangeStateSelectingTarget()
    {
        Fsm.ChangeState(selectingTarget);
    }

    public void ChangeStateToFlee(AttackResult _attackResult)
    {
        Fsm.ChangeState(fleeState, new Hashtable() { { "attackResult", _attackResult } });
    }

    /// <summary>
    /// A dead fighter stays in DeathState.
    /// </summary>
    public void ChangeStateToIdle()
    {
        if (Fsm.GetCurrentState() != deathState)
        {
            Fsm.ChangeState(idleState);
        }
    }

    public void ChangeStatusToGround()
    {
        Fsm.ChangeState(groundedState);
    }

    public void ToDissapearState(bool _inmediate)
    {
        Fsm.ChangeState(dissapearingState, new Hashtable() { { DissapearingState.INMEDIATE_KEY, _inmediate } });
    }

    public void ChangeStatusToMoving(HexCoord _point, bool _force = false)
    {
        Fsm.ChangeState(movingState, new Hashtable() { { "selectedPoint", _point }, { "force", _force } });
    }

    public void ChangeStatusToIntro()
    {
        Fsm.ChangeState(introState);
    }

    public void ChangeStatusToSurrender()
    {
        Fsm.ChangeState(surrenderState);
    }

    /// <summary>
    /// Outcome of one exchange. For a negative roll the winner is stored as attacker and the loser
    /// as target, so attacker may be the fighter that defended.
    /// </summary>
    [Serializable]
    public class AttackResult
    {
        public AttackTypes attackType;
        public float damage;
        public int successes;
        public AbstractFighter target;
        public AbstractFighter attacker;
        public int pushedCells;
        public int fleePoints;
        public HexCoord attackerHexpoint;
        public HexCoord targetHexPoint;
        public bool isCritic;
        public float damageModifier = 1f;
        public int succesiveAttacksCounter = 1;

        /// <summary>
        /// True when the current life is at most the computed damage.
        /// </summary>
        public bool TargetWillDie()
        {
            return target.MyLifeModule.GetCurrentLife() <= damage;
        }

        /// <summary>
        /// Rich-text log line, cyan for attacks by the player's side and yellow otherwise.
        /// </summary>
        public override string ToString()
        {
            string color = attacker.IsPlayer ? "cyan" : "yellow";
            return string.Format("<color=" + color + ">[AttackResult] {0} From: {1} To:{2} Damage:{3} Succeses:{4} Pushed Cells:{5} Flee Points:{6}</color>",
                attackType.ToString(), attacker.name, target.name, damage.ToString(), successes.ToString(), pushedCells.ToString(), fleePoints.ToString());
        }
    }

    public class CombatStatistics
    {
        public int attacksDone;
        public int attacksFromFightersReceived;
    }

    /// <summary>
    /// Base of all fighter states. It caches the owner as AbstractFighter at Init, stops rotation
    /// on interrupt, and advances the replay tick when an Enter finishes.
    /// </summary>
    [Serializable]
    public class CommonFighterState : FSM.FSMState
    {
        protected AbstractFighter myOwner;

        public override void Init()
        {
            base.Init();
            myOwner = owner as AbstractFighter;
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
        }

        public virtual void Interrupt(ITurnTarget _who)
        {
            myOwner.FighterMovementRotation.Interrupt();
        }

        /// <summary>
        /// Each state's Enter calls this once it is done; both branches advance the replay tick
        /// with a null counter value.
        /// </summary>
        protected void EnterDone()
        {
            string _counterValue = null;
            FSM.FSMState oldState = fsm.GetPreviousState();
            if (oldState != null)
            {
                CombatManager.Instance.ReplayManager.IncrementTickCount(_counterValue);
            }
            else
            {
                CombatManager.Instance.ReplayManager.IncrementTickCount(_counterValue);
            }
        }
    }

    [Serializable]
    public class IntroState : CommonFighterState
    {
        /// <summary>
        /// The intro plays with root motion and without snapping; root motion is switched off again
        /// on exit.
        /// </summary>
        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
            myOwner.ToggleSnapToDesiredPosition(false);

            myOwner.MyAnimator.applyRootMotion = true;

            EnterDone();
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
            myOwner.MyAnimator.applyRootMotion = false;
        }
    }

    [Serializable]
    public class IdleState : CommonFighterState
    {
        /// <summary>
        /// Snaps back to the rest position, tells listeners the fighter can start a step, and
        /// clears a pending forceIdle trigger.
        /// </summary>
        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
            myOwner.ToggleSnapToDesiredPosition(true, myOwner.desiredFixedPosition);

            if (myOwner.OnReadyToStartStep != null)
            {
                myOwner.OnReadyToStartStep(myOwner, null);
            }

            // Enemy fighters turn toward the nearest opposing fighter whenever a fighter is added
            // or removed while they idle, and turn at once when combat starts.
            if (!myOwner.IsPlayer)
            {
                CombatManager.Instance.OnFighterAdded += HandleOnFighterAdded;
                CombatManager.Instance.OnFighterRemoved += HandleOnFighterAdded;
                CombatManager.OnCombatStarted += CombatManager_OnCombatStarted;
            }

            myOwner.MyAnimator.ResetTrigger("forceIdle");

            EnterDone();
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            if (!myOwner.IsPlayer)
            {
                CombatManager.Instance.OnFighterAdded -= HandleOnFighterAdded;
                CombatManager.Instance.OnFighterRemoved -= HandleOnFighterAdded;
                CombatManager.OnCombatStarted -= CombatManager_OnCombatStarted;
            }
        }

        /// <summary>
        /// Both the added and the removed events arrive here; fighters of the owner's own side are
        /// ignored.
        /// </summary>
        private void HandleOnFighterAdded(AbstractFighter _addedFighter, bool _isPlayer)
        {
            if (myOwner == null)
            {
                return;
            }

            if (_addedFighter.IsPlayer == myOwner.IsPlayer)
            {
                return;
            }

            AbstractFighter nearestEnemy = myOwner.MyGrid.GetNearestEnemy(myOwner, null);
            
            if (nearestEnemy != null)
            {
                myOwner.FighterMovementRotation.LookAtPoint(nearestEnemy.transform.position);
                myOwner.MyIk.SetTarget(nearestEnemy.transform);
            }

        }

        private void CombatManager_OnCombatStarted(CombatManager _combatManager)
        {
            myOwner.FighterMovementRotation.RotateInmediately(); // A veces se quedaba dandote la espalda
        }

        public override void Update()
        {
            base.Update();
            
        }
    }

    [Serializable]
    public class SelectingTarget : CommonFighterState
    {
        /// <summary>
        /// MANUAL waits for grid clicks, SEMI_AUTO waits for the right mouse button before moving,
        /// and FULL_AUTO moves at once.
        /// </summary>
        public CombatManager.AUTO_MODE autoMode = CombatManager.AUTO_MODE.MANUAL;
        private HexCoord selectedPoint;

        private bool pointSelected;

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            // Initialization
            selectedPoint = HexCoord.origin;
            pointSelected = false;

            AbstractFighter[] _enemies = CombatManager.Instance.GetFighters(!myOwner.IsPlayer);
            int _movementPoints = myOwner.GetConsumableStatPoints(StatType.MOVEMENT_POINTS);
            int _attackPoints = myOwner.GetConsumableStatPoints(StatType.ATTACK_POINTS);

            // With no points of either kind, or no enemies left, the step ends at once.
            if ((_movementPoints <= 0 && _attackPoints <= 0) || _enemies.Length == 0)
            {
                EnterDone();
                myOwner.EndStep();
                return;
            }

            // Fire events
            int _nearEnemyCost = (int)myOwner.GetStatValue(StatType.NEAR_ENEMY_MOVEMENT_COST);

            // Manual play highlights reachable cells and enemies and waits for a click; Update
            // carries out the choice.
            if (autoMode == CombatManager.AUTO_MODE.MANUAL)
            {
                myOwner.MyGrid.StartSelectingCell(myOwner, _movementPoints, Color.green * 0.5f, _nearEnemyCost);
                myOwner.MyGrid.OnCellClicked += HandleOnCellClicked;
                myOwner.MyGrid.StartSelectingEnemies(_enemies);
                myOwner.MyGrid.OnEnemyCellClicked += HandleOnEnemyCellClicked;
                EnterDone();
                return; // paramos el automati
            }
            // From here code is executed in semi-auto and full-auto mode

            AbstractFighter _forcedEnemyTarget = null;
            if (myOwner.MyAI.GetPriorityEnemyIfSet() != null)
            {
                _forcedEnemyTarget = myOwner.MyAI.GetPriorityEnemyIfSet();
            }

            bool _doNotGoToMove = false;
            // _forceAttack is true when no attack points remain. The AI fills selectedPoint and
            // may set the enemy; a true return with _doNotGoToMove means stay put and try to
            // fight.
            bool _forceAttack = _attackPoints == 0;
            // Logica de AI
            if (!pointSelected && myOwner.MyAI.GetTargetCell(_movementPoints, _nearEnemyCost, _forceAttack, false, ref selectedPoint, ref _forcedEnemyTarget, ref _doNotGoToMove))
            {
                if (_doNotGoToMove)
                {
                    EnterDone();
                    GoToFightingIfPossible(_attackPoints);
                    return;
                }

                // Update performs the move on the next frame, because pointSelected is now set.
                pointSelected = true;
                myOwner.SelectedEnemy = _forcedEnemyTarget;
                EnterDone();
            }
            else if (!pointSelected)
            {
                EnterDone();
                GoToFightingIfPossible(_attackPoints);
            }
            else
            {
                EnterDone();
            }
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            // Exiting to moving or fighting counts as having acted this step.
            if (_nextState == myOwner.movingState || _nextState == myOwner.fightingState)
            {
                myOwner.DidSomethingOnLastTurnStep = true;
            }

            selectedPoint = new HexCoord();
        }

        /// <summary>
        /// Fighting needs an attack point, an enemy in range and no stun; otherwise the step ends.
        /// </summary>
        private void GoToFightingIfPossible(int _attackPoints)
        {
            AbstractFighter[] _enemies = null;
            if (_attackPoints > 0)
            {
                int _range = (int)myOwner.GetStatValue(StatType.ATTACK_RANGE);
                _enemies = myOwner.MyGrid.InAttackRange(myOwner, _range, myOwner.IsPlayer);
            }

            bool _stunned = myOwner.IsConditionActive(DamageTypes.STUN);
            if (_enemies != null && _enemies.Length > 0 && !_stunned)
            {
                ChangeState(myOwner.fightingState, new Hashtable() { { "enemies", _enemies } });
            }
            else
            {
                myOwner.EndStep();
            }
        }

        /// <summary>
        /// A stunned fighter ends the step instead of moving.
        /// </summary>
        private void GoToMoving(HexCoord _selectedPoint)
        {
            bool _stunned = myOwner.IsConditionActive(DamageTypes.STUN);
            if (!_stunned)
            {
                ChangeState(myOwner.movingState, new Hashtable() { { "selectedPoint", _selectedPoint } });
            }
            else
            {
                myOwner.EndStep();
            }
        }

        private void HandleOnCellClicked(HexCoord _cell)
        {
            UnsuscribeFromGrid();
            selectedPoint = _cell;
            pointSelected = true;
            // Clicking one's own cell ends the step, passing through idle first.
            if (selectedPoint == myOwner.GetPoint())
            {
                ChangeState(myOwner.idleState);
                myOwner.EndStep();
            }
        }

        /// <summary>
        /// The clicked enemy is attacked only if it is in range. Otherwise pointSelected stays set,
        /// and Update then moves the fighter toward that cell.
        /// </summary>
        private void HandleOnEnemyCellClicked(HexCoord _cell)
        {
            UnsuscribeFromGrid();
            selectedPoint = _cell;
            pointSelected = true;
            int _range = (int)myOwner.GetStatValue(StatType.ATTACK_RANGE);
            AbstractFighter[] _possibleTargets = myOwner.MyGrid.InAttackRange(myOwner, _range, myOwner.IsPlayer);
            foreach (AbstractFighter _t in _possibleTargets)
            {
                if (_t.GetPoint() == _cell)
                {
                    ChangeState(myOwner.fightingState, new Hashtable() { { "enemies", new AbstractFighter[] { _t } } });
                    break;
                }
            }
        }

        private void UnsuscribeFromGrid()
        {
            myOwner.MyGrid.OnCellClicked -= HandleOnCellClicked;
            myOwner.MyGrid.OnEnemyCellClicked -= HandleOnEnemyCellClicked;
            myOwner.MyGrid.ClearColor();
        }

        /// <summary>
        /// Runs every frame while this state is current; the move request is what makes it exit.
        /// </summary>
        public override void Update()
        {
            base.Update();
            if (autoMode == CombatManager.AUTO_MODE.MANUAL)
            {
                if (pointSelected)
                {
                    GoToMoving(selectedPoint);
                }
            }
            if ((autoMode == CombatManager.AUTO_MODE.SEMI_AUTO && Input.GetMouseButtonDown(1)) || autoMode == CombatManager.AUTO_MODE.FULL_AUTO)
            {
                if (pointSelected)
                {
                    GoToMoving(selectedPoint);
                }
            }
        }
    }

    [Serializable]
    public class EndStepState : CommonFighterState
    {
        public CombatManager.AUTO_MODE autoMode = CombatManager.AUTO_MODE.MANUAL;

        private HexCoord selectedPoint;

        private bool pointSelected;
        private bool interrupted;

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            string _counterValue = null;
            CombatManager.Instance.ReplayManager.IncrementTickCount(_counterValue);

            // Initialization
            selectedPoint = HexCoord.origin;
            pointSelected = false;
            interrupted = false;

            // Invulnerability ends with the step.
            myOwner.MyLifeModule.invulnerable = false;

            // After a move the fighter picks a facing: a click among the adjacent cells in manual
            // mode, otherwise the priority enemy, the nearest enemy that is not ignored, or its
            // own cell.
            if (fsm.GetPreviousState() == myOwner.movingState)
            {
                if (autoMode == CombatManager.AUTO_MODE.MANUAL)
                {
                    myOwner.MyGrid.StartSelectingCell(myOwner, 1, Color.yellow, 1, true);
                    myOwner.MyGrid.OnCellClicked += HandleOnCellClicked;
                }
                else
                {
                    AbstractFighter _priorityEnemy = myOwner.MyAI.GetPriorityEnemyIfSet();
                    AbstractFighter _nearestEnemy = null;
                    if (_priorityEnemy != null)
                    {
                        _nearestEnemy = _priorityEnemy;
                    }
                    else
                    {
                        _nearestEnemy = myOwner.MyAI.GetNearestEnemyExludingIgnoredOnes(CombatManager.Instance.GetFighters(!myOwner.IsPlayer));
                    }

                    if (_nearestEnemy != null)
                    {
                        selectedPoint = _nearestEnemy.GetPoint();
                    }
                    else
                    {
                        selectedPoint = myOwner.GetPoint();
                    }

                    pointSelected = true;
                }

                EnterDone();
            }
            else
            {
                EnterDone();
                // Otherwise it waits in a coroutine for an idle animation before returning to
                // idle.
                myOwner.StartCoroutine(DelayedGoToIdle());
            }
        }

        private IEnumerator DelayedGoToIdle()
        {
            // Waits at least one frame, then until the animator is idle.
            yield return new WaitForEndOfFrame();

            while(!myOwner.IsIdle())
            {
                yield return new WaitForEndOfFrame();
            }

            if (myOwner.Fsm.GetCurrentState() == myOwner.endStepState) // Tiene que estar en una corrutina porque si hay algun contrataque en cadena, el state del fighter será useless
            {
                ChangeState(myOwner.idleState);
            }
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            UnsuscribeFromGrid();
            if (pointSelected)
            {
                Vector3 _selectedPos = myOwner.MyGrid.GetPosition(selectedPoint);
                _selectedPos.y = myOwner.MyTransform.position.y;
                myOwner.FighterMovementRotation.LookAtPoint(_selectedPos, true);
            }
            // Unless interrupted, the TurnsManager is told the step ended and any remaining attack
            // points are dropped. The facing chosen above is applied first.
            if (!interrupted)
            {
                CombatManager.Instance.TurnsManager.EndStep(myOwner);
                myOwner.ResetConsumableStatPoints(StatType.ATTACK_POINTS);
            }

            myOwner.otherFightersDoingActions.Clear();
        }

        /// <summary>
        /// An interrupted end step neither reports to the TurnsManager nor moves to idle from
        /// Update.
        /// </summary>
        public override void Interrupt(ITurnTarget _who)
        {
            base.Interrupt(_who);
            interrupted = true;
        }

        public override void Update()
        {
            base.Update();
            if (interrupted)
            {
                return;
            }
            if (autoMode == CombatManager.AUTO_MODE.MANUAL)
            {
                if (pointSelected)
                {
                    ChangeState(myOwner.idleState);
                }
            }
            if ((autoMode == CombatManager.AUTO_MODE.SEMI_AUTO && Input.GetMouseButtonDown(1)) || autoMode == CombatManager.AUTO_MODE.FULL_AUTO)
            {
                if (pointSelected)
                {
                    ChangeState(myOwner.idleState);
                }
            }
        }

        private void HandleOnCellClicked(HexCoord _hexCord)
        {
            // Clicking one's own cell is ignored.
            if (_hexCord != myOwner.GetPoint())
            {
                selectedPoint = _hexCord;
                pointSelected = true;
            }
        }

        private void UnsuscribeFromGrid()
        {
            myOwner.MyGrid.OnCellClicked -= HandleOnCellClicked;
        }

    }

    [Serializable]
    public class MovingState : CommonFighterState
    {
        public MovementActionController.SerializableMovementAction defaultMovementSkill;
        public MovementActionController.SerializableMovementAction moveThroughSkill;
        public ActionController.SerializableAction forcedMovementSkill;

        public bool IsFlee { get; private set; }

        private bool forceMovement;
        /// <summary>
        /// Seconds a started movement may run before movement points are zeroed and the path is
        /// treated as ended.
        /// </summary>
        private float securityTime = 7f;
        private float timeCounter = 0f;

        public ActionController MovingActionController
        {
            get;
            private set;
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            // A caller may pass a ready controller under movementAction; its target position then
            // replaces selectedPoint.
            MovingActionController = (ActionController)_parameters["movementAction"];

            HexCoord _selectedHexPoint = new HexCoord(0, 0);

            timeCounter = 0f;

            if (MovingActionController != null)
            {
                _selectedHexPoint = HexCoord.AtPosition(MovingActionController.TargetPosition);
            }
            else
            {
                _selectedHexPoint = (HexCoord)_parameters["selectedPoint"];
            }
            forceMovement = false;
            if (_parameters.ContainsKey("force"))
            {
                forceMovement = (bool)_parameters["force"];
            }
            if (_parameters.ContainsKey("Flee"))
            {
                IsFlee = (bool)_parameters["Flee"];
            }
            else
            {
                IsFlee = false;
            }

            HexCoord _myPoint = myOwner.GetPoint();

            // Moving onto one's own cell without force skips movement and goes straight to the
            // end-of-path decision.
            if (_selectedHexPoint == _myPoint && !forceMovement)
            {
                WhatToDoWhenPathEnds(false, false);
            }
            else
            {
                myOwner.ToggleSnapToDesiredPosition(false);
                if (MovingActionController == null)
                {
                    AbstractFighter _possibleFighterToMoveThrough = IsMoveThrough(_selectedHexPoint);

                    // Forced moves use the generic forced controller, and a fighter found on the
                    // way switches to move-through. Otherwise the default movement starts here and
                    // reports its points and path to the end-of-path decision.
                    if (forceMovement)
                    {
                        MovingActionController = ActionController.CreateNewActionController<ActionController>(forcedMovementSkill, myOwner, myOwner, _selectedHexPoint.Position3D());
                    }
                    else if (_possibleFighterToMoveThrough == null)
                    {
                        MovingActionController = ActionController.CreateNewActionController<MovementActionController>(defaultMovementSkill, myOwner, myOwner, _selectedHexPoint.Position3D(), new Hashtable() { { "Flee", IsFlee } });
                        MovingActionController.StartExecutingAction(() =>
                        {
                            MovementActionController _moveSkill = (MovementActionController)MovingActionController;
                            WhatToDoWhenPathEnds(_moveSkill.EnoughtMovementPoints, _moveSkill.ThereIsPath);
                        });
                    }
                    else
                    {
                        MovingActionController = ActionController.CreateNewActionController<MoveThroughActionController>(moveThroughSkill, myOwner, _possibleFighterToMoveThrough, _selectedHexPoint.Position3D(), new Hashtable() { { "Flee", IsFlee } });
                    }
                }

                // Controllers not started yet (forced, move-through or passed in) start here, and
                // their end is reported with both flags false.
                if (!MovingActionController.AlreadyStarted)
                {
                    MovingActionController.StartExecutingAction(() =>
                    {
                        WhatToDoWhenPathEnds(false, false);
                    });
                }
            }


            EnterDone();
        }

        public override void Update()
        {
            base.Update();

            // The timer counts only once the controller has started.
            if (MovingActionController.AlreadyStarted)
            {
                timeCounter += Time.deltaTime;
                if (timeCounter >= securityTime)
                {
                    myOwner.ResetConsumableStatPoints(StatType.MOVEMENT_POINTS);
                    WhatToDoWhenPathEnds(false, false);
                }
            }
        }

        /// <summary>
        /// Acts only when movement stopped short, with points or path missing. Example: movement
        /// points left but no path goes to fighting if an enemy is in range and attack points
        /// remain, and otherwise ends the step.
        /// </summary>
        private void WhatToDoWhenPathEnds(bool _enoughMovementPoints, bool _path)
        {
            if (!_enoughMovementPoints || !_path)
            {
                myOwner.ToggleSnapToDesiredPosition(true, myOwner.GetPoint().Position3D());

                AbstractFighter[] enemies = myOwner.GetEnemiesInRange();
                bool attackPoints = myOwner.GetConsumableStatPoints(StatType.ATTACK_POINTS) > 0;
                bool movementPoints = myOwner.GetConsumableStatPoints(StatType.MOVEMENT_POINTS) > 0;

                // A fighter with movement points left and a path selects again.
                if (movementPoints && _path != false)
                {
                    ChangeState(myOwner.selectingTarget);
                }
                else if (attackPoints && enemies.Length > 0)
                {
                    ChangeState(myOwner.fightingState, new Hashtable() { { "enemies", enemies } });
                }
                else
                {
                    myOwner.EndStep();
                }
            }
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
            // Exiting midway cancels the movement.
            if (MovingActionController != null && !MovingActionController.HasFinished())
            {
                MovingActionController.CancelAction();
            }
        }

        public override void Interrupt(ITurnTarget _who)
        {
            base.Interrupt(_who);
            if (MovingActionController != null)
            {
                MovingActionController.CancelAction();
            }
        }

        /// <summary>
        /// Returns the fighter to pass through, or null. A move-through skill must be configured,
        /// no priority point set, the A* path at least three nodes long and ending on the target,
        /// and the target within three hexes. The first cell on the straight hex line where
        /// GetFighterIfAny(!IsPlayer) returns a fighter gives the result.
        /// </summary>
        private AbstractFighter IsMoveThrough(HexCoord _targetPoint)
        {
            AbstractFighter _fighter = null;
            if (moveThroughSkill.actionController == null)
            {
                return null;
            }

            if (myOwner.MyAI.HasPriorityPointSelected())
            {
                return null;
            }

            HexPathNode[] _stepPositions = myOwner.MyGrid.GetAStarPath(myOwner, _targetPoint, Color.blue, 1);
            if (_stepPositions == null || _stepPositions.Length < 3)
            {
                return null;
            }

            HexCoord _lastStepPosition = _stepPositions[_stepPositions.Length - 1].Location;
            if (_targetPoint != _lastStepPosition)
            {
                return null;
            }

            if (HexCoord.Distance(myOwner.GetPoint(), _lastStepPosition) > 3)
            {
                return null;
            }

            foreach (HexCoord item in HexKit.Line(myOwner.GetPoint(), _targetPoint))
            {
                FENLAREXGridCell _cell = myOwner.MyGrid.GetCell(item);
                _fighter = _cell.GetFighterIfAny(!myOwner.IsPlayer);
                if (_fighter != null)
                {
                    break;
                }
            }

            return _fighter;
        }
    }

    [Serializable]
    public class FightingState : CommonFighterState
    {
        public ActionController.SerializableAction defaultHitAction;
        /// <summary>
        /// Read from the dodging fighter's own fightingState when it dodges.
        /// </summary>
        public ActionController.SerializableAction dodgeAction;

        public CombatManager.AUTO_MODE autoMode = CombatManager.AUTO_MODE.MANUAL;

        [Space(10f)]
        [Header("Animator")]
        public string openToCounter = "openToCounter";
        /// <summary>
        /// Animator triggers set on the blocker and on the blocked fighter during blocks and
        /// counters.
        /// </summary>
        public string blockAnimatorParameter = "block";
        public string counterAnimatorParameter = "onlyBlock";

        private AbstractFighter[] enemiesInRange;
        private HexCoord selectedPointToAttack;
        private bool alreadyAttacking;
        private ActionController attackAction;
        private ActionController counterAttackAction;

        private int attackCounter;
        private bool pointSelected;

        /// <summary>
        /// Seconds of continuous idle animation after which a waiting phase gives up; any non-idle
        /// frame resets the count.
        /// </summary>
        private static readonly float MAX_TIME_WAITING = 2f;

        private float securityTimer = 0f;
        private bool interrupted;

        #region CompetitionAccessors
        public bool AttacksCoroutineRunning { get; private set; }
        #endregion


        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            // Enemies are a required parameter; attackAction and counterAttackAction start empty
            // for each fighting session.
            enemiesInRange = (AbstractFighter[])_parameters["enemies"];
            attackAction = null;
            counterAttackAction = null;

            pointSelected = false;
            interrupted = false;
            AttacksCoroutineRunning = false;

            myOwner.MyGrid.StartSelectingEnemies(enemiesInRange);
            // A single enemy is chosen at once. Several enemies wait for a click in manual mode,
            // or for the AI in the other modes.
            if (autoMode == CombatManager.AUTO_MODE.MANUAL)
            {
                if (enemiesInRange.Length == 1)
                {
                    selectedPointToAttack = enemiesInRange[0].GetPoint();
                    pointSelected = true;
                }
                else
                {
                    myOwner.MyGrid.OnEnemyCellClicked += HandleOnCellClicked;
                }
            }
            else if (!pointSelected)
            {
                if (enemiesInRange.Length == 1)
                {
                    selectedPointToAttack = enemiesInRange[0].GetPoint();
                    pointSelected = true;
                }
            }
            

            // Snapping holds the fighter on its current position during the exchange.
            myOwner.ToggleSnapToDesiredPosition(true, myOwner.myTransform.position);
            alreadyAttacking = false;

            EnterDone();
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
            myOwner.MyGrid.OnEnemyCellClicked -= HandleOnCellClicked;
            // Coroutines survive only a change to PushedState, so an attack sequence already
            // running goes on while its owner is pushed.
            if (_nextState != myOwner.pushedState)
            {
                myOwner.StopAllCoroutines();
            }
        }

        /// <summary>
        /// Stops every coroutine on the owner, clears pending block and counter triggers and
        /// notifier callbacks, and cancels both hit actions.
        /// </summary>
        public override void Interrupt(ITurnTarget _who)
        {
            interrupted = true;
            myOwner.StopAllCoroutines();
            AttacksCoroutineRunning = false;
            myOwner.FighterMovementRotation.Interrupt();
            if (attackAction != null)
            {
                attackAction.Executer.MyAnimator.ResetTrigger(blockAnimatorParameter);
                attackAction.Executer.MyAnimator.ResetTrigger(openToCounter);
                attackAction.Executer.AnimationNotifier.RemoveAllCallbacks();
                attackAction.CancelAction();
            }

            if (counterAttackAction != null)
            {
                counterAttackAction.Executer.MyAnimator.ResetTrigger(blockAnimatorParameter);
                counterAttackAction.Executer.MyAnimator.ResetTrigger(openToCounter);
                counterAttackAction.Executer.AnimationNotifier.RemoveAllCallbacks();
                counterAttackAction.CancelAction();
            }
            base.Interrupt(_who);
        }

        private void HandleOnCellClicked(HexCoord _point)
        {
            selectedPointToAttack = _point;
            pointSelected = true;
        }

        public override void Update()
        {
            base.Update();

            // Once an attack has been launched, Update does nothing more.
            if (alreadyAttacking)
            {
                return;
            }

            // Manual play attacks the clicked point as soon as it is known.
            if (pointSelected && autoMode == CombatManager.AUTO_MODE.MANUAL && !alreadyAttacking)
            {
                int _attackRadius = (int)myOwner.GetStatValue(StatType.ATTACK_RADIUS);
                int _attackDistance = (int)myOwner.GetStatValue(StatType.ATTACK_DISTANCE);
                int _attackRange = (int)myOwner.GetStatValue(StatType.ATTACK_RANGE);
                GetEnemiesInAttackArea(_attackRadius, _attackDistance, _attackRange, pointSelected, selectedPointToAttack);
            }
            // SEMI_AUTO waits for the right mouse button and FULL_AUTO goes at once; without a
            // chosen point the AI picks the best one.
            if ((autoMode == CombatManager.AUTO_MODE.SEMI_AUTO && Input.GetMouseButtonDown(1)) || autoMode == CombatManager.AUTO_MODE.FULL_AUTO)
            {
                if (!alreadyAttacking)
                {
                    int _attackRadius = (int)myOwner.GetStatValue(StatType.ATTACK_RADIUS);
                    int _attackDistance = (int)myOwner.GetStatValue(StatType.ATTACK_DISTANCE);
                    int _attackRange = (int)myOwner.GetStatValue(StatType.ATTACK_RANGE);
                    GetEnemiesInAttackArea(_attackRadius, _attackDistance, _attackRange, pointSelected, selectedPointToAttack);
                    pointSelected = true;
                }
            }
        }

        /// <summary>
        /// The radius is capped at 3 and a distance of 0 counts as 1. With _startAttacking false
        /// this only queries the area.
        /// </summary>
        public AbstractFighter[] GetEnemiesInAttackArea(int _attackRadius, int _attackDistance, int _attackRange, bool _pointSelected, HexCoord _pointToAtack, bool _startAttacking = true)
        {
            if (_attackRadius > 3)
            {
                _attackRadius = 3;
            }
            if (_attackDistance == 0)
            {
                _attackDistance = 1;
            }
            AbstractFighter[] enemiesToAttack = null;

            HexCoord _selectedPointToAttack = _pointToAtack;
            if (!_pointSelected)
            {
                _selectedPointToAttack = myOwner.MyAI.SelectBestPointToAttack(_attackRadius, _attackDistance, _attackRange, enemiesInRange, true);
            }
            enemiesToAttack = myOwner.MyGrid.GetEnemiesInAttackArea(_attackRadius, _attackDistance, _selectedPointToAttack, myOwner);

            string _counterValue = null;
            CombatManager.Instance.ReplayManager.IncrementTickCount(_counterValue);

            if (_startAttacking)
            {
                // With nothing to hit, attack points are dropped and target selection starts over.
                if (enemiesToAttack.Length == 0)
                {
                    myOwner.ResetConsumableStatPoints(StatType.ATTACK_POINTS);
                    myOwner.ChangeStateSelectingTarget();
                }
                else
                {
                    FENLAREXGridCell _selectedCell = myOwner.MyGrid.GetCell(_selectedPointToAttack);
                    _selectedCell.Color = Color.red;
                    alreadyAttacking = true;

                    // The attack starts only after turning toward the point, and only if the state
                    // is still fighting and not interrupted.
                    myOwner.FighterMovementRotation.LookAtPoint(_selectedPointToAttack.Position3D(), false, () =>
                    {
                        if (!IsStillFighting() || Interrupted()) //Cuando el cara llega a ti, tu estas en estado hit y no vas a estar en el estado de fightingState, por lo tanto el resto de la corutina...
                                                                 //... en teoria, no se va a animar (porque debería representar animaciones). Si tu estas en idle, bien, sigue la corutina. El target utiliza siempre el animationNotifier.
                        {
                            return;
                        }

                        Attack(enemiesToAttack);
                    });
                }
            }
            return enemiesToAttack;
        }

        /// <summary>
        /// All rolls happen before any animation, so the results are fixed when the sequence
        /// starts.
        /// </summary>
        private void Attack(AbstractFighter[] targets)
        {
            AttackResult[] _attackResults = new AttackResult[targets.Length];

            string _counterValue = null;
            CombatManager.Instance.ReplayManager.IncrementTickCount(_counterValue);

            // Roll a dice to get that results.
            for (int i = 0; i < targets.Length; i++)
            {
                AbstractFighter _attacked = targets[i];
                AttackTypes _attackType = AttackTypes.NORMAL;
                // An attacker standing behind the target makes a BACK attack.
                if (_attacked.IsBack(myOwner))
                {
                    _attackType = AttackTypes.BACK;
                }
                int _succeses = RollDiceForSucceses(myOwner, _attacked, _attackType);
                AttackResult _result = GenerateAttackResult(myOwner, _attacked, _succeses, _attackType);

                // Fire events
                if (myOwner.OnPreAttack != null)
                {
                    _result = myOwner.OnPreAttack(_result);
                }
                _attackResults[i] = _result;
            }

            // Ask if i'm in attack state and do it!
            if (myOwner.Fsm.GetCurrentState() == myOwner.fightingState)
            {
                // The sequence starts only if the OnPreAttack handlers left the fighter in this
                // state.
                myOwner.StartCoroutine(ProcessAttacksCoroutine(_attackResults, targets[0]));
            }

        }

        /// <summary>
        /// Runs the attack as ordered phases: the hit animation, normal hits and pushes, dodges,
        /// block and counter visuals, the counters themselves, results left over or converted by
        /// counter handlers, and finally flees. Each phase waits for its callbacks or for
        /// MAX_TIME_WAITING of idle animation, and an interruption ends the sequence between
        /// phases.
        /// </summary>
        private IEnumerator ProcessAttacksCoroutine(AttackResult[] _attackResults, AbstractFighter _firstTarget)
        {
            AttacksCoroutineRunning = true;

            string _counterValue = null;
            CombatManager.Instance.ReplayManager.IncrementTickCount(_counterValue);

            AttackResult _lastAttackResult = _attackResults[0];
            // Memorable deaths are checked here only for a single ordinary attack.
            if (_attackResults.Length == 1 && _lastAttackResult.attackType != AttackTypes.COUNTER && _lastAttackResult.attackType != AttackTypes.SKILL)
            {
                CombatManager.Instance.CheckMemorableDeath(_lastAttackResult);
            }

            // The hit action is created once per fighting session and reused.
            if (attackAction == null)
            {
                attackAction = ActionController.CreateNewActionController<HitActionController>(defaultHitAction, myOwner, _firstTarget, new Vector3());
            }

            if (!attackAction.AlreadyStarted)
            {
                attackAction.StartExecutingAction();
            }

            CombatManager.Instance.ReplayManager.IncrementTickCount(_counterValue);

            // Waits for the hit action to finish; the security timer grows only while the owner
            // shows an idle animation.
            while (attackAction != null && !attackAction.HasFinished() && securityTimer < MAX_TIME_WAITING)
            {
                yield return new WaitForSeconds(Time.deltaTime);
                if (myOwner.IsInIdleAnimation())
                {
                    securityTimer += Time.deltaTime;
                }
                else
                {
                    securityTimer = 0;
                }
            }

            if (Interrupted())
            {
                yield break;
            }

            // Attacking spends one attack point and all remaining movement.
            myOwner.ModifyConsumableStatPoints(StatType.ATTACK_POINTS, -1);
            myOwner.ResetConsumableStatPoints(StatType.MOVEMENT_POINTS);

            CombatManager.Instance.ReplayManager.IncrementTickCount(_counterValue);

            securityTimer = 0f;

            List<AttackResult> processedAttackResult = new List<AttackResult>();


            for (int i = 0; i < _attackResults.Length; i++)
            {
                AttackResult _attackResult = _attackResults[i];
                if (_attackResult.attacker.OnAttack != null)
                {
                    _attackResult = _attackResult.attacker.OnAttack(_attackResult);
                }
            }

            // Expected counts are taken before processing; the counter phase may change them
            // later.
            int expectedPushes = GetNumberOfPushes(_attackResults);
            int expectedBlocks = GetNumberOfBlocks(_attackResults);
            int expectedCounters = GetNumberOfCounters(_attackResults);
            int expectedDodges = GetNumberOfDodges(_attackResults);

            int pushesCounter = 0;
            // First phase: every result that is not a counter, block or dodge is applied, with a
            // push first when it has pushed cells. Only pushes report back, through the pushed
            // fighter's next state change.
            for (int i = 0; i < _attackResults.Length; i++)
            {
                AttackResult attackResult = _attackResults[i];
                if (attackResult.attackType != AttackTypes.COUNTER && attackResult.attackType != AttackTypes.BLOCK && attackResult.attackType != AttackTypes.DODGE)
                {
                    ProcessNormalAttackAndPush(attackResult, () =>
                    {
                        pushesCounter++;
                        if (!Interrupted() && IsStillFighting())
                        {
                            CombatManager.Instance.ReplayManager.IncrementTickCount(_counterValue);
                        }
                    });
                    processedAttackResult.Add(attackResult);
                }
            }
            int dodgeCounters = 0;
            // Second phase: dodges, each counted when its dodge action ends.
            for (int i = 0; i < _attackResults.Length; i++)
            {
                AttackResult attackResult = _attackResults[i];
                if (attackResult.attackType == AttackTypes.DODGE)
                {
                    ProcessDodgeAndDoDamage(attackResult, () =>
                    {
                        dodgeCounters++;

                        if (!Interrupted() && IsStillFighting())
                        {
                            CombatManager.Instance.ReplayManager.IncrementTickCount(_counterValue);
                        }
                    });
                    processedAttackResult.Add(attackResult);
                }
            }

            int blocksAndCountersCounter = 0;
            // Third phase: block animations for blocks and counters. Blocks are finished after
            // this, while counters stay pending for the counter phase.
            for (int i = 0; i < _attackResults.Length; i++)
            {
                AttackResult attackResult = _attackResults[i];

                if (processedAttackResult.Contains(attackResult))
                {
                    continue;
                }

                if (attackResult.attackType == AttackTypes.BLOCK || attackResult.attackType == AttackTypes.COUNTER)
                {
                    ProcessBlock(attackResult, () =>
                    {
                        blocksAndCountersCounter++;
                        if (!Interrupted() && IsStillFighting())
                        {
                            CombatManager.Instance.ReplayManager.IncrementTickCount(_counterValue);
                        }
                    });
                    if (attackResult.attackType == AttackTypes.BLOCK)
                    {
                        processedAttackResult.Add(attackResult);
                    }

                }
            }

            CombatManager.Instance.ReplayManager.IncrementTickCount(_counterValue);

            // Waits for blocks, counters and dodges together.
            while (blocksAndCountersCounter + dodgeCounters < expectedBlocks + expectedCounters + expectedDodges && securityTimer < MAX_TIME_WAITING)
            {
                yield return new WaitForEndOfFrame();
                if (myOwner.IsInIdleAnimation())
                {
                    securityTimer += Time.deltaTime;
                }
                else
                {
                    securityTimer = 0;
                }
            }

            if (Interrupted())
            {
                yield break;
            }

            securityTimer = 0f;

            // Fourth phase: each counter runs a hit action by the defender. OnCounterReceived may
            // turn a counter into a block or dodge, so expectedBlocks and expectedDodges are
            // recounted from zero for the next phase.
            int countersCount = 0;
            expectedBlocks = 0;
            expectedDodges = 0;
            for (int i = 0; i < _attackResults.Length; i++)
            {
                AttackResult attackResult = _attackResults[i];
                if (attackResult.attackType == AttackTypes.COUNTER)
                {
                    ProcessCounters(attackResult, () =>
                    {
                        countersCount += 1;
                        if (myOwner.OnCounterReceived != null)
                        {
                            AttackTypes _typeBefore = attackResult.attackType;
                            attackResult = myOwner.OnCounterReceived(attackResult);
                            AttackTypes _typeAfter = attackResult.attackType;
                            if (_typeBefore != _typeAfter)
                            {
                                if (_typeAfter == AttackTypes.BLOCK)
                                {
                                    expectedBlocks++;
                                }
                                else if (_typeAfter == AttackTypes.DODGE)
                                {
                                    expectedDodges++;
                                }
                            }
                        }


                        if (!Interrupted() && IsStillFighting())
                        {
                            CombatManager.Instance.ReplayManager.IncrementTickCount(_counterValue);
                        }
                    });
                }
            }

            CombatManager.Instance.ReplayManager.IncrementTickCount(_counterValue);

            while (countersCount < expectedCounters && securityTimer < MAX_TIME_WAITING)
            {
                yield return new WaitForEndOfFrame();
                if (myOwner.IsInIdleAnimation())
                {
                    securityTimer += Time.deltaTime;
                }
                else
                {
                    securityTimer = 0;
                }
            }

            if (Interrupted())
            {
                yield break;
            }

            securityTimer = 0f;

            // Esto es por si via pasiva de habilidad, un counter ha sido convertido por otros, en un block o en un dodge
            expectedPushes = GetNumberOfPushes(_attackResults);
            int blocksAfterCounterCount = 0;
            int dodgesAfterCounterCount = 0;

            // Esta logica se realiza para que se ejecuten primero los blocks/dodges gratuitos, en lugar de dejar que se ejecuten los primeros en la lista (que pueden ser counters).
            for (int i = 0; i < _attackResults.Length; i++)
            {
                AttackResult _attackResult = _attackResults[i];
                if (processedAttackResult.Contains(_attackResult))
                {
                    continue;
                }
                if (_attackResult.attackType == AttackTypes.BLOCK)
                {
                    ProcessBlock(_attackResult, () =>
                    {
                        blocksAfterCounterCount++;
                        if (!Interrupted() && IsStillFighting())
                        {
                            CombatManager.Instance.ReplayManager.IncrementTickCount(_counterValue);
                        }
                    });
                }
                else if (_attackResult.attackType == AttackTypes.DODGE)
                {
                    ProcessDodgeAndDoDamage(_attackResult, () =>
                    {
                        dodgesAfterCounterCount++;
                        if (!Interrupted() && IsStillFighting())
                        {
                            CombatManager.Instance.ReplayManager.IncrementTickCount(_counterValue);
                        }
                    });
                }
                else
                {
                    // A counter that stayed a counter is applied here as damage from the defender,
                    // together with its push.
                    ProcessNormalAttackAndPush(_attackResult, () =>
                    {
                        pushesCounter++;
                        if (!Interrupted() && IsStillFighting())
                        {
                            CombatManager.Instance.ReplayManager.IncrementTickCount(_counterValue);
                        }
                    });
                }
                // Each leftover result is marked processed, whichever branch handled it.
                processedAttackResult.Add(_attackResult);
            }



            CombatManager.Instance.ReplayManager.IncrementTickCount(_counterValue);

            // Waits only for the kinds still expected; pushesCounter carries over from the first
            // phase.
            while (((expectedPushes > 0 && pushesCounter < expectedPushes) || (expectedDodges > 0 && dodgesAfterCounterCount < expectedDodges) || (expectedBlocks > 0 && blocksAfterCounterCount < expectedBlocks)) && securityTimer < MAX_TIME_WAITING)
            {
                yield return new WaitForEndOfFrame();
                if (myOwner.IsInIdleAnimation())
                {
                    securityTimer += Time.deltaTime;
                }
                else
                {
                    securityTimer = 0;
                }
            }

            if (Interrupted())
            {
                yield break;
            }

            securityTimer = 0f;



            // Last phase: one flee per fighter, keyed by the result's attacker, which for
            // defensive results is the defender. Scanning backwards, the first entry found is
            // stored and later ones only raise its flee points. Example: results with 1 and then 3
            // flee points for the same fighter leave a single flee of 3.
            Dictionary<AbstractFighter, AttackResult> fightersMustFlee = new Dictionary<AbstractFighter, AttackResult>();
            int expectedFlees = 0;
            for (int i = _attackResults.Length - 1; i >= 0; i--)
            {
                AttackResult _attackResult = _attackResults[i];
                if (_attackResult.fleePoints > 0)
                {
                    if (!fightersMustFlee.ContainsKey(_attackResult.attacker))
                    {
                        fightersMustFlee.Add(_attackResult.attacker, _attackResult);
                        expectedFlees++;
                    }
                    else if (fightersMustFlee[_attackResult.attacker].fleePoints < _attackResult.fleePoints)
                    {
                        fightersMustFlee[_attackResult.attacker].fleePoints = _attackResult.fleePoints;
                    }
                }
            }

            // With no flee, or once combat has left its combat state, the turn moves on at once.
            if (expectedFlees == 0 || CombatManager.Instance.combatState != CombatManager.Instance.Fsm.GetCurrentState())
            {
                CustomChangeStateAfterAttacking(_attackResults);
            }
            else
            {
                int fleesCounter = 0;
                Dictionary<AbstractFighter, AttackResult>.Enumerator ee = fightersMustFlee.GetEnumerator();
                AttackResult lastProcessedFlee = null;
                bool waitEnemiesToFlee = true;

                ee.MoveNext();
                CombatManager.Instance.ReplayManager.IncrementTickCount(_counterValue);

                // Flees run one after another: each callback advances the enumerator, and the next
                // flee starts on a following frame.
                while (fleesCounter < expectedFlees)
                {
                    if (lastProcessedFlee != ee.Current.Value)
                    {
                        lastProcessedFlee = ee.Current.Value;
                        if (ee.Current.Key == myOwner)
                        { // Si vas a huir tu, continua directamente, y además ,no se te salen los ojos por no moverte, si hace falta!
                            waitEnemiesToFlee = false;
                        }
                        ProcessFlees(ee.Current.Value, () =>
                        {
                            ee.MoveNext();
                            fleesCounter++;
                            if (!Interrupted() && myOwner.IsMyTurn())
                            {
                                CombatManager.Instance.ReplayManager.IncrementTickCount(_counterValue);
                            }
                        });
                    }
                    yield return new WaitForEndOfFrame();
                }

                if (Interrupted())
                {
                    yield break;
                }


                // When this fighter fled itself, its own flee movement leads on, so no state
                // change is made here.
                if (waitEnemiesToFlee)
                {
                    CustomChangeStateAfterAttacking(_attackResults);
                }
            }
            AttacksCoroutineRunning = false;
        }

        private bool Interrupted()
        {
            return interrupted;
        }

        private bool IsStillFighting()
        {
            return myOwner.Fsm.GetCurrentState() == myOwner.fightingState;
        }

        /// <summary>
        /// Pushes come first, so damage lands while the target is in PushedState. Its next state
        /// change, including death, reports the push as finished. Results without a push never call
        /// the callback.
        /// </summary>
        private void ProcessNormalAttackAndPush(AttackResult _attackResult, Action _pushEndsCallback)
        {
            if (_attackResult.pushedCells > 0)
            {
                _attackResult.target.ChangeStateToPush(_attackResult);

                FSM.ChangeStateHandler changeStateHandler = null;

                changeStateHandler = (FSM.FSMState _oldState, FSM.FSMState _newState) =>
                {
                    _attackResult.target.Fsm.OnStateChange -= changeStateHandler;
                    if (_pushEndsCallback != null)
                    {
                        _pushEndsCallback();
                    }
                };
                _attackResult.target.Fsm.OnStateChange += changeStateHandler;
            }

            HIT_ANIMATIONS _hitAnimation = myOwner.GetHitAnimation(_attackResult);
            _attackResult.target.ApplyDamage(_attackResult.attacker, _attackResult.attackType, _attackResult.damage, _attackResult.isCritic, _playHitAnimation: true, _hitAnimation: _hitAnimation);
        }

        private void ProcessBlock(AttackResult _attackResult, Action _callbackWhenBlockEnds)
        {
            // Other result types pass straight through.
            if (_attackResult.attackType != AttackTypes.COUNTER && _attackResult.attackType != AttackTypes.BLOCK)
            {
                _callbackWhenBlockEnds();
                return;
            }

            // For a BLOCK or COUNTER the result's attacker is the fighter that defended, so the
            // blocked effect and the zero label appear on it.
            _attackResult.attacker.Fx.OnHitBlocked();

            FENLAREXLabelManager.Instance.ShowDamageLabel(_attackResult.attacker.MyTransform, 0f, _attackResult.attackType, false);

            // The flag is read on the blocker and empties the attack points of the fighter it
            // blocked.
            if (_attackResult.attacker.resetAttackerAttackPointsWhenBlock)
            {
                _attackResult.target.ResetConsumableStatPoints(StatType.ATTACK_POINTS);
            }
            
            AnimationNotifier _attackerNotifier = _attackResult.attacker.GetComponent<AnimationNotifier>();

            // A memorable death replaces the block with a hit by the blocker on the target, which
            // then applies the result's damage.
            bool memorableDeath = CombatManager.Instance.CheckMemorableDeath(_attackResult);
            if (memorableDeath)
            {
                ActionController _newCounterAttack = ActionController.CreateNewActionController<ActionController>(defaultHitAction, _attackResult.attacker, _attackResult.target);
                _newCounterAttack.StartExecutingAction(() =>
                {
                    ProcessNormalAttackAndPush(_attackResult, null);
                });
            }
            else
            {
                // A positive damage modifier opens the blocked fighter to the counter.
                if (_attackResult.damageModifier > 0f)
                {
                    _attackResult.target.MyAnimator.SetTrigger(openToCounter);
                }
                // A grounded blocker plays the MoveThrough variant without turning.
                if (!_attackResult.attacker.IsGrounded())
                {
                    _attackResult.attacker.FighterMovementRotation.LookAtPoint(_attackResult.target.MyTransform.position, true);
                    _attackResult.attacker.MyAnimator.SetInteger(myOwner.animationSelectorParameter, (int)MOVE_ANIMATIONS.Normal);
                }
                else
                {
                    _attackResult.attacker.MyAnimator.SetInteger(myOwner.animationSelectorParameter, (int)MOVE_ANIMATIONS.MoveThrough);
                }

                _attackResult.attacker.MyAnimator.SetTrigger(blockAnimatorParameter);
                // The phase counter advances when the block animation notifies its end.
                _attackerNotifier.RegistreBlockCallback(() =>
                {
                    _callbackWhenBlockEnds();
                });
            }
        }

        /// <summary>
        /// A counter runs a hit action from the defender; a result already turned into a block
        /// finishes at once.
        /// </summary>
        private void ProcessCounters(AttackResult _attackResult, Action _counterEndsCallback)
        {
            if (_attackResult.attackType == AttackTypes.COUNTER)
            {
                counterAttackAction = ActionController.CreateNewActionController<ActionController>(defaultHitAction, _attackResult.attacker, _attackResult.target);
                counterAttackAction.StartExecutingAction(() =>
                {
                    _counterEndsCallback();
                });
            }
            else if (_attackResult.attackType == AttackTypes.BLOCK) // si en el pre attack result se cambió un counter por un block...
            {
                _counterEndsCallback();
            }
        }

        /// <summary>
        /// The result's attacker is sent fleeing and tracked so InterruptStep can stop it. The flee
        /// counts as done when it exits MovingState after a flee move, exits FleeState for anything
        /// but MovingState, or dies.
        /// </summary>
        private void ProcessFlees(AttackResult _attackResult, Action _fleeEndsCallback)
        {
            if (_attackResult.fleePoints == 0)
            {
                _fleeEndsCallback();
                return;
            }

            _attackResult.attacker.ChangeStateToFlee(_attackResult);
            if (_attackResult.attacker != myOwner)
            {
                myOwner.otherFightersDoingActions.Add(_attackResult.attacker);
            }
            FSM.ChangeStateHandler stateCHangeHandler = null;
            stateCHangeHandler = (FSM.FSMState _oldState, FSM.FSMState _newState) =>
            {
                bool _allEffectsOfSkillApplied = _oldState == _attackResult.attacker.movingState && _attackResult.attacker.movingState.IsFlee;
                bool _persecuted = _oldState == _attackResult.attacker.fleeState && _newState != _attackResult.attacker.movingState;
                bool _dead = _attackResult.attacker.IsDead();
                if (_allEffectsOfSkillApplied || _persecuted || _dead)
                {
                    _attackResult.attacker.Fsm.OnStateChange -= stateCHangeHandler;
                    myOwner.otherFightersDoingActions.Remove(_attackResult.attacker);
                    _fleeEndsCallback();
                }
            };
            _attackResult.attacker.Fsm.OnStateChange += stateCHangeHandler;
        }

        private void ProcessDodgeAndDoDamage(AttackResult _attackResult, Action _dodgeEndsCallback)
        {
            // The dodge target is one hex ahead of the dodging fighter's cell, along the
            // attacker's facing.
            HexCoord _skillTargetPoint = FENLAREXGrid.GetHexForwardPoint(_attackResult.attacker.MyTransform, _attackResult.target.GetPoint(), 0f, 1f);

            DodgeActionController newDodgeAction = ActionController.CreateNewActionController<DodgeActionController>(_attackResult.target.fightingState.dodgeAction, _attackResult.target, _attackResult.target, _skillTargetPoint.Position3D(), null);

            newDodgeAction.StartExecutingAction(() =>
            {
                _dodgeEndsCallback();

                // A failed dodge still takes the damage, as a NORMAL hit.
                if (!newDodgeAction.DodgeValid)
                {
                    HIT_ANIMATIONS _hitAnimation = myOwner.GetHitAnimation(_attackResult);
                    _attackResult.target.ApplyDamage(_attackResult.attacker, AttackTypes.NORMAL, _attackResult.damage, _attackResult.isCritic, _playHitAnimation: true, _hitAnimation: _hitAnimation);
                }
            });

            // DodgeValid is read right after the start call to decide whether the dodge label
            // shows.
            if (newDodgeAction.DodgeValid)
            {
                FENLAREXLabelManager.Instance.ShowDamageLabel(_attackResult.target.MyTransform, 0f, AttackTypes.DODGE, false);
            }
        }

        /// <summary>
        /// SKILL attacks always get 1 success and skip the rest of the roll.
        /// </summary>
        private int RollDiceForSucceses(AbstractFighter _attacker, AbstractFighter _attacked, AttackTypes _attackType)
        {
            if (_attackType == AttackTypes.SKILL)
            {
                return 1;
            }


            int result = 0;

            // Debug
            if (Debug.isDebugBuild && myOwner.debugSucceses != null && myOwner.debugSucceses.Length > 0 && _attackType != AttackTypes.SKILL)
            {
                // Debug values cycle: with 3 and -1 the rolls go 3, -1, 3 and so on.
                result = myOwner.debugSucceses[attackCounter];
                attackCounter = (int)Mathf.Repeat(attackCounter + 1, myOwner.debugSucceses.Length);
                return result;
            }


            float _attackStat = (float)_attacker.GetStatValue(StatType.ATTACK);

            // Defense is DEFENSE times this fighter's multiplier against the attacker's type,
            // halved. A stunned target defends with 0, and a back attack scales defense by
            // BACK_DEFENSE_MULTIPLIER.
            float _defenseMultiplier = _attacked.GetDefenseMultiplierByType(_attacker.type);

            float _defenseStat = (float)_attacked.GetStatValue(StatType.DEFENSE) * _defenseMultiplier * 0.5f;

            if (_attacked.IsConditionActive(DamageTypes.STUN) || _attackType == AttackTypes.SKILL)
            {
                _defenseStat = 0;
            }
            else if (_attackType == AttackTypes.BACK)
            {
                float _counterMultiplier = (float)_attacked.GetStatValue(StatType.BACK_DEFENSE_MULTIPLIER);
                _defenseStat *= _counterMultiplier;
            }

            // SOL = S * T / (S * T + S` * T)
            float _attackDenominator = _attackStat / (_attackStat + _defenseStat);
            // Example: attack 10 against DEFENSE 10, halved to 5, gives 10/15 = 0.667 to attack
            // and 0.333 to defend; a defense of 0 gives the attack 1.
            float _cumulativeProbability = _attackDenominator;
            float _deffenseProbability = 1 - _attackDenominator;

            // Index 0 holds the attack chance, and indices 1 to 4 divide it by 1.5 each time
            // (0.444, 0.296, 0.198, 0.132 in the example). Index 5 holds the defense chance, and
            // indices 6 to 10 divide it the same way (0.222 down to 0.044). WhatProcked returns
            // the chosen index.
            List<float> probabilities = new List<float>();
            probabilities.Add(_cumulativeProbability);

            int scale = 4;

            // blocks
            float mutableProb = _cumulativeProbability;

            for (int i = 0; i < scale; i++)
            {
                mutableProb /= 1.5f;
                probabilities.Add(mutableProb);
            }

            probabilities.Add(_deffenseProbability);

            // counters
            mutableProb = _deffenseProbability;

            for (int i = 0; i < scale + 1; i++)
            {
                mutableProb /= 1.5f;
                probabilities.Add(mutableProb);
            }

            // The key combines both fighters' names, so each attacker and target pair has its own
            // key.
            int procIndex = DRAVOLIN.Singleton<DRAVOLIN.DependentRandom>.instance.WhatProcked(string.Format("{0}{1}", _attacker.name, _attacked.name), probabilities.ToArray(), false);

            // si toca defender puntua con negativo
            if (procIndex >= scale + 1)
            {
                // Indices 5 to 10 map to -1 to -6, so index 7 gives -7 + 4 = -3; indices 0 to 4
                // map to 1 to 5 successes.
                result = -procIndex + scale;
            }
            else
            {
                // si toca atacar puntua con positivo
                result = procIndex + 1;
            }

            // Listeners may rewrite the final count; only the last subscriber's return value is
            // kept.
            if (myOwner.OnSuccesesCalculated != null)
            {
                result = myOwner.OnSuccesesCalculated(result, _attacked);
            }

            return result;
        }

        /// <summary>
        /// No critical roll for SKILL or BLOCK; otherwise CRITICAL_CHANCES goes to IsProcked under
        /// a key built from the owner's name.
        /// </summary>
        public bool RollDiceForCritic(AbstractFighter _attacker, AttackTypes _attackType)
        {
            bool success = false;
            if (_attackType != AttackTypes.SKILL && _attackType != AttackTypes.BLOCK)
            {
                float _attackCriticalChances = _attacker.GetStatValue(StatType.CRITICAL_CHANCES);

                if (DRAVOLIN.Singleton<DRAVOLIN.DependentRandom>.instance.IsProcked(string.Format("{0}Critic", myOwner.name), _attackCriticalChances, false))
                {
                    success = true;
                }
            }

            return success;
        }

        public AttackResult GenerateAttackResult(AbstractFighter _attacker, AbstractFighter _target, int _succeses, AttackTypes _attackType)
        {
            AttackResult result = new AttackResult();
            // Which attack of the step this is: ATTACK_POINTS minus points left, plus 1. Example:
            // 3 points with 3 left gives 1, with 1 left gives 3.
            result.succesiveAttacksCounter = (int)myOwner.GetStatValue(StatType.ATTACK_POINTS) - myOwner.GetConsumableStatPoints(StatType.ATTACK_POINTS) + 1;

            // Non-negative rolls keep the roles and check the attacker's table. Negative rolls
            // swap the roles and check the winner's defense table.
            if (_succeses >= 0)
            {
                result.attackType = _attackType;
                result.attacker = _attacker;
                result.target = _target;
                result.successes = _succeses;
                result.attacker.CheckAttackResultTable(ref result);
            }
            else
            {
                result.successes = _succeses;
                result.attacker = _target;
                result.target = _attacker;
                result.target.CheckDefenseResultTable(ref result);
            }
            result.attackerHexpoint = result.attacker.GetPoint();
            result.targetHexPoint = result.target.GetPoint();

            // The critical and the damage are computed after the tables, so a BLOCK rolls no
            // critical and the damage uses the final damageModifier.
            result.isCritic = RollDiceForCritic(result.attacker, result.attackType);

            result.damage = result.target.CalculateDamage(result.attacker, result.attackType, result.isCritic, result.damageModifier);

            myOwner.MyCombatStatistics.attacksDone++;

            // Estadisticas de quien ataca cuando recibe un counter
            if (result.attackType == AttackTypes.COUNTER && result.attacker != myOwner)
            {
                result.attacker.MyCombatStatistics.attacksDone++;
            }

            return result;
        }

        /// <summary>
        /// Leaves the state alone outside combat, when it is no longer this fighter's turn, or once
        /// it has died.
        /// </summary>
        private void CustomChangeStateAfterAttacking(AttackResult[] _attackResults)
        {
            if (CombatManager.Instance.Fsm.GetCurrentState() != CombatManager.Instance.combatState)
            {
                return;
            }

            if (!myOwner.IsMyTurn())
            {
                return;
            }

            if (myOwner.IsDead())
            {
                return;
            }
            // For a single memorable execution, the executer is moved by force onto this fighter's
            // cell when its Hip ended in another cell. This fighter selects again unless it is the
            // executer.
            bool _isMemorableDeath = _attackResults.Length == 1 && _attackResults[0].attacker.MemorableDeathExecuter != MEMORABLE_DEATHS.None;
            if (_isMemorableDeath)
            {
                bool _executerNeedsToMove = MovementNeededBecauseMemorableExecution(_attackResults[0].attacker);
                if (_executerNeedsToMove)
                {
                    HexCoord _myPoint = myOwner.GetPoint();
                    _attackResults[0].attacker.ChangeStatusToMoving(_myPoint, true);
                }

                if (myOwner != _attackResults[0].attacker)
                {
                    myOwner.ChangeStateSelectingTarget();
                }
            }
            else
            {
                myOwner.ChangeStateSelectingTarget();
            }
        }

        /// <summary>
        /// True when the Hip child sits in a different hex from the fighter's cell; without a Hip
        /// no move is needed.
        /// </summary>
        private bool MovementNeededBecauseMemorableExecution(AbstractFighter _attacker)
        {
            Transform _hip = _attacker.MyTransform.Find("Hip");
            if (_hip == null)
            {
                return false;
            }

            HexCoord _hipPoint = HexCoord.AtPosition(_hip.position);
            HexCoord _executerPoint = _attacker.GetPoint();

            if (_hipPoint != _executerPoint)
            {
                return true;
            }
            return false;
        }

        private int GetNumberOfFlees(AttackResult[] _attackResults)
        {
            int total = 0;
            foreach (AttackResult _result in _attackResults)
            {
                if (_result.fleePoints > 0)
                {
                    total++;
                }
            }
            return total;
        }

        private int GetNumberOfBlocks(AttackResult[] _attackResults)
        {
            int total = 0;
            foreach (AttackResult _result in _attackResults)
            {
                if (_result.attackType == AttackTypes.BLOCK)
                {
                    total++;
                }
            }
            return total;
        }

        private int GetNumberOfCounters(AttackResult[] _attackResults)
        {
            int total = 0;
            foreach (AttackResult _result in _attackResults)
            {
                if (_result.attackType == AttackTypes.COUNTER)
                {
                    total++;
                }
            }
            return total;
        }

        private int GetNumberOfPushes(AttackResult[] _attackResults)
        {
            int total = 0;
            foreach (AttackResult _result in _attackResults)
            {
                if (_result.pushedCells > 0)
                {
                    total++;
                }
            }
            return total;
        }

        private int GetNumberOfDodges(AttackResult[] _attackResults)
        {
            int total = 0;
            foreach (AttackResult _result in _attackResults)
            {
                if (_result.attackType == AttackTypes.DODGE)
                {
                    total++;
                }
            }
            return total;
        }
    }

    [Serializable]
    public class PushedState : CommonFighterState
    {
        private FENLAREXGridCell targetCell;
        private HexCoord currentPoint;

        private Vector3 targetPosition;
        private float pushedTime;

        public AttackResult LastAttackResult
        {
            get;
            private set;
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
            LastAttackResult = _parameters["attackResult"] as AttackResult;
            pushedTime = 0f;


            int _pushPoints = LastAttackResult.pushedCells;
            // A counter delivered from the target's own cell pushes one cell further.
            if (LastAttackResult.targetHexPoint == LastAttackResult.attackerHexpoint && LastAttackResult.attackType == AttackTypes.COUNTER)
            {
                _pushPoints++;
            }

            Quaternion _prevRotation = myOwner.transform.rotation;

            // The fighter turns to face the attacker; if it cannot be moved at all, the old
            // rotation is restored.
            myOwner.FighterMovementRotation.LookAtPoint(LastAttackResult.attacker.MyTransform.position, true);

            HexCoord _destinationCell = myOwner.MyGrid.GetValidTargetPointInStraightLine(LastAttackResult.target, LastAttackResult.attacker, LastAttackResult.targetHexPoint, _pushPoints);
            int _distance = HexCoord.Distance(myOwner.GetPoint(), _destinationCell);

            if (_distance == 0)
            {
                myOwner.MyTransform.rotation = _prevRotation;
            }

            // pushedCells is overwritten with the distance actually travelled; DeathState reads it
            // later to choose the pushed death.
            LastAttackResult.pushedCells = _distance;
            targetCell = myOwner.MyGrid.GetCell(_destinationCell);
            // The destination cell is reserved for the slide, and the reservation moves with it or
            // is released on exit.
            targetCell.Reserve(myOwner);

            targetPosition = Vector3.zero;

            // A cell that ends right at the border is approached 1.75 units (half of
            // SNAP_OFFSET_WHEN_WALL_BORDER) further along the fighter's forward.
            if (targetCell.endsJustInTheBorder)
            {
                targetPosition = myOwner.MyGrid.GetPosition(_destinationCell) + myOwner.MyTransform.forward * SNAP_OFFSET_WHEN_WALL_BORDER / 2f;
            }
            else
            {
                targetPosition = myOwner.MyGrid.GetPosition(_destinationCell);
            }

            currentPoint = myOwner.GetPoint();

            myOwner.ToggleSnapToDesiredPosition(false);

            myOwner.Fx.TogglePushed(true);


            EnterDone();
        }

        public override void Interrupt(ITurnTarget _who)
        {
            base.Interrupt(_who);
            // Interrupting a pushed fighter whose own attack sequence is running interrupts that
            // sequence too.
            if (myOwner.IsMyTurn() && myOwner.fightingState.AttacksCoroutineRunning)
            {
                myOwner.fightingState.Interrupt(_who);
            }
        }

        public override void Update()
        {
            base.Update();

            // Same easing as the idle snap, restarted through pushedTime.
            pushedTime += Time.deltaTime;
            myOwner.MyTransform.position = Vector3.Lerp(myOwner.MyTransform.position, targetPosition, myOwner.pushCurve.Evaluate(pushedTime));

            HexCoord _newPoint = myOwner.GetPoint();
            // Each new cell entered during the slide triggers its trap, if it has one, and
            // advances the replay tick.
            if (_newPoint != currentPoint)
            {
                currentPoint = _newPoint;
                FENLAREXGridCell _point = myOwner.MyGrid.GetCell(_newPoint);
                if (_point.celltype == FENLAREXGridCell.CellTypes.TRAP_STAY || _point.celltype == FENLAREXGridCell.CellTypes.TRAP_CANT_STAY)
                {
                    float _totalDamage = _point.AssignedTrap.GetDamage();
                    myOwner.ApplyTrapDamage(_totalDamage, _point.AssignedTrap.damageCondition);
                }

                string _counterValue = null;
                CombatManager.Instance.ReplayManager.IncrementTickCount(_counterValue);
            }

            // Arrival means within 0.1 units (squared distance 0.01).
            if ((myOwner.MyTransform.position - targetPosition).sqrMagnitude < 0.01f)
            {
                if (targetCell.celltype == FENLAREXGridCell.CellTypes.PORTAL)
                {
                    ChangeState();
                }
                else if (targetCell.CanStay)
                {
                    ChangeState();
                }
                else
                {
                    // A cell that cannot be stayed in sends the slide one hex further along the
                    // facing. A wall also deals WALL damage, the attacker's damage scaled by the
                    // combat's wall percentage. Leaving the grid, or a second cell that cannot be
                    // stayed in, ends the push.
                    HexCoord _nextCellToStay = FENLAREXGrid.GetHexForwardPoint(myOwner.MyTransform, targetCell.hexCoord, 0f, 1f);
                    targetPosition = _nextCellToStay.Position3D();
                    pushedTime = 0f;
                    if (targetCell.celltype == FENLAREXGridCell.CellTypes.WALL)
                    {
                        float _totalDamage = myOwner.CalculateDamage(LastAttackResult.attacker, AttackTypes.WALL, false, CombatManager.Instance.damagePercentBecauseHitOnWall);
                        myOwner.ApplyDamage(null, AttackTypes.WALL, _totalDamage, _playHitAnimation: true, _hitAnimation: HIT_ANIMATIONS.Back);
                    }
                    if (myOwner.MyGrid.IsInsideGrid(_nextCellToStay))
                    {
                        targetCell.CancelReserve(myOwner);
                        targetCell = myOwner.MyGrid.GetCell(_nextCellToStay);
                        targetCell.Reserve(myOwner);
                        if (!targetCell.CanStay)
                        {
                            ChangeState();
                        }
                    }
                    else
                    {
                        ChangeState();
                    }
                }
            }
        }

        /// <summary>
        /// The owner selects again only on its own turn with no attack sequence of its own running;
        /// otherwise it goes idle.
        /// </summary>
        private void ChangeState()
        {
            if (myOwner.IsMyTurn() && !myOwner.fightingState.AttacksCoroutineRunning)
            {
                ChangeState(myOwner.selectingTarget);
            }
            else
            {
                ChangeState(myOwner.idleState);
            }
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            // The rest position becomes the centre of the cell where the push ended.
            myOwner.desiredFixedPosition = myOwner.GetPoint().Position3D();
            targetCell.CancelReserve(myOwner);

            myOwner.Fx.TogglePushed(false);
        }
    }

    [Serializable]
    public class FleeState : CommonFighterState
    {
        public CombatManager.AUTO_MODE autoMode = CombatManager.AUTO_MODE.MANUAL;

        private AttackResult attackResult;
        private HexCoord selectedPoint;

        private bool pointSelected;

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            attackResult = _parameters["attackResult"] as AttackResult;

            pointSelected = false;

            int _nearEnemyCost = 1;

            // Flee points are added to movement points, so the move that follows can spend them.
            if (attackResult.fleePoints > 0)
            {
                myOwner.ModifyConsumableStatPoints(StatType.MOVEMENT_POINTS, attackResult.fleePoints);

                if (autoMode == CombatManager.AUTO_MODE.MANUAL)
                {
                    // Manual flee allows cells within the flee points, with a cost of 1 for moving
                    // near enemies.
                    myOwner.MyGrid.StartSelectingCell(myOwner, attackResult.fleePoints, Color.green * 0.5f, _nearEnemyCost);
                    myOwner.MyGrid.OnCellClicked += HandleOnCellClicked;
                }
                else
                {
                    int _movePoints = attackResult.fleePoints;
                    AbstractFighter _enemyToFlee = null;
                    bool _doNotGoToMove = false;
                    // The AI is asked with its force flag set; if it finds no cell, the step ends.
                    if (myOwner.MyAI.GetTargetCell(_movePoints, _nearEnemyCost, true, false, ref selectedPoint, ref _enemyToFlee, ref _doNotGoToMove))
                    {
                        pointSelected = true;
                        myOwner.SelectedEnemy = _enemyToFlee;
                    }
                    else
                    {
                        myOwner.EndStep();
                    }
                }
            }
            EnterDone();
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
            myOwner.MyGrid.OnCellClicked -= HandleOnCellClicked;
        }

        public override void Update()
        {
            base.Update();

            if (autoMode == CombatManager.AUTO_MODE.MANUAL)
            {
                if (pointSelected)
                {
                    // The move carries Flee so that ProcessFlees can recognise its end.
                    ChangeState(myOwner.movingState, new Hashtable() { { "selectedPoint", selectedPoint }, { "Flee", true } });
                }
            }
            if ((autoMode == CombatManager.AUTO_MODE.SEMI_AUTO && Input.GetMouseButtonDown(1)) || autoMode == CombatManager.AUTO_MODE.FULL_AUTO)
            {
                if (pointSelected)
                {
                    ChangeState(myOwner.movingState, new Hashtable() { { "selectedPoint", selectedPoint }, { "Flee", true } });
                }
            }
        }

        private void HandleOnCellClicked(HexCoord _point)
        {
            selectedPoint = _point;
            pointSelected = true;
        }
    }

    [Serializable]
    public class StunnedState : CommonFighterState
    {
        public GameObject stunnedParticles;

        private float currentStunTime;
        private Transform stunParticlesTransform;

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            // The particles are instantiated once and reused on later stuns.
            if (stunParticlesTransform == null)
            {
                GameObject _newParticles = Instantiate(stunnedParticles);
                stunParticlesTransform = _newParticles.GetComponent<Transform>();
            }
            stunParticlesTransform.GetComponent<ParticleSystem>().Play();

            // StunTime, in seconds, must be in the parameters.
            currentStunTime = (float)_parameters["StunTime"];

            EnterDone();
        }

        public override void Update()
        {
            base.Update();
            // The particles float 2 units above the fighter.
            stunParticlesTransform.position = myOwner.MyTransform.position + Vector3.up * 2f;
            currentStunTime -= Time.deltaTime;
            if (currentStunTime <= 0f)
            {
                ChangeState(myOwner.idleState);
            }
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
            stunParticlesTransform.GetComponent<ParticleSystem>().Stop();
        }
    }

    [Serializable]
    public class ExecuteManualAction : CommonFighterState
    {
        /// <summary>
        /// Allows up to half a second for the skill animation to start. After 10 seconds in this
        /// state the action is cancelled.
        /// </summary>
        private static readonly float MAX_TIME_WAITING_ANIMATION_STARTS = 0.5f;
        private static readonly float SECURITY_TIME_BEFORE_EXIT = 10f;

        #region MonoProperties

        public ActionController ActionController { get; private set; }

        #endregion

        private SkillScriptableObject skill;

        private bool interrupted;

        private int skillsStatesTagHash = Animator.StringToHash("SkillsState");

        private float timeWaitingAnimationStarts;

        private Coroutine exitWhenSkillAnimationEndsCoroutine;

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
            interrupted = false;

            timeWaitingAnimationStarts = 0f;

            ActionController = _parameters["action"] as ActionController;
            skill = _parameters["skill"] as SkillScriptableObject;
            bool _executedByDuplicator = (bool)_parameters["duplicated"];



            // Stops every coroutine on the owner, including an attack sequence or a delayed step
            // start.
            myOwner.StopAllCoroutines();
            myOwner.FighterMovementRotation.LookAtPoint(ActionController.Target.MyTransform.position, true);

            ActiveSkillSO _activeSkill = skill as ActiveSkillSO;
            if (_activeSkill != null)
            {
                // A duplicated execution is started by its caller, so it is not started again
                // here.
                if (!_executedByDuplicator)
                {
                    ActionController.StartExecutingAction();
                }

                // Skills that do not interrupt, or that must wait for their animation, exit when
                // the animation returns to idle; interrupting ones exit when the action finishes.
                bool _shouldInterrupt = _activeSkill.interrupt ? true : ActionController.ShouldInterrupt();

                if (!_shouldInterrupt || _activeSkill.forceWaitToAnimationEnds)
                {
                    exitWhenSkillAnimationEndsCoroutine = myOwner.StartCoroutine(ExitWhenSkillAnimationEnds());
                }
                else if(!_executedByDuplicator)
                {
                    ActionController.OnActionFinishes += ExitWhenActionEnds;
                }
                
                // Any attack received while in the skill also ends it.
                myOwner.OnAttackReceived += MyOwner_OnAttackReceived;
            }

            EnterDone();
        }

        private void MyOwner_OnAttackReceived(AbstractFighter _other, AttackTypes _attackType, float _totalDamage)
        {
            ChangeToNextState();
        }

        private void ExitWhenActionEnds(ActionController _skillConctroller)
        {
            ChangeToNextState();
        }

        /// <summary>
        /// Not interrupted: select again. Interrupted: go idle.
        /// </summary>
        private void ChangeToNextState()
        {
            if (!interrupted)
            {
                myOwner.ChangeStateSelectingTarget();
            }
            else
            {
                myOwner.ChangeStateToIdle();
            }
        }

        private IEnumerator ExitWhenSkillAnimationEnds()
        {
            // Waits until layer 0 is in a SkillsState-tagged state, giving up after 0.5 s, then
            // until the animation is idle again.
            while (myOwner.MyAnimator.GetCurrentAnimatorStateInfo(0).tagHash != skillsStatesTagHash && timeWaitingAnimationStarts < MAX_TIME_WAITING_ANIMATION_STARTS)
            {
                yield return new WaitForEndOfFrame();
                timeWaitingAnimationStarts += Time.deltaTime;
            }

            while (!myOwner.IsIdle())
            {
                yield return new WaitForEndOfFrame();
            }

            // Idle is forced only if the fighter is still in this state.
            if (!myOwner.IsMyTurn() || interrupted)
            {
                if (fsm.GetCurrentState() == myOwner.executeManualAction)
                {
                    myOwner.ChangeStateToIdle();
                }
                yield break;
            }
            else
            {
                myOwner.ChangeStateSelectingTarget();
            }
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
            ActionController.OnActionFinishes -= ExitWhenActionEnds;
            myOwner.OnAttackReceived -= MyOwner_OnAttackReceived;
            if (exitWhenSkillAnimationEndsCoroutine != null)
            {
                myOwner.StopCoroutine(exitWhenSkillAnimationEndsCoroutine);
                exitWhenSkillAnimationEndsCoroutine = null;
            }
        }

        public override void Update()
        {
            base.Update();

            // Safety exit after 10 seconds: cancel the action and go idle.
            if(fsm.GetTimeInCurrentState() > SECURITY_TIME_BEFORE_EXIT)
            {
                ActionController.CancelAction();
                interrupted = true;
                ChangeToNextState();
            }
        }

        public override void Interrupt(ITurnTarget _who)
        {
            base.Interrupt(_who);
            interrupted = true;
        }
    }

    [Serializable]
    public class GroundedState : CommonFighterState
    {
        public string hitTriggerName = "hit";

        /// <summary>
        /// Becomes true when the animation notifier reports the fighter hitting the ground. Before
        /// that, the fighter cannot be interrupted and cannot cast.
        /// </summary>
        public bool GroundHit { get; private set; }

        private bool interrupted;
        private static readonly string STAND_UP_TRIGGER_NAME = "standUp";
        private static readonly string STAND_UP_STATE_NAME = "StandUp";

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            interrupted = false;
            GroundHit = false;
            myOwner.MyAnimator.SetInteger(myOwner.animationSelectorParameter, (int)FighterAnimations.HitAnimations.Ground); // 4 es el hit tumbado

            myOwner.MyAnimator.SetInteger(myOwner.animationSelectionIdleParamater, (int)AbstractFighter.IDLE_ANIMATIONS.Ground); // 3 es el idle tumbado

            myOwner.MyAnimator.SetTrigger(hitTriggerName);
            // The fighter stands up when a step of its own side begins.
            TurnsManager.OnTurnStepStarts += TurnsManager_OnTurnStepStarts;
            myOwner.AnimationNotifier.RegistreHitGroundCallback(HitGroundCallback);

            EnterDone();
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            TurnsManager.OnTurnStepStarts -= TurnsManager_OnTurnStepStarts;
            BehaviourStateNotification.onCustomTime -= AnimatorOnCustomTime;
            // Entering a skill from the ground restores the condition idle and drops a pending
            // stand-up.
            if (_nextState == myOwner.executeManualAction)
            {
                ResetIdleAnimation();
                myOwner.MyAnimator.ResetTrigger(STAND_UP_TRIGGER_NAME);
            }
        }

        /// <summary>
        /// Fires the stand-up trigger. The animator's custom-time notice for the StandUp state
        /// refreshes the idle selector, and the stand-up callback moves to idle unless interrupted.
        /// </summary>
        public void StandUpAndGoToIdle()
        {
            myOwner.MyAnimator.SetTrigger(STAND_UP_TRIGGER_NAME);
            BehaviourStateNotification.onCustomTime += AnimatorOnCustomTime;
            myOwner.AnimationNotifier.RegisterStandUpCallback(() =>
            {
                if (interrupted)
                {
                    return;
                }
                myOwner.ChangeStateToIdle();
            });
        }

        /// <summary>
        /// Only an interruption by this fighter itself cancels the stand-up.
        /// </summary>
        public override void Interrupt(ITurnTarget _who)
        {
            base.Interrupt(_who);
            if (_who == myOwner)
            {
                interrupted = true;
                ResetIdleAnimation();
                myOwner.MyAnimator.ResetTrigger(STAND_UP_TRIGGER_NAME);
            }
        }

        private void AnimatorOnCustomTime(string _stateName, Animator _animator)
        {
            if (_animator != myOwner.MyAnimator)
            {
                return;
            }

            if (interrupted)
            {
                return;
            }

            if (_stateName == STAND_UP_STATE_NAME)
            {
                ResetIdleAnimation();
            }
        }

        private void TurnsManager_OnTurnStepStarts(ITurnTarget _target)
        {
            if (_target.IsPlayer == myOwner.IsPlayer)
            {
                StandUpAndGoToIdle();
            }
        }

        private void HitGroundCallback()
        {
            GroundHit = true;
        }

        private void ResetIdleAnimation()
        {
            int _idleAnim = (int)myOwner.GetIdleAnimation(true);
            myOwner.MyAnimator.SetInteger(myOwner.animationSelectionIdleParamater, _idleAnim);
        }
    }

    [Serializable]
    public class DeathState : CommonFighterState
    {
        private FENLAREXGridCell wallCell;
        private bool waitingToReachWall;

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            DIE_ANIMATIONS _dieAnimation = DIE_ANIMATIONS.Front;

            if (_parameters.ContainsKey("who"))
            {
                // A killer that is not null gains a kill.
                AbstractFighter _whoAttacked = _parameters["who"] as AbstractFighter;
                if (_whoAttacked != null)
                {
                    _whoAttacked.Kills += 1;
                }
            }

            bool _silently = false;

            if (_parameters.ContainsKey("silently"))
            {
                _silently = (bool)_parameters["silently"];
            }

            // A death on the ground plays the ground animation.
            if (fsm.GetPreviousState() == myOwner.groundedState)
            {
                _dieAnimation = DIE_ANIMATIONS.Ground;
            }
            else
            {
                if (_parameters.Contains("attackType"))
                {
                    AttackTypes _attackType = (AttackTypes)_parameters["attackType"];

                    if (myOwner.MemorableDeathReceiver == MEMORABLE_DEATHS.None)
                    {
                        waitingToReachWall = false;
                        int _pushedCells = myOwner.pushedState.LastAttackResult == null ? 0 : myOwner.pushedState.LastAttackResult.pushedCells;
                        // A fighter that just came from a push of at least one cell, and is not
                        // resting on desiredFixedPosition, dies with the pushed animation and
                        // slides on to a wall if there is one.
                        if (fsm.GetPreviousState() == myOwner.pushedState && _pushedCells > 0 && myOwner.desiredFixedPosition != myOwner.myTransform.position)
                        {
                            _dieAnimation = DIE_ANIMATIONS.Pushed;

                            HexCoord _targetHexPoint = HexCoord.AtPosition(myOwner.desiredFixedPosition);
                            Vector2 _hexForward = FENLAREXGrid.GetHexForwardDirection(myOwner.MyTransform.localEulerAngles.y, 0f);
                            HexCoord _forwardPoint = new HexCoord((int)_hexForward.x, (int)_hexForward.y);

                            // The line runs from the current cell to the rest cell shifted one
                            // step against the facing, both ends included. It stops at the first
                            // cell outside the grid, and the first cell that cannot be stayed in
                            // becomes the wall.
                            HexCoord nextPointToCheck = _targetHexPoint - _forwardPoint;
                            HexCoord wallPoint = HexCoord.zero;

                            List<HexCoord> coords = new List<HexCoord>(HexKit.Line(myOwner.GetPoint(), nextPointToCheck, true));
                            coords.Insert(0, myOwner.GetPoint());
                            coords.Add(nextPointToCheck);

                            for (int i = 0; i < coords.Count; i++)
                            {
                                HexCoord _hexCoord = coords[i];
                                if (!myOwner.MyGrid.IsInsideGrid(_hexCoord))
                                {
                                    break;
                                }
                                FENLAREXGridCell _cell = myOwner.MyGrid.GetCell(_hexCoord);
                                if (!_cell.CanStay)
                                {
                                    wallPoint = coords[i];
                                    wallCell = _cell;
                                    wallCell.Color = Color.green;

                                    waitingToReachWall = true;
                                    // The rest position moves onto the wall, plus 1.75 units along
                                    // the facing for border or trap cells, and the cell's trap is
                                    // stopped and hidden.
                                    myOwner.desiredFixedPosition = wallPoint.Position3D();

                                    if (_cell.AssignedTrap != null)
                                    {
                                        _cell.AssignedTrap.StopAndHideTrap();
                                    }

                                    if (wallCell.endsJustInTheBorder)
                                    {
                                        myOwner.desiredFixedPosition += myOwner.MyTransform.forward * (SNAP_OFFSET_WHEN_WALL_BORDER / 2f);
                                    }
                                    else if (wallCell.IsATrap())
                                    {
                                        myOwner.desiredFixedPosition += myOwner.MyTransform.forward * (SNAP_OFFSET_WHEN_WALL_BORDER / 2f);
                                    }
                                    break;
                                }
                            }
                        }
                        else if (_attackType == AttackTypes.BACK)
                        {
                            _dieAnimation = DIE_ANIMATIONS.Back;
                        }
                    }
                }
                EnterDone();
            }

            // The die animation waits while the fighter slides to a wall, and is skipped when
            // silent or during a memorable death.
            if (!_silently && !waitingToReachWall && myOwner.MemorableDeathReceiver == MEMORABLE_DEATHS.None)
            {
                SetAnimatorDie(_dieAnimation);
            }

            // The fighter leaves the turn order at once, even while it is still sliding.
            CombatManager.Instance.TurnsManager.RemoveTurnTargetAndEndStep(myOwner);

            // The receiver marker is cleared, the collider disabled and the equipment particles
            // stopped.
            myOwner.MemorableDeathReceiver = MEMORABLE_DEATHS.None;
            myOwner.GetComponent<Collider>().enabled = false;
            myOwner.GetComponent<FighterEquipment>().StopParticles();
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
        }

        public override void Update()
        {
            base.Update();

            if (waitingToReachWall)
            {
                // If snapping has been turned off in the meantime, the slide is given up and the
                // front death plays.
                if (!myOwner.snapToDesiredFixedPosition)
                {
                    waitingToReachWall = false;
                    SetAnimatorDie(DIE_ANIMATIONS.Front);
                }

                Vector3 _currentPosition = myOwner.MyTransform.position;
                Vector3 _targetPosition = myOwner.desiredFixedPosition;

                float _curstomMagnitude = (_targetPosition - _currentPosition).magnitude;
                // Within 0.2 units the slide ends with a Wall or Spikes death, chosen by a
                // CombatRandom value of 0 or 1.
                if (_curstomMagnitude < 0.2f)
                {
                    myOwner.ToggleSnapToDesiredPosition(false);

                    int _who = CombatRandom.Range(AbstractFighter.seedID, 0, 2, "AbstractFighter::Update");

                    DIE_ANIMATIONS _dieAnim = _who == 0 ? DIE_ANIMATIONS.Wall : DIE_ANIMATIONS.Spikes;

                    SetAnimatorDie(_dieAnim);
                    waitingToReachWall = false;
                }
            }
        }

        private void SetAnimatorDie(DIE_ANIMATIONS _dieAnimation)
        {
            myOwner.MyAnimator.SetInteger(myOwner.animationSelectorDeathParameter, (int)_dieAnimation);
            myOwner.MyAnimator.SetBool("canDie", true);
            myOwner.MyAnimator.SetTrigger("die");
        }
    }

    [Serializable]
    public class SowingResultsState : CommonFighterState
    {
        /// <summary>
        /// Lose animation names; one is picked at random.
        /// </summary>
        public string[] loseAnimations = new string[] { "IdleWaitingExecutionLooser", "IdleStunned" };

        private bool win;
        private Vector3 position;
        private Quaternion rotation;

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            win = (bool)_parameters["win"];
            position = (Vector3)_parameters["position"];
            rotation = (Quaternion)_parameters["rotation"];

            // Snapping is off so the position set below stays in place.
            myOwner.ToggleSnapToDesiredPosition(false);

            if (win)
            {
                WinAnimation();
            }
            else
            {
                LoseAnimation();
            }

            myOwner.MyTransform.position = position;
            myOwner.myTransform.rotation = rotation;
            // Only the yaw of the given rotation is kept.
            Vector3 e = myOwner.myTransform.eulerAngles;
            e.x = 0;
            e.z = 0;
            myOwner.MyTransform.eulerAngles = e;

            BlinkController _blinker = myOwner.gameObject.GetComponent<BlinkController>();
            if (_blinker != null)
            {
                _blinker.StartBlinking();
            }

            EnterDone();
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
        }

        public void WinAnimation()
        {
            // Starts the Win state at a random normalized time and sets the Win idle.
            myOwner.MyAnimator.Play("Win", -1, CombatRandom.Range(AbstractFighter.seedID, 0f, 1f, "WinAnimation"));
            myOwner.MyAnimator.SetInteger("animationSelectionIdle", (int)AbstractFighter.IDLE_ANIMATIONS.Win);
        }

        public void LoseAnimation()
        {
            string _loseAnim = loseAnimations[CombatRandom.Range(AbstractFighter.seedID, 0, loseAnimations.Length, "LoseAnimation1")];

            myOwner.MyAnimator.Play(_loseAnim, -1, CombatRandom.Range(AbstractFighter.seedID, 0f, 1f, "LoseAnimation2"));
        }
    }

    [Serializable]
    public class DissapearingState : CommonFighterState
    {
        public const string INMEDIATE_KEY = "inmediate";

        /// <summary>
        /// Sinking speed in units per second.
        /// </summary>
        private static readonly float DISSAPEAR_SPEED = 1.5f;

        private bool moving = true;
        private bool inmediate;

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
            inmediate = (bool)_parameters[INMEDIATE_KEY];
            // Immediate removal skips the sinking.
            if (inmediate)
            {
                ToggleOff();
            }
            else
            {
                myOwner.ToggleSnapToDesiredPosition(false);
                moving = true;
            }
            EnterDone();
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
        }

        public override void Update()
        {
            base.Update();
            if (moving)
            {
                myOwner.MyTransform.Translate(Vector3.down * Time.deltaTime * DISSAPEAR_SPEED);
                // Sinks until the root drops below -1.5 on y. Example: starting from y 0 at 1.5
                // units per second, this takes one second.
                if(myOwner.myTransform.position.y < -1.5f)
                {
                    moving = false;
                    ToggleOff();
                }
            }
        }

        /// <summary>
        /// Deactivates the fighter, destroys its direct children, visual configurator and Animator,
        /// and disables every MonoBehaviour left on it.
        /// </summary>
        private void ToggleOff()
        {
            myOwner.ToggleSnapToDesiredPosition(false);
            myOwner.gameObject.SetActive(false);

            Transform[] transforms = myOwner.transform.GetComponentsInChildren<Transform>(true);
            for (int i = 0; i < transforms.Length; i++)
            {
                if (transforms[i] == myOwner.transform) continue;

                if (transforms[i].parent != myOwner.transform) continue;

                GameObject.Destroy(transforms[i].gameObject);
            }

            GameObject.Destroy(myOwner.GetComponent<FighterVisualAspectConfigurator>());
            GameObject.Destroy(myOwner.GetComponent<Animator>());

            foreach (MonoBehaviour component in myOwner.GetComponents<MonoBehaviour>())
            {
                component.enabled = false;
            }

            transforms = null;
        }
    }

    [Serializable]
    public class SurrenderState : CommonFighterState
    {
        public string surrenderAnimationState = "Surrender";
        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            myOwner.ToggleSnapToDesiredPosition(false);
            // Blends into the surrender state over 0.3 seconds.
            myOwner.MyAnimator.CrossFade(surrenderAnimationState, 0.3f);

            EnterDone();
        }
    }
}
