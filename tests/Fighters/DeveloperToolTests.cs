/*
 * Drives the developer scene's gladiator editor, setting a hired gladiator's rank and level
 * through its dropdowns and button. It then returns to the City scene through the menu's city
 * button. The test checks the resulting meta level, the experience, which level unlocks were
 * replayed, and that the game state machine is back in its city state.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>FIGHTERS-14: the developer scene's gladiator editor; the scene lists the gladiators when it opens and its
    /// button goes on to the City.</summary>
    public class DeveloperToolTests : FighterTestBase
    {
        [Fact]
        public void TheEditorSetsAGladiatorsLevelAndReplaysItsUnlocks()
        {
            this.BootCity();
            FighterData data = this.Hire().Data;
            GameFSM.Instance.GoToDeveloperScene();
            EngineLoop.Step(60);
            DeveloperMenu menu = DeveloperMenu.instance;

            // Single asserts that the scene lists exactly the one hired gladiator.
            FighterDeveloperInfo info = menu.fightersContainer.GetComponentsInChildren<FighterDeveloperInfo>().Single();
            info.openFighterDeveloperWindow.onClick.Invoke();
            FighterDeveloperWindow editor = menu.fighterDeveloperWindow;
            // Rank 1 and level 2 give meta level 12, at ten levels a rank, as the assertion below
            // expects.
            editor.rankDropdown.value = 1;
            editor.levelDropdown.value = 2;
            editor.changeLevelButton.onClick.Invoke();
            EngineLoop.Step();

            Assert.Equal(12, data.GetMetaLevel());
            // Total experience is set to the floored total for level 12.
            Assert.Equal(Mathf.FloorToInt(FighterManager.ExpModule.GetLevelTotalExp(12)), data.totalExperience);
            // Unlocks of levels up to 12 are replayed, while the rank-up is not granted.
            Assert.True(data.HasUnlock(UnlockTypes.ArmorPart));
            Assert.True(data.HasUnlock(UnlockTypes.PassiveSkill2));
            Assert.False(data.HasUnlock(UnlockTypes.RankUp));
            menu.transform.Find("cityButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            // Frames are stepped so the scene load and the state change can finish before the
            // checks.
            EngineLoop.Step(120);
            Assert.Equal("City", SceneManager.GetActiveScene().name);
            Assert.Same(GameFSM.Instance.cityState, GameFSM.Instance.fsm.GetCurrentState());
        }
    }
}
