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
            string scene = null;
            for (int i = 0; i < _args.Length; i++)
            {
                if (_args[i] == "--frames" && i + 1 < _args.Length)
                {
                    int.TryParse(_args[++i], out bootFrames);
                }
                else if (_args[i] == "--scene" && i + 1 < _args.Length)
                {
                    scene = _args[++i];
                }
                else
                {
                    data = _args[i];
                }
            }
            PrintCombats(Console.Out);
            Start(data);
            EngineLoop.Step(bootFrames);
            if (scene != null)
            {
                // A scene no game code opens (the support tools, the developer scene): opened once the boot is done, so
                // that the game's managers it uses (online manager, events, quality settings) are up.
                OpenScene(scene);
            }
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

        /// <summary>Opens a scene no game code opens; the developer scene as the game goes there (GameFSM.GoToDeveloperScene:
        /// the scene left is exited, the loading state remembers it), until its loading is done. A tester scene is an
        /// editor's start scene: the game's init runs in it and ends initializing that scene (as a scene GameFSM does not
        /// name), which starts its HUD and city.</summary>
        public static void OpenScene(string _scene)
        {
            if (_scene != "DeveloperScene")
            {
                SceneManager.LoadScene(_scene);
                EngineLoop.Step();
                if (TesterScenes.NAMES.Contains(_scene))
                {
                    GameFSM.Instance.PartialInitBoostrap("Start scene " + _scene);
                    for (int i = 0; i < 900 && GameFSM.Instance.InitBoostrapRunning; i++)
                    {
                        EngineLoop.Step();
                    }
                    EngineLoop.Step(2);
                }
                return;
            }
            GameFSM.Instance.GoToDeveloperScene();
            for (int i = 0; i < 600 && GameFSM.Instance.fsm.GetCurrentState() != GameFSM.Instance.developerSceneState; i++)
            {
                EngineLoop.Step();
            }
            EngineLoop.Step();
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
            // A line starting with # is a comment (command files).
            if (parts.Length == 0 || _line.StartsWith("#", StringComparison.Ordinal))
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
                    Click(arg, _out);
                    break;
                case "type":
                    Type(arg, _out);
                    break;
                case "field":
                case "pick":
                case "toggle":
                case "slide":
                    FormCommand(parts[0], arg, _out);
                    break;
                case "wait":
                    float seconds;
                    Wait(float.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds) ? seconds : 1f);
                    break;
                case "tree":
                    _out.Write(Tree());
                    break;
                case "touch":
                    Touch(arg);
                    break;
                case "drag":
                    Drag(arg);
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
                case "gui":
                    Gui(arg, _out);
                    break;
                case "scene":
                    _out.WriteLine("[Host] scene " + SceneManager.GetActiveScene().name);
                    break;
                case "quit":
                    return false;
                default:
                    _out.WriteLine("[Host] commands: frames N, wait SECONDS, click NAME[#N], gui LABEL, type TEXT, field NAME TEXT, pick NAME OPTION|#N, toggle NAME on|off, slide NAME VALUE, touch X Y, drag X1 Y1 X2 Y2 [FRAMES], key NAME, pause, resume, scene, tree, quit");
                    break;
            }
            return true;
        }

        /// <summary>Presses a button as a player would: only an active, interactable one. NAME is an object's name or the
        /// end of its path (parent/child); several such buttons are told apart by #N (from 1, in the order tree prints
        /// them), else the command names them and presses none.</summary>
        private static void Click(string _arg, TextWriter _out)
        {
            int index;
            string name = SplitIndex(_arg, out index);
            List<Button> named = InTreeOrder<Button>().Where(b => Matches(b.transform, name)).ToList();
            List<Button> pressable = named.Where(b => b.isActiveAndEnabled && b.IsInteractable()).ToList();
            if (pressable.Count == 0)
            {
                _out.WriteLine("[Host] no button to press: " + _arg + string.Concat(named.Select(b => "; " + PathOf(b.transform)
                    + (b.isActiveAndEnabled ? " not interactable" : " not active"))));
            }
            else if (index > pressable.Count || (index == 0 && pressable.Count > 1))
            {
                _out.WriteLine("[Host] " + pressable.Count + " buttons " + name + ", name one: "
                    + string.Join(", ", pressable.Select((b, i) => name + "#" + (i + 1) + " (" + PathOf(b.transform) + ")")));
            }
            else
            {
                pressable[Math.Max(index, 1) - 1].OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
                EngineLoop.Step();
            }
        }

        /// <summary>Presses a button of an OnGUI panel (the engine stand-in runs no OnGUI): the active behaviours' OnGUI runs
        /// once with a click on the button of that label; a label no OnGUI drew is reported.</summary>
        private static void Gui(string _label, TextWriter _out)
        {
            GUI.QueueClick(_label);
            foreach (MonoBehaviour behaviour in InTreeOrder<MonoBehaviour>().Where(b => b.isActiveAndEnabled).ToList())
            {
                System.Reflection.MethodInfo onGui = behaviour.GetType().GetMethod("OnGUI", System.Reflection.BindingFlags.Instance
                    | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                try
                {
                    onGui?.Invoke(behaviour, null);
                }
                catch (System.Reflection.TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
            // A click no button took is taken back.
            if (GUI.Button(new Rect(), _label))
            {
                _out.WriteLine("[Host] no GUI button " + _label);
            }
            EngineLoop.Step();
        }

        /// <summary>Types into the input field being edited (or the only active one) as a player would: the text replaces
        /// what the field holds, then the keyboard's done ends the edit.</summary>
        private static void Type(string _text, TextWriter _out)
        {
            List<InputField> fields = InTreeOrder<InputField>().Where(f => f.isActiveAndEnabled && f.IsInteractable() && !f.readOnly).ToList();
            List<InputField> focused = fields.Where(f => f.isFocused).ToList();
            if (focused.Count == 1 || fields.Count == 1)
            {
                InputField field = focused.Count == 1 ? focused[0] : fields[0];
                field.ActivateInputField();
                field.text = _text;
                field.DeactivateInputField();
                EngineLoop.Step();
            }
            else
            {
                _out.WriteLine("[Host] " + (fields.Count == 0 ? "no input field to type into" : fields.Count + " input fields, none being edited: "
                    + string.Join(", ", fields.Select(f => PathOf(f.transform)))));
            }
        }

        /// <summary>Fills a form's control as a player would (an active, interactable one, named as click names a button):
        /// `field NAME TEXT` types into that input field and ends the edit, `pick NAME OPTION` picks a dropdown's option by its
        /// text or as #N (the Nth, from 1), `toggle NAME on|off` taps a toggle that is not already so, `slide NAME VALUE`
        /// drags a slider's handle to that value.</summary>
        private static void FormCommand(string _command, string _arg, TextWriter _out)
        {
            string[] nameAndValue = _arg.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string name = nameAndValue.Length > 0 ? nameAndValue[0] : "";
            string value = nameAndValue.Length > 1 ? nameAndValue[1].Trim() : "";
            if (_command == "field")
            {
                InputField field = Control<InputField>(name, _out, f => !f.readOnly);
                if (field != null)
                {
                    field.ActivateInputField();
                    field.text = value;
                    field.DeactivateInputField();
                }
            }
            else if (_command == "pick")
            {
                Dropdown dropdown = Control<Dropdown>(name, _out, d => true);
                if (dropdown == null)
                {
                    return;
                }
                int option = dropdown.options.FindIndex(o => o.text == value);
                int nth;
                if (option < 0 && value.StartsWith("#", StringComparison.Ordinal) && int.TryParse(value.Substring(1), out nth))
                {
                    option = nth - 1;
                }
                if (option < 0 || option >= dropdown.options.Count)
                {
                    _out.WriteLine("[Host] no option " + value + " in " + PathOf(dropdown.transform) + ": "
                        + string.Join(", ", dropdown.options.Select((o, i) => "#" + (i + 1) + " " + o.text)));
                    return;
                }
                dropdown.value = option;
            }
            else if (_command == "slide")
            {
                Slider slider = Control<Slider>(name, _out, t => true);
                float number;
                if (slider != null && float.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number))
                {
                    slider.value = number;
                }
            }
            else
            {
                Toggle toggle = Control<Toggle>(name, _out, t => true);
                if (toggle != null && toggle.isOn != (value == "on"))
                {
                    toggle.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
                }
            }
            EngineLoop.Step();
        }

        /// <summary>The active, interactable control of that type named NAME[#N]; else null, and the command names the
        /// controls it could mean.</summary>
        private static T Control<T>(string _arg, TextWriter _out, Func<T, bool> _usable) where T : Selectable
        {
            int index;
            string name = SplitIndex(_arg, out index);
            List<T> usable = InTreeOrder<T>().Where(c => Matches(c.transform, name) && c.isActiveAndEnabled && c.IsInteractable() && _usable(c)).ToList();
            if ((usable.Count == 1 && index <= 1) || (index > 0 && index <= usable.Count))
            {
                return usable[Math.Max(index, 1) - 1];
            }
            _out.WriteLine("[Host] " + (usable.Count == 0 ? "no " + typeof(T).Name + " " + name + " to use; active: "
                + string.Join(", ", InTreeOrder<T>().Where(c => c.isActiveAndEnabled).Select(c => PathOf(c.transform)))
                : usable.Count + " " + typeof(T).Name + "s " + name + ", name one: "
                + string.Join(", ", usable.Select((c, i) => name + "#" + (i + 1) + " (" + PathOf(c.transform) + ")"))));
            return null;
        }

        /// <summary>Lets seconds pass on the clock (the UnbiasedTime stand-in's) while the frames of those seconds run, so timed
        /// tasks fall due.</summary>
        private static void Wait(float _seconds)
        {
            int frames = Mathf.CeilToInt(_seconds / EngineLoop.deltaTime);
            for (int i = 0; i < frames; i++)
            {
                UnbiasedTime.offset += TimeSpan.FromSeconds(EngineLoop.deltaTime);
                EngineLoop.Step();
            }
        }

        private static string SplitIndex(string _arg, out int _index)
        {
            int hash = _arg.LastIndexOf('#');
            if (hash > 0 && int.TryParse(_arg.Substring(hash + 1), out _index))
            {
                return _arg.Substring(0, hash);
            }
            _index = 0;
            return _arg;
        }

        /// <summary>True when the object's name, or the end of its path, is the typed name.</summary>
        private static bool Matches(Transform _t, string _name)
        {
            string path = PathOf(_t);
            return path == _name || path.EndsWith("/" + _name, StringComparison.Ordinal);
        }

        private static string PathOf(Transform _t)
        {
            return _t.parent == null ? _t.name : PathOf(_t.parent) + "/" + _t.name;
        }

        /// <summary>The components of that type on the active objects, in the order tree prints them.</summary>
        private static IEnumerable<T> InTreeOrder<T>() where T : Component
        {
            foreach (GameObject root in UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.transform.parent == null))
            {
                foreach (T component in root.GetComponentsInChildren<T>(true))
                {
                    yield return component;
                }
            }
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

        /// <summary>A drag: the finger (and mouse button 0) goes down at the first point, moves to the second over the
        /// frames (default 10), then lifts there.</summary>
        private static void Drag(string _arg)
        {
            float[] v = _arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => { float f; return float.TryParse(s, out f) ? f : float.NaN; }).ToArray();
            if (v.Length < 4 || v.Take(4).Any(float.IsNaN))
            {
                return;
            }
            int frames = v.Length > 4 && v[4] >= 1f ? (int)v[4] : 10;
            Vector2 from = new Vector2(v[0], v[1]), to = new Vector2(v[2], v[3]), last = from;
            for (int i = 0; i <= frames + 1; i++)
            {
                Vector2 point = Vector2.Lerp(from, to, Mathf.Min(i, frames) / (float)frames);
                TouchPhase phase = i == 0 ? TouchPhase.Began : i > frames ? TouchPhase.Ended : TouchPhase.Moved;
                Input.mousePosition = new Vector3(point.x, point.y, 0f);
                Input.SetTouches(new UnityEngine.Touch { fingerId = 0, position = point, deltaPosition = point - last, phase = phase, tapCount = 1 });
                Input.SetMouseButton(0, phase != TouchPhase.Ended);
                EngineLoop.Step();
                last = point;
            }
            Input.SetTouches();
        }

        /// <summary>The active objects of every loaded scene, indented, with Text contents, toggles' states, sliders' values
        /// and, for what takes taps in the world (buildings, obstacles, fighters, grid cells, the map's mission buttons), its
        /// screen point.</summary>
        public static string Tree()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject root in UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.transform.parent == null))
            {
                Append(sb, root.transform, 0);
            }
            return sb.ToString();
        }

        private static bool TakesTaps(Transform _t)
        {
            return _t.GetComponent<AbstractFighter>() != null || _t.GetComponent<FENLAREXGridCell>() != null || _t.GetComponent<Building>() != null
                || _t.GetComponent<AbstractMissionButton>() != null
                || (_t.GetComponent<Collider>() != null && _t.GetComponentInParent<AbstractFighter>() == null && _t.name != "Floor");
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
            Toggle toggle = _t.GetComponent<Toggle>();
            if (toggle != null)
            {
                _sb.Append(toggle.isOn ? " [on]" : " [off]");
            }
            Slider slider = _t.GetComponent<Slider>();
            if (slider != null)
            {
                _sb.Append(" [").Append(slider.value.ToString(System.Globalization.CultureInfo.InvariantCulture)).Append(']');
            }
            Camera view = ScreenResolutionChanger.RtCamera != null ? ScreenResolutionChanger.RtCamera : Camera.main;
            if (view != null && TakesTaps(_t))
            {
                // Where a tap (touch X Y) lands on it: its position as the world camera shows it.
                Vector3 point = view.WorldToScreenPoint(_t.position);
                bool seen = point.z > 0f && point.x >= 0f && point.y >= 0f && point.x < Screen.width && point.y < Screen.height;
                _sb.Append(seen ? " @ " + Mathf.RoundToInt(point.x) + " " + Mathf.RoundToInt(point.y) : " @ off screen");
            }
            _sb.AppendLine();
            for (int i = 0; i < _t.childCount; i++)
            {
                Append(_sb, _t.GetChild(i), _depth + 1);
            }
        }
    }
}
