using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;

namespace Game.Tests
{
    /// <summary>
    /// Shared start of the online tests: a game-server handler that records every request and answers it as the server
    /// would, from the request's own data (sign-ins get an id made from the user name; events a test does not answer get
    /// an empty result list; properties are unknown; GET_USER_BAN finds no ban record). Tests add their answers by event key or request class.
    /// </summary>
    public abstract class OnlineTestBase : GameTest
    {
        protected readonly List<GSRequestData> sent = new List<GSRequestData>();

        /// <summary>The player the server signed in last.</summary>
        protected string signedInId;

        protected OnlineTestBase()
        {
            ClearSessionState();
            this.answers[".AuthenticationRequest"] = _r =>
            {
                this.signedInId = "ID-" + _r.GetString("userName");
                return Json("{'userId': '" + this.signedInId + "'}");
            };
            this.answers["GET_USER_BAN"] = _r => Json("{}");
            this.answers[".GetPropertyRequest"] = _r => Error("UNKNOWN_PROPERTY");
        }

        /// <summary>The game's state that outlives the engine (loaded saves, the clan, support sessions): cleared before and
        /// after each test, so no signed-in state reaches another test.</summary>
        private static void ClearSessionState()
        {
            GameFSM.gameData = null;
            GameFSM.userSaveGame = null;
            LocalSaveGame<GameData>.OverwriteData(null);
            LocalSaveGame<UserLocalData>.OverwriteData(null);
            Clan.Current = null;
            Clan.RequestRunning = false;
            FENLAREXOnlineManager.PerformingMaintenance = false;
            GameSparksSettings.PreviewBuild = false;
            GameFSM.adminId = null;
        }

        public override void Dispose()
        {
            base.Dispose();
            ClearSessionState();
        }

        /// <summary>Boots with the server answering.</summary>
        protected void BootOnline()
        {
            GS.RequestHandler = this.Answer;
            this.Boot();
        }

        private GSData Answer(GSRequestData _request)
        {
            this.sent.Add(_request);
            string key = _request.GetString("eventKey") ?? _request.GetString("@class");
            Func<GSRequestData, GSData> answer;
            return this.answers.TryGetValue(key, out answer) ? answer(_request) : Json("{'scriptData': {'result': []}}");
        }

        /// <summary>The requests sent with the given event key or request class.</summary>
        protected List<GSRequestData> Sent(string _key)
        {
            return this.sent.Where(r => (r.GetString("eventKey") ?? r.GetString("@class")) == _key).ToList();
        }

        protected static GSData Error(string _details)
        {
            return Json("{'error': {'DETAILS': '" + _details + "'}}");
        }

        /// <summary>The signed-in player's clan "T1" (GET_MY_TEAM) in the given war state: the player owns it, "P2" is a
        /// General; the server clock is 10 days after the epoch, the player was active 1 day before, P2 4 days before.</summary>
        protected GSData MyClan(ClanWarState _warState)
        {
            return Json("{'scriptData': {'teams': [{'teamType': 'CLAN', 'teamId': 'T1', 'teamName': 'Wolves', "
                + "'owner': {'id': '" + this.signedInId + "', 'displayName': 'Me'}, "
                + "'members': [{'id': '" + this.signedInId + "', 'displayName': 'Me', 'online': true}, {'id': 'P2', 'displayName': 'Two', 'online': false}]}], "
                + "'extra': {'minRank': 5, 'isOpen': true, 'totalRank': 300, 'totalPower': 900, 'time': 864000000, 'lastEvent': 42, "
                + "'clanWarState': " + (int)_warState + ", 'roles': [{'playerID': 'P2', 'role': 'General'}], "
                + "'playerLevel': [7, 3], 'playerFame': [200, 100], 'playerPower': [600, 300], 'playerIcon': [1, 2], "
                + "'playerActivity': [777600000, 518400000]}}}");
        }
    }
}
