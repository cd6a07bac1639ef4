/*
 * Follows the boot from the start. On a first run the later init states must be entered in a fixed
 * order, ending in LoadingState and CombatState. A played save opens the City with its own gold
 * and buildings. A save written by one run must be loaded by the next run on the same data folder.
 * A pause and resume must pass through goToBackgroundState and run the later init states again
 * without LocalInitState. The entered list, which records state names, is the main evidence,
 * together with InitCount and the active scene.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Boot
{
    /// <summary>BOOT-1 and BOOT-2: the start of the game, its init states, the scene it chooses and the re-init on resume.</summary>
    public class BootStartTests : BootTestBase
    {
        /// <summary>
        /// The states entered first, in this order, both on a first boot and again after a resume.
        /// </summary>
        private static readonly string[] LATE_INIT_STATES = { "OnlineInitState", "CheckCanPlayState", "DownloadContentState", "FinalInitCallBeforePlayingState" };

        [Fact]
        public void FirstRunPassesTheInitStatesInOrderAndOpensTheFirstCombat()
        {
            this.BootToPlay();

            // Permission, local init and graphics run within GameFSM.Awake; the later ones are seen entered in order.
            Assert.True(this.Game.androidAskForPermissionsState.AskForPermissionsIsDone);
            Assert.True(this.Game.graphicsConfigurationState.GraphicConfigurationDone);
            Assert.Equal(LATE_INIT_STATES, this.entered.GetRange(0, 4));
            // The last two entries show that a first run ends in the first combat rather than in
            // the City.
            Assert.Equal(new[] { "LoadingState", "CombatState" }, this.entered.GetRange(this.entered.Count - 2, 2));
            Assert.True(this.Game.FirstExecution);
            Assert.True(this.Game.IsInitializationDone);
            Assert.Equal(1, this.Game.InitCount);
        }

        [Fact]
        public void SaveWithTutorialDoneOpensTheCityFromThatSave()
        {
            LocalSaveGame<GameData>.Save(typeof(GameData).ToString(), PlayedSave(), ConversionMode.CompressedAndEncrypted);

            this.BootToPlay();

            Assert.Same(this.Game.cityState, this.State);
            Assert.Equal("City", SceneManager.GetActiveScene().name);
            Assert.False(this.Game.FirstExecution);
            Assert.True(this.StepUntil(() => CityManager.Instance != null && CityManager.Instance.IsInitialized), "city not initialised: " + EngineLoop.lastException);
            // The 800 gold and the single building must come from the played save that was written
            // before the boot.
            Assert.Equal(800, FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.GOLD));
            Assert.Single(GameFSM.gameData.buildings);
        }

        [Fact]
        public void SecondRunLoadsTheSaveTheFirstWrote()
        {
            this.BootToPlay();
            BuildingData hq = new BuildingData(Vector3.zero, 1, "Headquarters");
            GameFSM.gameData.AddBuilding(hq.id, hq);
            SaveGameManager.Instance.ForceLocalSave();
            this.StepUntil(() => this.State != this.Game.loadingState, 600);
            Assert.True(File.Exists(Path.Combine(this.dataFolder, typeof(GameData).ToString() + ".sav")));

            // The program closes and starts again on the same data folder.
            EngineLoop.Reset();
            GameFSM.gameData = null;
            GameFSM.userSaveGame = null;
            LocalSaveGame<GameData>.OverwriteData(null);
            LocalSaveGame<UserLocalData>.OverwriteData(null);
            this.BootToPlay();

            Assert.True(GameFSM.gameData.buildings.ContainsKey(hq.id));
            Assert.False(this.Game.FirstExecution);
        }

        [Fact]
        public void ResumeAfterPauseRunsThePartialInitAgain()
        {
            LocalSaveGame<GameData>.Save(typeof(GameData).ToString(), PlayedSave(), ConversionMode.CompressedAndEncrypted);
            this.BootToPlay();
            this.StepUntil(() => CityManager.Instance != null && CityManager.Instance.IsInitialized);
            EngineLoop.Step(30);

            EngineLoop.ApplicationPause(true);
            EngineLoop.Step();
            Assert.Same(this.Game.goToBackgroundState, this.State);
            // Clearing the list here means that everything checked below was entered after the
            // resume.
            this.entered.Clear();
            EngineLoop.ApplicationPause(false);

            Assert.True(this.StepUntil(() => this.Game.InitCount == 2 && this.State == this.Game.cityState),
                string.Join(",", this.entered) + " " + EngineLoop.lastException);
            Assert.Equal(LATE_INIT_STATES, this.entered.GetRange(0, 4));
            // Only the late part of the init runs again; the local init of the first boot is not
            // repeated.
            Assert.DoesNotContain("LocalInitState", this.entered);
            Assert.Equal("City", SceneManager.GetActiveScene().name);
        }
    }
}
