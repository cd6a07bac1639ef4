/*
 * Sets up a defence lineup for a multiplayer event and saves it. The test boots the game online to
 * play, then opens the event's config in the combat scene. It waits for a new combat manager to
 * become idle, then places one generated fighter. Pressing the save button must store that
 * fighter's id and position in the save's event data and leave the combat state. Hard coins are
 * read before and after the save, so the test can check the reward for the defence.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>COMBAT-14: the defence lineup of a multiplayer event is set up in the combat scene (MULTIPLAYER_EVENT_CONFIG)
    /// and its save button stores the placed fighters in the save's multiplayer event data (a first defence earns hard coins).</summary>
    public class DefenceLineupTests : MapTestBase
    {
        [Fact]
        public void SaveButton_StoresThePlacedFightersInTheEventData_AndLeavesTheCombat()
        {
            Random.InitState(14);
            this.ServeOnline();
            this.BootToPlay();
            MultiplayerEvent cup = Resources.Load<MultiplayerEvent>("Matches/MultiplayerEvents/ArenaCup");
            CombatManager first = CombatManager.Instance;
            GameFSM.Instance.GoToMultiplayerEventConfig(cup);
            // The new combat scene is ready only when a combat manager other than the one from
            // before the transition exists and is idle.
            Assert.True(this.StepUntil(() => CombatManager.Instance != first && Combat.CombatTestBase.IsIdle(CombatManager.Instance)));
            CombatManager cm = CombatManager.Instance;
            NewCombatHud hud = Object.FindObjectOfType<NewCombatHud>();
            Assert.Same(hud.multiplayerEventConfigState, hud.Fsm.GetCurrentState());
            // The save button stays disabled while no fighter is placed.
            Assert.False(hud.multiplayerEventConfigState.saveConfigButton.interactable);

            FighterData gladiator = FighterManager.Instance.GenerateAIFighterData(FighterTypes.SWORD_SHIELD, 0, 1, false, 1f, null, false);
            // The fighter is added to the save's roster before it is placed, so the stored defence
            // points at a fighter the player owns.
            GameFSM.gameData.AddFighter(gladiator);
            cm.AddPlayerFighterManually(gladiator, new Vector3(-3f, 0f, 1f), Quaternion.LookRotation(Vector3.right), true, null, true);
            // Placement is not instant. The test steps frames until the combat can start and the
            // save button has become interactable.
            Assert.True(this.StepUntil(() => cm.CanStartCombat() && hud.multiplayerEventConfigState.saveConfigButton.interactable, 300));
            // The placed position is read from the scene, so it can be compared with the saved
            // position exactly.
            Vector3 position = cm.GetFighters(true).Single().transform.position;
            int coins = HardCoins();
            Tap(hud.multiplayerEventConfigState.saveConfigButton);
            Assert.True(this.StepUntil(() => GameFSM.Instance.fsm.GetCurrentState() != GameFSM.Instance.combatState, 600));

            MultiplayerEventData saved = GameFSM.gameData.SearchMultiplayerEvent(cup.GetName());
            // Assert.Single both requires exactly one saved fighter entry and returns it.
            MultiplayerEventData.FighterEventConfig placed = Assert.Single(saved.fightersConfig);
            Assert.Equal(gladiator.id, placed.fighterId);
            Assert.Equal(position, placed.position);
            // A first defence for the event is rewarded.
            Assert.Equal(coins + GameFSM.Instance.hardCoinRewardWhenChangeDefenseTeam, HardCoins());
        }
    }
}
