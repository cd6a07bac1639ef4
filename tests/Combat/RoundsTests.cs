using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.Combat
{
    /// <summary>COMBAT-10/12: a match of two rounds, with the power-up selection between them, and its result.</summary>
    public class RoundsTests : CombatTestBase
    {
        [Fact]
        public void TwoRounds_Round1Ends_APowerUpIsPicked_Round2IsPlayedToTheMatchResult()
        {
            // The lineups and the match's seed are drawn from the engine's random stream.
            Random.InitState(11);
            CombatManager first = BootToFirstCombat(this.dataFolder);
            CampaignMatch match = Resources.Load<CampaignMatch>("Matches/CampaignMatches/Rounds/TwoRoundsMission");
            MatchSnapshot snapshot = MatchsFactory.Instance.GenerateMatchSnapshot(match, MatchDifficulties.NORMAL, true);
            Assert.Equal(2, snapshot.maxRounds);
            FighterTypes[] types = { FighterTypes.SWORD_SHIELD, FighterTypes.SPEAR, FighterTypes.SWORD_SHIELD };
            FighterData[] lineup = new FighterData[types.Length];
            for (int k = 0; k < types.Length; k++)
            {
                FighterData d = lineup[k] = FighterManager.Instance.GenerateAIFighterData(types[k], 0, 5, false, 1f, null, false);
                GameFSM.gameData.AddFighter(d);
                snapshot.AddFighter(d, new Vector3(-3f, 0f, k * 2f - 2f), Quaternion.LookRotation(Vector3.right), 1f, 0, true);
            }
            GameFSM.Instance.GoToCombatScene(snapshot);
            Assert.True(StepUntil(() => CombatManager.Instance != first && IsIdle(CombatManager.Instance) && CombatManager.Instance.CanStartCombat(), 1500));
            CombatManager cm = CombatManager.Instance;

            cm.ToggleAutoMode(true);
            cm.StartCombat();
            // Round 1 won: the next round's lineup is set up and the combat waits in idle again.
            Assert.True(StepUntil(() => cm.MatchResults != null || (cm.RoundIndex == 1 && IsIdle(cm) && cm.CanStartCombat()), 8000));
            Assert.Null(cm.MatchResults);
            Assert.Single(cm.RoundResults);

            // The HUD's to-combat button of a later round opens the power-up selection.
            cm.GoToSelectPowerUpState();
            EngineLoop.Step();
            SelectPowerUpWindow window = Object.FindObjectOfType<SelectPowerUpWindow>();
            Assert.True(window.gameObject.activeSelf);
            Assert.False(window.toCombatButton.gameObject.activeSelf);
            CombatPowerUpManager powerUps = cm.GetComponent<CombatPowerUpManager>();
            CombatPowerUpManager.PowerUpDefinition offered = powerUps.GetPowerUps()[0];
            string error;
            Assert.True(powerUps.CanApplyPowerUp(offered, out error));

            // The first power-up of the round is free: its entry's button buys it, then the window's to-combat button
            // closes it and starts round 2.
            PowerUpInfo entry = Object.FindObjectsOfType<PowerUpInfo>().Single();
            AbstractFighter boosted = cm.GetFighters(true).First();
            float health = boosted.MyStats.GetStat(StatType.HEALTH).GetTotalValue();
            float damage = boosted.MyStats.GetStat(StatType.DAMAGE).GetTotalValue();
            entry.freeButton.Button.onClick.Invoke();
            Assert.False(powerUps.CanApplyPowerUp(offered, out error));
            // The health power-up raises health by its share, and nothing else.
            Assert.Equal(health * 1.1f, boosted.MyStats.GetStat(StatType.HEALTH).GetTotalValue(), 3);
            Assert.Equal(damage, boosted.MyStats.GetStat(StatType.DAMAGE).GetTotalValue());
            Assert.True(window.toCombatButton.gameObject.activeSelf);
            cm.ToggleAutoMode(true);
            window.toCombatButton.Button.onClick.Invoke();
            Assert.False(window.gameObject.activeSelf);

            // Round 2 is played against its own enemies (round 1's survivors stand idle again after their celebration)
            // to the one result of the match, won by the winner of its last round.
            EngineLoop.Step();
            Assert.Same(cm.combatState, cm.Fsm.GetCurrentState());
            Assert.Equal(1, cm.RoundIndex);
            Assert.NotEmpty(cm.MatchSnapshot.enemyInfo.rounds[1].fightersIds);
            Assert.True(PlayToResult(cm, 12000));
            Assert.Equal(new[] { 0, 1 }, cm.MatchResults.rounds.Select(_r => _r.roundIndex));
            Assert.Equal(cm.MatchResults.rounds[1].winnerId, cm.MatchResults.winner.id);
            // Every fighter of the lineup wins experience, also the one who fell in round 1, who keeps his health of 0.
            Assert.All(lineup, _d => Assert.True(cm.MatchResults.experience.ContainsKey(_d.id)));
            FighterData fallen = lineup.Single(_d => cm.MatchResults.rounds[0].winnerFightersResults[_d.id].normalizedHealth == 0f);
            Assert.Equal(0f, fallen.normalizedHealth);
        }
    }
}
