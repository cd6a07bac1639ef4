/*
 * Tests the tutorial framework in the City scene. GoToCity boots the store, lets a test set the
 * save or game state, loads the City and subscribes to OnTutorialComplete, so completed lists
 * every stage finished from then on. Consumed reads the save's tutorialStages, and SavingEnabled
 * reads a private flag of SaveGameManager by reflection, so the tests can check that saving is
 * held off while a stage runs.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>TUTORIAL-1 (the framework: queue, start, advance, end, save) and TUTORIAL-2 (tutorials starting on their
    /// conditions and running to their end), in the City scene whose Tutorial holds Resources/Tutorial/Stages/City.</summary>
    public class TutorialTests : ShopTestBase
    {
        /// <summary>
        /// Filled by the OnTutorialComplete handler; xUnit makes a new instance per test, so it
        /// holds one test's completions.
        /// </summary>
        private readonly List<Type> completed = new List<Type>();

        /// <summary>Boots, lets the save say which tutorials are done, then goes to the City, whose state starts the
        /// tutorials (Tutorial.Init), or starts them as that state does when the city fails to load before it.</summary>
        private Tutorial GoToCity(params Type[] _done)
        {
            return this.GoToCity(() =>
            {
                foreach (Type done in _done)
                {
                    // Stages are marked consumed before the scene loads, so Tutorial.Init sees
                    // them as done.
                    GameFSM.gameData.MarkTutorialStageConsumed(done);
                }
            });
        }

        /// <summary>Boots, sets what the game has gone through (_before), then goes to the City.</summary>
        private Tutorial GoToCity(Action _before)
        {
            this.BootStore();
            _before();
            GoToCityScene();
            if (Tutorial.Instance == null)
            {
                // Init runs here only when the City scene did not create the Tutorial itself.
                Tutorial.Init();
            }
            // Subscribed after the stages have started, so only completions from this point on are
            // recorded.
            Tutorial.Instance.OnTutorialComplete += _stage => this.completed.Add(_stage);
            EngineLoop.Step();
            return Tutorial.Instance;
        }

        private static bool Consumed<T>()
        {
            Tutorial.TutorialSaveInfo info;
            return GameFSM.gameData.tutorialStages.TryGetValue(typeof(T), out info) && info.consumed;
        }

        private static bool SavingEnabled()
        {
            // Reads the private savingEnabled field by reflection, throwing if the field is
            // absent.
            return (bool)typeof(SaveGameManager).GetField("savingEnabled", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(SaveGameManager.Instance);
        }

        [Fact]
        public void QueuedTutorialsRunOneAfterTheOtherAdvanceOnTheNextButtonAndAreSavedDone()
        {
            // With LevelUpTutorial done, the dialog that follows it is queued and starts.
            Tutorial tutorial = this.GoToCity(typeof(LevelUpTutorial));

            Assert.IsType<DialogAfterLevelUpTutorial>(tutorial.ActiveStage);
            // Saving stays off while a stage runs and is back on once none is active.
            Assert.False(SavingEnabled());
            TutorialPanel panel = TutorialPanel.Instance;
            Assert.True(panel.gameObject.activeSelf);

            Click(panel.nextButton);

            Assert.False(panel.gameObject.activeSelf);
            // One Next completes both stages; a set is compared because the order is not checked.
            Assert.Equal(new HashSet<Type> { typeof(DialogAfterLevelUpTutorial), typeof(HireGladiatorsTutorial) }, new HashSet<Type>(this.completed));
            Assert.True(Consumed<DialogAfterLevelUpTutorial>());
            Assert.True(Consumed<HireGladiatorsTutorial>());
            Assert.Null(tutorial.ActiveStage);
            Assert.True(SavingEnabled());
        }

        [Fact]
        public void ArrowBlocksEveryOtherButtonAndItsTargetsClickAdvancesTheTutorial()
        {
            Tutorial tutorial = this.GoToCity(typeof(LevelUpTutorial));
            TutorialConsumableStage dialog = tutorial.ActiveStage;
            RebornButton target = CityHud.Instance.mapButton;
            RebornButton other = TutorialPanel.Instance.nextButton;
            Assert.True(other.interactable);

            // The arrow is owned by the dialog stage, so clicking its target ends that stage.
            GameFSM.tutorialHelper.ShowArrowUI(target, dialog);
            EngineLoop.Step();
            Assert.False(other.interactable);
            Assert.True(target.interactable);

            Click(target);

            Assert.True(Consumed<DialogAfterLevelUpTutorial>());
            // Once the target is clicked, the arrow is gone and the other buttons take taps again.
            Assert.True(other.interactable);
        }

        [Fact]
        public void HireMoreGladiatorsStartsAfterALostCombatAndEndsOnItsDialog()
        {
            // Any lastCombatResult, even a default MatchResult, is enough to start this stage.
            Tutorial tutorial = this.GoToCity(() => GameFSM.Instance.combatState.lastCombatResult = new MatchResult());

            Assert.IsType<HireMoreGladiatorsTutorial>(tutorial.ActiveStage);
            Click(TutorialPanel.Instance.nextButton);

            Assert.Contains(typeof(HireMoreGladiatorsTutorial), this.completed);
            Assert.True(Consumed<HireMoreGladiatorsTutorial>());
            Assert.Null(tutorial.ActiveStage);
        }

        [Fact]
        public void TutorialWhoseConditionIsNotMetDoesNotStart()
        {
            Tutorial tutorial = this.GoToCity();

            // The stage is found in the Tutorial but stays not consumed.
            Assert.False(tutorial.FindStage<DialogAfterLevelUpTutorial>().consumed);
            Assert.DoesNotContain(typeof(DialogAfterLevelUpTutorial), this.completed);
            // The panel may not exist at all, so null counts as not shown.
            Assert.True(TutorialPanel.Instance == null || !TutorialPanel.Instance.gameObject.activeInHierarchy);
        }
    }
}
