/*
 * Boots a prepared save through the map test base and edits its data in the callback before the
 * map is entered. Each test checks which map tutorial the scene's Tutorial activates, and that
 * pressing its dialog or its target ends it with no stage left active. The last test enters the
 * map twice and reads Tutorial.Instance again after the second entry.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>TUTORIAL-2: the world map's tutorials (the scene's Tutorial holds Resources/Tutorial/Stages/Map) start on
    /// their condition when the map is entered (Tutorial.Init in the WorldMap state) and run to their end.</summary>
    public class TutorialMapTests : MapTestBase
    {
        [Fact]
        public void CaravanTutorialStartsWhenTheFirstPathIsDoneAndEndsOnItsDialog()
        {
            this.BootAndEnterMap(_d =>
            {
                // One star on every mission of Path 0 completes the first path, which is the
                // caravan tutorial's condition.
                for (int i = 0; i < Host.MapScene.MISSIONS_PER_PATH; i++)
                {
                    _d.progress.SetCampaignResultStars(CAMPAIGN, "Path 0", "Path0Mission" + i, 1);
                }
            });
            Tutorial tutorial = Tutorial.Instance;
            Assert.IsType<CaravanTutorial>(tutorial.ActiveStage);
            Assert.True(TutorialPanel.Instance.gameObject.activeSelf);

            Tap(TutorialPanel.Instance.nextButton);

            Assert.True(tutorial.FindStage<CaravanTutorial>().consumed);
            Assert.True(tutorial.isTutorialDone<CaravanTutorial>());
            Assert.Null(tutorial.ActiveStage);
        }

        [Fact]
        public void FirstChallengeTutorialWaitsForTheNewChallengesThenPointsAtOneAndEndsOnItsClick()
        {
            Random.InitState(1);
            // Consuming the combat tutorial is what lets FirstChallengeTutorial start on entry,
            // and seed 1 keeps the generated challenges the same.
            this.BootAndEnterMap(_d => _d.MarkTutorialStageConsumed(typeof(SelectCombatGladiatorTutorial)));
            Tutorial tutorial = Tutorial.Instance;
            Assert.IsType<FirstChallengeTutorial>(tutorial.ActiveStage);

            Tap(TutorialPanel.Instance.nextButton);
            Tap(TutorialPanel.Instance.nextButton);
            RandomMissionButton challenge = MapManager.Instance.generateNormalChallenges.ChallengesButtonsCreated[0];
            // After two dialog pages the tutorial blocks other buttons while it points at the
            // first generated normal challenge; tapping that challenge ends the tutorial.
            Assert.True(GameFSM.tutorialHelper.blockingButtons);

            Tap(challenge.btn);

            Assert.True(tutorial.isTutorialDone<FirstChallengeTutorial>());
            Assert.Null(tutorial.ActiveStage);
        }

        [Fact]
        public void FirstEpicAndHardWaitForTheirChallengesToBeMadeOrFindThemMadeAndEndOnTheirDialog()
        {
            Random.InitState(1);
            this.BootAndEnterMap(_d =>
            {
                _d.MarkTutorialStageConsumed(typeof(SelectCombatGladiatorTutorial));
                _d.MarkTutorialStageConsumed(typeof(FirstChallengeTutorial));
                // Three normal and three hard wins are recorded before entry; with them, the map
                // has an epic challenge on entry, as the count check shows.
                for (int i = 0; i < 3; i++)
                {
                    _d.progress.AddChallengeWon(MatchDifficulties.NORMAL);
                    _d.progress.AddChallengeWon(MatchDifficulties.HARD);
                }
            });
            Tutorial tutorial = Tutorial.Instance;

            // The epic challenge was made on entry: the epic dialog shows, the hard one waits its turn.
            Assert.IsType<FirstEpicChallengeTutorial>(tutorial.ActiveStage);
            Assert.True(Campaign.GetRandomMatchsCount(MatchDifficulties.EPIC) > 0);
            Tap(TutorialPanel.Instance.nextButton);
            Assert.True(tutorial.isTutorialDone<FirstEpicChallengeTutorial>());
            Assert.False(tutorial.isTutorialDone<FirstHardChallengeTutorial>());

            // On the next entry the hard challenge made meanwhile is found: its dialog shows at once.
            this.EnterMap();
            // The re-entered map has its own Tutorial, so the reference is read again.
            tutorial = Tutorial.Instance;
            Assert.IsType<FirstHardChallengeTutorial>(tutorial.ActiveStage);
            Tap(TutorialPanel.Instance.nextButton);

            Assert.True(tutorial.isTutorialDone<FirstHardChallengeTutorial>());
            Assert.Null(tutorial.ActiveStage);
        }
    }
}
