/*
 * Checks server data read outside sign-in: the GAMEVARS property at boot, and the server clock
 * online, on errors and offline. Each test sets its answers before BootOnline.
 */
using System;
using GameSparks.Core;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>ONLINE-8: other server data: the game variables read at boot and the server clock (online, failed, offline).</summary>
    public class OnlineServerDataTests : OnlineTestBase
    {
        [Fact]
        public void Boot_ReadsTheGameVarsProperty()
        {
            // Only the GAMEVARS short code is answered; any other property request fails.
            this.answers[".GetPropertyRequest"] = _r => _r.GetString("propertyShortCode") == "GAMEVARS"
                ? Json("{'property': {'winterTheme': true, 'fameClampLeagueEvent': 500}}")
                : Error("UNKNOWN_PROPERTY");

            this.BootOnline();

            Assert.NotEmpty(this.Sent(".GetPropertyRequest"));
            Assert.True(GameFSM.Instance.GameVars.winterTheme);
            Assert.Equal(500, GameFSM.Instance.GameVars.fameClampLeagueEvent);
        }

        [Fact]
        public void ServerTime_IsTheServersClock_TheDeviceClockOnErrors_AndNoneOffline()
        {
            bool failing = false;
            // failing lets one answer serve both the online read and the failing read.
            this.answers["GET_SERVER_TIME"] = _r => failing ? Error("TIMEOUT") : Json("{'scriptData': {'serverTime': 86400000}}");
            this.BootOnline();

            // offline starts at MinValue, so the null assertion proves the callback ran.
            DateTime? online = null, failed = null, offline = DateTime.MinValue;
            FENLAREXOnlineManager.Instance.GetServerTime(_t => online = _t);
            EngineLoop.Step(2);
            failing = true;
            FENLAREXOnlineManager.Instance.GetServerTime(_t => failed = _t);
            EngineLoop.Step(2);
            // With no request handler the client is offline, and the callback gives null without
            // any frame stepped.
            GS.RequestHandler = null;
            FENLAREXOnlineManager.Instance.GetServerTime(_t => offline = _t);

            // 86400000 ms is one day after the epoch, read as UTC.
            Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc), online);
            // On errors the device's UTC clock is given, checked within five minutes before now.
            Assert.InRange(failed.Value, DateTime.UtcNow.AddMinutes(-5), DateTime.UtcNow);
            Assert.Null(offline);
        }
    }
}
