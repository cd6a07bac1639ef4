using System;
using System.Collections.Generic;
using System.Reflection;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Tests
{
    /// <summary>
    /// Shared start of the shop and tutorial tests: the game's statics that outlive a scene (the store controller, the
    /// loaded save) are cleared and the program is booted as the host does.
    /// </summary>
    public abstract class ShopTestBase : GameTest
    {
        protected ShopTestBase()
        {
            ClearStatic(typeof(ShopManager), "unityStoreController");
            ClearStatic(typeof(ShopManager), "unityStoreExtensionProvider");
            ClearStatic(typeof(ShopManager), "instance");
            GameFSM.gameData = null;
            GameFSM.userSaveGame = null;
            LocalSaveGame<GameData>.OverwriteData(null);
            LocalSaveGame<UserLocalData>.OverwriteData(null);
            LocalSaveGame<NorrizaMissionsDataModel>.OverwriteData(null);
        }

        private static void ClearStatic(System.Type _type, string _field)
        {
            _type.GetField(_field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }

        /// <summary>Boots; the boot has loaded the save (LocalInitState) and started the store (FinalInit).</summary>
        protected FENLAREXShopManager BootStore()
        {
            this.Boot();
            // The boot goes on to the first scene after Splash (the first combat on a first run): wait for it to settle.
            for (int i = 0; i < 3000 && (SceneManager.GetActiveScene().name == "Splash" || SceneLoader.AlreadyLoading); i += 10)
            {
                EngineLoop.Step(10);
            }
            Xunit.Assert.NotNull(GameFSM.gameData);
            MarkFirstRunDone(GameFSM.gameData);
            Xunit.Assert.NotNull(ShopManager.Instance.GetShopInfoProductById("hard_coin_pack_0"));
            return (FENLAREXShopManager)ShopManager.Instance;
        }

        /// <summary>Goes to the City as the game does (GameFSM.GoToCityScene) and waits for it to load.</summary>
        protected static void GoToCityScene()
        {
            GameFSM.Instance.GoToCityScene();
            for (int i = 0; i < 600 && (SceneManager.GetActiveScene().name != "City" || SceneLoader.AlreadyLoading); i += 10)
            {
                EngineLoop.Step(10);
            }
            EngineLoop.Step();
            Xunit.Assert.Equal("City", SceneManager.GetActiveScene().name);
        }

        /// <summary>Opens the first arena through the host's scene table (the game state becomes Combat).</summary>
        protected static void LoadArena()
        {
            if (GameFSM.Instance.ActualGameState() != GameFSM.GameStates.Combat)
            {
                SceneManager.LoadScene(Host.Scenes.BATTLE_SCENES[0]);
                EngineLoop.Step(2);
            }
        }

        protected static NorrizaShopItem Item(string _inGameName)
        {
            return ShopManager.Instance.ShopItems.Find(x => x.inGameItemName == _inGameName);
        }

        /// <summary>A tap on a game button: its UI Button's click, or the tap on a 3D button's collider.</summary>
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

        protected static int HardCoins()
        {
            return (int)FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN);
        }
    }
}
