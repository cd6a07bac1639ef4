using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>TUTORIAL-2: the tutorials of the Armory, which the city does not start with, and of the Merchant, which the
    /// City places on every load, started on their condition when the City opens and run to their end.</summary>
    public class TutorialBuildingsTests : CityTestBase
    {
        private readonly List<Type> completed = new List<Type>();

        [Fact]
        public void ArmoryStartsOneItemShortOfTheQuotaAndLeadsFromTheBuildButtonToPlacingTheArmory()
        {
            this.hq.level = 2;
            this.save.InitArmory(GameFSM.INITIAL_ARMORY_CAPACITY, false);
            for (int i = 0; i < GameFSM.INITIAL_ARMORY_CAPACITY - 1; i++)
            {
                this.save.AddArmoryItem(new EquipableItemData("Items/IronGladius"), false);
            }
            this.BootCity();
            Tutorial.Instance.OnTutorialComplete += _stage => this.completed.Add(_stage);
            Assert.IsType<ArmoryTutorial>(Tutorial.Instance.ActiveStage);

            Click(TutorialPanel.Instance.nextButton);
            Click(CityHud.Instance.buildButton);
            Click(CityHud.Instance.constructionWindow.buttons[1]);
            Click(CityHud.Instance.constructionWindow.SearchBuildingInfo("Armory").buildButton);
            EngineLoop.Step();
            Tap(new Vector3(-1000f, -1000f, 0f));
            Click(CityHud.Instance.placeBuildingsButtons.okButton);

            Assert.NotNull(City.FindBuilding(UniqueBuildingTypes.ARMORY));
            Assert.Contains(typeof(ArmoryTutorial), this.completed);
            Assert.True(Tutorial.Instance.isTutorialDone<ArmoryTutorial>());
        }

        [Fact]
        public void MerchantStartsWithAWoodTokenUnveilsTheMerchantAndLeadsToBuyingAChestWithTokens()
        {
            this.save.resources["TOKEN_MULTIPLAYER_WOOD"] = 1;
            this.BootCity();
            Assert.IsType<MerchantTutorial>(Tutorial.Instance.ActiveStage);
            Merchant merchant = (Merchant)City.FindBuilding(UniqueBuildingTypes.MERCHANT);

            // The camera flies to the merchant, then its awning is taken away and the dialog shows.
            EngineLoop.Step(90);
            Assert.False(merchant.objectsToEnableWhenLocked[0].activeSelf);
            Click(TutorialPanel.Instance.nextButton);
            EngineLoop.Step(60);
            TapBuilding(merchant);
            Click(CityHud.Instance.buildingSelectedButtons.specialButton);

            // The wood token picks the multiplayer column's chest; the tutorial tops the tokens up to its price, the
            // player buys it in its preview and its prizes show.
            Assert.True(CityHud.Instance.merchantWindow.IsOpened);
            Tutorial.Instance.OnTutorialComplete += _stage => this.completed.Add(_stage);
            Click(CityHud.Instance.merchantWindow.chestColumns[1].chestButtons[0].chestButton);
            Assert.True(CityHud.Instance.merchantPreviewWindow.IsOpened);
            Click(CityHud.Instance.merchantPreviewWindow.buyButton.buyButton);

            // Topped up to the price (2), then paid.
            Assert.Equal(0, Res(ResourceTypes.TOKEN_MULTIPLAYER_WOOD));
            Assert.True(CityHud.Instance.merchantRewardsWindow.IsOpened);
            Assert.Contains(typeof(MerchantTutorial), this.completed);
            Assert.True(CityHud.Instance.merchantWindow.closeButton.interactable);
        }
    }
}
