using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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

        /// <summary>The game's static fields as they were before any test ran (the engine's objects die with each
        /// test, but statics of the game outlive them: loaded saves, instances, event handlers of destroyed objects).</summary>
        private static List<KeyValuePair<FieldInfo, object>> initialStatics;

        private static void RestoreStatics()
        {
            if (initialStatics == null)
            {
                IEnumerable<Type> types = typeof(GameFSM).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
                    .Concat(new[] { typeof(GameData), typeof(UserLocalData), typeof(NorrizaMissionsDataModel), typeof(OnlineTaskManagerData) }
                        .Select(t => typeof(LocalSaveGame<>).MakeGenericType(t)));
                initialStatics = types.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(f => !f.IsLiteral && !f.IsInitOnly)
                    .Select(f => new KeyValuePair<FieldInfo, object>(f, f.GetValue(null))).ToList();
            }
            foreach (KeyValuePair<FieldInfo, object> field in initialStatics)
            {
                field.Key.SetValue(null, field.Value);
            }
        }

        protected GameTest()
        {
            RestoreStatics();
            EngineLoop.Reset();
            RestoreStatics();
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

        /// <summary>The game server's answers by event key or request class (ServeOnline).</summary>
        protected readonly Dictionary<string, Func<GSRequestData, GSData>> answers = new Dictionary<string, Func<GSRequestData, GSData>>();

        /// <summary>Puts the game server stand-in's handler in place: sign-ins get an id, no ban, properties unknown,
        /// any other event an empty result list, unless the test answers it in this.answers.</summary>
        protected void ServeOnline()
        {
            FENLAREXOnlineManager.PerformingMaintenance = false;
            this.answers[".AuthenticationRequest"] = _r => Json("{'userId': 'ID-" + _r.GetString("userName") + "'}");
            this.answers["GET_USER_BAN"] = _r => Json("{}");
            this.answers[".GetPropertyRequest"] = _r => Json("{'error': {'DETAILS': 'UNKNOWN_PROPERTY'}}");
            GS.RequestHandler = _request =>
            {
                string key = _request.GetString("eventKey") ?? _request.GetString("@class");
                Func<GSRequestData, GSData> answer;
                return this.answers.TryGetValue(key, out answer) ? answer(_request) : Json("{'scriptData': {'result': []}}");
            };
        }

        /// <summary>The first run's tutorials of the City and the map (the city's start, the first hire, the first mission) saved as
        /// done, as the game saves an ended tutorial, so a test of something else starts past them; with _firstCombat also the
        /// first combat's (SelectCombatGladiator), whose end unlocks the tutorials that follow it (LevelUp, the challenges).</summary>
        internal static void MarkFirstRunDone(GameData _save, bool _firstCombat = false)
        {
            foreach (Type stage in new[] { typeof(StartingTutorial), typeof(StatueTutorial), typeof(MissionOneTutorial) })
            {
                _save.MarkTutorialStageConsumed(stage);
            }
            if (_firstCombat)
            {
                _save.MarkTutorialStageConsumed(typeof(SelectCombatGladiatorTutorial));
            }
        }

        protected static GSData Json(string _json)
        {
            GSData data = new GSData();
            data.JSON = _json.Replace('\'', '"');
            return data;
        }

        /// <summary>Runs the host's typed commands; returns what the host printed (a command that found nothing to do).</summary>
        protected static string Commands(params string[] _lines)
        {
            StringWriter output = new StringWriter();
            foreach (string line in _lines)
            {
                Host.Program.Command(line, output);
            }
            return output.ToString();
        }

        public virtual void Dispose()
        {
            EngineLoop.Reset();
            RestoreStatics();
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
