/*
 * Loads a throwable prefab, attaches it to the executer's right-weapon anchor and hides the
 * anchor's first child. When the skill-hit animation event fires, it launches the object at the
 * target. On collision it damages the target with Action.value; with interruptEnemyStep, the
 * target also skips its next turn if it is next in order. Before the throw, an attack on the
 * executer ends the action. A kill reported by the executer's life module ends it at any time.
 * EndAction restores the hidden renderer, destroys an unthrown object and drops the subscriptions.
 */
using UnityEngine;

public class ThrowActionController : ActionController
{
    /// <summary>
    /// Folder under Resources; the prefab path is this folder, a slash, then throwablePrefabName.
    /// </summary>
    static readonly string throwablesPath = "Weapons/Throwable";
    public string throwablePrefabName;
    public bool interruptEnemyStep;
    ThrowableObject newThrowable;
    Transform weaponAnchor;
    /// <summary>
    /// Life fraction threshold used by the AI weighting when interruptEnemyStep is set.
    /// </summary>
    public float healthUmbralForAIWeightWheninterruptEnemyStep = 0.25f;

    /// <summary>
    /// Cleared once the object is released. From then on, an attack on the executer no longer ends
    /// the action, and CanBeInterrupted returns false.
    /// </summary>
    bool canBeInterrupted = true;

    public override void StartExecutingAction(System.Action _callback)
    {
        PlayActionAnim(false);

        Executer.FighterMovementRotation.LookAtPoint(Target.MyTransform.position);                    

        FighterEquipment equipment = Executer.GetComponent<FighterEquipment>();
        weaponAnchor = equipment.GetItemAnchor(SlotType.RightWeapon);

        ThrowableObject throwableResource = Resources.Load<ThrowableObject>(string.Format("{0}/{1}", throwablesPath, throwablePrefabName));
        if (throwableResource != null)
        {
            newThrowable = Instantiate<ThrowableObject>(throwableResource, Executer.MyTransform.position, Quaternion.identity);
            // Hides the renderer of the anchor's first child until EndAction enables it again.
            weaponAnchor.GetChild(0).GetComponent<Renderer>().enabled = false;
            newThrowable.transform.SetParent(weaponAnchor, false);
            newThrowable.transform.localPosition = Vector3.zero;
            newThrowable.transform.localRotation = Quaternion.identity;
            newThrowable.transform.forward = -weaponAnchor.up;

            Executer.OnAttackReceived += Executer_OnAttackReceived;
            Executer.MyLifeModule.OnKill += Executer_MyLifeModule_OnKill;

            AnimationNotifier notifier = Executer.GetComponent<AnimationNotifier>();
            notifier.RegistreSkillHitCallback(() =>
                {
                    if(this == null) return;
                    newThrowable.transform.parent = null;
                    newThrowable.Throw(Executer, Target);
                    newThrowable.OnCollision += HandleOnCollision;
                    canBeInterrupted = false;
                });
            notifier.OnSkillTickIncrease += AnimationNotifier_OnSkillTickIncrease;
            // The base start runs on both branches. Without a prefab the action is ended straight
            // away, before any object or subscription exists.
            base.StartExecutingAction(_callback);
        }
        else
        {            
            base.StartExecutingAction(_callback);
            EndAction();
        }
    }

    void AnimationNotifier_OnSkillTickIncrease()
    {
        CombatManager.Instance.ReplayManager.IncrementTickCount();
    }

    void Executer_OnAttackReceived(AbstractFighter _other, AttackTypes _attackType, float _totalDamage)
    {
        if (canBeInterrupted) EndAction();
    }

    void Executer_MyLifeModule_OnKill(GameObject _who)
    {
        EndAction();
    }

    void HandleOnCollision(AbstractFighter _target)
    {
        float totalDamage = Target.CalculateDamage(Executer, AttackTypes.SKILL, false, Action.value);
        // Only a target that can be interrupted is pushed back.
        bool pushBack = !Target.CantBeInterrupted();
        Target.ApplyDamage(Executer, AttackTypes.SKILL, totalDamage, false, pushBack, AbstractFighter.HIT_ANIMATIONS.Front);

        //If the target is executing an action at the same time that the Executer, we will interrupt him since is my attack
        if (CombatManager.Instance.TurnsManager.IAmTheNext(Target) && interruptEnemyStep)
        {
            Target.SkipNextTurn();
            FENLAREXLabelManager.Instance.ShowInterrumptedLabel(Target.MyTransform);
        }

        EndAction();
    }

    protected override void EndAction()
    {
        if (!HasFinished())
        {
            if (weaponAnchor != null)
            {
                weaponAnchor.GetChild(0).GetComponent<Renderer>().enabled = true;
                if (newThrowable != null)
                {
                    newThrowable.OnCollision -= HandleOnCollision;
                    // Only an object that has not yet been thrown is destroyed here.
                    if (!newThrowable.IsThrowed && newThrowable.gameObject != null)
                        Destroy(newThrowable.gameObject);
                }
            }
            Executer.OnAttackReceived -= Executer_OnAttackReceived;
            Executer.MyLifeModule.OnKill -= Executer_MyLifeModule_OnKill;
            AnimationNotifier notifier = Executer.GetComponent<AnimationNotifier>();
            notifier.OnSkillTickIncrease -= AnimationNotifier_OnSkillTickIncrease;
        }
        base.EndAction();
    }

    protected override void Interrupt()
    {
        base.Interrupt();
        Executer.AnimationNotifier.RemoveSkillHitCallbacks();
    }

    public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, Vector3 _position, ActiveSkillSO _activeSkill, SkillAIEvaluationTrigger _trigger)
    {
        int points = 0;

        if(interruptEnemyStep)
        {
            // A busy target, or one whose turn it is, scores 2. An idle target off its turn scores
            // 0 at or below the threshold (default 0.25), and is rejected otherwise.
            if(!_target.IsIdle() || _target.IsMyTurn())
                points = 2;
            else if (_target.MyLifeModule.GetPercentage() <= healthUmbralForAIWeightWheninterruptEnemyStep)
                points = 0;
            else
                points = int.MinValue;

        }else
        {
            // Rejects the skill when the target already has the damage condition of the first
            // level-0 modifier.
            DamageCondition.DamageConditionSerializable[] conditions = _activeSkill.GetDamageModifiers(0);
            if(conditions != null && conditions.Length > 0)
            {
                DamageTypes damageType = conditions[0].damageCondition.damageType;
                if(_target.IsConditionActive(damageType))
                    points = int.MinValue;
            }                
        }

        return points;
    }

    public override bool CanBeInterrupted()
    {
        return canBeInterrupted;
    }
}
