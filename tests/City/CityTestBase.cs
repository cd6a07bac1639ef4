using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Reborn.TaskManaging;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// Shared start of the city tests: a local save holding a city (buildings, wallet) is written as the game writes
    /// it, then the program boots as the host does and, the save not being a first run, opens the City.
    /// </summary>
    public abstract class CityTestBase : GameTest
    {
        protected readonly GameData save = new GameData();
        protected readonly BuildingData hq;

        protected CityTestBase()
        {
            Forget();
            GameFSM.gameData = null;
            GameFSM.userSaveGame = null;
            this.hq = this.AddBuilding("Headquarters", 1, new Vector3(0f, 0f, 0f));
            this.save.resources["GOLD"] = 800;
            this.save.resources["WOOD"] = 800;
            this.save.resources["HARD_COIN"] = 100;
            MarkFirstRunDone(this.save);
            // The server time offset an earlier online session stored: the server clock runs offline.
            PlayerPrefs.SetString("TIME_OFFSET_SERVER", TimeSpan.Zero.ToString());
            PlayerPrefs.Save();
        }

        public override void Dispose()
        {
            base.Dispose();
            Forget();
        }

        /// <summary>The save files the game keeps loaded between scenes are read again by the next test.</summary>
        private static void Forget()
        {
            LocalSaveGame<GameData>.OverwriteData(null);
            LocalSaveGame<UserLocalData>.OverwriteData(null);
        }

        protected BuildingData AddBuilding(string _prefab, int _level, Vector3 _position)
        {
            BuildingData data = new BuildingData(_position, _level, _prefab);
            this.save.AddBuilding(data.id, data);
            return data;
        }

        /// <summary>Writes the save, boots and steps until the City is initialised; then, unless kept, answers the
        /// questions asked on entry.</summary>
        protected void BootCity(bool _keepPopUps = false)
        {
            LocalSaveGame<GameData>.Save(typeof(GameData).ToString(), this.save, ConversionMode.CompressedAndEncrypted);
            this.Boot();
            for (int i = 0; i < 20 && (CityManager.Instance == null || !CityManager.Instance.IsInitialized); i++)
            {
                EngineLoop.Step(30);
            }
            EngineLoop.Step(10);
            if (!_keepPopUps)
            {
                DismissPopUps();
            }
        }

        /// <summary>Answers no to the questions the city asks on entry (the notification permission), as a player would.</summary>
        protected static void DismissPopUps()
        {
            for (int i = 0; i < 5 && CityHud.Instance.yesNoWindow.IsOpened; i++)
            {
                Click(CityHud.Instance.yesNoWindow.noButton);
                EngineLoop.Step(5);
            }
        }

        protected static CityManager City
        {
            get { return CityManager.Instance; }
        }

        protected static int Res(ResourceTypes _type)
        {
            return FENLAREXResourcesManager.Instance.GetResource(_type);
        }

        protected static List<Task<TaskTypes>> Tasks(AbstractEntity _source, TaskTypes _type)
        {
            return TaskManager<TaskTypes>.Instance.GetActiveTasksFromSource(_source, _type);
        }

        protected static Building Catalogue(string _name)
        {
            return City.availableBuildings.First(b => b.name == _name);
        }

        /// <summary>Server time moves on by the given seconds (as if that much time had passed), then a frame runs.</summary>
        protected static void PassServerTime(double _seconds)
        {
            FieldInfo field = typeof(TimeManager).GetField("initialServerTime", BindingFlags.Instance | BindingFlags.NonPublic);
            field.SetValue(TimeManager.Instance, ((DateTime)field.GetValue(TimeManager.Instance)).AddSeconds(_seconds));
            EngineLoop.Step(2);
        }

        /// <summary>A press and release of the mouse (a tap) at a screen point.</summary>
        internal static void Tap(Vector3 _screen)
        {
            Input.mousePosition = _screen;
            Input.SetMouseButton(0, true);
            EngineLoop.Step();
            Input.SetMouseButton(0, false);
            EngineLoop.Step(2);
        }

        /// <summary>The player looks at the building from above and taps it.</summary>
        internal static void TapBuilding(Building _building)
        {
            Transform view = ScreenResolutionChanger.RtCamera.transform;
            view.position = _building.transform.position + new Vector3(0f, 10f, -10f);
            view.LookAt(_building.transform.position);
            Tap(ScreenResolutionChanger.RtCamera.WorldToScreenPoint(_building.transform.position));
            EngineLoop.Step(2);
        }

        /// <summary>The City entered again from the game (as on a return from another scene), stepped until it is initialised.</summary>
        protected static void ReenterCity()
        {
            CityManager previous = CityManager.Instance;
            GameFSM.Instance.GoToCityScene();
            for (int i = 0; i < 40 && (CityManager.Instance == previous || CityManager.Instance == null || !CityManager.Instance.IsInitialized); i++)
            {
                EngineLoop.Step(15);
            }
            EngineLoop.Step(10);
        }

        /// <summary>A new building from the catalogue, dropped where it stands and confirmed with the Ok button.</summary>
        protected static void PlaceAndConfirm(string _name)
        {
            City.PlaceTempBuilding(Catalogue(_name));
            EngineLoop.Step();
            Tap(new Vector3(-1000f, -1000f, 0f));
            Click(CityHud.Instance.placeBuildingsButtons.okButton);
        }

        /// <summary>A tap as the player's button makes it: a UI button's click, or the tap on a 3D button's collider.</summary>
        protected static void Click(RebornButton _button)
        {
            if (_button.Button != null)
            {
                _button.Button.onClick.Invoke();
            }
            else
            {
                _button.SendMessage("OnMouseUpAsButton");
            }
            EngineLoop.Step();
        }
    }
}
