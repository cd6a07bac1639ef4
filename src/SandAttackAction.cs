/*
 * Plays a dust effect toward the target. When the skill-hit animation event fires, it damages
 * every enemy within attackRadius of the target's hex using Action.value, then ends 0.3 seconds
 * later. An attack on the executer ends the action early, and Interrupt clears the pending hit
 * callback.
 */
using UnityEngine;
using System.Collections;
using System;

public class SandAttackAction : ActionController
{
    /// <summary>
    /// Path given to Resources.Load for the dust particle prefab.
    /// </summary>
    public string dustParticlesResourcesFolder;
    public int attackRadius = 1;

    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);
        PlayActionAnim(false);
        AnimationNotifier notifier = Executer.GetComponent<AnimationNotifier>();
        Executer.FighterMovementRotation.LookAtPoint(Target.MyTransform.position);
        GameObject particle = Resources.Load<GameObject>(dustParticlesResourcesFolder);
        ParticleSystemManager.Instance.Play(particle, Executer.transform.position, Target.transform.position - Executer.transform.position, true);
        Executer.MyCombatStatistics.attacksDone ++;
        Executer.OnAttackReceived += Executer_OnAttackReceived;

        notifier.RegistreSkillHitCallback(() => 
        {                        
            if(this == null) return;
            // The area is centred on the target's hex, not the executer's, so fighters near the
            // target are hit too.
            AbstractFighter[] allTargets = Executer.fightingState.GetEnemiesInAttackArea(attackRadius, 1, 1, true, Target.GetPoint());
            foreach (AbstractFighter fighter in allTargets)
            {
                float damage = fighter.CalculateDamage(Executer, AttackTypes.SKILL, false, Action.value);
                fighter.ApplyDamage(Executer, AttackTypes.SKILL, damage, false);
            }
            StartCoroutine(DelayedEnd(0.3f));
        });
    }

    protected override void Interrupt()
    {
        base.Interrupt();
        Executer.AnimationNotifier.RemoveSkillHitCallbacks();
    }

    void Executer_OnAttackReceived(AbstractFighter _other, AttackTypes _attackType, float _totalDamage)
    {
        EndAction();
    }

    IEnumerator DelayedEnd(float _delay)
    {
        yield return new WaitForSeconds(_delay);
        EndAction ();
    }

    protected override void EndAction()
    {
        // The unsubscribe runs on every call, but base.EndAction runs only once. Both a received
        // attack and the delayed end can reach here.
        Executer.OnAttackReceived -= Executer_OnAttackReceived;
        if (!HasFinished())
        {
            base.EndAction();
        }
    }

    public override bool CanBeInterrupted()
    {
        return true;
    }
}
