using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.Combat
{
    /// <summary>The rules the fight rests on, called on the fighters of the first combat once both sides stand in the arena.</summary>
    public class CombatRulesTests : CombatTestBase
    {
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
            AbstractFighter.AttackResult hit = this.mine.fightingState.GenerateAttackResult(this.mine, this.enemy, 2, AttackTypes.NORMAL);
            Assert.Same(this.mine, hit.attacker);
            Assert.Equal(AttackTypes.NORMAL, hit.attackType);
            Assert.True(hit.damage > 0f);

            AbstractFighter.AttackResult lost = this.mine.fightingState.GenerateAttackResult(this.mine, this.enemy, -2, AttackTypes.NORMAL);
            Assert.Same(this.enemy, lost.attacker);
            Assert.Same(this.mine, lost.target);

            AbstractFighter.AttackResult block = this.mine.fightingState.GenerateAttackResult(this.mine, this.enemy, 1, AttackTypes.BLOCK);
            Assert.Equal(0f, block.damage);
            Assert.Equal(0, block.pushedCells);
        }

        [Fact]
        public void Damage_FallsAgainstMoreArmour_AndRisesOnACritical()
        {
            FighterStats.StatEntry armour = this.enemy.MyStats.GetStat(StatType.ARMOR);
            armour.HackBaseValue(0f);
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
            DamageCondition bleed = ScriptableObject.CreateInstance<DamageCondition>();
            bleed.damageType = DamageTypes.BLEED;
            bleed.value = 0.1f;
            bleed.actions = new AbstractDamageConditionAction[] { new GameObject("Bleed").AddComponent<BleedConditionAction>() };
            DamageCondition.DamageConditionSerializable applied = new DamageCondition.DamageConditionSerializable(bleed);
            applied.time = 2f;

            TurnsManager turns = this.cm.TurnsManager;
            turns.autoStepsIncrease = false;
            turns.Initialize(this.cm.GetFighters());
            ConditionController.NewCondition(this.enemy, this.mine, applied);
            Assert.True(this.mine.IsConditionActive(DamageTypes.BLEED));

            float life = this.mine.MyLifeModule.GetCurrentLife();
            turns.StartNextStep(this.mine);
            turns.EndStep(this.mine);
            Assert.Equal(life - this.mine.MyLifeModule.maxLife * 0.1f, this.mine.MyLifeModule.GetCurrentLife(), 3);
            Assert.True(this.mine.IsConditionActive(DamageTypes.BLEED));

            turns.StartNextStep(this.enemy);
            turns.EndStep(this.enemy);
            Assert.True(this.mine.IsConditionActive(DamageTypes.BLEED));

            turns.StartNextStep(this.mine);
            turns.EndStep(this.mine);
            Assert.False(this.mine.IsConditionActive(DamageTypes.BLEED));
        }

        [Fact]
        public void TurnOrder_TheHighestInitiativeStartsTheRound()
        {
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
        public void WeaponDamageModifiers_StayRegisteredAfterBeingRead()
        {
            DamageCondition bleed = ScriptableObject.CreateInstance<DamageCondition>();
            bleed.damageType = DamageTypes.BLEED;
            DamageCondition.DamageConditionSerializable first = new DamageCondition.DamageConditionSerializable(bleed);
            first.time = 1f;
            DamageCondition.DamageConditionSerializable second = new DamageCondition.DamageConditionSerializable(bleed);
            second.time = 3f;
            this.mine.RegisterDamageCondition(first);
            this.mine.RegisterDamageCondition(second);

            DamageCondition.DamageConditionSerializable merged = this.mine.GetAllDamageModifiers().Single(m => m.damageCondition == bleed);
            Assert.Equal(3f, merged.time);
            Assert.Equal(3f, this.mine.GetAllDamageModifiers().Single(m => m.damageCondition == bleed).time);
        }
    }
}
