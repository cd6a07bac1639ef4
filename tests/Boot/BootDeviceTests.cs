/*
 * Boots the game through the BootTestBase helpers and checks two device features: graphics quality
 * presets and local notifications around an application pause. The quality test applies two
 * presets and checks the engine level, the shader LOD and the flags written to userSaveGame. It
 * then checks that options the player has changed win over the preset. The notification test
 * starts an HQ upgrade in the city and pauses. It compares the delay of the notification scheduled
 * in Prime31.EtceteraAndroid with the upgrade's remaining seconds, then resumes and expects the
 * stored ids to be cleared.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests.Boot
{
    /// <summary>BOOT-8 and BOOT-9: graphics presets with their saved options, and local notifications on pause.</summary>
    public class BootDeviceTests : BootTestBase
    {
        /// <summary>
        /// Writes a stored server offset and a played save before booting, so the game starts from
        /// that save into the City. It then waits for CityManager to finish initialising, and the
        /// failure message carries the last engine exception.
        /// </summary>
        private void BootCity()
        {
            // A stored offset, even zero, is what lets TimeManager initialise offline (see
            // BootServicesTests), so the server clock here equals the device clock.
            PlayerPrefs.SetString("TIME_OFFSET_SERVER", TimeSpan.Zero.ToString());
            PlayerPrefs.Save();
            LocalSaveGame<GameData>.Save(typeof(GameData).ToString(), PlayedSave(), ConversionMode.CompressedAndEncrypted);
            this.BootToPlay();
            Assert.True(this.StepUntil(() => CityManager.Instance != null && CityManager.Instance.IsInitialized), "city not initialised: " + EngineLoop.lastException);
        }

        [Fact]
        public void QualityPresetIsAppliedAndItsOptionsSavedThenReadBack()
        {
            this.BootToPlay();
            QualitySettingsConfigurator quality = QualitySettingsConfigurator.Instance;

            // The Quality0 preset is expected to set engine quality level 2, shader LOD 550, and
            // both hqShaders and hdTextures off in the save.
            quality.SetQuality(QualitySettingsConfigurator.QualitySelector.Quality0, 1f);
            Assert.Equal(2, QualitySettings.GetQualityLevel());
            Assert.Equal(550, Shader.globalMaximumLOD);
            Assert.False(GameFSM.userSaveGame.hqShaders);
            Assert.False(GameFSM.userSaveGame.hdTextures);

            quality.SetQuality(QualitySettingsConfigurator.QualitySelector.Quality2, 1f);
            Assert.Equal(3, QualitySettings.GetQualityLevel());
            Assert.True(GameFSM.userSaveGame.hqShaders);
            Assert.True(GameFSM.userSaveGame.hdr);

            // The player's own options, once changed, win over the preset.
            GameFSM.userSaveGame.hasChangedGraphicOptions = true;
            // Quality2 has just turned hdr on, so UseHDR can only be false if ApplySavedConfig
            // takes the saved value over the preset.
            GameFSM.userSaveGame.hdr = false;
            quality.ApplySavedConfig();
            Assert.False(quality.UseHDR);
        }

        [Fact]
        public void PauseSchedulesTheRunningUpgradeAndResumeClearsIt()
        {
            // A device away from UTC: the delay must still be the time the upgrade has left.
            string zone = Environment.GetEnvironmentVariable("TZ");
            // Clearing the TimeZoneInfo cache makes .NET read the changed TZ; the finally block
            // restores it even when an assertion fails, so later tests do not run in Tokyo time.
            Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
            TimeZoneInfo.ClearCachedData();
            try
            {
                this.PauseAndResume();
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        private void PauseAndResume()
        {
            this.BootCity();
            // The city asks once about notifications; the player says yes.
            Assert.True(this.StepUntil(() => CityHud.Instance.yesNoWindow.IsOpened, 300), "not asked about notifications");
            CityHud.Instance.yesNoWindow.yesButton.Button.onClick.Invoke();
            // These frames let the yes answer be written to the save before localNotifications is
            // read.
            EngineLoop.Step(5);
            Assert.True(GameFSM.userSaveGame.localNotifications);
            Building hq = CityManager.Instance.FindBuilding(UniqueBuildingTypes.HQ);
            hq.UpgradeBuilding(1, false);
            EngineLoop.Step();
            // Assert.Single also proves that exactly one UPGRADE task for the HQ exists; its
            // remaining time is the reference for the notification delay.
            Reborn.TaskManaging.Task<TaskTypes> task = Assert.Single(Reborn.TaskManaging.TaskManager<TaskTypes>.Instance.GetActiveTasksFromSource(hq, TaskTypes.UPGRADE));

            EngineLoop.ApplicationPause(true);
            EngineLoop.Step();
            // The pause must have stored exactly one notification id; that id keys the private
            // static scheduled dictionary read by reflection below.
            int id = Assert.Single(GameFSM.userSaveGame.androidNotificationsId);
            Prime31.AndroidNotificationConfiguration scheduled = ((Dictionary<int, Prime31.AndroidNotificationConfiguration>)typeof(Prime31.EtceteraAndroid)
                .GetField("scheduled", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))[id];
            // A margin of five seconds either way allows for the time spent on the frames stepped
            // between starting the upgrade and scheduling.
            Assert.InRange(scheduled.secondsFromNow, task.GetRemainingSeconds() - 5, task.GetRemainingSeconds() + 5);

            EngineLoop.ApplicationPause(false);
            EngineLoop.Step();
            // Resuming is expected to cancel the scheduled notification and empty the stored id
            // list.
            Assert.Empty(GameFSM.userSaveGame.androidNotificationsId);
        }
    }
}
