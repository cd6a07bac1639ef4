/*
 * Tests of gladiator training in the city. A level-up bought from the promote view runs as a
 * LEVELING_UP task that hard coins finish at once. A level-up with no gold opens the buy-with-gems
 * window naming the training building. A forced level-up that unlocks a skill offers the pick and
 * stores it, and a gladiator in training cannot be sold. StartLevelUp builds the common starting
 * point, and LevelingUp reads that gladiator's active task from the task manager.
 */
using System.Linq;
using Reborn.TaskManaging;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>FIGHTERS-3 (level up as a timed training task, finished with hard coins, or bought short of gold),
    /// FIGHTERS-4 (the skill a level-up unlocks, picked in the promote view) and FIGHTERS-6's refusal of a busy
    /// gladiator.</summary>
    public class TrainingTests : FighterTestBase
    {
        /// <summary>A gladiator with the experience for its next level, its detail open, its level-up bought from the
        /// promote view (the training building's timed task).</summary>
        private CityFighter StartLevelUp()
        {
            this.BootCity();
            // Two gladiators are hired, and only the second is returned and trained.
            this.Hire(FighterTypes.SWORD_SHIELD, 2);
            CityFighter fighter = this.Hire(FighterTypes.SWORD_SHIELD, 2);
            // Exactly the missing experience is added: with 40 gathered and 100 needed for the
            // next level, 60 is added, which puts the gladiator on the threshold.
            FighterManager.Instance.AddExp(fighter.Data, fighter.Data.GetTotalExpToNextLevel() - fighter.Data.totalExperience);
            CityHud.Instance.FighterWindow.OpenWithOwnedFighter(fighter);
            EngineLoop.Step(30);

            Click(CityHud.Instance.FighterWindow.fighterView.fighterView.promoteBtn);
            FighterPromoteView promote = CityHud.Instance.FighterWindow.promoteView.promoteView;
            Assert.True(promote.multiResourcesButtonInstance.gameObject.activeSelf);
            // With enough gold this click starts the timed task; when gold is short, the same
            // click opens the buy window instead, as the gold test relies on.
            Click(promote.multiResourcesButtonInstance.buyButton);
            return fighter;
        }

        private static Task<TaskTypes> LevelingUp(CityFighter _fighter)
        {
            // SingleOrDefault gives null when no LEVELING_UP task is active and throws if more
            // than one is.
            return TaskManager<TaskTypes>.Instance.GetActiveTasks(_fighter, TaskTypes.LEVELING_UP).SingleOrDefault();
        }

        [Fact]
        public void LevelUpRunsAsATrainingTaskThatHardCoinsFinishNow()
        {
            CityFighter fighter = this.StartLevelUp();
            Task<TaskTypes> task = LevelingUp(fighter);
            Assert.NotNull(task);
            Assert.Equal(TaskTypes.LEVELING_UP, FighterManager.Instance.GetFighterCurrentTask(fighter.Data));
            // The level stays at 2 while the task runs; it rises only when the task finishes.
            Assert.Equal(2, fighter.Data.GetMetaLevel());
            int coins = HardCoins();

            // Reopening the promote view while the task runs is what shows the finish-now
            // hard-coin button.
            CityHud.Instance.FighterWindow.OpenPromoteFighter(fighter, false, null, false, "Test");
            FENLAREXBuyHardButton finishNow = CityHud.Instance.FighterWindow.promoteView.promoteView.buyHardButton;
            Assert.True(finishNow.gameObject.activeSelf);
            Click(finishNow.buyHardButton);
            if (FENLAREXBuySellWindow.Instance.IsOpened)
            {
                Click(FENLAREXBuySellWindow.Instance.acceptButton);
            }
            EngineLoop.Step(30);

            Assert.Null(LevelingUp(fighter));
            Assert.Equal(3, fighter.Data.GetMetaLevel());
            // Only a decrease is checked, not the exact number of coins spent.
            Assert.True(HardCoins() < coins);
        }

        [Fact]
        public void ALevelUpShortOfGoldOffersToBuyItNamingTheTrainingBuilding()
        {
            // Gold is zeroed in the save before StartLevelUp boots the city, so the purchase is
            // short of gold from the start.
            this.save.resources["GOLD"] = 0;
            this.StartLevelUp();

            Assert.True(FENLAREXBuyHardWindow.Instance.IsOpened);
            string building = RebornLocalization.Get(Object.FindObjectOfType<TrainingBuilding>().nameKey);
            Assert.Equal("You need more resources for " + building + ". Buy them with gems?", FENLAREXBuyHardWindow.Instance.messageText.text);
        }

        [Fact]
        public void AFinishedLevelUpThatUnlocksASkillOffersItAndKeepsThePick()
        {
            this.BootCity();
            // A fixed seed makes the hired gladiators and the offered skills the same on every
            // run.
            Random.InitState(7);
            this.Hire(FighterTypes.SWORD_SHIELD, 2);
            CityFighter fighter = this.Hire(FighterTypes.SWORD_SHIELD, 2);
            // The preset's passive skill is taken off: before level 3 a gladiator has none.
            fighter.Data.passiveSkills.Clear();
            // ForceLevelUp raises the level without a task; the promote view is then opened as a
            // finished task would open it.
            FighterManager.Instance.ForceLevelUp(fighter.Data);

            // As a finished LEVELING_UP task reopens the promote view (level 3 unlocks the first passive skill).
            CityHud.Instance.OpenPromoteFighter(fighter, true, Object.FindObjectOfType<TrainingBuilding>());
            SkillSelectionWindow selection = CityHud.Instance.skillSelectionWindow;
            // The selection window opens on its own after a delay, so the loop waits up to 60
            // rounds of 10 steps for it.
            for (int i = 0; i < 60 && !selection.IsOpen; i++)
            {
                EngineLoop.Step(10);
            }
            Assert.True(GameFSM.gameData.FighterHasPendingSkills(fighter.Data.id));
            // Only instantiated cards, whose names end in Unity's "(Clone)" suffix, are picked,
            // which skips any card in the children that was not instantiated.
            SkillInfo card = selection.GetComponentsInChildren<SkillInfo>().First(c => c.name.EndsWith("(Clone)"));
            Click(card.selectButton);
            EngineLoop.Step(60);

            Assert.Equal(new[] { card.Skill.ID() }, fighter.Data.passiveSkills.Keys);
            Assert.False(GameFSM.gameData.FighterHasPendingSkills(fighter.Data.id));
        }

        [Fact]
        public void ABusyGladiatorCannotBeSold()
        {
            CityFighter fighter = this.StartLevelUp();
            CityHud.Instance.FighterWindow.OpenWithOwnedFighter(fighter);
            EngineLoop.Step(5);

            // Selling must be refused while the gladiator is training: no confirmation opens, an
            // error message is shown, and the fighter stays in the save.
            Click(CityHud.Instance.FighterWindow.fighterView.fighterView.sellBtn);

            Assert.False(FENLAREXBuySellWindow.Instance.IsOpened);
            Assert.Contains(Object.FindObjectsOfType<ErrorMessage>(), m => m.gameObject.activeInHierarchy);
            Assert.Contains(fighter.Data, GameFSM.gameData.fighters);
        }
    }
}
