using System;
using System.Collections.Generic;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Tests.Boot
{
    /// <summary>
    /// Shared start of the boot tests: the saves the game keeps in statics are forgotten, the states the game's machine
    /// enters are recorded from the moment Splash is loaded, and a test's game-server answers are served by event key.
    /// </summary>
    public abstract class BootTestBase : GameTest
    {
        protected readonly List<string> entered = new List<string>();

        protected BootTestBase()
        {
            Forget();
            FENLAREXOnlineManager.PerformingMaintenance = false;
            SceneManager.sceneLoaded += this.Record;
        }

        public override void Dispose()
        {
            SceneManager.sceneLoaded -= this.Record;
            GameFSM game = GameFSM.Instance;
            if (game != null && game.fsm != null)
            {
                this.StepUntil(() => game.fsm.GetCurrentState() != game.loadingState, 600);
            }
            base.Dispose();
            Forget();
        }

        private static void Forget()
        {
            GameFSM.gameData = null;
            GameFSM.userSaveGame = null;
            LocalSaveGame<GameData>.OverwriteData(null);
            LocalSaveGame<UserLocalData>.OverwriteData(null);
        }

        private bool recording;

        private void Record(Scene _scene, LoadSceneMode _mode)
        {
            if (!this.recording && GameFSM.Instance != null && GameFSM.Instance.fsm != null)
            {
                this.recording = true;
                this.entered.Add(GameFSM.Instance.fsm.GetCurrentState() == null ? "none" : GameFSM.Instance.fsm.GetCurrentState().GetType().Name);
                GameFSM.Instance.fsm.OnStateChange += (_old, _new) => this.entered.Add(_new == null ? "none" : _new.GetType().Name);
            }
        }

        protected GameFSM Game
        {
            get { return GameFSM.Instance; }
        }

        protected FSM.FSMState State
        {
            get { return GameFSM.Instance.fsm.GetCurrentState(); }
        }

        /// <summary>Boots and runs frames until the game is playing (the first combat or the city).</summary>
        protected void BootToPlay()
        {
            this.Boot();
            Xunit.Assert.True(this.StepUntil(() => this.State == this.Game.combatState || this.State == this.Game.cityState),
                "boot did not end in the first combat or the city: " + string.Join(",", this.entered) + " (" + EngineLoop.lastException + ")");
        }

        protected bool StepUntil(Func<bool> _condition, int _maxFrames = 1500)
        {
            for (int i = 0; i < _maxFrames; i++)
            {
                if (_condition())
                {
                    return true;
                }
                EngineLoop.Step();
            }
            return _condition();
        }

        /// <summary>A save past the first run: the headquarters built, some gold.</summary>
        protected static GameData PlayedSave()
        {
            GameData save = new GameData();
            save.resources["GOLD"] = 800;
            save.resources["WOOD"] = 800;
            BuildingData hq = new BuildingData(Vector3.zero, 1, "Headquarters");
            save.AddBuilding(hq.id, hq);
            MarkFirstRunDone(save);
            return save;
        }
    }
}
