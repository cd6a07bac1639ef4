using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>ONLINE-7: recovery snapshots sent for a player and read back (the server keeps what it is sent).</summary>
    public class RecoveryTests : OnlineTestBase
    {
        private readonly List<Dictionary<string, object>> snapshots = new List<Dictionary<string, object>>();

        public RecoveryTests()
        {
            this.answers["SEND_RECOVERY_SNAPSHOT"] = _r =>
            {
                Dictionary<string, object> kept = new Dictionary<string, object>(_r.BaseData);
                kept["time"] = kept["timestamp"];
                this.snapshots.Add(kept);
                return Json("{'scriptData': {}}");
            };
            this.answers["GET_SNAPSHOTS_FOR_PLAYER"] = _r =>
            {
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
            FENLAREXOnlineManager.Instance.SendRecoverySnapshot("P7", "", 1, 1, 1, 1, 1, 1, 1L, sentOk.Add);
            FENLAREXOnlineManager.Instance.SendRecoverySnapshot("P8", "WFla", 9, 9, 9, 9, 9, 9, 9L, sentOk.Add);
            EngineLoop.Step(2);

            List<OnlineMessageRecoveryData> read = null;
            bool readOk = false;
            FENLAREXOnlineManager.Instance.GetRecoveryData("P7", (_data, _success) => { read = _data; readOk = _success; });
            EngineLoop.Step(2);

            Assert.Equal(new[] { true, true, true }, sentOk);
            Assert.True(readOk);
            OnlineMessageRecoveryData snapshot = Assert.Single(read);
            Assert.Equal("P7", snapshot.PlayerID);
            Assert.Equal("QUJD", snapshot.Base64);
            Assert.Equal(new[] { 4, 150, 2, 800, 33, 6 }, new[] { snapshot.HqLevel, snapshot.Fame, snapshot.Prestige, snapshot.Power, snapshot.Progress, snapshot.CityLevel });
            Assert.Equal(1234567L, snapshot.Timestamp);
        }

        [Fact]
        public void ReadWithErrors_GivesNoSnapshotsAndFailure()
        {
            this.answers["GET_SNAPSHOTS_FOR_PLAYER"] = _r => Error("NOT_ADMIN");
            this.BootOnline();

            List<OnlineMessageRecoveryData> read = null;
            bool readOk = true;
            FENLAREXOnlineManager.Instance.GetRecoveryData("P7", (_data, _success) => { read = _data; readOk = _success; });
            EngineLoop.Step(2);

            Assert.False(readOk);
            Assert.Empty(read);
        }
    }
}
