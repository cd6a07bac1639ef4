/*
 * Builds an action from the prefab held in a SerializableAction, parents it under its target (or
 * executer if no target is given), stores an optional context and initializes executer, target,
 * position and action data. StartExecutingAction runs only once: it stores a completion callback,
 * plays the action sound, raises OnActionStarts and subscribes to the combat manager's
 * fighter-removal event. EndAction or Interrupt set hasFinished; Update polls that flag and calls
 * RemoveAction, which runs the callback and OnActionFinishes, unsubscribes and destroys the game
 * object. CancelAction removes the action without those notifications. The AI and effect hooks
 * return neutral defaults.
 */
using System;
using System.Collections;
using Settworks.Hexagons;
using Facebook.Unity;
using UnityEngine;
using Object = UnityEngine.Object;

public class ActionController : MonoBehaviour
{

    #region EVENTS   
    public delegate void ActionControllerEventHandler(ActionController _skillConctroller);
    public event ActionControllerEventHandler OnActionFinishes;
    public event ActionControllerEventHandler OnActionStarts;
    /// <summary>
    /// Raised by Refresh, passing whether the change counts as positive.
    /// </summary>
    public event Action<ActionController, bool> OnRefresh;
    #endregion

    #region PUBLIC PROPERTIES
    /// <summary>
    /// Never left null by InitializeAction when an executer is given, because a missing target
    /// falls back to Executer.
    /// </summary>
    public AbstractFighter Target { get; protected set; }

    public AbstractFighter Executer { get; protected set; }

    public Vector3 TargetPosition { get; protected set; }

    public bool AlreadyStarted { get; protected set; }

    [Serializable]
    public class SerializableAction
    {
        public ActionController actionController;
        public float value;
    }

    /// <summary>
    /// Action.value has a different meaning in each subclass, such as a push cell count or a damage
    /// multiplier.
    /// </summary>
    public SerializableAction Action { get; private set; }

    private static int DEFAULT_ANIM_INDEX = 4;

    #endregion

    #region INSPECTOR PUBLIC PROPERTIES
    public string animationSelectorParameter = "animationSelectionSkill";

    public string triggerName = "doSkill";

    public int animationSelectionIndex = 0;

    public AudioClip actionSound;
    #endregion

    #region PROTECTED PROPERTIES
    /// <summary>
    /// Set by EndAction or Interrupt and polled every frame by Update to trigger removal.
    /// </summary>
    protected bool hasFinished;
    /// <summary>
    /// Stored by StartExecutingAction and invoked by RemoveAction only when the removal is not
    /// manual.
    /// </summary>
    protected Action endCallback;

    /// <summary>
    /// Only CreateNewActionController assigns this, and it may be null, so GetContextEntry needs a
    /// context to have been passed there.
    /// </summary>
    protected Hashtable context;
    #endregion

    #region PUBLIC METHODS

    /// <summary>
    /// The cast throws if the prefab's controller is not a T. The context is assigned before
    /// InitializeAction so that overrides can already read it. localPosition zero puts the action
    /// at the parent fighter's origin.
    /// </summary>
    public static T  CreateNewActionController<T>(SerializableAction _action, AbstractFighter _executer, AbstractFighter _target, Vector3 _positon = new Vector3(), Hashtable _context = null)
       where T : ActionController
    {
        T newActionController = Object.Instantiate( (T) _action.actionController);

        Transform parentTransform;
        if (_target != null)
        {
            parentTransform = _target.transform;
        }
        else
        {
            parentTransform = _executer.transform;
        }

        newActionController.transform.SetParent(parentTransform);
        newActionController.transform.localPosition = Vector3.zero;

        newActionController.context = _context;

        newActionController.InitializeAction(_action, _executer, _target, _positon);
        return newActionController;
    }

    public virtual void InitializeAction(SerializableAction _action, AbstractFighter _executer, AbstractFighter _target,
        Vector3 _targetPosition = new Vector3())
    {


        Executer = _executer;
        // A null target makes this a self-applied action, which ApplyToMyself then reports as
        // true.
        Target = _target != null ? _target : Executer;
        TargetPosition = _targetPosition;
        Action = _action;
    }


    /// <summary>
    /// The first Update after hasFinished turns true removes the action.
    /// </summary>
    protected virtual void Update()
    {
        if (HasFinished())
        {
            RemoveAction();
        }
    }

    /// <summary>
    /// _manual skips both the callback and OnActionFinishes. _destroyAuto unsubscribes from
    /// OnFighterRemoved, matching the subscription made in StartExecutingAction, and then destroys
    /// the object.
    /// </summary>
    protected virtual void RemoveAction(bool _manual = false, bool _destroyAuto = true)
    {
        if (!_manual)
        {
            if (endCallback != null)
            {
                endCallback();
            }

            if (OnActionFinishes != null)
            {
                OnActionFinishes(this);
            }
        }

        if (_destroyAuto)
        {
            CombatManager.Instance.OnFighterRemoved -= CombatManager_Instance_OnFighterRemoved;
            GameObject.Destroy(this.gameObject);
        }
    }

