/*
 * Drive the first run's combat end to end: boot to the battle, place a fighter, then start,
 * surrender, replay, hand control to the player, or use skills and the speed button. Each test
 * steps the engine loop with bounded waits, so a run that never reaches the awaited state fails
 * its assertion instead of hanging. Fixed random seeds make the generated fighters repeatable,
 * which the replay test checks by playing the combat twice after wiping the engine loop, player
 * prefs and saves. StartPlayerManualStep is the shared setup of the manual-control tests and
 * leaves the player's fighter choosing its target.
 */
using System.IO;
using System.Linq;
using Settworks.Hexagons;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Combat
{
    /// <summary>The first run's combat: placement, start, the fight to its result, surrender, exit.</summary>
    public class CombatFlowTests : CombatTestBase
    {
        [Fact]
        public void FirstCombat_PlacedFighter_FightsToAResult_ThenExitsToTheNextScene()
        {
            CombatManager cm = BootToFirstCombat(this.dataFolder);
            PlaceFighter(cm, FighterTypes.SWORD_SHIELD, new Vector3(-3f, 0f, 0f));
            // With one fighter placed, CanStartCombat must be true, and StartCombat puts the
            // manager's state machine in combatState before any frame runs.
            Assert.True(cm.CanStartCombat());
            cm.StartCombat();
            Assert.Equal(cm.combatState, cm.Fsm.GetCurrentState());
            Assert.True(PlayToResult(cm));
            // The result object is the same one the game state machine keeps as its last combat
            // result, and its winner must match the winner of the last round played.
            MatchResult result = cm.MatchResults;
            Assert.Same(result, GameFSM.Instance.combatState.lastCombatResult);
            Assert.Equal(cm.shwoingResultsState, cm.Fsm.GetCurrentState());
            Assert.Equal(result.winner.id, result.rounds.Last().winnerId);

            // The scene name is read before leaving, so the wait below can detect any change of
            // scene; 600 steps bound the transition.
            string battle = SceneManager.GetActiveScene().name;
            cm.Exit(CombatManager.EXIT_REASON.MATCH_ENDED);
            Assert.True(StepUntil(() => SceneManager.GetActiveScene().name != battle, 600));
        }

        [Fact]
        public void Surrender_DuringTheBattle_EndsInALostResult()
        {
            CombatManager cm = BootToFirstCombat(this.dataFolder);
            PlaceFighter(cm, FighterTypes.SPEAR, new Vector3(-3f, 0f, 0f));
            cm.StartCombat();
            // Thirty frames let the battle get under way before the player gives up; the larger
            // budget of 2000 steps covers the wind-down to the results.
            EngineLoop.Step(30);
            cm.Surrender();
            Assert.True(PlayToResult(cm, 2000));
            Assert.True(cm.MatchResults.surrender);
            Assert.False(cm.MatchResults.IAmTheWinner());
        }

        [Fact]
        public void FirstCombat_PlayedAgainWithTheSameSeeds_TakesTheSameCourse()
        {
            CombatCourse first = PlayFirstCombat(this.dataFolder);
            // Between the two runs the engine loop, the stored player prefs and the saves are
            // wiped, so the second boot starts as the first did; the second run gets the subfolder
            // "again" as its data folder.
            EngineLoop.Reset();
            PlayerPrefs.DeleteAll();
            ResetSaves();
            CombatCourse again = PlayFirstCombat(Path.Combine(this.dataFolder, "again"));
            // The course must hold at least one attack, or two empty runs would compare equal and
            // prove nothing.
            Assert.NotEmpty(first.attacks);
            Assert.Equal(first.attacks, again.attacks);
            Assert.Equal(first.kills, again.kills);
            Assert.Equal(first.result.winner.id, again.result.winner.id);
        }

        private static CombatCourse PlayFirstCombat(string _dataFolder)
        {
            // The fighters of the first combat are generated from the engine's random stream.
            UnityEngine.Random.InitState(7);
            CombatCourse course = new CombatCourse();
            CombatManager cm = BootToFirstCombat(_dataFolder);
            PlaceFighter(cm, FighterTypes.SWORD_SHIELD, new Vector3(-3f, 0f, 0f));
            // Record returns the call that stops the recording; stopping only after PlayToResult
            // keeps the whole fight in the course.
            System.Action stop = course.Record(cm);
            PlayToResult(cm);
            stop();
            return course;
        }

        /// <summary>The first combat in the scene's control mode in which the player moves its fighters by hand, with a
        /// fighter of the type placed and starting before the enemies (_beforeStart changes it before the combat starts);
        /// returns once that fighter selects its target.</summary>
        private CombatManager StartPlayerManualStep(FighterTypes _type, out AbstractFighter _mine, System.Action<AbstractFighter> _beforeStart = null)
        {
            // Seed 5 fixes the generated enemies, so the cells and distances the manual tests rely
            // on repeat.
            Random.InitState(5);
            CombatManager cm = BootToFirstCombat(this.dataFolder);
            PlaceFighter(cm, _type, new Vector3(-3f, 0f, 0f));
            AbstractFighter mine = cm.GetFighters(true).Single();
            // The base initiative is set five above the highest enemy's so this fighter takes the
            // first step: enemies at 12 and 9 would give it 17.
            mine.MyStats.GetStat(StatType.INITIATIVE).HackBaseValue(cm.GetFighters(false).Max(_f => _f.GetInitiative()) + 5f);
            // The caller's change runs before StartCombat, so it is already in force when the
            // combat begins.
            _beforeStart?.Invoke(mine);
            // The mode is chosen before StartCombat, so the first step is already under the
            // player's control.
            cm.autoMode = CombatManager.AUTO_MODE.PLAYER_MANUAL;
            cm.StartCombat();
            // Up to 300 frames are allowed for the turn to reach the fighter's target selection,
            // where it waits for a tap.
            Assert.True(StepUntil(() => mine.Fsm.GetCurrentState() == mine.selectingTarget, 300));
            _mine = mine;
            return cm;
        }

        [Fact]
        public void PlayerManual_TappedCell_TheFighterWalksThereAlongTheGrid_ThenATapEndsItsStep()
        {
            CombatManager cm = StartPlayerManualStep(FighterTypes.SWORD_SHIELD, out AbstractFighter mine);
            // The points are read before the walk; the two-cell walk must cost exactly two, one
            // per cell.
            int points = mine.GetConsumableStatPoints(StatType.MOVEMENT_POINTS);
            HexCoord cell = mine.GetPoint() + new HexCoord(-2, 0);
            // The destination must lie inside the grid, since a tap outside it is refused rather
            // than walked to.
            Assert.True(cm.Grid.IsInsideGrid(cell));

            ArenaTests.Tap(cell.Position3D());
            Assert.True(StepUntil(() => mine.Fsm.GetCurrentState() == mine.endStepState, 600));
            Assert.Equal(cell, mine.GetPoint());
            Assert.Equal(points - 2, mine.GetConsumableStatPoints(StatType.MOVEMENT_POINTS));

            // After the walk the player taps a neighbouring cell to face; that ends the step and hands the turn on.
            Assert.Same(mine, cm.TurnsManager.StepTarget);
            ArenaTests.Tap((cell + new HexCoord(1, 0)).Position3D());
            // The cast to object makes this a plain reference comparison, so it holds as soon as
            // any other fighter, or none, holds the step.
            Assert.True(StepUntil(() => (object)cm.TurnsManager.StepTarget != mine, 60));
        }

        [Fact]
        public void PlayerManual_TappedEnemyCloserThanTheRange_IsTheOneAttacked()
        {
            // A reach of 5 from (-2,0): the enemies on (1,1) and (2,-1) stand 4 away, the one on (3,0) 5 away.
            CombatManager cm = StartPlayerManualStep(FighterTypes.SPEAR, out AbstractFighter mine, _m => _m.MyStats.ModifyStat(StatType.ATTACK_RANGE, 4f));
            // The range is truncated to whole cells to compare with hex distances; with the added
            // 4 it is 5.
            int range = (int)mine.GetStatValue(StatType.ATTACK_RANGE);
            AbstractFighter nearer = cm.GetFighters(false).OrderBy(_f => HexCoord.Distance(_f.GetPoint(), mine.GetPoint())).First();
            Assert.True(HexCoord.Distance(nearer.GetPoint(), mine.GetPoint()) < range);
            // With at least two enemies within reach, the choice matters: the fighter must attack
            // the tapped one, not just any it can reach.
            Assert.True(cm.GetFighters(false).Count(_f => HexCoord.Distance(_f.GetPoint(), mine.GetPoint()) <= range) >= 2);
            AbstractFighter attacked = null;
            // The handler keeps only the first target it sees and returns the result unchanged, so
            // the attack itself proceeds as normal.
            mine.OnPreAttack += _result =>
            {
                attacked = attacked ?? _result.target;
                return _result;
            };

            ArenaTests.Tap(nearer.GetPoint().Position3D());
            Assert.True(StepUntil(() => attacked != null, 300));
            Assert.Same(nearer, attacked);
        }

        [Fact]
        public void PlayerManual_HitDuringAnAutoCastSkill_TheNextWalkEndsOnTheTappedCell()
        {
            CombatManager cm = StartPlayerManualStep(FighterTypes.SWORD_SHIELD, out AbstractFighter mine);
            AbstractFighter enemy = cm.GetFighters(false).First();

            // Cast as the skills AI casts, the skill holds the fighter in the skill state until its animation ends;
            // a hit (here a trap's) ends that state at once and gives the step back to the player.
            cm.skillPointsManagerPlayer.AddSkillPoints(100, true);
            // The final true casts the skill the way the skills AI does, which is what holds the
            // fighter in the skill state.
            Assert.True(cm.SkillsManager.ApplyActiveSkill(mine.activeSkills.First(), mine, enemy, enemy.transform.position, true));
            Assert.True(mine.IsExecutingASkill());
            // One point of trap damage is enough of a hit to cut the skill short.
            mine.ApplyTrapDamage(1f, null);
            Assert.Same(mine.selectingTarget, mine.Fsm.GetCurrentState());

            // The tapped walk is not taken back by the skill's wait for its animation.
            HexCoord cell = mine.GetPoint() + new HexCoord(-2, 0);
            ArenaTests.Tap(cell.Position3D());
            Assert.True(StepUntil(() => mine.Fsm.GetCurrentState() == mine.endStepState, 600));
            Assert.Equal(cell, mine.GetPoint());
            // Sixty more frames check that the end of the skill's animation does not pull the
            // fighter back out of its ended step.
            EngineLoop.Step(60);
            Assert.Same(mine.endStepState, mine.Fsm.GetCurrentState());
        }

        [Fact]
        public void HudSkill_CastByThePlayer_RunsItsAction_AndCostsSkillPoints()
        {
            CombatManager cm = BootToFirstCombat(this.dataFolder);
            PlaceFighter(cm, FighterTypes.SWORD_SHIELD, new Vector3(-3f, 0f, 0f));
            cm.StartCombat();
            AbstractFighter mine = cm.GetFighters(true).Single();
            AbstractFighter enemy = cm.GetFighters(false).First();
            ActiveSkillSO skill = mine.activeSkills.First();
            cm.skillPointsManagerPlayer.AddSkillPoints(100, true);
            int points = cm.skillPointsManagerPlayer.SkillPoints;
            ActionController created = null;
            // The handler stores the action the skills manager creates, so the test can check who
            // runs it and wait for its end.
            cm.SkillsManager.OnActiveSkillActionCreated += _a => created = _a;

            // What the HUD's drag end does once the skill may be applied.
            Assert.True(cm.SkillsManager.ApplyActiveSkill(skill, mine, enemy, enemy.transform.position, false));
            Assert.NotNull(created);
            Assert.Same(mine, created.Executer);
            // The pool was filled with 100 points first, so the skill is affordable and its cost
            // shows as a drop.
            Assert.True(cm.skillPointsManagerPlayer.SkillPoints < points);
            // A null action also ends the wait; 1200 frames bound the skill's run.
            Assert.True(StepUntil(() => created == null || created.HasFinished(), 1200));
        }

        [Fact]
        public void PassiveSkill_OfCombatStart_IsAppliedWhenTheFighterJoins()
        {
            CombatManager cm = BootToFirstCombat(this.dataFolder);
            System.Collections.Generic.List<PassiveSkillSO> applied = new System.Collections.Generic.List<PassiveSkillSO>();
            // The listener is attached before the fighter is placed, because the skills are
            // applied as it joins.
            cm.SkillsManager.OnPassiveSkillApplied += (_skill, _action, _executer, _target, _positive, _text) => applied.Add(_skill);
            PlaceFighter(cm, FighterTypes.SWORD_SHIELD, new Vector3(-3f, 0f, 0f));
            AbstractFighter mine = cm.GetFighters(true).Single();
            Assert.NotEmpty(mine.passiveSkills);
            // The applied list must equal the OnCombatStart skills in the same order, so a
            // missing, extra or repeated skill fails.
            Assert.Equal(mine.passiveSkills.Where(p => p.applyEvent == PassiveSkillSO.APPLY_EVENT.OnCombatStart), applied);
        }

        [Fact]
        public void SpeedButton_SwitchesTheCombatToDoubleSpeedAndBack()
        {
            CombatManager cm = BootToFirstCombat(this.dataFolder);
            PlaceFighter(cm, FighterTypes.SWORD_SHIELD, new Vector3(-3f, 0f, 0f));
            cm.StartCombat();
            NewCombatHud hud = Object.FindObjectOfType<NewCombatHud>();
            // Invoking the button's click handler takes the same path as a tap on it.
            hud.speedButton.Button.onClick.Invoke();
            Assert.Equal(CombatTimeController.CombatTimeControllerStates.X2, cm.CombatTimeController.GetCurrentState());
            // Double speed is carried by the global time scale, and the combat's stats record that
            // speed mode was used.
            Assert.Equal(2f, Time.timeScale);
            Assert.True(cm.Stats.speedModeUsed);
            // The second click brings the scale back to 1.
            hud.speedButton.Button.onClick.Invoke();
            Assert.Equal(1f, Time.timeScale);
        }
    }
}
