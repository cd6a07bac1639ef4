using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Boot
{
    /// <summary>
    /// BOOT-11: a first run's first combat plays the scripted intro (Intro1): the camera cuts moved on by taps, the
    /// healing lesson, the spear's scripted attack, the stun-jump lesson, the victory orbit with the logo
    /// (IntroEndsLogo), and a tap on the logo leaves for the city, whose first run starts the Starting tutorial; the host's
    /// first-run command file plays it all by typed commands.
    /// </summary>
    public class IntroTests : BootTestBase
    {
        [Fact]
        public void FirstRun_PlaysTheIntroThroughItsLessonsToTheLogoAndTheCity()
        {
            UnityEngine.Random.InitState(11);
            this.Boot(1);
            Assert.True(this.StepUntil(() => CombatManager.Instance != null && CombatManager.Instance.MatchIntro != null
                && CombatManager.Instance.MatchIntro.AlreadyInitialized), "the intro did not start: " + EngineLoop.lastException);
            Intro1 intro = Assert.IsType<Intro1>(CombatManager.Instance.MatchIntro);
            Assert.True(Camera.main.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Intro_Camera_Cut_1"));

            Assert.True(this.TapUntil(() => Tutorial.Instance.ActiveStage is AddHealthTutorial), "the cuts did not reach the healing lesson");
            AbstractFighter player = CombatManager.Instance.GetFighters(true)[0];
            this.UseLessonSkill(((AddHealthTutorial)Tutorial.Instance.ActiveStage).skillToActive, player, player);

            // The spear attacks with a scripted losing roll and falls to the player's counter; then the stun-jump lesson.
            Assert.True(this.StepUntil(() => Tutorial.Instance.ActiveStage is StunJumpTutorial), "the stun-jump lesson did not start");
            AbstractFighter[] alive = CombatManager.Instance.GetFighters(false).Where(f => !f.IsDead()).ToArray();
            Assert.Single(alive);
            this.UseLessonSkill(((StunJumpTutorial)Tutorial.Instance.ActiveStage).skillToActive, player, alive[0]);

            Assert.True(this.StepUntil(() => intro.introEndsLogo.HasEnded), "the logo did not show");
            Assert.True(alive[0].IsDead());
            Assert.True(this.TapUntil(() => this.State == this.Game.cityState), "a tap on the logo did not lead to the city");
            // The new city starts the first run's Starting tutorial.
            Assert.True(this.StepUntil(() => CityManager.Instance != null && CityManager.Instance.IsInitialized && Tutorial.Instance != null
                && Tutorial.Instance.ActiveStage is StartingTutorial), "the city did not start the Starting tutorial: " + EngineLoop.lastException);
        }

        /// <summary>The host's command file (host/first-run.txt) plays a first run by typed commands alone: the intro's lessons
        /// by taps on the fighters, the City's first-run tutorials (the city's name typed, the residence built, the first hire
        /// named, the first mission fought), back to the City. Every click and type finds what a player could press.</summary>
        [Fact]
        public void FirstRun_TheHostsCommandFilePlaysFromTheIntroToTheCity()
        {
            string folder = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(folder, "host", "first-run.txt")))
            {
                folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
            }
            this.Boot();
            StringWriter output = new StringWriter();
            try
            {
                foreach (string line in File.ReadLines(Path.Combine(folder, "host", "first-run.txt")))
                {
                    if (!Host.Program.Command(line.Trim(), output))
                    {
                        break;
                    }
                }
            }
            finally
            {
                UnbiasedTime.offset = TimeSpan.Zero;
            }
            Assert.Equal("[Host] scene City", output.ToString().Trim());
            Assert.Equal("City", SceneManager.GetActiveScene().name);
            Assert.True(Tutorial.Instance.isTutorialDone<SelectCombatGladiatorTutorial>());
            Assert.Equal("Capua", GameFSM.userSaveGame.GetUserInfo().GetUserName());
            Assert.Equal("Spartacus", GameFSM.gameData.fighters.Single().name);
        }

        /// <summary>Taps the screen every 20 frames until the condition holds.</summary>
        private bool TapUntil(Func<bool> _condition, int _maxFrames = 1500)
        {
            for (int i = 0; i < _maxFrames && !_condition(); i++)
            {
                Input.SetMouseButton(0, i % 20 == 0);
                EngineLoop.Step();
            }
            Input.SetMouseButton(0, false);
            return _condition();
        }

        /// <summary>The player taps the lesson's skill button, then drops the skill on the target (a drop ends in
        /// SkillsManager.ApplyActiveSkill).</summary>
        private void UseLessonSkill(ActiveSkillSO _skill, AbstractFighter _executer, AbstractFighter _target)
        {
            SkillCombatInfo button = UnityEngine.Object.FindObjectsOfType<SkillCombatInfo>().First(i => i.Skill == _skill);
            button.rebornButton.Button.onClick.Invoke();
            Assert.True(CombatManager.Instance.SkillsManager.ApplyActiveSkill(_skill, _executer, _target, _target.transform.position, false));
        }
    }
}
