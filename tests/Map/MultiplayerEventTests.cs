using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>MAP-8: the multiplayer events window lists the events (Resources/Matches/MultiplayerEvents and the
    /// server's board), an event without a defence goes to its defence setup, and the City HUD badge counts such events.</summary>
    public class MultiplayerEventTests : MapTestBase
    {
        private void BootToCity()
        {
            this.ServeOnline();
            this.BootToPlay();
            if (GameFSM.Instance.fsm.GetCurrentState() != GameFSM.Instance.cityState)
            {
                GameFSM.Instance.GoToCityScene();
                Assert.True(this.StepUntil(() => GameFSM.Instance.fsm.GetCurrentState() == GameFSM.Instance.cityState && CityHud.Instance != null));
            }
        }

        [Fact]
        public void EventsWindow_ListsTheEvent_AndEntersItsDefenceSetup()
        {
            this.BootToCity();
            MultiplayerEventsWindow window = CityHud.Instance.multiplayerEventsWindow;

            window.Open();

            Assert.True(window.IsOpened);
            MultiplayerEventInfo entry = window.GetFirstEventObjectforTutorial().GetComponent<MultiplayerEventInfo>();
            // The league comes first (the local events sorted by their order index).
            Assert.Equal(RebornLocalization.Get("LEAGUE_EVENT_NAME"), entry.eventNameLabel.text);
            // No defence is saved for the event yet: the entry offers its setup, not the fight.
            Assert.True(entry.configureButton.gameObject.activeSelf);
            Assert.False(entry.enterCombatButton.gameObject.activeSelf);

            Tap(entry.configureButton);

            MatchSnapshot config = SnapshotSentToCombat();
            Assert.Equal(MatchTypes.MULTIPLAYER_EVENT_CONFIG, config.type);
            Assert.False(window.IsOpened);
        }

        [Fact]
        public void Badge_CountsTheEventsWithoutADefence()
        {
            this.BootToCity();

            MultiplayerEventsNotificationBadge badge = CityHud.Instance.GetComponentInChildren<MultiplayerEventsNotificationBadge>(true);
            Assert.True(badge.badget.activeSelf);
            // The league and the arena cup.
            Assert.Equal("2", badge.quantityLabel.text);
        }
    }
}
