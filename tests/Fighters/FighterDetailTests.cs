/*
 * Checks the owned-gladiator detail view. It tests its texts against the data and computed stats,
 * browsing between the city's gladiators, and the more-info and evolution states of the window's
 * state machine. It also covers renaming through the write-name window and selling. Selling is
 * refused for the only gladiator and for one in a playable event's lineup. Otherwise it pays the
 * price after the buy-sell window is confirmed.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>FIGHTERS-1 (detail, browsing, evolution path, more info), FIGHTERS-5 (naming), FIGHTERS-6 (selling for
    /// its price and its refusals: the last gladiator, one in a playable event's lineup).</summary>
    public class FighterDetailTests : FighterTestBase
    {
        /// <summary>
        /// Opens the detail for a gladiator and steps frames so the view is filled in before it is
        /// returned.
        /// </summary>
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
            // Metalevel 1, as the list reads it: Rk.1 Lv.2.
            Assert.Equal("1", view.rankTxt.text);
            Assert.Equal("LVL 2", view.levelTxt.text);
            // The texts must match the rounded totals of the computed stats, not the base stats.
            Assert.Equal(fighter.GladiatorStats.GetStat(StatType.ATTACK).GetTotalIntValue().ToString(), view.attackTxt.text);
            Assert.Equal(fighter.GladiatorStats.GetStat(StatType.HEALTH).GetTotalIntValue().ToString(), view.healthTxt.text);
            Assert.Equal(Mathf.RoundToInt(fighter.GladiatorStats.GetPowerFloat()).ToString(), view.powerTxt.text);
            Assert.NotNull(CityHud.Instance.FighterWindow.FighterGO);
        }

        [Fact]
        public void BrowsingWrapsAroundTheCitysGladiators()
        {
            this.BootCity();
            CityFighter first = this.Hire();
            CityFighter last = this.Hire();
            FighterDetailView view = this.OpenDetail(first);

            // Going left from the first gladiator wraps around to the last one, and going right
            // from there comes back to the first.
            Click(view.leftBtn);
            Assert.Same(last, view.CurrentFighter);
            Assert.Equal(last.Data.name, view.nameTxt.text);
            Click(view.rightBtn);
            Assert.Same(first, view.CurrentFighter);
        }

        [Fact]
        public void MoreInfoListsTheStatsWithoutHiringCostsForAnOwnedGladiator()
        {
            this.BootCity();
            CityFighter fighter = this.Hire();
            FighterDetailView view = this.OpenDetail(fighter);

            Click(view.moreStatsBtn);

            FighterWindow window = CityHud.Instance.FighterWindow;
            Assert.Same(window.moreInfoView, window.Fsm.GetCurrentState());
            MoreInfoView info = window.moreInfoView.moreInfoView;
            // Only instantiated rows, named with the "(Clone)" suffix, are counted. This leaves
            // out any template row already in the view.
            StatDetail[] rows = info.GetComponentsInChildren<StatDetail>().Where(r => r.name.EndsWith("(Clone)")).ToArray();
            Assert.Equal(fighter.GladiatorStats.baseStats.Length, rows.Length);
            // For an owned gladiator the hiring costs group is hidden.
            Assert.False(info.hiringCostsGroup.activeSelf);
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
            // The "(Clone)" filter counts only the generated rows.
            UIFighterUnlockItemComponent[] rows = window.evolutionState.evolutionView.GetComponentsInChildren<UIFighterUnlockItemComponent>()
                .Where(r => r.name.EndsWith("(Clone)")).ToArray();
            // Seven common unlocks, two of the rank's table and a rank-up every ten levels (10, 20, 30, 40).
            Assert.Equal(13, rows.Length);
        }

        [Fact]
        public void RenameSetsTheNameCutToTheLimit()
        {
            this.BootCity();
            CityFighter fighter = this.Hire();
            FighterDetailView view = this.OpenDetail(fighter);

            Click(view.inputName);
            WriteTextWindow window = CityHud.Instance.writeNameWindow;
            // Forty characters, longer than the name limit, so the name must be cut.
            window.inputText.text = new string('x', 40);
            Click(window.okButton);

            Assert.Equal(new string('x', FighterManager.FIGHTER_NAME_MAX_LENGH), fighter.Data.name);
        }

        [Fact]
        public void TheOnlyGladiatorCannotBeSold()
        {
            this.BootCity();
            FighterDetailView view = this.OpenDetail(this.Hire());

            // With a single gladiator the sell button is disabled, not merely refused on click.
            Assert.False(view.sellBtn.interactable);
        }

        [Fact]
        public void AGladiatorInAPlayableEventsLineupCannotBeSold()
        {
            this.BootCity();
            this.Hire();
            CityFighter fighter = this.Hire();
            // The event's lineup holds the gladiator's id. It is stored in game data so the sell
            // check finds it.
            MultiplayerEventData lineup = MultiplayerEventData.NewFromMultiplayerEvent(Resources.Load<MultiplayerEvent>("Matches/MultiplayerEvents/ArenaCup"));
            lineup.fightersConfig.Add(new MultiplayerEventData.FighterEventConfig { fighterId = fighter.Data.id });
            GameFSM.gameData.UpdateOrCreateMultiplayerEvent(lineup);
            FighterDetailView view = this.OpenDetail(fighter);

            Click(view.sellBtn);

            // The refusal happens before the buy-sell window opens, and the gladiator stays in the
            // data.
            Assert.False(FENLAREXBuySellWindow.Instance.IsOpened);
            Assert.Contains(fighter.Data, GameFSM.gameData.fighters);
        }

        [Fact]
        public void SellingAfterConfirmationRemovesTheGladiatorAndPaysItsPrice()
        {
            this.BootCity();
            this.Hire();
            CityFighter fighter = this.Hire();
            FighterDetailView view = this.OpenDetail(fighter);
            int coins = HardCoins();
            // The first entry of the price list is taken as the amount the sale pays in hard
            // coins.
            int price = FighterManager.Instance.GetFighterPrice(fighter.Data)[0].quantity;

            Click(view.sellBtn);
            // Selling takes effect only after the buy-sell window is accepted.
            Click(FENLAREXBuySellWindow.Instance.acceptButton);

            Assert.DoesNotContain(fighter.Data, GameFSM.gameData.fighters);
            // The sale removes the gladiator from both the save data and the city's live fighters.
            Assert.DoesNotContain(fighter, CityManager.Instance.GetAllFighters());
            Assert.Equal(coins + price, HardCoins());
        }
    }
}