    public virtual void StartExecutingAction(System.Action _callback = null)
    {

        // A second call is ignored entirely, including its callback.
        if (AlreadyStarted)
        {
            return;
        }

        AlreadyStarted = true;
        endCallback = _callback;
        SoundManager.Instance.Play2DSound(actionSound, SoundManager.SoundMangerAudiomixers.SkillSound);
        if (OnActionStarts != null)
        {
            OnActionStarts(this);
        }


        CombatManager.Instance.OnFighterRemoved += CombatManager_Instance_OnFighterRemoved;
    }

    /// <summary>
    /// Resets the trigger so a queued skill animation does not fire, then marks the action
    /// finished.
    /// </summary>
    protected virtual void Interrupt()
    {

        if (!string.IsNullOrEmpty(triggerName))
        {
            Executer.MyAnimator.ResetTrigger(triggerName);
        }
        hasFinished = true;
    }

    public void CancelAction()
    {
        // Manual removal sends no notifications. Interrupt still runs after this because Unity
        // defers Destroy to the end of the frame.
        RemoveAction(true, true);
        Interrupt();
    }

    protected virtual void PlayActionAnim( bool _playDefault = false)
    {
        if (_playDefault)
        {
            // The selector integer is set before the trigger, so it holds the wanted index when
            // the trigger fires.
            Executer.MyAnimator.SetInteger(animationSelectorParameter, DEFAULT_ANIM_INDEX);
        }
        else
        {
            Executer.MyAnimator.SetInteger(animationSelectorParameter, animationSelectionIndex);
        }
        Executer.MyAnimator.SetTrigger(triggerName);
    }

    protected void Refresh(bool _positiveChange = false)
    {
        if (OnRefresh != null)
        {
            OnRefresh(this, _positiveChange);
        }
    }
    #endregion

    #region PRIVATE METHODS
    private ActionController HandleOnReadyToExecuteSkill(AbstractFighter _who)
    {
        // Each of these handlers unsubscribes itself first, so it can start the action only once.
        Executer.OnReadyToExecuteSkill -= HandleOnReadyToExecuteSkill;
        StartExecutingAction();
        return this;
    }

    private void HandleOnAttackReceived(AbstractFighter _fighter, AttackTypes _attackType, float _damage)
    {
        Target.OnAttackReceived -= HandleOnAttackReceived;
        StartExecutingAction();
    }

    private AbstractFighter.AttackResult HandleOnAttackReceivedInEnemies(AbstractFighter.AttackResult _attackResult)
    {
        Executer.OnAttack -= HandleOnAttackReceivedInEnemies;
        StartExecutingAction();
        return _attackResult;
    }

    private void CombatManager_Instance_OnFighterRemoved(AbstractFighter _fighter, bool _isPlayer)
    {
        // Removal of the target fighter ends the action with notifications, so the callback still
        // runs even though EndAction never did.
        if (_fighter.GetFighterId() == Target.GetFighterId())
        {
            RemoveAction(false, true);
        }
    }

    public bool ApplyToMyself()
    {
        return Target == Executer;
    }


    #endregion

    #region PROTECTED METHODS
    protected virtual void EndAction()
    {
        // The guard keeps the replay tick from being incremented more than once. this != null uses
        // Unity's overloaded check, which is false once the object has been destroyed.
        if (!hasFinished)
        {
            hasFinished = true;

            if (this != null)
            {
                string skillInfo = null;
                CombatManager.Instance.ReplayManager.IncrementTickCount(skillInfo);
            }

        }
    }
    #endregion

    #region GETTERS
    public bool HasFinished()
    {
        return hasFinished;
    }
    #endregion

    #region SETTERS
    public void HackTargetPosition(Vector3 _newPosition)
    {
        TargetPosition = _newPosition;
    }
    #endregion


    #region AI-SPECIFIC METHODS
    public virtual string GetReadableEffect(bool _positive)
    {
        string result = string.Empty;

        return result;
    }

    /// <summary>
    /// Only executer and target are copied; TargetPosition and Action keep their own values.
    /// </summary>
    public virtual void MergeWith(ActionController _action)
    {
          
        Executer = _action.Executer;
        Target = _action.Target;
        
    }

    public virtual string DoErrorsCheckBeforeApply()
    {
        return null;
    }

    /// <summary>
    /// The base weight is 0. Subclasses return int.MinValue + 1 to rule a target out.
    /// </summary>
    public virtual int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, Vector3 _position, ActiveSkillSO _activeSkill, 
        SkillAIEvaluationTrigger _trigger)
    {
        return 0;
    }

    public virtual bool CanBeInterrupted()
    {
        return false;
    }

    public virtual bool ShouldInterrupt()
    {
        return false;
    }

    #endregion

    #region CONTEXT METHODS


    public T GetContextEntry<T>(string _key)
    {
        if (context.ContainsKey(_key))
        {
            // The cast throws if the stored value is not a T. A missing key gives default(T).
            return (T) context[_key];
        }
        return default(T);
    }
    #endregion

    #region STATIC HELPER METHODS

    protected static void TryPlayAnimHelper(ActionController _actionController, bool _playDefaultAnim = false)
    {
        AbstractFighter executer = _actionController.Executer;

        // The animation plays only if the executer is idle outside its own turn, or is in its
        // manual-action state.
        bool canExecuteAnim = (executer.IsIdle() && !executer.IsMyTurn()) || executer.Fsm.GetCurrentState()
                              == executer.executeManualAction;

        if (canExecuteAnim)
        {
            _actionController.PlayActionAnim(_playDefaultAnim);
        }
    }


    #endregion
}
