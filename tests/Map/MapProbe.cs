using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class MapProbe : GameTest
    {
        private readonly ITestOutputHelper output;
        public MapProbe(ITestOutputHelper _output) { this.output = _output; }

        [Fact]
        public void Probe()
        {
            GameFSM.gameData = null;
            GameFSM.userSaveGame = null;
            this.Boot();
            this.output.WriteLine("scene " + SceneManager.GetActiveScene().name + " exc " + EngineLoop.exceptionCount + " " + EngineLoop.lastException);
            EngineLoop.Step(300);
            this.output.WriteLine("scene " + SceneManager.GetActiveScene().name + " exc " + EngineLoop.exceptionCount + " " + EngineLoop.lastException);
            GameFSM.Instance.GoToMapScene();
            EngineLoop.Step(600);
            this.output.WriteLine("scene " + SceneManager.GetActiveScene().name + " exc " + EngineLoop.exceptionCount + " " + EngineLoop.lastException);
            var cp = GameFSM.gameData.progress.GetCampaignProgress("Default");
            foreach (var path in MapManager.Instance.paths) this.output.WriteLine(path.id + " unlocked=" + path.isUnlocked + " active=" + path.campaignMissions[0].gameObject.activeInHierarchy + " btn=" + (path.campaignMissions[0].uiBtn != null) + " chests=" + string.Join(",", path.chestSpawnPoints.Select(t => t.childCount)));
            this.output.WriteLine("chestsPositions " + string.Join(";", cp.chestsPositions) + " toPick=" + cp.chestsToPick + " last=" + cp.lastPicked);
            this.output.WriteLine("random " + cp.randomMatches.Count + " " + string.Join(";", cp.randomMatches.Select(r => r.difficulty + "@" + r.pathTransformId + "/" + r.cityTransformId)));
            this.output.WriteLine("last " + GameFSM.gameData.lastAvailableStoryMission + " btns " + UnityEngine.Object.FindObjectsOfType<AbstractMissionButton>().Length + " time " + TimeManager.Instance.GetServerTime());
            this.output.WriteLine("mm " + (MapManager.Instance == null ? "null" : (MapManager.Instance.Fsm == null ? "nofsm" : MapManager.Instance.Fsm.GetCurrentState() + " idle=" + MapManager.Instance.IsIdle())));
        }
    }
}
