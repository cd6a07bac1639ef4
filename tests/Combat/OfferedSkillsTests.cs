/*
 * Runs every active and passive skill that the loot tables offer, inside the first combat. It also
 * checks the skills AI's triggers and two passives that change stats. Offered reads the skill IDs
 * from a loot table's items. PlaceWithSkills places a generated fighter that holds exactly the
 * given skills. Failures are counted through EngineLoop's exception count, read before and after
 * each run, and through combat events the tests subscribe to.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.Combat
{
    /// <summary>COMBAT-7 and COMBAT-8: the skills the loot tables offer a fighter, each run in the first combat as the
    /// game runs it (cast as the skills AI casts, passives through their combat events).</summary>
    public class OfferedSkillsTests : CombatTestBase
    {
        private static string[] Offered(string _table)
        {
            // The true argument includes inactive children, so every item of the table is read, in
            // hierarchy order.
            return Resources.Load<AutoStaticLootTable>("LootTables/" + _table).GetComponentsInChildren<StaticLootItem>(true).Select(i => i.ID).ToArray();
        }

        /// <summary>The player's fighter of the first combat, holding the given skills, placed as the intro places it.</summary>
        private static AbstractFighter PlaceWithSkills(CombatManager _cm, IEnumerable<string> _active, IEnumerable<string> _passive)
        {
            // The generated skills are cleared, so the fighter holds only the skills passed in, in
            // their given order.
            FighterData data = FighterManager.Instance.GenerateAIFighterData(FighterTypes.SWORD_SHIELD, 0, 1, false, 1f, null, false);
            data.activeSkills.Clear();
            data.passiveSkills.Clear();
            foreach (string id in _active)
            {
                data.AddNewSkill(id, false, 0);
            }
            foreach (string id in _passive)
            {
                data.AddNewSkill(id, true, 0);
            }
            _cm.AddPlayerFighterManually(data, new Vector3(-3f, 0f, 0f), Quaternion.LookRotation(Vector3.right), true, null, true);
            // The result of the wait is not checked here; the caller's assertions fail if the
            // fighter never joined.
            StepUntil(() => _cm.CanStartCombat(), 300);
            return _cm.GetFighters(true).Single();
        }

        [Fact]
        public void EveryOfferedActiveSkill_IsCastInAFight_AndRunsWithoutAnError()
        {
            CombatManager cm = BootToFirstCombat(this.dataFolder);
            string[] offered = Offered("AutoLootTableActiveSkills");
            AbstractFighter mine = PlaceWithSkills(cm, offered, new string[0]);
            Assert.Equal(offered, mine.activeSkills.Select(s => s.ID()));
            // The turns are handed by hand, so the fighters stand still between the casts.
            cm.TurnsManager.autoStepsIncrease = false;
            cm.TurnsManager.Initialize(cm.GetFighters());
            HashSet<DamageTypes> conditions = new HashSet<DamageTypes>();
            HashSet<string> hitting = new HashSet<string>();
            string casting = null;
            foreach (AbstractFighter fighter in cm.GetFighters())
            {
                fighter.OnConditionAdded += (_condition, _quantity) => conditions.Add(_condition.GetDamageType());
                fighter.OnAttackReceived += (_other, _type, _damage) => hitting.Add(_other == mine && _damage > 0f ? casting : "");
            }

            List<string> failed = new List<string>();
            ActionController created = null;
            cm.SkillsManager.OnActiveSkillActionCreated += _a => created = _a;
            foreach (ActiveSkillSO skill in mine.activeSkills)
            {
                // Each cast waits for the one before it to finish, with a budget of 600 frames.
                StepUntil(() => !mine.IsExecutingASkill(), 600);
                AbstractFighter enemy = cm.GetFighters(false).OrderBy(f => Vector3.Distance(f.transform.position, mine.transform.position)).First();
                AbstractFighter target = skill.skillTarget == SkillTarget.ENEMY ? enemy : mine;
                // Floor skills aim at the first neighbour cell that is inside the grid, accessible
                // and can be stood on. Other skills aim at their target's position.
                Vector3 position = skill.skillTarget == SkillTarget.FLOOR ? mine.GetPoint().Neighbors()
                    .First(c => cm.Grid.IsInsideGrid(c) && cm.Grid.GetCell(c).IsAccessible(null) && cm.Grid.GetCell(c).CanStay).Position3D() : target.transform.position;
                // The exception count is taken before the cast, so only exceptions raised by this
                // skill are counted against it.
                int errors = EngineLoop.exceptionCount;
                created = null;
                cm.skillPointsManagerPlayer.AddSkillPoints(100, true);
                foreach (AbstractFighter fighter in cm.GetFighters())
                {
                    // Before every cast, the caster is set to half life and every other fighter to
                    // full life, so each skill starts from the same lives.
                    fighter.MyLifeModule.SetLifeProgress(fighter == mine ? 0.5f : 1f);
                }
                bool cast;
                // The skill being cast is recorded so the hit handler can credit the damage to it.
                casting = skill.ID();
                try
                {
                    cast = cm.SkillsManager.ApplyActiveSkill(skill, mine, target, position, true);
                }
                catch (System.Exception e)
                {
                    failed.Add(skill.ID() + " " + e);
                    continue;
                }
                // The wait also ends early when this skill raises an exception.
                StepUntil(() => created == null || created.HasFinished() || EngineLoop.exceptionCount != errors, 600);
                // The cast to object makes this a plain reference check. A failure is recorded
                // when the skill was refused, created no action, or raised an exception.
                if (!cast || (object)created == null || EngineLoop.exceptionCount != errors)
                {
                    failed.Add(skill.ID() + (cast ? "" : " (not cast)") + (EngineLoop.exceptionCount != errors ? " " + EngineLoop.lastException : ""));
                }
                else if (skill.skillTarget == SkillTarget.FLOOR && mine.GetPoint() != Settworks.Hexagons.HexCoord.AtPosition(position))
                {
                    failed.Add(skill.ID() + " (did not land on its cell)");
                }
            }
            Assert.Empty(failed);
            // The conditions their hits bring: armour break (ShieldBash), bleed (Throw), a heal (DashWithAttack), stun (StunJump).
            Assert.Superset(new HashSet<DamageTypes> { DamageTypes.ARMOR_BREAK, DamageTypes.BLEED, DamageTypes.LIFE_ON_HIT, DamageTypes.STUN }, conditions);
            // Whirlwind hits the enemies around its landing cell; StatsBoost's HEALTH (still running) moved the life with it.
            Assert.Contains("Whirlwind", hitting);
            // The caster's max life must equal its HEALTH total.
            Assert.Equal(mine.MyStats.GetStat(StatType.HEALTH).GetTotalValue(), mine.MyLifeModule.maxLife, 3);
        }

        [Fact]
        public void SkillsAI_CastsHealAndStunJump_OnTheirTriggers()
        {
            CombatManager cm = BootToFirstCombat(this.dataFolder);
            AbstractFighter mine = PlaceWithSkills(cm, new[] { "Heal", "StunJump" }, new string[0]);
            cm.TurnsManager.autoStepsIncrease = false;
            cm.TurnsManager.Initialize(cm.GetFighters());
            SkillsAIEvaluator ai = cm.skillsAIDirector.attackerEvaluator;
            // The evaluator is initialized before any evaluation is run.
            ai.Initialize(1f, true);
            List<string> cast = new List<string>();
            cm.SkillsManager.OnSkillApplied += (_skill, _action, _duplicated, _interrupted, _inmediate) => cast.Add(_skill.ID());
            cm.skillPointsManagerPlayer.AddSkillPoints(100, true);
            // The caster is set to 30% life, so an attacked ally is low enough for Heal.
            mine.MyLifeModule.SetLifeProgress(0.3f);

            // The OnAllyAttacked trigger with the caster as the ally gives Heal. The later Timer
            // trigger gives StunJump, and the cast log must hold them in that order.
            Assert.True(ai.SkillsEvaluation(SkillAIEvaluationTrigger.OnAllyAttacked, mine));
            StepUntil(() => !mine.IsExecutingASkill(), 600);
            Assert.True(ai.SkillsEvaluation(SkillAIEvaluationTrigger.Timer, mine));
            Assert.Equal(new[] { "Heal", "StunJump" }, cast);
        }

        [Fact]
        public void EveryOfferedPassiveSkill_ReactsToItsCombatEvent_InAFightPlayedToItsResult()
        {
            CombatManager cm = BootToFirstCombat(this.dataFolder);
            HashSet<string> applied = new HashSet<string>();
            cm.SkillsManager.OnPassiveSkillApplied += (_skill, _action, _executer, _target, _positive, _text) => applied.Add(_skill.ID());
            string[] offered = Offered("AutoLootTablePassiveSkills");
            AbstractFighter mine = PlaceWithSkills(cm, new string[0], offered);
            Assert.Equal(offered, mine.passiveSkills.Select(s => s.ID()));
            int errors = EngineLoop.exceptionCount;

            cm.StartCombat();
            // Auto mode is switched on right after the start, so the AI plays the player's side to
            // the result.
            cm.ToggleAutoMode(true);
            Assert.True(PlayToResult(cm));

            Assert.Equal(errors, EngineLoop.exceptionCount);
            // Both lists are sorted, because passives fire in the order of the fight's events
            // rather than the order in which they were offered.
            Assert.Equal(offered.OrderBy(i => i), applied.OrderBy(i => i));
        }

        [Fact]
        public void HealthAndCurvePassives_ChangeWhatTheFightReads()
        {
            CombatManager cm = BootToFirstCombat(this.dataFolder);
            AbstractFighter mine = PlaceWithSkills(cm, new string[0], new[] { "Vigor", "StatModifyWithHealth" });
            // Vigor's HEALTH, raised when the fighter joins, is the life it fights with.
            Assert.Equal(mine.MyStats.GetStat(StatType.HEALTH).GetTotalValue(), mine.MyLifeModule.maxLife, 3);
            Assert.Equal(1f, mine.MyLifeModule.GetPercentage(), 3);
            // StatModifyWithHealth: at half life DAMAGE is x(1 + 0.5 x its curve at half the life lost, 0.5).
            float damage = mine.MyStats.GetStat(StatType.DAMAGE).GetTotalValue();
            mine.MyLifeModule.SetLifeProgress(0.5f);
            // Damage read at full life is the base: at half life it rises by 25%. For example, 40
            // becomes 50.
            Assert.Equal(damage * 1.25f, mine.MyStats.GetStat(StatType.DAMAGE).GetTotalValue(), 3);

            // The enemies, holding CantLose (applied as at their combat start), hit with their full damage.
            List<float> hits = new List<float>();
            mine.OnAttackReceived += (_other, _type, _damage) =>
            {
                // Only NORMAL and BACK hits are collected, which leaves out counters and other
                // attack types.
                if (_type == AttackTypes.NORMAL || _type == AttackTypes.BACK)
                {
                    hits.Add(_damage);
                }
            };
            foreach (AbstractFighter enemy in cm.GetFighters(false))
            {
                // CantLose is applied directly to each enemy, in the way their combat start would
                // apply it.
                cm.SkillsManager.ApplyPassiveSkill((PassiveSkillSO)FighterManager.Instance.LoadSkill("CantLose", true), enemy);
            }
            cm.StartCombat();
            cm.ToggleAutoMode(true);
            Assert.True(StepUntil(() => hits.Count > 0, 3000));
            Assert.True(hits[0] > 0f);
        }
    }
}
