using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Tests
{
    /// <summary>
    /// Shared start of the world map tests: the program is booted as the host does (a first run ends in the first
    /// combat), the save is prepared as a test needs, then the map is entered through GameFSM.GoToMapScene and the
    /// frames run until MapManager's entry sequence is back in idle with every stage done.
    /// </summary>
    public abstract class MapTestBase : GameTest
    {
        protected const string CAMPAIGN = "Default";

        protected MapTestBase()
        {
            GameFSM.gameData = null;
            GameFSM.userSaveGame = null;
            AbstractMissionButton.OnMissionButtonClicked = null;
            MissionChestInMap.OnMissionChestOpened = null;
            // The loaded saves are kept in statics across scenes (and across tests in one process).
            foreach (Type saved in new[] { typeof(GameData), typeof(UserLocalData), typeof(NorrizaMissionsDataModel) })
            {
                typeof(LocalSaveGame<>).MakeGenericType(saved).GetProperty("LoadedSaveGame").SetValue(null, null);
            }
        }

        /// <summary>A scene load a test started (to a combat, the city) is let finish before the engine is reset.</summary>
        public override void Dispose()
        {
            GameFSM game = GameFSM.Instance;
            if (game != null && game.fsm != null)
            {
                this.StepUntil(() => game.fsm.GetCurrentState() != game.loadingState, 600);
            }
            base.Dispose();
        }

        protected GameProgress.CampaignProgress Campaign
        {
            get { return GameFSM.gameData.progress.GetCampaignProgress(CAMPAIGN); }
        }

        /// <summary>Boots, lets the test change the save, then enters the map.</summary>
        protected void BootAndEnterMap(Action<GameData> _prepare = null)
        {
            this.BootToPlay();
            if (_prepare != null)
            {
                _prepare(GameFSM.gameData);
            }
            this.EnterMap();
        }

        /// <summary>Boots and runs frames until the game is playing (the first combat or the city).</summary>
        protected void BootToPlay()
        {
            this.Boot();
            Assert(this.StepUntil(() => GameFSM.Instance.fsm.GetCurrentState() == GameFSM.Instance.combatState
                || GameFSM.Instance.fsm.GetCurrentState() == GameFSM.Instance.cityState), "boot did not end in the first combat or the city");
            MarkFirstRunDone(GameFSM.gameData);
        }

        /// <summary>Goes to the world map and runs frames until its entry sequence has finished.</summary>
        protected void EnterMap()
        {
            MapManager previous = MapManager.Instance;
            GameFSM.Instance.GoToMapScene();
            Assert(this.StepUntil(() => MapManager.Instance != previous && MapManager.Instance != null
                && MapManager.Instance.Fsm != null && MapManager.Instance.IsIdle()), "map entry sequence did not finish");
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

        private static void Assert(bool _ok, string _message)
        {
            Xunit.Assert.True(_ok, _message + " (" + EngineLoop.lastException + ")");
        }

        /// <summary>A tap on a button as the player would: a UI button's onClick, or the tap message on a 3D button's collider.</summary>
        protected static void Tap(RebornButton _button)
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

        /// <summary>The buy-hard window stands in for a cost the player can't pay, and no combat starts until the shortfall is
        /// bought with its hard coins (the player holds 1000).</summary>
        protected static void BuyTheShortfall()
        {
            Xunit.Assert.True(FENLAREXBuyHardWindow.Instance.IsOpened);
            Xunit.Assert.NotSame(GameFSM.Instance.combatState, GameFSM.Instance.loadingState.nextState);
            int price = FENLAREXBuyHardWindow.Instance.hardButton.TotalHardCost;
            Xunit.Assert.True(price > 0);
            Tap(FENLAREXBuyHardWindow.Instance.hardButton.buyHardButton);
            Xunit.Assert.Equal(1000 - price, (int)FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN));
        }

        /// <summary>The snapshot the game handed to GameFSM.GoToCombatScene (the loading state holds it for the combat).</summary>
        protected static MatchSnapshot SnapshotSentToCombat()
        {
            GameFSM fsm = GameFSM.Instance;
            Xunit.Assert.Same(fsm.combatState, fsm.loadingState.nextState);
            return fsm.loadingState._newStateParameters["matchSnapshot"] as MatchSnapshot;
        }

        /// <summary>The caravan at a level, as the city saves it.</summary>
        protected static void SetCaravanLevel(GameData _data, int _level)
        {
            _data.AddBuilding("Caravan", new BuildingData { originalPrefab = "Caravan", id = "Caravan", level = _level });
        }

        protected static MissionPath Path(int _index)
        {
            return MapManager.Instance.paths[_index];
        }

        /// <summary>A gladiator in the team, healthy and free.</summary>
        protected static void AddGladiator(GameData _data)
        {
            _data.AddFighter(new FighterData { id = "gladiator-" + _data.fighters.Count, name = "Marcus", normalizedHealth = 1f });
        }

        protected static void SetResource(ResourceTypes _type, int _quantity)
        {
            FENLAREXResourcesManager manager = FENLAREXResourcesManager.Instance;
            manager.TrySubstract(new FENLAREXResourcesCollection(_type, manager.GetResource(_type)));
            manager.TryAdd(_type, _quantity, null, false, false);
        }

        protected static int HardCoins()
        {
            return (int)FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN);
        }

        /// <summary>A win of the current user in a match, as the combat hands it back.</summary>
        protected static MatchResult Win(MatchSnapshot _snapshot)
        {
            return new MatchResult
            {
                matchSnapshot = _snapshot,
                winner = new MatchSnapshot.MatchPlayerInfo { id = GameFSM.userSaveGame.GetUserInfo().GetUserId() },
                loser = new MatchSnapshot.MatchPlayerInfo { id = "AI" },
            };
        }
    }
}
