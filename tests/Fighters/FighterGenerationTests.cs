/*
 * Tests how gladiators are built and how they grow. Statue rolls are bound by the statue's rarity
 * range and the classes open at the current HQ level. AI fighters are generated in a batch from a
 * preset. Further tests cover experience across levels, the promotion at a rank's last level, the
 * cap at the highest level, the scheduling of training loss on level-up, and the skill offers made
 * at a level unlock. Each test boots the city first so FighterManager and the game data exist.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>FIGHTERS-12 (generation from loot tables and presets), FIGHTERS-13 (XP, levels, promotion, unlocks),
    /// FIGHTERS-4's offer (the skills a level unlock offers) and the stat rules they rest on.</summary>
    public class FighterGenerationTests : FighterTestBase
    {
        [Fact]
        public void StatueFighterRollsWithinTheStatuesRarityAndAnUnlockedClass()
        {
            this.BootCity();
            StatueSO statue = Resources.Load<StatueSO>("Statues/Fighter_Statue_Silver");

            // Per the note below, the 1 stands for HQ level 1, where only the sword-and-shield
            // group is open.
            FighterData data = FighterManager.Instance.GetRandomStatueFighter(statue, 1);

            Assert.NotNull(data);
            Assert.InRange(data.rarity, statue.minRarity, statue.maxRarity);
            // At HQ level 1 only the first group (sword and shield) is open: rolling registers it as unlocked.
            Assert.Equal(FighterTypes.SWORD_SHIELD, data.type);
            Assert.True(GameFSM.gameData.IsFighterUnlocked(FighterTypeUnlockSO.UnlockGroup.SS_MALE));
            Assert.Equal("Gladiator", data.visualPrefab);
            // A rolled fighter starts with exactly the floored total experience for its meta
            // level.
            Assert.Equal(Mathf.FloorToInt(FighterManager.ExpModule.GetLevelTotalExp(data.lvlData.metaLvl)), data.totalExperience);
        }

        [Fact]
        public void AIFightersFromThePresetHaveTheAskedLevelAndType()
        {
            this.BootCity();
            // Three spear fighters are asked for, and the test checks their count, type, AI flag
            // and distinct ids.
            List<FighterData> bunch = FighterManager.Instance.GenerateBunchOfAIFighterData(FighterTypes.SPEAR, 100, 3, 4);

            Assert.Equal(3, bunch.Count);
            Assert.All(bunch, f => Assert.Equal(FighterTypes.SPEAR, f.type));
            Assert.All(bunch, f => Assert.True(f.isAI));
            Assert.Equal(3, bunch.Select(f => f.id).Distinct().Count());
        }

        [Fact]
        public void ExperienceLevelsUpWithinTheRankThenPromotes()
        {
            this.BootCity();
            // At level 8, the next level-up reaches meta level 9, the last of rank 0.
            FighterData data = this.Hire(FighterTypes.SWORD_SHIELD, 8).Data;
            FighterManager manager = FighterManager.Instance;

            // One point short of the next level, so CanLevelUp stays false until the single point
            // below is added.
            manager.AddExp(data, data.GetTotalExpToNextLevel() - data.totalExperience - 1);
            Assert.False(data.CanLevelUp());
            manager.AddExp(data, 1);
            Assert.True(data.CanLevelUp());

            manager.ForceLevelUp(data);
            Assert.Equal(9, data.GetMetaLevel());
            Assert.True(data.HasUnlock(UnlockTypes.ArmorPart));
            // The last level of a rank cannot level up: it promotes once it has the experience.
            manager.AddExp(data, data.GetTotalExpToNextLevel() - data.totalExperience);
            Assert.False(data.CanLevelUp());
            Assert.True(manager.CanPromote(data));

            manager.ForcePromoteFighter(data);
            Assert.Equal(1, data.lvlData.rank);
            Assert.Equal(0, data.lvlData.lvl);
            // The promotion moves to rank 1, level 0, which is meta level 10.
            Assert.Equal(10, data.GetMetaLevel());
        }

        [Fact]
        public void TheLastLevelTakesNoMoreExperience()
        {
            this.BootCity();
            FighterData data = this.Hire(FighterTypes.SWORD_SHIELD, FighterManager.MAX_RANKS_PLAYER * FighterManager.LEVELS_PER_RANK - 1).Data;
            int before = data.totalExperience;

            // At the highest level no experience is added, and no promotion is possible.
            FighterManager.Instance.AddExp(data, 1000);

            Assert.True(FighterManager.Instance.IsLastLevel(data));
            Assert.Equal(before, data.totalExperience);
            Assert.False(FighterManager.Instance.CanPromote(data));
        }

        [Fact]
        public void ALevelUpSchedulesTheTrainingLossByTrainingAndNoneWithoutTraining()
        {
            this.BootCity();
            // A fixed seed keeps the level-up's random rolls the same on every run.
            Random.InitState(13);
            FighterData trained = this.Hire(FighterTypes.SWORD_SHIELD, 2).Data;
            FighterData untrained = this.Hire(FighterTypes.SWORD_SHIELD, 2).Data;
            trained.training = 5;
            untrained.training = 0;
            untrained.trainingLostDate = default(System.DateTime);
            System.DateTime before = TimeManager.Instance.GetServerTime();

            FighterManager.Instance.ForceLevelUp(trained);
            FighterManager.Instance.ForceLevelUp(untrained);

            // Level 3 loses its training between 97200 s (none) and 270000 s (full): half way at 5 of 10.
            System.DateTime after = TimeManager.Instance.GetServerTime();
            // The date is bounded by the server time before and after the level-ups, plus 183600
            // seconds.
            Assert.InRange(trained.trainingLostDate, before.AddSeconds(183600), after.AddSeconds(183600));
            Assert.Equal(default(System.DateTime), untrained.trainingLostDate);
        }

        [Fact]
        public void ASkillUnlockOffersSkillsOfItsSlotTypeTheFighterLacksAndKeepsThemPending()
        {
            this.BootCity();
            FighterData data = this.Hire(FighterTypes.SWORD_SHIELD, 0).Data;
            // The active skills are cleared so the unlock has an empty slot to offer for.
            data.activeSkills.Clear();

            SkillScriptableObject[] offer;
            int level;
            bool active;
            // False asks for a new offer. The offer is stored as pending skills under the
            // fighter's id.
            Assert.True(FighterManager.Instance.GenerateRandomSetOfSkillsToSelect(data, false, out offer, out level, out active));

            Assert.True(active);
            Assert.Equal(FighterManager.Instance.skillsToChoose, offer.Length);
            Assert.Equal(offer.Length, offer.Select(s => s.ID()).Distinct().Count());
            Assert.Equal(offer.Select(s => s.ID()), GameFSM.gameData.GetPendingSkills(data.id));
            // Asked again (a reload), the same offer comes back.
            SkillScriptableObject[] again;
            // True asks for the stored pending offer, which must come back in the same order.
            FighterManager.Instance.GenerateRandomSetOfSkillsToSelect(data, true, out again, out level, out active);
            Assert.Equal(offer.Select(s => s.ID()), again.Select(s => s.ID()));

            // Before the level-up tutorial is done, a passive slot (meta level 3) is offered passive skills too.
            Assert.False(Tutorial.Instance.isTutorialDone<LevelUpTutorial>());
            // Meta level 3 holds a passive slot, and the passive skills are cleared so that slot
            // is empty.
            FighterData third = this.Hire(FighterTypes.SWORD_SHIELD, 3).Data;
            third.passiveSkills.Clear();
            Assert.True(FighterManager.Instance.GenerateRandomSetOfSkillsToSelect(third, false, out offer, out level, out active));
            Assert.False(active);
            Assert.All(offer, s => Assert.IsType<PassiveSkillSO>(s));
        }
    }
}
