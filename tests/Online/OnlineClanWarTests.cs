/*
 * Checks that a clan at war gets its war details read after boot. The constructor makes
 * GET_MY_TEAM report a clan in war, and makes CLAN_WARS_GET_DETAILS echo the request's teamId as
 * owner and first team. The tests then read ClanWarsManager.Instance for the parsed details or
 * their absence.
 */
using GameSparks.Core;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>ONLINE-4: a clan at war has its war details read by the clan-wars manager; a refused read keeps none.</summary>
    public class OnlineClanWarTests : OnlineTestBase
    {
        public OnlineClanWarTests()
        {
            this.answers["GET_MY_TEAM"] = _r => this.MyClan(ClanWarState.InWar);
            // TimeLeft 60000 ms is one minute. The second arena has no clamp1 of its own, while
            // the details carry clamp 40.
            this.answers["CLAN_WARS_GET_DETAILS"] = _r => Json("{'scriptData': {'YourScore': 12, 'EnemyScore': 9, 'TimeLeft': 60000, 'IsDetailed': true, "
                + "'IsParticipant': true, 'Details': {'ownerTeamID': '" + _r.GetString("teamId") + "', 'lastEvent': 77, 'clamp': 40, "
                + "'teams': [{'id': '" + _r.GetString("teamId") + "', 'teamName': 'Wolves', 'warPoints': 12}, {'id': 'T9', 'teamName': 'Bears', 'warPoints': 9}], "
                + "'arenas': [{'score': 3, 'clamp1': 20}, {'score': -2}]}}}");
        }

        [Fact]
        public void ClanAtWar_GetsItsWarDetails()
        {
            this.BootOnline();
            // Extra frames give the details request, which follows the clan read, time to be sent
            // and answered.
            EngineLoop.Step(5);

            GSRequestData request = Assert.Single(this.Sent("CLAN_WARS_GET_DETAILS"));
            Assert.Equal("T1", request.GetString("teamId"));
            ClanWarDetails details = ClanWarsManager.Instance.Details;
            Assert.Equal(12, details.yourScore);
            Assert.Equal(9, details.enemyScore);
            Assert.Equal(System.TimeSpan.FromMinutes(1), details.timeLeft);
            Assert.True(details.isParticipant);
            Assert.Equal(77L, details.extraData.lastEventEpoch);
            Assert.Equal("Wolves", ClanWarsManager.Instance.MyTeam.teamName);
            Assert.Equal(2, details.extraData.teams.Count);
            Assert.Equal(new[] { 3, -2 }, details.extraData.arenas.ConvertAll(a => a.score));
            Assert.Equal(20, details.extraData.arenas[0].clamp1);
            // The arena without its own clamp1 is expected to take the details-level clamp of 40.
            Assert.Equal(40, details.extraData.arenas[1].clamp1);
        }

        [Fact]
        public void WarDetailsAnswerWithErrors_LeavesNoDetails()
        {
            this.answers["CLAN_WARS_GET_DETAILS"] = _r => Error("NO_WAR");
            this.BootOnline();
            EngineLoop.Step(5);

            Assert.NotEmpty(this.Sent("CLAN_WARS_GET_DETAILS"));
            Assert.Null(ClanWarsManager.Instance.Details);
            // Besides leaving no details, the failed answer must not leave the manager stuck in a
            // requesting state.
            Assert.False(ClanWarsManager.Instance.IsRequestingDetails());
        }
    }
}
