using System;
using System.IO;
using GameSparks.Core;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Base of the tests: a fresh engine, a fresh data folder and no game-server handler before and after each test.
    /// Boot() starts the program as the host does.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string dataFolder;

        protected GameTest()
        {
            EngineLoop.Reset();
            GS.RequestHandler = null;
            this.dataFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.dataFolder);
            Application.persistentDataPath = this.dataFolder;
            PlayerPrefs.DeleteAll();
        }

        /// <summary>Starts the program as the host does (scene table, Splash) and runs the given frames.</summary>
        protected void Boot(int _frames = Host.Program.BOOT_FRAMES)
        {
            Host.Program.Start(this.dataFolder);
            EngineLoop.Step(_frames);
        }

        public virtual void Dispose()
        {
            EngineLoop.Reset();
            GS.RequestHandler = null;
            try
            {
                Directory.Delete(this.dataFolder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
