/*
 * Runs one damage condition on a fighter from a holder object parented under that fighter.
 * NewCondition either renews a matching condition that is still running or creates a holder and
 * calls Apply. Apply takes the condition, clones its actions, registers stat modifiers, particles
 * and the controller on the target, runs the applied actions and then subscribes to turn, death
 * and attack events. At the end of each of the target's turn steps the actions run and one is
 * taken off the time. Remove undoes all of this and destroys the holder; the removed flag makes
 * sure that happens once.
 */
using System;
using UnityEngine;

/// <summary>
/// A damage condition (bleed, stun, blind, armour break...) running on a fighter. It registers
/// with the target, runs the condition's actions when applied, at the end of each of the target's
/// turn steps and when removed, keeps the condition's stat modifiers on the target while active,
/// and expires after its time (in the target's turn steps), when the target dies, or when it is
/// attacked if the condition is cancelled by attacks.
/// </summary>
public class ConditionController : MonoBehaviour
{
    /// <summary>
    /// _added is true when a renewal changed the time and false when a turn step counted it down.
    /// </summary>
    public delegate void ConditionUpdatedHandler(ConditionController _condition, bool _added);

    public event ConditionUpdatedHandler OnUpdated;
    public event Action OnRemoved;

    /// <summary>
    /// Set in Apply and passed to every action call; a renewal changes only the time, not this
    /// value.
    /// </summary>
    public DamageCondition.DamageConditionSerializable damageModifierValuePair;

    public AbstractFighter Executer { get; private set; }
    public AbstractFighter Target { get; private set; }

    /// <summary>
    /// Counted in the target's turn steps: a value of 3 ends the condition at the end of the
    /// target's third turn step after it was applied (3 to 2 to 1 to 0).
    /// </summary>
    private float remainingTime;
    private AbstractDamageConditionAction[] actions = new AbstractDamageConditionAction[0];
    private GameObject particles;
    /// <summary>
    /// Set once by Remove; the handlers check it because a turn-step action can itself remove the
    /// condition.
    /// </summary>
    private bool removed;

    public static void NewCondition(AbstractFighter _executer, AbstractFighter _target, DamageCondition.DamageConditionSerializable _condition)
    {
        // Missing or dead targets and empty conditions are ignored, so no holder is created for
        // them.
        if (_target == null || _target.IsDead() || _condition == null || _condition.damageCondition == null)
        {
            return;
        }

        // The same condition again on the same fighter only renews its time.
        ConditionController[] running = _target.GetComponentsInChildren<ConditionController>();
        foreach (ConditionController controller in running)
        {
            // Conditions are compared by asset, so the same condition from another executer only
            // renews the time, and the first executer is kept.
            if (!controller.removed && controller.damageModifierValuePair.damageCondition == _condition.damageCondition)
            {
                controller.Renew(_condition);
                return;
            }
        }

        GameObject holder = new GameObject("Condition_" + _condition.damageCondition.name);
        // Parenting the holder to the target lets the next NewCondition find it through
        // GetComponentsInChildren.
        holder.transform.SetParent(_target.transform, false);
        ConditionController newController = holder.AddComponent<ConditionController>();
        newController.Apply(_executer, _target, _condition);
    }

    public DamageTypes GetDamageType()
    {
        return this.damageModifierValuePair.damageCondition.damageType;
    }

    public float GetTime()
    {
        return this.remainingTime;
    }

