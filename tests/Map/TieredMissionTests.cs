using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>MAP-9: tiered missions (Resources/Missions) progress tier by tier and are saved locally with the game.</summary>
    public class TieredMissionTests : MapTestBase
    {
        private const string MISSION = "Achievement_WinCombats";

        [Fact]
        public void Mission_ProgressesTierByTier_AndItsProgressIsSavedLocally()
        {
            this.BootToPlay();
            NorrizaMission mission = NorrizaMissionManager.Instance.Get(MISSION);
            Assert.Equal(0, mission.GetCurrentDifficulty());

            NorrizaMissionManager.Instance.IncreaseValue(MISSION, 5);
            NorrizaMissionManager.Instance.IncreaseValue(MISSION, 3);
            Assert.Equal(1, mission.GetCurrentDifficulty());
            Assert.Equal(0, mission.GetLastPendingReward());
            SaveGameManager.Instance.SaveGame();

            // A new start of the program reads the missions back from the save.
            EngineLoop.Reset();
            LocalSaveGame<NorrizaMissionsDataModel>.OverwriteData(null);
            GameFSM.gameData = null;
            this.BootToPlay();
            NorrizaMissionsDataModel saved = NorrizaMissionManager.Instance.SavedData;
            Assert.Equal(8f, saved.missions[MISSION].currentValue);
            Assert.Equal(0, saved.pendingRewards[MISSION]);
            Assert.Equal(1, NorrizaMissionManager.Instance.Get(MISSION).GetCurrentDifficulty());
        }
    }
}
