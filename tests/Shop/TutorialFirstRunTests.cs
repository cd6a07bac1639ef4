/*
 * Plays a fresh save's first-run tutorial chain from start to finish by pressing the buttons a
 * player would press and stepping the engine between presses. StepUntil polls a condition frame by
 * frame up to a limit, Where builds the assertion message from the active stage and the engine
 * loop's last exception, and Listen records each completed stage type in completed. Stage numbers
 * are asserted after key clicks to pin each tutorial's progress, and Listen is called again after
 * the map and combat scenes load. The second test boots a prepared save instead and checks that
 * StatueTutorial is treated as done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>TUTORIAL-2: the first-run chain on a fresh save. After the first combat the City starts the Starting
    /// tutorial (the starting buildings, the city's name, building the residence), which hands over to the Statue tutorial
    /// (hiring the first gladiator, then the map button); the map starts MissionOne (the first campaign mission) and its
    /// combat SelectCombatGladiator (place a fighter and fight), whose end closes the three.</summary>
    public class TutorialFirstRunTests : CityTestBase
    {
        /// <summary>
        /// Holds stage types in the order OnTutorialComplete reported them, across every Tutorial
        /// instance that was subscribed.
        /// </summary>
        private readonly List<Type> completed = new List<Type>();

        private static bool StepUntil(Func<bool> _condition, int _maxFrames = 1500)
        {
            // Checks before each frame, so a condition that is already true costs no frame; the
            // final check lets a condition met on the last allowed frame still pass.
            for (int i = 0; i < _maxFrames && !_condition(); i++)
            {
                EngineLoop.Step();
            }
            return _condition();
        }

        private void Listen()
        {
            // Subscribes only to the Tutorial that is current at the call, which is why the test
            // calls it again once a new scene's Tutorial is in place.
            Tutorial.Instance.OnTutorialComplete += _stage => this.completed.Add(_stage);
        }

        private static string Where()
        {
            TutorialConsumableStage active = Tutorial.Instance == null ? null : Tutorial.Instance.ActiveStage;
            // Gives "none" when there is no tutorial or no active stage, otherwise StageType@step,
            // followed by the last engine exception.
            return (active == null ? "none" : active.GetType().Name + "@" + active.CurrentStage) + " " + EngineLoop.lastException;
        }

        [Fact]
        public void FirstRunLeadsFromTheNewCityThroughTheFirstHireAndMissionToTheFirstCombat()
        {
            // A fixed seed keeps the run's random draws the same every time.
            UnityEngine.Random.InitState(5);
            // A fresh save: the boot plays the first combat, whose end opens the City.
            this.Boot();
            Assert.True(StepUntil(() => GameFSM.Instance.fsm.GetCurrentState() == GameFSM.Instance.combatState), "no first combat");
            GameFSM.Instance.GoToCityScene();
            Assert.True(StepUntil(() => CityManager.Instance != null && CityManager.Instance.IsInitialized && Tutorial.Instance != null), "no city " + Where());
            this.Listen();

            // Starting: the starting buildings, the city's intro and two dialogs, the name, a dialog.
            Assert.True(Tutorial.Instance.ActiveStage is StartingTutorial, Where());
            Assert.NotNull(City.FindBuilding(UniqueBuildingTypes.HQ));
            // The build button is hidden at this point; the test clicks it later for the residence
            // step.
            Assert.False(CityHud.Instance.buildButton.gameObject.activeSelf);
            Assert.True(StepUntil(() => TutorialPanel.Instance != null && TutorialPanel.Instance.gameObject.activeSelf, 300), "no first dialog " + Where());
            Click(TutorialPanel.Instance.nextButton);
            Click(TutorialPanel.Instance.nextButton);
            // Two dialog pages lead to the name window, and the typed name is saved as the user's
            // name.
            Assert.True(CityHud.Instance.writeNameWindow.IsOpened, Where());
            CityHud.Instance.writeNameWindow.inputText.text = "Capua";
            Click(CityHud.Instance.writeNameWindow.okButton);
            Assert.Equal("Capua", GameFSM.userSaveGame.GetUserInfo().GetUserName());
            EngineLoop.Step(2);
            Click(TutorialPanel.Instance.nextButton);

            // The residence, from the build button and its tab, placed and confirmed, built, then completed on it.
            Click(CityHud.Instance.buildButton);
            Click(CityHud.Instance.constructionWindow.buttons[1]);
            Click(CityHud.Instance.constructionWindow.SearchBuildingInfo("GladiatorResidence").buildButton);
            EngineLoop.Step();
            // This tap, then OK, places and confirms the residence, after which the stage waits at
            // step 8 for the build to finish.
            Tap(new Vector3(-1000f, -1000f, 0f));
            Click(CityHud.Instance.placeBuildingsButtons.okButton);
            Building residence = City.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE);
            Assert.NotNull(residence);
            Assert.Equal(8, Tutorial.Instance.ActiveStage.CurrentStage);
            // Advancing server time one unit past the level-0 build time finishes the build and
            // moves the stage to 9; the task icon's upgrade button then completes
            // StartingTutorial.
            PassServerTime(residence.buildTaskProperty.levels[0].time + 1);
            Assert.Equal(9, Tutorial.Instance.ActiveStage.CurrentStage);
            Click(ManualTaskIcon.GetManualTaskIcon(residence).button_Upgrade);
            EngineLoop.Step(5);
            Assert.Contains(typeof(StartingTutorial), this.completed);

            // Statue: the residence, its hire button, a statue bought and opened, the gladiator hired and named.
            Assert.IsType<StatueTutorial>(Tutorial.Instance.ActiveStage);
            // The map button stays hidden through the Statue steps; it is shown only after the
            // hire.
            Assert.False(CityHud.Instance.mapButton.gameObject.activeSelf);
            Click(TutorialPanel.Instance.nextButton);
            EngineLoop.Step(60);
            TapBuilding(residence);
            Click(CityHud.Instance.buildingSelectedButtons.hireGladiatorButton);
            EngineLoop.Step(2);
            Assert.Equal(4, Tutorial.Instance.ActiveStage.CurrentStage);
            Click(TutorialPanel.Instance.nextButton);
            GladiatorsHiringWindow hiring = CityHud.Instance.gladiatorHiringWindow;
            // The hire costs hard coins, so the balance must cover the button's total cost; a
            // buy-sell window, if one opens, is accepted.
            Assert.True(Res(ResourceTypes.HARD_COIN) >= hiring.hardButton.TotalHardCost, Where());
            Click(hiring.hardButton.buyHardButton);
            if (FENLAREXBuySellWindow.Instance != null && FENLAREXBuySellWindow.Instance.IsOpened)
            {
                Click(FENLAREXBuySellWindow.Instance.acceptButton);
            }
            Assert.Equal(7, Tutorial.Instance.ActiveStage.CurrentStage);
            Click(hiring.openButton);
            GladiatorPresentationWindow presentation = CityHud.Instance.gladiatorPresentationWindow;
            // The presentation window's FSM goes through select skill, add-or-retire, name and
            // show-off in turn, and each wait allows up to 600 frames.
            Assert.True(StepUntil(() => presentation.Fsm.GetCurrentState() == presentation.selectSkillState, 600), Where());
            Click(CityHud.Instance.skillSelectionWindow.GetComponentsInChildren<SkillInfo>().First().selectButton);
            Assert.True(StepUntil(() => presentation.Fsm.GetCurrentState() == presentation.addOrRetireState, 600), Where());
            Assert.Equal(9, Tutorial.Instance.ActiveStage.CurrentStage);
            Click(presentation.addOrRetireState.hireFighterButton);
            Assert.True(StepUntil(() => presentation.Fsm.GetCurrentState() == presentation.selectNameState, 600), Where());
            CityHud.Instance.writeNameWindow.inputText.text = "Spartacus";
            Click(CityHud.Instance.writeNameWindow.okButton);
            Assert.True(StepUntil(() => presentation.Fsm.GetCurrentState() == presentation.showOffState, 600), Where());
            Click(presentation.showOffState.exitButton);
            // Leaving the show-off state moves the stage to 11, with exactly one fighter carrying
            // the typed name.
            Assert.True(StepUntil(() => Tutorial.Instance.ActiveStage.CurrentStage == 11, 600), Where());
            Assert.Equal("Spartacus", GameFSM.gameData.fighters.Single().name);
            EngineLoop.Step(2);
            Click(TutorialPanel.Instance.nextButton);
            Assert.True(CityHud.Instance.mapButton.gameObject.activeSelf);
            Click(CityHud.Instance.mapButton);

            // MissionOne: on the map, a dialog, the first mission of the first path and its buy button.
            Assert.True(StepUntil(() => MapManager.Instance != null && MapManager.Instance.Fsm != null && Tutorial.Instance != null
                && Tutorial.Instance.ActiveStage is MissionOneTutorial && TutorialPanel.Instance != null && TutorialPanel.Instance.gameObject.activeSelf, 3000), "no mission one " + Where());
            this.Listen();
            Click(TutorialPanel.Instance.nextButton);
            Assert.Equal(2, Tutorial.Instance.ActiveStage.CurrentStage);
            // The first mission of the first path opens the mission window at step 3, and its buy
            // button starts the combat.
            Click(MapManager.Instance.paths[0].campaignMissions[0].uiBtn.btn);
            Assert.True(StepUntil(() => MapHud.Instance.campaignMissionWindow.IsOpened, 300), Where());
            Assert.Equal(3, Tutorial.Instance.ActiveStage.CurrentStage);
            Click(MapHud.Instance.campaignMissionWindow.costButton.buyButton);

            // SelectCombatGladiator: in the mission's combat, the gladiator's card, a cell of the arena, the fight button.
            Assert.True(StepUntil(() => CombatManager.Instance != null && Tutorial.Instance != null && Tutorial.Instance.ActiveStage is SelectCombatGladiatorTutorial
                && Tutorial.Instance.ActiveStage.CurrentStage == 1, 3000), "no combat tutorial " + Where());
            this.Listen();
            NewCombatHud hud = CombatManager.Instance.GetCombatHud();
            // The card takes taps once its gladiator's model has loaded.
            EngineLoop.Step(30);
            Click(hud.placeFightersState.fightersScroll[0].button);
            Assert.Equal(2, Tutorial.Instance.ActiveStage.CurrentStage);
            Assert.Same(CombatManager.Instance.placeFighterState, CombatManager.Instance.Fsm.GetCurrentState());
            // Holds the mouse down for one frame at the screen point of world position (-3, 0, 0),
            // projected through RtCamera; this places the fighter and moves the stage to 3.
            Input.mousePosition = ScreenResolutionChanger.RtCamera.WorldToScreenPoint(new Vector3(-3f, 0f, 0f));
            Input.SetMouseButton(0, true);
            EngineLoop.Step();
            Input.SetMouseButton(0, false);
            Assert.True(StepUntil(() => Tutorial.Instance.ActiveStage.CurrentStage == 3, 300), "not placed " + Where());
            Click(hud.placeFightersState.toCombatButton);
            Assert.Equal(4, Tutorial.Instance.ActiveStage.CurrentStage);
            // The combat runs on its own for up to 8000 frames until it has match results.
            Assert.True(StepUntil(() => CombatManager.Instance.MatchResults != null, 8000), "no result " + Where());
            EngineLoop.Step(5);
            // The end of the combat completes SelectCombatGladiator and leaves MissionOne and
            // Statue marked done.
            Assert.Contains(typeof(SelectCombatGladiatorTutorial), this.completed);
            Assert.True(Tutorial.Instance.isTutorialDone<MissionOneTutorial>());
            Assert.True(Tutorial.Instance.isTutorialDone<StatueTutorial>());
        }

        [Fact]
        public void StatueIsSkippedOnASaveWhoseFirstMissionIsDone()
        {
            // A level-1 residence exists and the Statue stage is set to unconsumed before the city
            // boots.
            this.AddBuilding("GladiatorResidence", 1, new Vector3(8f, 0f, 8f));
            this.save.tutorialStages[typeof(StatueTutorial)].consumed = false;
            this.BootCity();

            // Statue still counts as done and never becomes active, and the map button is shown
            // without it.
            Assert.True(Tutorial.Instance.isTutorialDone<StatueTutorial>());
            Assert.False(Tutorial.Instance.ActiveStage is StatueTutorial);
            Assert.True(CityHud.Instance.mapButton.gameObject.activeSelf);
        }
    }
}
