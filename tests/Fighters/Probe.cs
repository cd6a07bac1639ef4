using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class FighterProbe : GameTest
    {
        private readonly ITestOutputHelper output;
        public FighterProbe(ITestOutputHelper _o) { this.output = _o; }

        [Fact]
        public void Probe()
        {
            GameFSM.gameData = null;
            GameFSM.userSaveGame = null;
            this.Boot();
            EngineLoop.Step(600);
            this.output.WriteLine("scene " + SceneManager.GetActiveScene().name + " exc " + EngineLoop.exceptionCount + " " + EngineLoop.lastException);
            if (SceneManager.GetActiveScene().name != "City") { GameFSM.Instance.GoToCityScene(); EngineLoop.Step(300); }
            this.output.WriteLine("scene " + SceneManager.GetActiveScene().name + " exc " + EngineLoop.exceptionCount + " " + EngineLoop.lastException);
            this.output.WriteLine("gameData " + (GameFSM.gameData != null));
            this.output.WriteLine("cityhud " + (CityHud.Instance != null));
            this.output.WriteLine("citymanager " + (CityManager.Instance != null));
            this.output.WriteLine("fm " + (FighterManager.Instance != null));
            if (GameFSM.gameData != null) this.output.WriteLine("fighters " + GameFSM.gameData.fighters.Count);
            if (CityManager.Instance != null) this.output.WriteLine("cityfighters " + CityManager.Instance.GetAllFighters().Count);
        }
    }
}
