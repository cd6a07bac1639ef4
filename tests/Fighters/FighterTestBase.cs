using System;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// Shared start of the gladiator tests: a local save holding a city with its headquarters, a gladiator residence and
    /// a training building (and a wallet) is written as the game writes it; the program boots as the host does and opens
    /// the City, where the gladiator windows live. Gladiators are hired as the game hires them.
    /// </summary>
    public abstract class FighterTestBase : GameTest
    {
        protected readonly GameData save = new GameData();

        protected FighterTestBase()
        {
            Forget();
            GameFSM.gameData = null;
            GameFSM.userSaveGame = null;
            this.save.AddBuilding("hq", new BuildingData(new Vector3(0f, 0f, 0f), 1, "Headquarters"));
            BuildingData residence = new BuildingData(new Vector3(8f, 0f, 8f), 1, "GladiatorResidence");
            this.save.AddBuilding(residence.id, residence);
            BuildingData training = new BuildingData(new Vector3(-8f, 0f, 8f), 1, "SwordShieldTraining");
            this.save.AddBuilding(training.id, training);
            this.save.resources["GOLD"] = 5000;
            this.save.resources["HARD_COIN"] = 500;
            MarkFirstRunDone(this.save);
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

        /// <summary>Writes the save, boots and steps until the City is initialised.</summary>
        protected void BootCity()
        {
            LocalSaveGame<GameData>.Save(typeof(GameData).ToString(), this.save, ConversionMode.CompressedAndEncrypted);
            this.Boot();
            for (int i = 0; i < 20 && (CityManager.Instance == null || !CityManager.Instance.IsInitialized); i++)
            {
                EngineLoop.Step(30);
            }
            EngineLoop.Step(10);
        }

        /// <summary>A new player gladiator from the default preset, set at the given meta level with that level's
        /// experience, added to the city.</summary>
        protected CityFighter Hire(FighterTypes _type = FighterTypes.SWORD_SHIELD, int _metaLevel = 1)
        {
            FighterData data = FighterManager.Instance.GenerateAIFighterData(_type, _metaLevel, _metaLevel, true, 1f,
                Resources.Load<FighterPresetSO>("DefaultFighterPreset"), false);
            data.lvlData = FighterManager.Instance.GetLevelDataFromMetaLevel(_metaLevel);
            data.totalExperience = Mathf.FloorToInt(FighterManager.ExpModule.GetLevelTotalExp(_metaLevel));
            return CityManager.Instance.AddGladiator(data);
        }

        protected static void Click(RebornButton _button)
        {
            _button.Button.onClick.Invoke();
            EngineLoop.Step();
        }

        protected static int HardCoins()
        {
            return FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN);
        }
    }
}