    private void Apply(AbstractFighter _executer, AbstractFighter _target, DamageCondition.DamageConditionSerializable _condition)
    {
        this.Executer = _executer;
        this.Target = _target;
        this.damageModifierValuePair = _condition.Copy();
        this.remainingTime = _condition.GetTime();

        DamageCondition condition = this.damageModifierValuePair.damageCondition;

        // Each action is cloned so that it can keep its own state for this target.
        if (condition.actions != null)
        {
            this.actions = new AbstractDamageConditionAction[condition.actions.Length];
            for (int i = 0; i < condition.actions.Length; i++)
            {
                if (condition.actions[i] != null)
                {
                    // Instantiate places each clone under this holder, so the clones are destroyed
                    // along with it at the end of Remove.
                    this.actions[i] = Instantiate(condition.actions[i], this.transform);
                }
            }
        }

        if (condition.statModifiers != null)
        {
            foreach (FighterStatModifierSO.SerializableFighterStatModifier modifier in condition.statModifiers)
            {
                if (modifier != null)
                {
                    // Remove unregisters these same modifier objects from the same list, so the
                    // list on the condition must not change while the condition is running.
                    this.Target.MyStats.RegisterStatModifier(modifier);
                }
            }
        }

        if (condition.damageParticles != null)
        {
            // Particles go on the head only when the condition asks for it and the target has a
            // head; otherwise they go on the fighter's root.
            Transform anchor = condition.particleAttachToHead && this.Target.GetHead() != null ? this.Target.GetHead() : this.Target.transform;
            this.particles = Instantiate(condition.damageParticles, anchor.position, anchor.rotation);
            this.particles.transform.SetParent(anchor, true);
        }

        this.Target.RegisterConditionController(this);

        foreach (AbstractDamageConditionAction action in this.actions)
        {
            if (action != null)
            {
                action.ConditionAppliedAction(this.damageModifierValuePair, this.Executer, this.Target);
            }
        }

        // This is a static event, so OnDestroy also detaches the handler, and a destroyed holder
        // is then never called back.
        TurnsManager.OnTurnStepEnds += this.HandleOnTurnStepEnds;
        this.Target.MyLifeModule.OnKill += this.HandleOnTargetKilled;
        // Only conditions cancelled by attacks listen here; Remove detaches the handler in every
        // case, which does nothing when it was never attached.
        if (condition.cancelOnAttacked)
        {
            this.Target.OnAttackReceived += this.HandleOnAttackReceived;
        }
    }

    private void Renew(DamageCondition.DamageConditionSerializable _condition)
    {
        // Keeps the longer time: 1 step left renewed with 3 gives 3, while 4 left renewed with 2
        // stays 4.
        this.remainingTime = Mathf.Max(this.remainingTime, _condition.GetTime());
        if (this.OnUpdated != null)
        {
            this.OnUpdated(this, true);
        }
    }

    private void HandleOnTurnStepEnds(ITurnTarget _target)
    {
        // The event fires for every turn target, so only the steps of this condition's own target
        // count.
        if (this.removed || _target != (ITurnTarget)this.Target)
        {
            return;
        }

        foreach (AbstractDamageConditionAction action in this.actions)
        {
            // An action can kill the target or remove the condition, so once removed is set the
            // remaining actions are skipped.
            if (action != null && !this.removed)
            {
                action.ConditionTurnStepAction(this.damageModifierValuePair, this.Executer, this.Target);
            }
        }

        // After a removal this step neither counts down nor notifies.
        if (this.removed)
        {
            return;
        }

        this.remainingTime -= 1f;
        if (this.OnUpdated != null)
        {
            this.OnUpdated(this, false);
        }
        // Fractional times also end here: 0.5 becomes -0.5 and the condition is removed.
        if (this.remainingTime <= 0f)
        {
            this.Remove();
        }
    }

    private void HandleOnTargetKilled(GameObject _who)
    {
        this.Remove();
    }

    private void HandleOnAttackReceived(AbstractFighter _other, AttackTypes _attackType, float _totalDamage)
    {
        this.Remove();
    }

    private void OnDestroy()
    {
        TurnsManager.OnTurnStepEnds -= this.HandleOnTurnStepEnds;
    }

    public void Remove()
    {
        // Death, an attack and running out of time can all reach Remove; only the first call does
        // the teardown.
        if (this.removed)
        {
            return;
        }
        this.removed = true;

        TurnsManager.OnTurnStepEnds -= this.HandleOnTurnStepEnds;
        this.Target.MyLifeModule.OnKill -= this.HandleOnTargetKilled;
        this.Target.OnAttackReceived -= this.HandleOnAttackReceived;

        foreach (AbstractDamageConditionAction action in this.actions)
        {
            if (action != null)
            {
                action.RemoveCondition(this.damageModifierValuePair, this.Executer, this.Target);
            }
        }

        DamageCondition condition = this.damageModifierValuePair.damageCondition;
        if (condition.statModifiers != null)
        {
            foreach (FighterStatModifierSO.SerializableFighterStatModifier modifier in condition.statModifiers)
            {
                if (modifier != null)
                {
                    this.Target.MyStats.UnregisterStatModifier(modifier);
                }
            }
        }

        if (this.particles != null)
        {
            Destroy(this.particles);
        }

        // Time is set to 0 so that OnRemoved listeners read no time left through GetTime.
        this.remainingTime = 0f;
        this.Target.UnregisterConditionControllers(this);
        if (this.OnRemoved != null)
        {
            this.OnRemoved();
        }
        // Destroying the holder also destroys the cloned actions under it and triggers OnDestroy.
        Destroy(this.gameObject);
    }
}
