/*
 * Makes one play check fail per test and expects the boot to stop in checkCanPlayState, still in
 * the Splash scene, with that check's window open. The failures are a banned player, maintenance
 * mode and a forced update, each set through a server answer in the answers table. A low free disk
 * value reported by the plugin and a scene value that demands an online first run are the other
 * two. BootBlocked is shared by all of them and asserts where the boot stopped, while each test
 * checks its own window.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace Game.Tests.Boot
{
    /// <summary>BOOT-4: the play checks, each stopping the boot with its window.</summary>
    public class BootPlayCheckTests : BootTestBase
    {
        /// <summary>Boots with the server answering and runs frames until the play checks have stopped the boot.</summary>
        private void BootBlocked()
        {
            this.Boot();
            // This wait is meant to run out: its result is ignored, and after up to 900 frames the
            // state must still be checkCanPlayState.
            this.StepUntil(() => this.State == this.Game.combatState || this.State == this.Game.cityState, 900);
            Assert.Same(this.Game.checkCanPlayState, this.State);
            Assert.False(this.Game.IsInitializationDone);
            Assert.Equal("Splash", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void BannedPlayerSeesTheBanWindow()
        {
            this.ServeOnline();
            // A ban of zero minutes is still expected to mark the save as banned and to open only
            // the ban window, not the generic block window.
            this.answers["GET_USER_BAN"] = _r => Json("{'scriptData': {'banMinutes': 0, 'banReasonKey': 'BAN_REASON_HACK', 'banTypeKey': 'BAN_TYPE_UNDEFINED'}}");

            this.BootBlocked();

            Assert.True(GameFSM.userSaveGame.banInfo.banned);
            Assert.True(this.Game.prefabs.banWindow.IsOpened);
            Assert.False(this.Game.prefabs.blockPlayWindow.IsOpened);
        }

        [Fact]
        public void MaintenanceBlocksPlay()
        {
            this.ServeOnline();
            this.answers["GET_MAINTENANCE_MODE"] = _r => Json("{'scriptData': {'maintenance': true}}");

            this.BootBlocked();

            Assert.True(this.Game.prefabs.blockPlayWindow.IsOpened);
        }

        [Fact]
        public void ForcedUpdateToANewerVersionBlocksPlay()
        {
            this.ServeOnline();
            this.answers["GET_FORCE_UPDATE"] = _r => Json("{'scriptData': {'AndroidGameVersion': '9.0.0', 'AndroidForcedUpdate': 'True'}}");

            this.BootBlocked();

            Assert.True(GameFSM.userSaveGame.updateInfo.playForbidden);
            Assert.True(this.Game.prefabs.forceUpdateWindow.IsOpened);
        }

        [Fact]
        public void NoFreeDiskBlocksPlayNamingTheSpaceNeeded()
        {
            // With 74 million bytes reported free, the block window's message must name 75 MB as
            // the space needed.
            PlatformUtilsPlugin.reportedFreeBytes = 74 * 1000000;

            this.BootBlocked();

            Assert.True(this.Game.prefabs.blockPlayWindow.IsOpened);
            Assert.Contains("75 MB", this.Game.prefabs.blockPlayWindow.messageText.text);
        }

        [Fact]
        public void OnlineFirstRunWhileOfflineBlocksPlay()
        {
            Dictionary<string, Func<object>> values = Host.Scenes.values["GameFSM"];
            Func<object> old = values["requireOnlineFirstExecution"];
            // This replaces the GameFSM scene value so the check demands an online first run; the
            // finally block puts the old value back, so other tests read the original even if the
            // boot throws.
            values["requireOnlineFirstExecution"] = () => true;
            try
            {
                this.BootBlocked();
            }
            finally
            {
                values["requireOnlineFirstExecution"] = old;
            }

            Assert.True(this.Game.prefabs.blockPlayWindow.IsOpened);
        }
    }
}
