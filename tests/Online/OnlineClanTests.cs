/*
 * Checks how the player's clan is read at boot and on later requests. The constructor installs a
 * GET_MY_TEAM answer that returns a full clan, unless the request's lastEventSeen is 42, when it
 * returns only an upToDate flag. The tests compare the requests recorded by Sent with
 * Clan.Current, its members and the chat list. Each test boots online, then steps the engine loop
 * so queued requests and callbacks complete.
 */
using System.Collections.Generic;
using GameSparks.Core;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>ONLINE-3: the player's clan read at sign-in (and kept when up to date), its chat, and a refused read.</summary>
    public class OnlineClanTests : OnlineTestBase
    {
        public OnlineClanTests()
        {
            // 42 is the lastEvent of the full clan answer. A client that sends back the event it
            // last saw therefore gets the short upToDate answer on its second read.
            this.answers["GET_MY_TEAM"] = _r => _r.GetLong("lastEventSeen") == 42 ? Json("{'scriptData': {'upToDate': true}}") : this.MyClan(ClanWarState.None);
        }

        [Fact]
        public void SignIn_FillsMyClanWithMembersAndRoles_AndAnUpToDateAnswerKeepsIt()
        {
            this.BootOnline();

            // The sign-in read sends lastEventSeen 0 because no clan is known yet. Single also
            // proves that only one team read went out during boot.
            Assert.Equal(0L, Assert.Single(this.Sent("GET_MY_TEAM")).GetLong("lastEventSeen"));
            Clan clan = Clan.Current;
            Assert.Equal("T1", clan.teamId);
            Assert.Equal("Wolves", clan.teamName);
            Assert.Equal(42L, clan.lastEvent);
            Assert.Equal(2, clan.members.Count);
            ClanMember me = Clan.CurrentMember;
            Assert.Equal(ClanRole.ClanMaster, me.role);
            Assert.Equal(200, me.fame);
            Assert.Equal(7, me.level);
            // The third argument is decimal precision, so daysInactive must equal 1 to three
            // places.
            Assert.Equal(1f, me.daysInactive, 3);
            ClanMember two = clan.members.Find(m => m.id == "P2");
            Assert.Equal(ClanRole.General, two.role);
            Assert.Equal(300, two.power);
            Assert.Equal(4f, two.daysInactive, 3);

            bool? success = null;
            Clan.GetMyClan(_s => success = _s);
            EngineLoop.Step(2);
            Assert.True(success);
            // The second read carries the 42 kept from the first answer, so the answer is upToDate
            // and the same Clan object must stay current.
            Assert.Equal(42L, this.Sent("GET_MY_TEAM")[1].GetLong("lastEventSeen"));
            Assert.Same(clan, Clan.Current);
        }

        [Fact]
        public void ClanChat_ListsTheMessagesOldestFirst()
        {
            // The newer message comes first: 172800000 ms is two days after the epoch and 86400000
            // ms is one day. The client must put "first" at index 0.
            this.answers[".ListTeamChatRequest"] = _r => Json("{'messages': [{'id': 'm2', 'who': 'Two', 'fromId': 'P2', 'message': 'second', 'when': 172800000}, "
                + "{'id': 'm1', 'who': 'Me', 'fromId': '" + this.signedInId + "', 'message': 'first', 'when': 86400000}]}");
            this.BootOnline();

            List<ClanMessage> chat = null;
            FENLAREXOnlineManager.Instance.GetComponent<GameSparksManager>().GetClanChat(Clan.Current.teamId, 20, (_messages, _success) => chat = _messages);
            EngineLoop.Step(2);

            GSRequestData request = Assert.Single(this.Sent(".ListTeamChatRequest"));
            Assert.Equal("T1", request.GetString("teamId"));
            Assert.Equal("CLAN", request.GetString("teamType"));
            Assert.Equal(20L, request.GetLong("entryCount"));
            Assert.Equal(new[] { "first", "second" }, chat.ConvertAll(m => m.message));
            Assert.Equal("P2", chat[1].senderId);
            Assert.Equal(new System.DateTime(1970, 1, 2, 0, 0, 0, System.DateTimeKind.Utc), chat[0].sentOnDate);
        }

        [Fact]
        public void ClanAnswerWithErrors_LeavesTheClanAsItWas()
        {
            this.BootOnline();
            Clan before = Clan.Current;
            // The answer is replaced after boot, so only the later read fails. Clan.Current must
            // stay the very instance from sign-in.
            this.answers["GET_MY_TEAM"] = _r => Error("TIMEOUT");

            bool? success = null;
            Clan.GetMyClan(_s => success = _s);
            EngineLoop.Step(2);

            Assert.False(success);
            Assert.Same(before, Clan.Current);
        }
    }
}
