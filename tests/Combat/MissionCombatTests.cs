/*
 * Checks one campaign mission that the PlayedMission fixture plays once in auto mode and shares
 * with every test here. The tests only read the fixture's flags and its CombatCourse. In that
 * record, fighters carry a "Player:" or "Enemy:" prefix, and the step log holds the names without
 * the prefix.
 */
using System.Linq;
using Xunit;

namespace Game.Tests.Combat
{
    /// <summary>COMBAT jobs read from one campaign mission played in auto mode.</summary>
    public class MissionCombatTests : CombatTestBase, IClassFixture<PlayedMission>
    {
        private readonly PlayedMission mission;
        private readonly CombatCourse course;

        public MissionCombatTests(PlayedMission _mission)
        {
            this.mission = _mission;
            this.course = _mission.played;
        }

        [Fact]
        public void Mission_LoadsBothSidesOfTheSnapshot_AndPlaysToTheResult()
        {
            Assert.True(this.mission.reachedResult);
            // The mission's snapshot brings exactly two player fighters and at least one enemy.
            Assert.Equal(2, this.course.fighters.Count(f => f.StartsWith("Player:")));
            Assert.Contains(this.course.fighters, f => f.StartsWith("Enemy:"));
            Assert.Equal("ShowingResultsState", this.course.finalState);
        }

        [Fact]
        public void Mission_EveryFighterTakesTurns()
        {
            foreach (string fighter in this.course.fighters)
            {
                // The prefix up to and including the colon is cut off, so "Enemy:Name" is looked
                // up in the steps as "Name".
                Assert.Contains(fighter.Substring(fighter.IndexOf(':') + 1), this.course.steps);
            }
        }

        [Fact]
        public void Mission_AttacksAreResolved_AndTheLosingSideDies()
        {
            Assert.NotEmpty(this.course.attacks);
            MatchResult result = this.course.result;
            // The losing side is whichever side did not win, and every one of its fighters must
            // appear in the kills.
            string loserTag = this.mission.playerWon ? "Enemy:" : "Player:";
            Assert.Equal(this.course.fighters.Count(f => f.StartsWith(loserTag)), this.course.kills.Count(k => k.StartsWith(loserTag)));
        }

        [Fact]
        public void Mission_SkillsAreCastByTheAi_OnBothSidesInAutoMode()
        {
            Assert.Contains(this.course.skills, s => s.StartsWith("Enemy:"));
            Assert.Contains(this.course.skills, s => s.StartsWith("Player:"));
        }

        [Fact]
        public void Mission_Result_NamesWinnerAndLoser_AndGivesExperience()
        {
            MatchResult result = this.course.result;
            Assert.NotEqual(result.winner.id, result.loser.id);
            Assert.Equal(result.winner.id, result.rounds.Last().winnerId);
            foreach (string id in this.mission.playerFighterIds)
            {
                // Every player fighter of the mission has an experience entry in the result.
                Assert.True(result.experience.ContainsKey(id));
            }
        }

        [Fact]
        public void Mission_AfterTheResult_AWinWithRewardsShowsTheChest_ElseTheCombatIsLeft()
        {
            // The chest shows only for a won mission with at least one reward. In every other case
            // the combat is simply exited, and the two outcomes never happen together.
            bool chest = this.mission.playerWon && this.mission.rewardCount > 0;
            Assert.Equal(chest, this.mission.chestShown);
            Assert.Equal(!chest, this.mission.exited);
        }
    }
}
