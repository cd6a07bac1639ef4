using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>FIGHTERS-1 (detail, evolution path), FIGHTERS-5 (naming), FIGHTERS-6 (selling).</summary>
    public class FighterDetailTests : FighterTestBase
    {
        private FighterDetailView OpenDetail(CityFighter _fighter)
        {
            CityHud.Instance.FighterWindow.OpenWithOwnedFighter(_fighter);
            EngineLoop.Step(30);
            return CityHud.Instance.FighterWindow.fighterView.fighterView;
        }

        [Fact]
        public void DetailShowsTheGladiatorsDataAndStats()
        {
            this.BootCity();
            CityFighter fighter = this.Hire();
            FighterDetailView view = this.OpenDetail(fighter);

            Assert.Equal(fighter.Data.name, view.nameTxt.text);
            Assert.Equal(fighter.GladiatorStats.GetStat(StatType.ATTACK).GetTotalIntValue().ToString(), view.attackTxt.text);
            Assert.Equal(fighter.GladiatorStats.GetStat(StatType.HEALTH).GetTotalIntValue().ToString(), view.healthTxt.text);
            Assert.Equal(Mathf.RoundToInt(fighter.GladiatorStats.GetPowerFloat()).ToString(), view.powerTxt.text);
            Assert.NotNull(CityHud.Instance.FighterWindow.FighterGO);
        }

        [Fact]
        public void EvolutionPathListsEveryUnlockAndRankUp()
        {
            this.BootCity();
            CityFighter fighter = this.Hire();
            FighterDetailView view = this.OpenDetail(fighter);

            Click(view.evolutionBtn);

            FighterWindow window = CityHud.Instance.FighterWindow;
            Assert.Same(window.evolutionState, window.Fsm.GetCurrentState());
            UIFighterUnlockItemComponent[] rows = window.evolutionState.evolutionView.GetComponentsInChildren<UIFighterUnlockItemComponent>()
                .Where(r => r.name.EndsWith("(Clone)")).ToArray();
            // Four common unlocks, two of the rank's table and a rank-up every ten levels (10, 20, 30, 40).
            Assert.Equal(10, rows.Length);
        }

        [Fact]
        public void RenameSetsTheNameCutToTheLimit()
        {
            this.BootCity();
            CityFighter fighter = this.Hire();
            FighterDetailView view = this.OpenDetail(fighter);

            Click(view.inputName);
            WriteTextWindow window = CityHud.Instance.writeNameWindow;
            window.inputText.text = new string('x', 40);
            Click(window.okButton);

            Assert.Equal(new string('x', FighterManager.FIGHTER_NAME_MAX_LENGH), fighter.Data.name);
        }

        [Fact]
        public void SellingAfterConfirmationRemovesTheGladiator()
        {
            this.BootCity();
            this.Hire();
            CityFighter fighter = this.Hire();
            FighterDetailView view = this.OpenDetail(fighter);

            Click(view.sellBtn);
            Click(FENLAREXBuySellWindow.Instance.acceptButton);

            Assert.DoesNotContain(fighter.Data, GameFSM.gameData.fighters);
            Assert.DoesNotContain(fighter, CityManager.Instance.GetAllFighters());
        }
    }
}
