/*
 * Checks recovery snapshots and support maintenance against answers that keep what they are sent.
 * The constructor's SEND_RECOVERY_SNAPSHOT answer stores a copy of each request in snapshots.
 * GET_SNAPSHOTS_FOR_PLAYER returns the stored entries for the requested targetPlayerId, at most
 * entryCount of them, so a read sees exactly what earlier sends stored. The maintenance test
 * instead serves an uploaded save from dataFolder and follows the client through an admin sign-in
 * into playing as another player.
 */
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>ONLINE-7: support maintains a player's account; recovery snapshots sent for a player and read back (the server
    /// keeps what it is sent).</summary>
    public class OnlineRecoveryTests : OnlineTestBase
    {
        /// <summary>
        /// Shared by the two answers. xUnit creates a new instance for each test, so every test
        /// starts with none.
        /// </summary>
        private readonly List<Dictionary<string, object>> snapshots = new List<Dictionary<string, object>>();

        public OnlineRecoveryTests()
        {
            this.answers["SEND_RECOVERY_SNAPSHOT"] = _r =>
            {
                // Copies the request's data, so the stored snapshot is a dictionary of its own.
                Dictionary<string, object> kept = new Dictionary<string, object>(_r.BaseData);
                // The send's timestamp is also kept under the key time for the read side.
                kept["time"] = kept["timestamp"];
                this.snapshots.Add(kept);
                return Json("{'scriptData': {}}");
            };
            this.answers["GET_SNAPSHOTS_FOR_PLAYER"] = _r =>
            {
                // Entries keep the order they were sent in; Take caps them at the requested
                // entryCount.
                List<object> result = this.snapshots.Where(s => (string)s["targetPlayerId"] == _r.GetString("targetPlayerId"))
                    .Take((int)_r.GetLong("entryCount")).Cast<object>().ToList();
                return new GSData(new Dictionary<string, object> { { "scriptData", new Dictionary<string, object> { { "result", result } } } });
            };
        }

        [Fact]
        public void SentSnapshots_AreReadBackForThatPlayer_WithoutTheEmptyOnes()
        {
            this.BootOnline();
            List<bool> sentOk = new List<bool>();
            FENLAREXOnlineManager.Instance.SendRecoverySnapshot("P7", "QUJD", 4, 150, 2, 800, 33, 6, 1234567L, sentOk.Add);
            // An empty base64 snapshot for the same player is stored too, yet only the non-empty
            // one is expected back.
            FENLAREXOnlineManager.Instance.SendRecoverySnapshot("P7", "", 1, 1, 1, 1, 1, 1, 1L, sentOk.Add);
            // A snapshot for P8 must not appear in the read for P7.
            FENLAREXOnlineManager.Instance.SendRecoverySnapshot("P8", "WFla", 9, 9, 9, 9, 9, 9, 9L, sentOk.Add);
            EngineLoop.Step(2);

            List<OnlineMessageRecoveryData> read = null;
            bool readOk = false;
            FENLAREXOnlineManager.Instance.GetRecoveryData("P7", (_data, _success) => { read = _data; readOk = _success; });
            EngineLoop.Step(2);

            // Every send, the empty one included, reports success.
            Assert.Equal(new[] { true, true, true }, sentOk);
            Assert.True(readOk);
            OnlineMessageRecoveryData snapshot = Assert.Single(read);
            Assert.Equal("P7", snapshot.PlayerID);
            Assert.Equal("QUJD", snapshot.Base64);
            Assert.Equal(new[] { 4, 150, 2, 800, 33, 6 }, new[] { snapshot.HqLevel, snapshot.Fame, snapshot.Prestige, snapshot.Power, snapshot.Progress, snapshot.CityLevel });
            Assert.Equal(1234567L, snapshot.Timestamp);
        }

        [Fact]
        public void Maintenance_SignsInAsAdminAndPlaysAsTheMaintainedPlayer()
        {
            GameData maintained = new GameData();
            maintained.clanName = "Maintained";
            // UP9 holds a save whose clanName marks it, so the final check can tell that the
            // maintained data was loaded.
            System.IO.File.WriteAllBytes(System.IO.Path.Combine(this.dataFolder, "UP9"), FENLAREXSerializator<GameData>.SerializeToBytes(maintained, ConversionMode.None));
            // The name answer is built from the requested playerID.
            this.answers["RETRIEVE_USER_NAME"] = _r => Json("{'scriptData': {'userName': 'name-of-" + _r.GetString("playerID") + "'}}");
            this.answers["LOAD_USER_INFO"] = _r => _r.GetString("playerIdTarget") == null ? Json("{'scriptData': {}}")
                : Json("{'scriptData': {'player': {'playerID': '" + _r.GetString("playerIdTarget") + "', 'fame': 77, 'gameDataUploadId': 'UP9'}}}");
            this.answers[".GetUploadedRequest"] = _r => Json("{'url': 'file://" + this.dataFolder + "/" + _r.GetString("uploadId") + "'}");
            this.BootOnline();

            GameFSM.Instance.DoMaintenance("P9");
            EngineLoop.Step(30);

            // The first authentication is the device sign-in at boot; the second is the admin one.
            GSRequestData admin = this.Sent(".AuthenticationRequest")[1];
            Assert.Equal("true", admin.GetGSData("scriptData").GetString("ghAdmin"));
            GSRequestData maintenance = Assert.Single(this.Sent("SET_MAINTENANCE_MODE"));
            Assert.Equal("P9", maintenance.GetString("playerID"));
            Assert.Equal(1L, maintenance.GetLong("maintenanceActivated"));
            Assert.Equal("P9", Assert.Single(this.Sent("ADMIN_GET_GAME_DATA")).GetString("playerID"));
            Assert.True(FENLAREXOnlineManager.PerformingMaintenance);
            // The user name from the answer is expected upper-cased.
            Assert.Equal("NAME-OF-P9", FENLAREXOnlineManager.Instance.UserMaintenanceID);
            Assert.Equal("P9", GameFSM.userSaveGame.GetUserInfo().GetUserId(false));
            Assert.Equal(77, GameFSM.userSaveGame.GetUserInfo().GetFame(false));
            Assert.Equal("Maintained", GameFSM.gameData.clanName);
            // The game then restarts into the developer scene, playing as that player.
            EngineLoop.Step(300);
            Assert.Equal("DeveloperScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ReadWithErrors_GivesNoSnapshotsAndFailure()
        {
            this.answers["GET_SNAPSHOTS_FOR_PLAYER"] = _r => Error("NOT_ADMIN");
            this.BootOnline();

            List<OnlineMessageRecoveryData> read = null;
            // readOk starts true, so the failure assertion proves the callback ran with false.
            bool readOk = true;
            FENLAREXOnlineManager.Instance.GetRecoveryData("P7", (_data, _success) => { read = _data; readOk = _success; });
            EngineLoop.Step(2);

            Assert.False(readOk);
            // The callback gets an empty list, not null.
            Assert.Empty(read);
        }
    }
}
