using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Tests
{
    /// <summary>
    /// Shared start of the gladiator tests: the loaded save is cleared, the program is booted as the host does and taken
    /// to the City (the scene the gladiator windows live in), where gladiators are hired as the game hires them.
    /// </summary>
    public abstract class FighterTestBase : GameTest
    {
        protected FighterTestBase()
        {
            GameFSM.gameData = null;
            GameFSM.userSaveGame = null;
        }

        protected void BootCity()
        {
            this.Boot();
            for (int i = 0; i < 1200 && (CityManager.Instance == null || SceneManager.GetActiveScene().name != "City"); i += 50)
            {
                if (i == 600)
                {
                    GameFSM.Instance.GoToCityScene();
                }
                EngineLoop.Step(50);
            }
            EngineLoop.Step(30);
        }

        /// <summary>A new player gladiator from the default preset at the given meta level, added to the city.</summary>
        protected CityFighter Hire(FighterTypes _type = FighterTypes.SWORD_SHIELD, int _metaLevel = 1)
        {
            FighterData data = FighterManager.Instance.GenerateAIFighterData(_type, _metaLevel, _metaLevel, true, 1f,
                Resources.Load<FighterPresetSO>("DefaultFighterPreset"), false);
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
