/*
 * Check single combat rules by calling the fight's own methods on the first combat's two sides,
 * without letting a battle run, except in the skills AI test. The constructor boots to that combat
 * and places one SWORD_SHIELD fighter, keeping it and the first enemy for the tests. The
 * turn-based tests switch autoStepsIncrease off, initialise the TurnsManager themselves and then
 * drive steps by hand with StartNextStep and EndStep, so condition timers and turn order advance
 * only when told. NewCondition builds a damage condition from scratch with one action component of
 * the wanted type.
 */
using System.Collections.Generic;
using System.Linq;
using Settworks.Hexagons;
using UnityEngine;
using Xunit;

namespace Game.Tests.Combat
{
    /// <summary>The rules the fight rests on, called on the fighters of the first combat once both sides stand in the arena.</summary>
    public class CombatRulesTests : CombatTestBase
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so these fields come from a fresh boot every
        /// time.
        /// </summary>
        private readonly CombatManager cm;
        private readonly AbstractFighter mine;
        private readonly AbstractFighter enemy;

        public CombatRulesTests()
        {
            this.cm = BootToFirstCombat(this.dataFolder);
            PlaceFighter(this.cm, FighterTypes.SWORD_SHIELD, new Vector3(-3f, 0f, 0f));
            this.mine = this.cm.GetFighters(true).Single();
            this.enemy = this.cm.GetFighters(false).First();
        }

        [Fact]
        public void AttackTable_WinningRollHits_LosingRollTurnsTheRoles_BlockTakesNoDamage()
        {
            // The third argument is the roll: a winning roll of 2 keeps this fighter as the
            // attacker of a normal attack that deals damage.
            AbstractFighter.AttackResult hit = this.mine.fightingState.GenerateAttackResult(this.mine, this.enemy, 2, AttackTypes.NORMAL);
            Assert.Same(this.mine, hit.attacker);
            Assert.Equal(AttackTypes.NORMAL, hit.attackType);
            Assert.True(hit.damage > 0f);

            // With the fighters apart, a roll of -2 swaps attacker and target.
            AbstractFighter.AttackResult lost = this.mine.fightingState.GenerateAttackResult(this.mine, this.enemy, -2, AttackTypes.NORMAL);
            Assert.Same(this.enemy, lost.attacker);
            Assert.Same(this.mine, lost.target);

            // A block deals no damage and pushes no cell, even on a winning roll of 1.
            AbstractFighter.AttackResult block = this.mine.fightingState.GenerateAttackResult(this.mine, this.enemy, 1, AttackTypes.BLOCK);
            Assert.Equal(0f, block.damage);
            Assert.Equal(0, block.pushedCells);
        }

        [Fact]
        public void AttackTable_LostRollNextToTheDefender_IsADodgeOrACounterOfTheDefender()
        {
            // Side by side, the defender can answer a lost roll: a dodge keeps the roles, a counter turns them and hits.
            this.mine.transform.position = (this.enemy.GetPoint() + new HexCoord(-1, 0)).Position3D();
            // With the fighters adjacent, a roll of -3 must give a dodge and a roll of -5 a
            // counter.
            AbstractFighter.AttackResult dodge = this.mine.fightingState.GenerateAttackResult(this.mine, this.enemy, -3, AttackTypes.NORMAL);
            Assert.Equal(AttackTypes.DODGE, dodge.attackType);
            Assert.Same(this.mine, dodge.attacker);
            Assert.Same(this.enemy, dodge.target);

            AbstractFighter.AttackResult counter = this.mine.fightingState.GenerateAttackResult(this.mine, this.enemy, -5, AttackTypes.NORMAL);
            Assert.Equal(AttackTypes.COUNTER, counter.attackType);
            Assert.Same(this.enemy, counter.attacker);
            Assert.Same(this.mine, counter.target);
            Assert.True(counter.damage > 0f);
        }

        [Fact]
        public void Damage_FallsAgainstMoreArmour_AndRisesOnACritical()
        {
            FighterStats.StatEntry armour = this.enemy.MyStats.GetStat(StatType.ARMOR);
            armour.HackBaseValue(0f);
            // The enemy's armour is set first to zero, for the plain and the critical hit, then to
            // ten times this fighter's damage so that it clearly weighs in: a damage of 20 gives
            // an armour of 200.
            float bare = this.enemy.CalculateDamage(this.mine, AttackTypes.NORMAL, false);
            float critical = this.enemy.CalculateDamage(this.mine, AttackTypes.NORMAL, true);
            armour.HackBaseValue(this.mine.GetStatValue(StatType.DAMAGE) * 10f);
            float armoured = this.enemy.CalculateDamage(this.mine, AttackTypes.NORMAL, false);
            Assert.True(bare > 0f);
            Assert.True(armoured < bare);
            Assert.True(critical > bare);
        }

