using System;
using System.Collections.Generic;
using Xunit;

namespace Game.Tests
{
    /// <summary>TUTORIAL-2: the city tutorials whose buildings exist start on their condition when the City opens from a
    /// save (Tutorial.Init in the City state) and run to their end on the dialog's next button, one after the other in the scene's stage order.</summary>
    public class TutorialCityTests : CityTestBase
    {
        private readonly List<Type> completed = new List<Type>();

        /// <summary>Opens the City from the save and collects the tutorials that end.</summary>
        private Tutorial Enter()
        {
            this.BootCity();
            Tutorial.Instance.OnTutorialComplete += _stage => this.completed.Add(_stage);
            return Tutorial.Instance;
        }

        /// <summary>Runs the active tutorial's dialog to its end; the tutorial is then saved as done.</summary>
        private void RunDialog<T>(Tutorial _tutorial) where T : TutorialConsumableStage
        {
            Assert.IsType<T>(_tutorial.ActiveStage);
            Assert.True(TutorialPanel.Instance.gameObject.activeSelf);
            Click(TutorialPanel.Instance.nextButton);
            Assert.Contains(typeof(T), this.completed);
            Assert.True(_tutorial.FindStage<T>().consumed);
        }

        [Fact]
        public void TUTORIAL2_OrbsAndConsumableAdviceStartWhenHeldWithoutTheirBuildingAndEndOnTheirDialog()
        {
            this.save.orbs["BLUE_SMALL"] = 1;
            this.save.AddConsumableItem(new ConsumableItemData("Consumables/XPPotion"));
            Tutorial tutorial = this.Enter();

            this.RunDialog<ConsumibleCollectedAdviceTutorial>(tutorial);
            this.RunDialog<OrbsAdviceTutorial>(tutorial);
            Assert.Null(tutorial.ActiveStage);
        }
    }
}
