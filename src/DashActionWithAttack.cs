/*
 * Dash that deals damage on the skill-hit animation event: it hits Target if Target is still one
 * hex from the destination cell, then starts the return leg.
 */
using Settworks.Hexagons;
using System;
using UnityEngine;

public class DashActionWithAttack : DashAction {
	public DashActionWithAttack(){}
	public override void StartExecutingAction (Action _callback) {
		base.StartExecutingAction (_callback);
		Executer.GetComponent<AnimationNotifier> ().RegistreSkillHitCallback (() => {
			if (this == null) {
				return;
			}
			HitAction ();
		});
	}
	private void HitAction() {
        Executer.MyCombatStatistics.attacksDone++;

		int hexDistanceTarget = HexCoord.Distance(validTargetPoint, Target.GetPoint());

		if(hexDistanceTarget == 1) { // Si el target esta a distancia de combate le hace daño
            AbstractFighter.AttackResult attackResult = Executer.fightingState.GenerateAttackResult(Executer, Target, 1, AttackTypes.SKILL);
			// Damage is scaled by Action.value, so a damage of 40 with a value of 1.5 applies 60.
			Target.ApplyDamage(Executer, attackResult.attackType, attackResult.damage * Action.value, false, true, AbstractFighter.HIT_ANIMATIONS.Front);
		}
		// The return leg starts whether or not damage was dealt.
		ReturnToPosition();
	}
}