        [Fact]
        public void Condition_BleedTicksAtTheEndOfItsFightersStep_AndExpires()
        {
            // A bleed of value 0.1 and time 2: each tick takes a tenth of maximum life, 30 of 300,
            // and the time counts its bearer's ended steps.
            DamageCondition.DamageConditionSerializable applied = NewCondition<BleedConditionAction>(DamageTypes.BLEED, 0.1f, 2f);
            TurnsManager turns = this.cm.TurnsManager;
            // With automatic steps off, the turns advance only through the calls below.
            turns.autoStepsIncrease = false;
            turns.Initialize(this.cm.GetFighters());
            ConditionController.NewCondition(this.enemy, this.mine, applied);
            Assert.True(this.mine.IsConditionActive(DamageTypes.BLEED));

            float life = this.mine.MyLifeModule.GetCurrentLife();
            turns.StartNextStep(this.mine);
            turns.EndStep(this.mine);
            // Ending this fighter's first step applies one tick; the life is compared to three
            // decimal places because it is a float.
            Assert.Equal(life - this.mine.MyLifeModule.maxLife * 0.1f, this.mine.MyLifeModule.GetCurrentLife(), 3);
            Assert.True(this.mine.IsConditionActive(DamageTypes.BLEED));

            // The enemy's step leaves the bleed in place, so only its bearer's own steps use up
            // its time.
            turns.StartNextStep(this.enemy);
            turns.EndStep(this.enemy);
            Assert.True(this.mine.IsConditionActive(DamageTypes.BLEED));

            // The bearer's second step uses up the time of 2, and the bleed ends.
            turns.StartNextStep(this.mine);
            turns.EndStep(this.mine);
            Assert.False(this.mine.IsConditionActive(DamageTypes.BLEED));
        }

        [Fact]
        public void Condition_ArmourBreakRaisesTheDamageTaken_UntilItExpires()
        {
            TurnsManager turns = this.cm.TurnsManager;
            turns.autoStepsIncrease = false;
            turns.Initialize(this.cm.GetFighters());
            // An armour break of value 1.5 and time 1 multiplies the damage taken, so 10 of trap
            // damage costs 15 life.
            ConditionController.NewCondition(this.enemy, this.mine, NewCondition<ArmorBreakConditionAction>(DamageTypes.ARMOR_BREAK, 1.5f, 1f));
            float life = this.mine.MyLifeModule.GetCurrentLife();
            this.mine.ApplyTrapDamage(10f, null);
            Assert.Equal(life - 15f, this.mine.MyLifeModule.GetCurrentLife(), 3);

            // One step of the bearer ends the break, so the next 10 costs exactly 10, for 25 lost
            // in all.
            turns.StartNextStep(this.mine);
            turns.EndStep(this.mine);
            Assert.False(this.mine.IsConditionActive(DamageTypes.ARMOR_BREAK));
            this.mine.ApplyTrapDamage(10f, null);
            Assert.Equal(life - 25f, this.mine.MyLifeModule.GetCurrentLife(), 3);
        }

        private static DamageCondition.DamageConditionSerializable NewCondition<T>(DamageTypes _type, float _value, float _time) where T : AbstractDamageConditionAction
        {
            // The condition is built in memory from a ScriptableObject instance and one action
            // component of type T on a new scene object, then wrapped with its duration.
            DamageCondition condition = ScriptableObject.CreateInstance<DamageCondition>();
            condition.damageType = _type;
            condition.value = _value;
            condition.actions = new AbstractDamageConditionAction[] { new GameObject(_type.ToString()).AddComponent<T>() };
            DamageCondition.DamageConditionSerializable applied = new DamageCondition.DamageConditionSerializable(condition);
            applied.time = _time;
            return applied;
        }

        [Fact]
        public void TurnOrder_TheHighestInitiativeStartsTheRound()
        {
            // Five above the enemy's initiative puts this fighter first; Initialize is run after
            // each change so that the round uses the new value.
            this.mine.MyStats.GetStat(StatType.INITIATIVE).HackBaseValue(this.enemy.GetInitiative() + 5f);
            TurnsManager turns = this.cm.TurnsManager;
            turns.autoStepsIncrease = false;
            turns.Initialize(this.cm.GetFighters());
            turns.StartNextStep();
            Assert.Same(this.mine, turns.StepTarget);

            this.mine.MyStats.GetStat(StatType.INITIATIVE).HackBaseValue(this.enemy.GetInitiative() - 5f);
            turns.Initialize(this.cm.GetFighters());
            turns.StartNextStep();
            Assert.NotSame(this.mine, turns.StepTarget);
        }

