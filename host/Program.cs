// The start: plays Unity's part. Sets the data folder, fills the scene table, opens "Splash" and steps frames; typed
// commands on standard input stand in for the player's screen and touch.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public static class Program
    {
        /// <summary>Frames stepped before reading commands: 20 s at 30 frames a second, enough for the boot (the online init
        /// waits up to 10 s for a server the stand-in never makes available) and the first scene load.</summary>
        public const int BOOT_FRAMES = 600;

        public static int Main(string[] _args)
        {
            string data = Path.Combine(Path.GetTempPath(), "game-host-data");
            int bootFrames = BOOT_FRAMES;
            for (int i = 0; i < _args.Length; i++)
            {
                if (_args[i] == "--frames" && i + 1 < _args.Length)
                {
                    int.TryParse(_args[++i], out bootFrames);
                }
                else
                {
                    data = _args[i];
                }
            }
            PrintCombats(Console.Out);
            Start(data);
            EngineLoop.Step(bootFrames);
            Console.Out.WriteLine("[Host] scene " + SceneManager.GetActiveScene().name + " after " + bootFrames + " frames");
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                if (!Command(line.Trim(), Console.Out))
                {
                    break;
                }
            }
            EngineLoop.Quit();
            return 0;
        }

        /// <summary>Sets the data folder, fills the scene table and opens Splash (its objects are built on the next frame).</summary>
        public static void Start(string _dataFolder)
        {
            Directory.CreateDirectory(_dataFolder);
            Application.persistentDataPath = _dataFolder;
            Scenes.RegisterAll();
            SceneManager.LoadScene("Splash");
            EngineLoop.Step();
        }

        /// <summary>Prints a fight's course as the game reports it (turns, attacks received, deaths) and its result. The
        /// game clears its combat events when a combat ends, so each new combat is joined on its first turn.</summary>
        public static void PrintCombats(TextWriter _out)
        {
            CombatManager joined = null;
            HashSet<AbstractFighter> watched = new HashSet<AbstractFighter>();
            Action<AbstractFighter> killed = _fighter => _out.WriteLine("[Combat] " + _fighter.name + " dies");
            TurnsManager.OnTurnStepStarts += _target =>
            {
                if (CombatManager.Instance != joined)
                {
                    joined = CombatManager.Instance;
                    watched.Clear();
                    joined.OnShowingResults += (_result, _time) =>
                        _out.WriteLine("[Combat] result: " + (_result.IAmTheWinner() ? "won" : "lost") + " after " + _result.rounds.Count + " round(s)");
                    AbstractFighter.OnKilled -= killed;
                    AbstractFighter.OnKilled += killed;
                }
                foreach (AbstractFighter fighter in UnityEngine.Object.FindObjectsOfType<AbstractFighter>().Where(watched.Add))
                {
                    AbstractFighter target = fighter;
                    target.OnAttackReceived += (_other, _type, _damage) =>
                        _out.WriteLine("[Combat] " + (_other != null ? _other.name : "?") + " -> " + target.name + ": " + _type + ", " + _damage + " damage");
                }
                _out.WriteLine("[Combat] turn of " + _target.GetGameObject().name);
            };
        }

        /// <summary>Runs one typed command; false on quit.</summary>
        public static bool Command(string _line, TextWriter _out)
        {
            string[] parts = _line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return true;
            }
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "frames":
                    int n;
                    EngineLoop.Step(int.TryParse(arg, out n) ? n : 1);
                    break;
                case "click":
                    Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == arg && b.isActiveAndEnabled);
                    if (button == null)
                    {
                        _out.WriteLine("[Host] no active button " + arg);
                    }
                    else
                    {
                        button.onClick.Invoke();
                        EngineLoop.Step();
                    }
                    break;
                case "tree":
                    _out.Write(Tree());
                    break;
                case "touch":
                    Touch(arg);
                    break;
                case "key":
                    KeyCode key;
                    if (Enum.TryParse(arg, true, out key))
                    {
                        Input.SetKey(key, true);
                        EngineLoop.Step();
                        Input.SetKey(key, false);
                        EngineLoop.Step();
                    }
                    break;
                case "pause":
                    EngineLoop.ApplicationPause(true);
                    EngineLoop.Step();
                    break;
                case "resume":
                    EngineLoop.ApplicationPause(false);
                    EngineLoop.Step();
                    break;
                case "scene":
                    _out.WriteLine("[Host] scene " + SceneManager.GetActiveScene().name);
                    break;
                case "quit":
                    return false;
                default:
                    _out.WriteLine("[Host] commands: frames N, click NAME, touch X Y, key NAME, pause, resume, scene, tree, quit");
                    break;
            }
            return true;
        }

        /// <summary>A tap at a screen point: the finger (and mouse button 0) goes down for one frame, then up.</summary>
        private static void Touch(string _arg)
        {
            string[] xy = _arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            float x, y;
            if (xy.Length < 2 || !float.TryParse(xy[0], out x) || !float.TryParse(xy[1], out y))
            {
                return;
            }
            Vector2 point = new Vector2(x, y);
            Input.mousePosition = new Vector3(x, y, 0f);
            Input.SetTouches(new UnityEngine.Touch { fingerId = 0, position = point, phase = TouchPhase.Began, tapCount = 1 });
            Input.SetMouseButton(0, true);
            EngineLoop.Step();
            Input.SetTouches(new UnityEngine.Touch { fingerId = 0, position = point, phase = TouchPhase.Ended, tapCount = 1 });
            Input.SetMouseButton(0, false);
            EngineLoop.Step();
            Input.SetTouches();
        }

        /// <summary>The active objects of every loaded scene, indented, with Text contents.</summary>
        public static string Tree()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject root in UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.transform.parent == null))
            {
                Append(sb, root.transform, 0);
            }
            return sb.ToString();
        }

        private static void Append(StringBuilder _sb, Transform _t, int _depth)
        {
            if (!_t.gameObject.activeInHierarchy)
            {
                return;
            }
            Text text = _t.GetComponent<Text>();
            _sb.Append(new string(' ', _depth * 2)).Append(_t.name);
            if (text != null)
            {
                _sb.Append(" \"").Append(text.text).Append('"');
            }
            _sb.AppendLine();
            for (int i = 0; i < _t.childCount; i++)
            {
                Append(_sb, _t.GetChild(i), _depth + 1);
            }
        }
    }
}
