using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>MAP-10: the events calendar tool signs in, downloads the single-player events, the season events and the
    /// event offers of every tier, then draws the month with each event on the days it runs; a tapped day lists its offers; the
    /// picked date draws its month. Its buttons are pressed by the host's typed commands.</summary>
    public class EventsCalendarTests : MapTestBase
    {
        private static string Date(int _days)
        {
            return DateTime.UtcNow.AddDays(_days).ToString("yyyy-MM-ddTHH:mm:ssZ");
        }

        /// <summary>The server: one event from yesterday to in two days; the low and medium tiers share one offer running
        /// today only, the high tier has none.</summary>
        private void ServeCalendar()
        {
            this.ServeOnline();
            this.answers["GET_COLLECTION"] = _r => Json("{'scriptData': {'result': " + (_r.GetString("collectionName") != "singleplayerEvents" ? "[]"
                : "[{'_id': {'$oid': 'spe1'}, 'body': {'titleKey': 'SPE_TITLE', 'previewDateString': '" + Date(-2) + "', 'startDateString': '" + Date(-1)
                + "', 'endDateString': '" + Date(2) + "', 'chainedMatches': {'chainedType': 'CHAINED', 'stages': [{'matchMode': 'DEFAULT', 'difficulty': 'NORMAL', "
                + "'scene': 'Battle_Arena_1', 'combats': [{'combatPreset': 'Matches/CampaignMatches/FirstCombatMission/FirstCombatEnemies', 'stageFighters': []}]}]}}}]") + "}}");
            this.answers["GET_EVENT_OFFER"] = _r => Json("{'scriptData': " + (_r.GetLong("tier") == (long)OnlineOfferDefinition.TierCategory.HIGH ? "{}"
                : "{'result': {'_id': {'$oid': 'offer1'}, 'body': {'titleKey': 'OFFER_TITLE', 'startDate': '" + Date(0) + "', 'endDate': '" + Date(0) + "'}}}") + "}");
        }

        private static EventCalendarEventComponent[] Cells(GameObject _content)
        {
            return _content.GetComponentsInChildren<EventCalendarEventComponent>().Where(c => c.label.text != string.Empty).ToArray();
        }

        [Fact]
        public void LoginLive_DrawsTheEventsAndOffersOnTheirDays_AndATappedDayListsItsOffers_AndTheDateChangesTheMonth()
        {
            this.ServeCalendar();
            this.BootToPlay();
            SceneManager.LoadScene("EventsCalendar");
            EngineLoop.Step(2);
            EventsCalendar calendar = UnityEngine.Object.FindObjectOfType<EventsCalendar>();
            Assert.False(calendar.ChangeDateButton.gameObject.activeSelf);

            Assert.Empty(Commands("click LoginLiveButton"));
            Assert.True(this.StepUntil(() => calendar.ChangeDateButton.gameObject.activeSelf), "the calendar was not drawn");

            EventCalendarEventComponent[] eventDays = Cells(calendar.EventContent);
            Assert.Equal(4, eventDays.Length);
            Assert.All(eventDays, c => Assert.Equal("1: " + RebornLocalization.Get("SPE_TITLE"), c.label.text));
            EventCalendarEventComponent offerDay = Assert.Single(Cells(calendar.OfferContent));
            Assert.Equal("1: " + RebornLocalization.Get("OFFER_TITLE"), offerDay.label.text);

            Tap(offerDay.button);
            EventCalendarEventInfoComponent info = Assert.Single(calendar.EventInfoContent.GetComponentsInChildren<EventCalendarEventInfoComponent>());
            Assert.Contains("offer1", info.titleLabel.text);

            // A year on, the month has its own days and no event.
            Assert.Empty(Commands("pick YearDropDown " + (DateTime.UtcNow.Year + 1), "click ChangeDateButton"));
            Assert.Empty(Cells(calendar.EventContent));
            Assert.Equal(11 + DateTime.DaysInMonth(DateTime.UtcNow.Year + 1, DateTime.UtcNow.Month), calendar.MonthContent.transform.childCount);
        }
    }
}