        [Fact]
        public void AutoCast_WithNoStepRunning_TakesTheTurnAndRunsTheSkill()
        {
            // Between two steps (or once a death ended the last one) no fighter holds the turn when the skills AI casts.
            TurnsManager turns = this.cm.TurnsManager;
            turns.autoStepsIncrease = false;
            turns.Initialize(this.cm.GetFighters());
            // Starting and ending the enemy's step leaves no fighter holding the turn, the state a
            // skill cast by the AI may meet.
            turns.StartNextStep(this.enemy);
            turns.EndStep(this.enemy);
            Assert.Null(turns.StepTarget);

            this.cm.skillPointsManagerPlayer.AddSkillPoints(100, true);
            // Cast as the skills AI casts, the skill gives the turn to its caster and holds it in
            // the skill state.
            Assert.True(this.cm.SkillsManager.ApplyActiveSkill(this.mine.activeSkills.First(), this.mine, this.enemy, this.enemy.transform.position, true));
            Assert.Same(this.mine, turns.StepTarget);
            Assert.True(this.mine.IsExecutingASkill());
        }

        [Fact]
        public void SkillsAI_AnEnemysDeath_OpensTheTriggerCountdownsOfTheEnemySide_NotThePlayers()
        {
            // The player attacks in the first combat; with the enemies nearly dead, the first death is an enemy's.
            this.cm.StartCombat();
            // Auto mode lets the battle and the skills AI run with no taps.
            this.cm.ToggleAutoMode(true);
            // The trigger tables of both sides are fetched once, then looked up at the moment the
            // first enemy dies.
            Dictionary<SkillAIEvaluationTrigger, int> player = this.cm.skillsAIDirector.GetTriggerDates(true);
            Dictionary<SkillAIEvaluationTrigger, int> enemies = this.cm.skillsAIDirector.GetTriggerDates(false);
            // A null enemyTimer means no enemy has died yet, so only the first death is recorded;
            // int.MaxValue marks a missing Timer entry, which fails the -1 check.
            int? enemyTimer = null;
            bool playerTimer = false;
            foreach (AbstractFighter fighter in this.cm.GetFighters(false))
            {
                fighter.MyLifeModule.SetLifeProgress(0.05f);
                fighter.MyLifeModule.OnKill += _who =>
                {
                    if (enemyTimer == null)
                    {
                        enemyTimer = enemies.TryGetValue(SkillAIEvaluationTrigger.Timer, out int ticks) ? ticks : int.MaxValue;
                        playerTimer = player.ContainsKey(SkillAIEvaluationTrigger.Timer);
                    }
                };
            }
            Assert.True(StepUntil(() => enemyTimer != null, 3000));
            // The player's fighter must still be alive, so the recorded death was an enemy's.
            Assert.False(this.mine.IsDead());

            // The Timer trigger has no countdown of its own: only the forced evaluation a death brings writes it, as -1.
            Assert.Equal(-1, enemyTimer);
            Assert.False(playerTimer);
        }

        [Fact]
        public void WeaponDamageModifiers_StayRegisteredAfterBeingRead()
        {
            DamageCondition bleed = ScriptableObject.CreateInstance<DamageCondition>();
            bleed.damageType = DamageTypes.BLEED;
            DamageCondition.DamageConditionSerializable first = new DamageCondition.DamageConditionSerializable(bleed);
            first.time = 1f;
            DamageCondition.DamageConditionSerializable second = new DamageCondition.DamageConditionSerializable(bleed);
            second.time = 3f;
            // Both registrations share one condition asset, with times 1 and 3.
            this.mine.RegisterDamageCondition(first);
            this.mine.RegisterDamageCondition(second);

            // The two registrations read back as one modifier with the longer time of 3, and a
            // second read gives the same, so reading leaves it registered.
            DamageCondition.DamageConditionSerializable merged = this.mine.GetAllDamageModifiers().Single(m => m.damageCondition == bleed);
            Assert.Equal(3f, merged.time);
            Assert.Equal(3f, this.mine.GetAllDamageModifiers().Single(m => m.damageCondition == bleed).time);
        }
    }
}
