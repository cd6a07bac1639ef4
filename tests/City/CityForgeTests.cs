using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>CITY-14: the forge raises a weapon's level with the items sacrificed to it, paying gold (and stones).</summary>
    public class CityForgeTests : CityTestBase
    {
        [Fact]
        public void ForgeAWeaponBySacrificingItems()
        {
            this.AddBuilding("Forge", 1, new Vector3(8f, 0f, 8f));
            this.save.resources["GOLD"] = 1000;
            this.save.resources["FORGESTONE"] = 100;
            // The forge's tutorial (which keeps the sacrificed items) was done earlier.
            this.save.MarkTutorialStageConsumed(typeof(ForgeTutorial));
            this.BootCity();
            EquipableItemData main = new EquipableItemData("Items/BronzeGladius");
            List<EquipableItemData> sacrificed = new List<EquipableItemData> { new EquipableItemData("Items/IronGladius"), new EquipableItemData("Items/IronGladius") };
            // The main weapon is 90 experience into its first forge level (100).
            main.xp = 90;
            GameFSM.gameData.AddArmoryItem(main, false);
            sacrificed.ForEach(i => GameFSM.gameData.AddArmoryItem(i, false));
            Forge forge = (Forge)City.FindBuilding(UniqueBuildingTypes.FORGE);

            // A weapon's main stat (its value in the forge's lists) is its DAMAGE.
            Assert.Equal(10, forge.GetMainStatFromWeapon(sacrificed[0]));
            int exp = forge.forgeWeaponsScriptable.GetExpToSumFromWeapon(sacrificed);
            FENLAREXResourcesCollection[] cost = forge.GetCostToForgeWeapon(main, sacrificed);
            forge.ForgeWeapon(main, sacrificed);

            // Gold above the storage cap is paid in forge stones instead.
            Assert.Equal(1000 - cost.First(c => c.type == ResourceTypes.GOLD).quantity, Res(ResourceTypes.GOLD));
            Assert.Equal(100 - cost.First(c => c.type == ResourceTypes.FORGESTONE).quantity, Res(ResourceTypes.FORGESTONE));
            // 20 experience (10 an item) completes the level, below the item's last forge level; 10 are left over.
            Assert.Equal(20, exp);
            Assert.Equal(1, main.GetForgeLevel(false));
            Assert.Equal(10, main.GetXpCurrentLevel());
            Assert.DoesNotContain(sacrificed[0], GameFSM.gameData.armory.GetAllItems());
            Assert.Contains(main, GameFSM.gameData.armory.GetAllItems());
        }

        [Fact]
        public void ForgingARareWeaponUpALevelPaysATransmutationStone()
        {
            this.AddBuilding("Forge", 1, new Vector3(8f, 0f, 8f));
            this.save.resources["GOLD"] = 1000;
            this.save.resources["FORGESTONE"] = 100;
            this.save.resources["FORGE_TRANSMUTATION_STONE_R2"] = 5;
            this.save.MarkTutorialStageConsumed(typeof(ForgeTutorial));
            this.BootCity();
            // An R2 weapon 90 experience into its first forge level gains one level from two sacrificed items.
            EquipableItemData main = new EquipableItemData("Items/IronGladius");
            main.xp = 90;
            List<EquipableItemData> sacrificed = new List<EquipableItemData> { new EquipableItemData("Items/IronGladius"), new EquipableItemData("Items/IronGladius") };
            GameFSM.gameData.AddArmoryItem(main, false);
            sacrificed.ForEach(i => GameFSM.gameData.AddArmoryItem(i, false));
            Forge forge = (Forge)City.FindBuilding(UniqueBuildingTypes.FORGE);

            forge.ForgeWeapon(main, sacrificed);

            Assert.Equal(1, main.GetForgeLevel(false));
            Assert.Equal(4, Res(ResourceTypes.FORGE_TRANSMUTATION_STONE_R2));
        }
    }
}
