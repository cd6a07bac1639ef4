/*
 * Boots a played save into the City and then moves between scenes through GameFSM calls, checking
 * the active scene and which SceneTransition prefabs appeared on the way. StepTo polls once per
 * frame, adding the name of any SceneTransition it finds to the shared transitions list until the
 * wanted state is entered. BootCity clears that list only after the splash transition has gone, so
 * each test sees only the transitions of its own moves. The restart test expects a new GameFSM
 * instance and a new CityManager to come up in the City.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Boot
{
    /// <summary>BOOT-5: scene navigation with its transitions, and the restart.</summary>
    public class BootNavigationTests : BootTestBase
    {
        /// <summary>
        /// Transition object names in the order they were first seen, each only once, such as
        /// "CloudsTransition(Clone)".
        /// </summary>
        private readonly List<string> transitions = new List<string>();

        /// <summary>Runs frames until the game is in the given state, noting each transition object seen on the way.</summary>
        private void StepTo(FSM.FSMState _state)
        {
            Assert.True(this.StepUntil(() =>
            {
                SceneTransition transition = UnityEngine.Object.FindObjectOfType<SceneTransition>();
                // A transition object lives for many frames, so without the Contains check its
                // name would be added once per frame.
                if (transition != null && !this.transitions.Contains(transition.name))
                {
                    this.transitions.Add(transition.name);
                }
                return this.State == _state;
            }), "not reached " + _state.GetType().Name + ": " + string.Join(",", this.entered) + " " + EngineLoop.lastException);
            // Ten more frames run after the state is reached before the test continues.
            EngineLoop.Step(10);
        }

        private void BootCity()
        {
            LocalSaveGame<GameData>.Save(typeof(GameData).ToString(), PlayedSave(), ConversionMode.CompressedAndEncrypted);
            this.Boot(0);
            this.StepTo(this.Game.cityState);
            Assert.True(this.StepUntil(() => CityManager.Instance != null && CityManager.Instance.IsInitialized), "city not initialised: " + EngineLoop.lastException);
            Assert.Equal(new[] { "SplashToGameTransition(Clone)" }, this.transitions);
            // The splash transition can outlive the state change; if it were still present after
            // the Clear below, the next StepTo would record it as part of the test's own move.
            Assert.True(this.StepUntil(() => UnityEngine.Object.FindObjectOfType<SceneTransition>() == null, 300), "the splash transition stays");
            this.transitions.Clear();
        }

        [Fact]
        public void CityToWorldMapAndBackGoThroughTheClouds()
        {
            this.BootCity();

            this.Game.GoToMapScene();
            this.StepTo(this.Game.mapState);
            Assert.Equal("WorldMap", SceneManager.GetActiveScene().name);
            this.Game.GoToCityScene();
            this.StepTo(this.Game.cityState);

            Assert.Equal("City", SceneManager.GetActiveScene().name);
            // A single entry after two moves means both legs showed only the clouds transition,
            // because names already in the list are not added again.
            Assert.Equal(new[] { "CloudsTransition(Clone)" }, this.transitions);
        }

        [Fact]
        public void CombatFromTheCityReturnsToTheCity()
        {
            this.BootCity();
            CampaignMatch match = Resources.Load<CampaignMatch>("Matches/CampaignMatches/FirstCombatMission/FirstCombatMission");
            // The snapshot built from the campaign asset at NORMAL difficulty carries the name of
            // the scene that combat loads, which is checked below.
            MatchSnapshot snapshot = MatchsFactory.Instance.GenerateMatchSnapshot(match, MatchDifficulties.NORMAL, true);

            this.Game.GoToCombatScene(snapshot);
            this.StepTo(this.Game.combatState);
            Assert.Equal(snapshot.scene, SceneManager.GetActiveScene().name);
            // The City was the scene before combat, so returning must land in cityState.
            this.Game.ReturnToPreviousScene();
            this.StepTo(this.Game.cityState);

            Assert.Equal("City", SceneManager.GetActiveScene().name);
            Assert.Equal(new[] { "DefaultTransition(Clone)" }, this.transitions);
        }

        [Fact]
        public void RestartGameBootsAgainIntoTheCity()
        {
            this.BootCity();
            CityManager before = CityManager.Instance;
            GameFSM first = this.Game;

            first.RestartGame();
            // Everything but the kept services is destroyed and Splash boots a new GameFSM into the city again.
            Assert.True(this.StepUntil(() => this.Game != null && this.Game != first && this.State == this.Game.cityState),
                string.Join(",", this.entered) + " " + EngineLoop.lastException);

            Assert.Equal("RestartState", this.entered[this.entered.Count - 1]);
            // An InitCount of 1 shows that the new GameFSM counts its initialisations from zero
            // instead of carrying on from the old one.
            Assert.Equal(1, this.Game.InitCount);
            Assert.Equal("City", SceneManager.GetActiveScene().name);
            // Requiring a different CityManager instance proves the City was built again rather
            // than kept.
            Assert.True(this.StepUntil(() => CityManager.Instance != null && CityManager.Instance != before && CityManager.Instance.IsInitialized));
        }
    }
}
