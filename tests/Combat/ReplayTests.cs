using System;
using Xunit;

namespace Game.Tests.Combat
{
    /// <summary>COMBAT-13: a combat recorded as the game records it, played again from its result.</summary>
    public class ReplayTests : CombatTestBase
    {
        [Fact]
        public void RecordedCombat_ReplayedWithTheSameSeeds_GivesTheSameResult()
        {
            BootToFirstCombat(this.dataFolder);
            CombatManager cm = GoToMission("Path0Mission0", FighterTypes.SWORD_SHIELD, FighterTypes.SPEAR);
            // The game's switch that records every combat (campaign matches record none by themselves).
            cm.ReplayManager.debugSaveReplay = true;
            CombatCourse played = new CombatCourse();
            cm.ToggleAutoMode(true);
            Action stop = played.Record(cm);
            Assert.True(PlayToResult(cm));
            stop();
            MatchResult result = played.result;
            Assert.NotNull(result.replayInfo);
            Assert.NotEmpty(played.kills);

            // What a replay entry does: the combat scene opens with the recorded result; its start button starts the replay.
            GameFSM.Instance.GoToCombatReplay(result);
            Assert.True(StepUntil(() => CombatManager.Instance != cm && IsIdle(CombatManager.Instance) && CombatManager.Instance.CanStartCombat(), 1500));
            CombatManager replay = CombatManager.Instance;
            bool verificationFailed = false;
            replay.ReplayManager.OnReplayVerificationFailed += () => verificationFailed = true;
            CombatCourse replayed = new CombatCourse();
            Action stopReplay = replayed.Record(replay, replay.StartReplay);
            Assert.True(PlayToResult(replay));
            stopReplay();

            Assert.False(verificationFailed);
            Assert.Equal(played.fighters, replayed.fighters);
            Assert.Equal(played.attacks, replayed.attacks);
            Assert.Equal(played.kills, replayed.kills);
            Assert.Same(result, replayed.result);
        }
    }
}
