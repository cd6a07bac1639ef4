using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>TUTORIAL-2: the forge tutorial, started when the City opens with a built forge and run to its end.</summary>
    public class TutorialForgeTests : CityTestBase
    {
        private readonly List<Type> completed = new List<Type>();

        [Fact]
        public void ForgeStartsOnABuiltForgeAndLeadsThroughForgingAWeapon()
        {
            this.AddBuilding("Forge", 1, new Vector3(8f, 0f, 8f));
            this.BootCity();
            ForgeTutorial tutorial = Assert.IsType<ForgeTutorial>(Tutorial.Instance.ActiveStage);
            Tutorial.Instance.OnTutorialComplete += _stage => this.completed.Add(_stage);
            Forge forge = (Forge)City.FindBuilding(UniqueBuildingTypes.FORGE);
            FENLAREXForgeWindow window = CityHud.Instance.forgeWindow;

            // The dialog, then the arrow over the forge: a tap selects it and its special button opens the window.
            EngineLoop.Step(2);
            Click(TutorialPanel.Instance.nextButton);
            TapBuilding(forge);
            Click(CityHud.Instance.buildingSelectedButtons.specialButton);
            Assert.True(window.IsOpened);
            Assert.False(CityHud.Instance.addHardCoinsButton.interactable);

            // With no weapon to forge the tutorial's weapon joins the armory; it is picked as the main item.
            EngineLoop.Step(2);
            Click(TutorialPanel.Instance.nextButton);
            Click(window.mainItemButton);
            Click(CityHud.Instance.forgeMainItemWindow.garbage[0].GetComponent<FENLAREXForgeItemBase>().btn);
            Assert.Equal(tutorial.mainItem, window.mainItemData);

            // Its four weapons are fed to it, the picker is left, and the weapon is forged.
            EngineLoop.Step(2);
            Click(TutorialPanel.Instance.nextButton);
            Click(window.forgedItem1Button);
            for (int i = 0; i < 4; i++)
            {
                Click(CityHud.Instance.forgeSecondaryItemWindow.garbage[i].GetComponent<FENLAREXForgeSecondaryItem>().btn);
            }
            Click(CityHud.Instance.forgeSecondaryItemWindow.bar.nextButton);
            EngineLoop.Step(2);
            Click(TutorialPanel.Instance.nextButton);
            Assert.Equal(17, tutorial.CurrentStage);
            Click(window.forgeButton.buyButton);
            // The forged weapon is shown; closing it leaves the forge's tutorial mode.
            Assert.True(CityHud.Instance.itemDetailInfoWindow.IsOpened);
            Click(CityHud.Instance.itemDetailInfoWindow.closeButton);
            Assert.False(window.isTutorial);
            Assert.False(forge.isTutorial);

            Assert.True(tutorial.mainItem.GetXpCurrentLevel() > 0 || tutorial.mainItem.GetForgeLevel(false) > 0);
            Assert.Contains(typeof(ForgeTutorial), this.completed);
            Assert.True(Tutorial.Instance.isTutorialDone<ForgeTutorial>());
            Assert.True(CityHud.Instance.addHardCoinsButton.interactable);
        }

        [Fact]
        public void ForgeWaitsForANewForgeToBeBuiltThenStarts()
        {
            this.BootCity();
            PlaceAndConfirm("Forge");
            Building forge = City.FindBuilding(UniqueBuildingTypes.FORGE);
            Assert.Null(Tutorial.Instance.ActiveStage);

            // The construction ends when the player collects it.
            PassServerTime(Catalogue("Forge").buildTaskProperty.levels[0].time + 1);
            Assert.Null(Tutorial.Instance.ActiveStage);
            Click(ManualTaskIcon.GetManualTaskIcon(forge).button_Upgrade);
            EngineLoop.Step(2);

            Assert.IsType<ForgeTutorial>(Tutorial.Instance.ActiveStage);
            Assert.True(TutorialPanel.Instance.gameObject.activeSelf);
        }
    }
}
