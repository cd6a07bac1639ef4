/*
 * Covers equipment handling in a gladiator's detail view. Touching a slot opens the armory picker,
 * where an entry equips an item or the unequip button returns it to the armory. Equipping moves
 * the item from the armory to the gladiator's data, updates the computed stats, the displayed
 * attack, the preview model's equipment and the save file. Other tests check the unlocked utility
 * slot, an armory entry's rank and info button, and how item modifiers stack with their forge
 * level.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>FIGHTERS-2: equipping an item from the armory through the detail view's slot, its stats and save; taking it
    /// off; the class's hand slots and a utility slot unlocked by level; an armory entry's rank and details; the stat totals with item modifiers.</summary>
    public class EquipmentTests : FighterTestBase
    {
        /// <summary>
        /// Resource path of a sword whose attack modifier is +5 at forge level 0, as the assertions
        /// below expect.
        /// </summary>
        private const string IRON_GLADIUS = "Items/IronGladius";

        [Fact]
        public void EquippingFromTheArmoryChangesEquipmentStatsAndSave()
        {
            this.BootCity();
            CityFighter fighter = this.Hire();
            EquipableItemData sword = new EquipableItemData(IRON_GLADIUS);
            // The sword sits in the armory alone, so the picker lists a single entry.
            GameFSM.gameData.AddArmoryItem(sword, false);
            // The attack is read before equipping, to measure the +5 the sword adds.
            int attack = fighter.GladiatorStats.GetStat(StatType.ATTACK).GetTotalIntValue();
            CityHud.Instance.FighterWindow.OpenWithOwnedFighter(fighter);
            EngineLoop.Step(30);
            FighterDetailView view = CityHud.Instance.FighterWindow.fighterView.fighterView;

            Click(view.rightItem.btn);
            Click(view.itemsOverlay.itemsList.Single().btn);
            // Frames are stepped so the view and the preview model catch up with the change.
            EngineLoop.Step(10);

            Assert.Same(sword, fighter.Data.GetItem(SlotType.RightWeapon));
            Assert.DoesNotContain(sword, GameFSM.gameData.armory.GetAllItems(false));
            Assert.Equal(attack + 5, fighter.GladiatorStats.GetStat(StatType.ATTACK).GetTotalIntValue());
            Assert.Equal((attack + 5).ToString(), view.attackTxt.text);
            Assert.NotNull(CityHud.Instance.FighterWindow.FighterGO.GetComponent<FighterEquipment>().GetItem(SlotType.RightWeapon));
            // Saved: the save file read back holds the gladiator with the sword.
            GameData saved = LocalSaveGame<GameData>.Load(typeof(GameData).ToString(), GameFSM.Instance.writeMode, true);
            Assert.Equal(IRON_GLADIUS, saved.fighters.Single(f => f.id == fighter.Data.id).GetItem(SlotType.RightWeapon).objPath);
        }

        /// <summary>The detail of a gladiator holding the sword, its right-hand slot touched (the armory picker open).</summary>
        private FighterDetailView TouchRightSlot(CityFighter _fighter)
        {
            CityHud.Instance.FighterWindow.OpenWithOwnedFighter(_fighter);
            EngineLoop.Step(30);
            FighterDetailView view = CityHud.Instance.FighterWindow.fighterView.fighterView;
            Click(view.rightItem.btn);
            return view;
        }

        [Fact]
        public void UnequippingPutsTheItemBackInTheArmory()
        {
            this.BootCity();
            CityFighter fighter = this.Hire();
            int attack = fighter.GladiatorStats.GetStat(StatType.ATTACK).GetTotalIntValue();
            EquipableItemData sword = new EquipableItemData(IRON_GLADIUS);
            // The item is put in the data directly, without the UI. RefreshStats then applies it
            // to the computed stats.
            fighter.Data.AddItem(sword, SlotType.RightWeapon);
            fighter.RefreshStats();
            FighterDetailView view = this.TouchRightSlot(fighter);

            // With the right slot touched, the overlay's unequip button takes off the sword.
            Click(view.itemsOverlay.unequipButton);
            EngineLoop.Step(10);

            Assert.Null(fighter.Data.GetItem(SlotType.RightWeapon));
            Assert.Contains(sword, GameFSM.gameData.armory.GetAllItems(false));
            // Taking the sword off brings the attack back to its value before equipping.
            Assert.Equal(attack, fighter.GladiatorStats.GetStat(StatType.ATTACK).GetTotalIntValue());
        }

        [Fact]
        public void TheHandSlotsShowAndAUtilityGoesOnAndOffOnceItsSlotIsUnlocked()
        {
            this.BootCity();
            CityFighter fighter = this.Hire();
            EquipableItemData amulet = new EquipableItemData("Items/LionAmulet");
            GameFSM.gameData.AddArmoryItem(amulet, false);
            // The next level unlocks the first utility slot.
            FighterManager.Instance.ForceLevelUp(fighter.Data);
            CityHud.Instance.FighterWindow.OpenWithOwnedFighter(fighter);
            EngineLoop.Step(30);
            FighterDetailView view = CityHud.Instance.FighterWindow.fighterView.fighterView;
            Assert.True(view.rightItem.gameObject.activeInHierarchy);
            Assert.True(view.leftItem.gameObject.activeInHierarchy);

            // The view's utility0Item stands for SlotType.Utility1.
            Click(view.utility0Item.btn);
            Click(view.itemsOverlay.itemsList.Single().btn);
            EngineLoop.Step(10);
            Assert.Same(amulet, fighter.Data.GetItem(SlotType.Utility1));

            Click(view.utility0Item.btn);
            Click(view.itemsOverlay.unequipButton);
            EngineLoop.Step(10);
            Assert.Null(fighter.Data.GetItem(SlotType.Utility1));
            Assert.Contains(amulet, GameFSM.gameData.armory.GetAllItems(false));
        }

        [Fact]
        public void AnArmoryEntryShowsItsRankAndOpensItsDetails()
        {
            this.BootCity();
            CityFighter fighter = this.Hire();
            GameFSM.gameData.AddArmoryItem(new EquipableItemData(IRON_GLADIUS), false);
            FighterDetailItemSelect entry = this.TouchRightSlot(fighter).itemsOverlay.itemsList.Single();

            // The stored rank is zero-based: the gladius needs rank 1.
            Assert.Equal("1", entry.rang.text);
            Click(entry.infoButton);

            FighterWindow window = CityHud.Instance.FighterWindow;
            // The info button moves the window's state machine to its item view and opens the item
            // detail window.
            Assert.Same(window.itemView, window.Fsm.GetCurrentState());
            Assert.True(CityHud.Instance.itemDetailInfoWindow.IsOpened);
        }

        [Fact]
        public void ItemModifiersAddThenMultiplyAndGrowWithForgeLevel()
        {
            this.BootCity();
            CityFighter fighter = this.Hire();
            float baseAttack = fighter.GladiatorStats.GetStat(StatType.ATTACK).GetTotalValue();
            EquipableItemData sword = new EquipableItemData(IRON_GLADIUS);
            // Forge level 2 grows the sword's +5 by 20 %, giving 6.
            sword.level = 2;

            fighter.Data.AddItem(sword, SlotType.RightWeapon);
            fighter.Data.AddItem(new EquipableItemData("Items/LionAmulet"), SlotType.Utility1);
            // The additive sword bonus is applied before the amulet's multiplier: (base + 6) *
            // 1.5.
            fighter.RefreshStats();

            // +5 grown by 10 % a forge level (6), then x1.5 grown the same way at level 0 (1.5).
            Assert.Equal((baseAttack + 6f) * 1.5f, fighter.GladiatorStats.GetStat(StatType.ATTACK).GetTotalValue(), 3);
        }
    }
}
