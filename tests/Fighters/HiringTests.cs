/*
 * Tests of hiring through the city HUD with a wooden statue. They cover opening an owned statue to
 * reveal, pick a skill for, hire and name a gladiator, re-rolling the revealed gladiator for hard
 * coins, and buying a statue when none is owned. The presentation window runs its own state
 * machine, so after each click the tests step the engine until the expected state is current
 * before the next click. A hard-coin payment may pass through a confirmation window, which is
 * accepted only when it actually opened.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>FIGHTERS-8: hiring from a statue through its reveal, skill pick and name; buying or re-rolling a statue.</summary>
    public class HiringTests : FighterTestBase
    {
        private static StatueSO Wood
        {
            // Loaded from Resources on every access; the tests read its cost and its rarity range
            // from it.
            get { return Resources.Load<StatueSO>("Statues/Fighter_Statue_Wood"); }
        }

        private static GladiatorsHiringWindow OpenHiring()
        {
            // The residence is found in the scene, and one step lets the window open before it is
            // returned.
            CityHud.Instance.OpenHireGladiator(Object.FindObjectOfType<GladiatorResidence>());
            EngineLoop.Step();
            return CityHud.Instance.gladiatorHiringWindow;
        }

        /// <summary>Steps until the presentation window reaches the state (the reveal and its tweens run on their own).</summary>
        private static void StepUntil(GladiatorPresentationWindow _window, FSM.FSMState _state)
        {
            // At most 60 rounds of 10 steps, 600 steps in all; if the state is still not reached,
            // the assertion reports the state that was.
            for (int i = 0; i < 60 && _window.Fsm.GetCurrentState() != _state; i++)
            {
                EngineLoop.Step(10);
            }
            Assert.Same(_state, _window.Fsm.GetCurrentState());
        }

        [Fact]
        public void OpeningAnOwnedStatueRevealsAGladiatorWhoIsHiredAndNamed()
        {
            this.BootCity();
            GameFSM.gameData.AddStatue(Wood, 1u);
            GladiatorsHiringWindow hiring = OpenHiring();
            Assert.True(hiring.openButton.interactable);

            Click(hiring.openButton);
            GladiatorPresentationWindow presentation = CityHud.Instance.gladiatorPresentationWindow;
            // The statue is spent the moment the open button is clicked, before the reveal has
            // finished.
            Assert.Equal(0u, GameFSM.gameData.GetOwnedStatues(Wood));
            StepUntil(presentation, presentation.selectSkillState);
            SkillInfo card = CityHud.Instance.skillSelectionWindow.GetComponentsInChildren<SkillInfo>().First();
            Click(card.selectButton);
            StepUntil(presentation, presentation.addOrRetireState);
            Click(presentation.addOrRetireState.hireFighterButton);
            StepUntil(presentation, presentation.selectNameState);
            // The name is typed into the field directly and confirmed, and 30 further steps let
            // the hire complete before the save is inspected.
            CityHud.Instance.writeNameWindow.inputText.text = "Spartacus";
            Click(CityHud.Instance.writeNameWindow.okButton);
            EngineLoop.Step(30);

            FighterData hired = GameFSM.gameData.fighters.Single();
            Assert.Equal("Spartacus", hired.name);
            // The active skills must be exactly the picked card's skill, with nothing left pending
            // for the new gladiator.
            Assert.Equal(new[] { card.Skill.ID() }, hired.activeSkills.Keys);
            Assert.False(GameFSM.gameData.FighterHasPendingSkills(hired.id));
            Assert.InRange(hired.rarity, Wood.minRarity, Wood.maxRarity);
            Assert.Contains(CityManager.Instance.GetAllFighters(), f => f.Data == hired);
        }

        [Fact]
        public void ReRollingPaysTheStatueLessTheGladiatorAndRevealsAnotherWithoutUsingAStatue()
        {
            this.BootCity();
            GameFSM.gameData.AddStatue(Wood, 1u);
            Click(OpenHiring().openButton);
            GladiatorPresentationWindow presentation = CityHud.Instance.gladiatorPresentationWindow;
            FighterData first = GameFSM.gameData.GetPendingFighterToHire();
            StepUntil(presentation, presentation.selectSkillState);
            Click(CityHud.Instance.skillSelectionWindow.GetComponentsInChildren<SkillInfo>().First().selectButton);
            StepUntil(presentation, presentation.addOrRetireState);
            int coins = HardCoins();
            // The re-roll price is the statue's cost less the first entry of the revealed
            // gladiator's price: a statue of 100 with a gladiator priced 30 would charge 70.
            int cost = Wood.cost.quantity - FighterManager.Instance.GetFighterPrice(first, true)[0].quantity;

            Click(presentation.addOrRetireState.reopenButton.buyHardButton);
            // The confirmation does not open in every flow; accepting it only when open lets the
            // test pass either way.
            if (FENLAREXBuySellWindow.Instance.IsOpened)
            {
                Click(FENLAREXBuySellWindow.Instance.acceptButton);
            }

            Assert.Equal(coins - cost, HardCoins());
            // The count stays at 0 because a re-roll uses no statue, and the fighters list stays
            // empty because no one was hired.
            Assert.Equal(0u, GameFSM.gameData.GetOwnedStatues(Wood));
            Assert.NotSame(first, GameFSM.gameData.GetPendingFighterToHire());
            Assert.True(presentation.IsOpened);
            Assert.Empty(GameFSM.gameData.fighters);
        }

        [Fact]
        public void WithoutAStatueTheOpenButtonIsOffAndBuyingOneCostsItsPrice()
        {
            this.BootCity();
            GladiatorsHiringWindow hiring = OpenHiring();
            Assert.False(hiring.openButton.interactable);
            int coins = HardCoins();

            Click(hiring.hardButton.buyHardButton);
            // Here the window instance itself may not exist yet, so it is null-checked before
            // IsOpened is read.
            if (FENLAREXBuySellWindow.Instance != null && FENLAREXBuySellWindow.Instance.IsOpened)
            {
                Click(FENLAREXBuySellWindow.Instance.acceptButton);
            }

            Assert.Equal(1u, GameFSM.gameData.GetOwnedStatues(Wood));
            Assert.Equal(coins - Wood.cost.quantity, HardCoins());
            // Once a statue is owned, the open button becomes interactable without reopening the
            // window.
            Assert.True(hiring.openButton.interactable);
        }
    }
}
