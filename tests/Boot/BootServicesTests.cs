using System;
using UnityEngine;
using Xunit;

namespace Game.Tests.Boot
{
    /// <summary>BOOT-6 and BOOT-7: the server clock and the localised text the boot sets up.</summary>
    public class BootServicesTests : BootTestBase
    {
        [Fact]
        public void ServerClockRunsOnTheStoredOffsetWhenOffline()
        {
            PlayerPrefs.SetString("TIME_OFFSET_SERVER", TimeSpan.FromHours(2).ToString());
            PlayerPrefs.Save();

            this.BootToPlay();

            Assert.True(TimeManager.Instance.IsInitialized);
            TimeSpan ahead = TimeManager.Instance.GetServerTime() - DateTime.UtcNow;
            // A two-hour stored offset puts the server clock about 120 minutes ahead of UTC; the
            // one-minute margin covers the time spent booting.
            Assert.InRange(ahead.TotalMinutes, 119, 121);
        }

        [Fact]
        public void WithoutAStoredOffsetTheServerClockIsTheDeviceClock()
        {
            this.BootToPlay();

            // Without a stored offset TimeManager stays uninitialised, yet GetServerTime still
            // returns the device clock within five seconds.
            Assert.False(TimeManager.Instance.IsInitialized);
            Assert.InRange((TimeManager.Instance.GetServerTime() - DateTime.UtcNow).TotalSeconds, -5, 5);
        }

        [Fact]
        public void TextsComeFromTheBundledLocalisation()
        {
            this.BootToPlay();

            string title = RebornLocalization.Get("MAINTENANCE_MODE_TITLE");
            Assert.NotEqual("MAINTENANCE_MODE_TITLE", title);
            Assert.False(string.IsNullOrEmpty(title));
            // A key with no entry comes back unchanged.
            Assert.Equal("NO_SUCH_KEY_ANYWHERE", RebornLocalization.Get("NO_SUCH_KEY_ANYWHERE"));
        }

        [Fact]
        public void ArabicTextIsShapedOtherTextKept()
        {
            string shaped = "سلام".ArabicFix();

            Assert.NotEqual("سلام", shaped);
            Assert.Equal("Hello", "Hello".ArabicFix());
        }
    }
}
