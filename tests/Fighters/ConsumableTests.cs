/*
 * Exercises consumables through the city UI and checks their effect on gladiators, the inventory
 * and the hard-coin balance. XP potions are used from the consumables overlay of a gladiator's
 * detail view, which lists only the items that fit the store's slots. Storehouse items are sold,
 * recovered and used through the slot buttons of the storehouse window, which has to be reopened
 * to show the current state. Each test boots a fresh city, adds items with Give and checks
 * ownership with Owned. Boosters are checked through BoosterManager, including the conflict window
 * that opens when a booster of a running kind is used.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>FIGHTERS-7: an XP potion used from a gladiator's detail, its refusal at the last level, the
    /// storehouse's sell and recover with the hard-coin payment honoured, and a booster used from the storehouse.</summary>
    public class ConsumableTests : FighterTestBase
    {
        private const string XP_POTION = "Consumables/XPPotion";
        private const string TRAINING_BOOSTER = "Consumables/TrainingBooster";

        /// <summary>
        /// Builds a consumable from a resource path and adds it to the game data's consumable
        /// inventory. It returns the same instance, so later checks can look for that object in the
        /// inventory.
        /// </summary>
        private static ConsumableItemData Give(string _path = XP_POTION)
        {
            ConsumableItemData item = new ConsumableItemData(_path);
            GameFSM.gameData.AddConsumableItem(item);
            return item;
        }

        /// <summary>Opens the gladiator's detail and its consumables overlay; the potion's entry.</summary>
        private static FighterDetailConsumableSelect OpenConsumables(CityFighter _fighter)
        {
            CityHud.Instance.FighterWindow.OpenWithOwnedFighter(_fighter);
            EngineLoop.Step(30);
            FighterDetailView view = CityHud.Instance.FighterWindow.fighterView.fighterView;
            Click(view.consumablesBtn);
            // Single fails the test unless the overlay lists exactly one entry, so callers must
            // own exactly one consumable.
            return view.consumableOverlay.itemsList.Single();
        }

        private static bool Owned(ConsumableItemData _item)
        {
            // True while the consumable inventory still lists this instance; a used or sold item
            // drops out.
            return GameFSM.gameData.inventoryConsumable.GetAllItems(false).Contains(_item);
        }

        [Fact]
        public void AnXPPotionAddsItsExperienceAndIsUsedUp()
        {
            this.BootCity();
            CityFighter fighter = this.Hire(FighterTypes.SWORD_SHIELD, 2);
            ConsumableItemData potion = Give();
            // The experience is read before use, so the assertion below measures only what the
            // potion added.
            int xp = fighter.Data.totalExperience;

            Click(OpenConsumables(fighter).btn);

            // One potion is expected to add exactly 100 experience.
            Assert.Equal(xp + 100, fighter.Data.totalExperience);
            Assert.False(Owned(potion));
        }

        [Fact]
        public void PotionsBeyondTheStoresSlotsComeUpAsSlotsFree()
        {
            this.BootCity();
            CityFighter fighter = this.Hire(FighterTypes.SWORD_SHIELD, 2);
            // Two more potions than the store has slots, so the first listing cannot show them
            // all.
            int given = GameFSM.INITIAL_CONSUMABLES_CAPACITY + 2;
            for (int i = 0; i < given; i++)
            {
                Give();
            }
            int xp = fighter.Data.totalExperience;

            // Each opening of the overlay lists what stands in the slots; used ones make room for the rest.
            CityHud.Instance.FighterWindow.OpenWithOwnedFighter(fighter);
            EngineLoop.Step(30);
            FighterDetailView view = CityHud.Instance.FighterWindow.fighterView.fighterView;
            // First round: the overlay lists the potions in the slots and all are used. Second
            // round: the two potions that did not fit now have room and are listed and used.
            for (int round = 0; round < 2; round++)
            {
                Click(view.consumablesBtn);
                // ToList copies the entries first, so using an item cannot disturb the loop over
                // the overlay's list.
                foreach (FighterDetailConsumableSelect entry in view.consumableOverlay.itemsList.ToList())
                {
                    Click(entry.btn);
                }
            }

            // With 2 more than the capacity given, for example 7 potions with a capacity of 5,
            // this expects 700 extra experience.
            Assert.Equal(xp + 100 * given, fighter.Data.totalExperience);
            Assert.Empty(GameFSM.gameData.inventoryConsumable.GetAllItems(true));
        }

        [Fact]
        public void AtTheLastLevelThePotionIsRefusedAndKept()
        {
            this.BootCity();
            // The hire level is the highest meta level, one below ranks times levels per rank.
            CityFighter fighter = this.Hire(FighterTypes.SWORD_SHIELD, FighterManager.MAX_RANKS_PLAYER * FighterManager.LEVELS_PER_RANK - 1);
            // Experience is set to exactly the amount needed for the next level, so only the
            // last-level rule can refuse the potion.
            fighter.Data.totalExperience = fighter.Data.GetTotalExpToNextLevel();
            ConsumableItemData potion = Give();
            int xp = fighter.Data.totalExperience;

            Click(OpenConsumables(fighter).btn);

            Assert.Equal(xp, fighter.Data.totalExperience);
            Assert.True(Owned(potion));
            // The refusal is shown as an active ErrorMessage in the scene.
            Assert.Contains(Object.FindObjectsOfType<ErrorMessage>(), m => m.gameObject.activeInHierarchy);
        }

        [Fact]
        public void StorehouseSellsForItsPriceAndListsTheSoldItemToRecoverWhenPaid()
        {
            this.BootCityWithStorehouse();
            ConsumableItemData potion = Give();
            int coins = HardCoins();

            // The storehouse slot's sell button sells the potion, which is expected to pay 10 hard
            // coins.
            Click(StorehouseSlot(potion).sellButton);
            Assert.False(Owned(potion));
            Assert.Equal(coins + 10, HardCoins());

            // Opened again, the storehouse lists the sold potion to recover; short of its price it stays sold.
            CityHud.Instance.storehouseWindow.Close(false);
            // Takes away all hard coins but 5, which is less than the recovery price.
            FENLAREXResourcesManager.Instance.TrySubstract(new FENLAREXResourcesCollection(ResourceTypes.HARD_COIN, HardCoins() - 5));
            // On a sold item the same button tries to recover it. With 5 coins the payment fails,
            // so the item stays sold and the balance is unchanged.
            Click(StorehouseSlot(potion).sellButton);
            Assert.False(Owned(potion));
            Assert.Equal(5, HardCoins());

            // 5 + 20 = 25 coins, enough to pay the 10-coin recovery and leave 15.
            FENLAREXResourcesManager.Instance.TryAdd(ResourceTypes.HARD_COIN, 20);
            Click(StorehouseSlot(potion).sellButton);
            Assert.True(Owned(potion));
            Assert.Equal(15, HardCoins());
        }

        /// <summary>A city with a storehouse building (boots it).</summary>
        private void BootCityWithStorehouse()
        {
            // Puts a level-1 storehouse in the save before boot, so the city spawns it.
            this.save.AddBuilding("storehouse", new BuildingData(new Vector3(8f, 0f, -8f), 1, "Storehouse"));
            // A player past the storehouse's tutorial (it starts once a storehouse stands).
            this.save.MarkTutorialStageConsumed(typeof(StoreHouseTutorial));
            this.BootCity();
        }

        /// <summary>The storehouse's window, opened as a tap on the building opens it; its slot for the item.</summary>
        private static FENLAREXConsumableStorehouseSlotBase StorehouseSlot(ConsumableItemData _item)
        {
            // Opens the window the way a building tap does, then steps one frame so the slots are
            // built.
            CityHud.Instance.OpenSpecialBuildingWindow(CityManager.Instance.FindBuilding(UniqueBuildingTypes.STOREHOUSE));
            EngineLoop.Step();
            // Single fails unless exactly one slot holds this instance.
            return CityHud.Instance.storehouseWindow.slots.Cast<FENLAREXConsumableStorehouseSlotBase>().Single(s => s.Item == _item);
        }

        [Fact]
        public void ATrainingBoosterUsedFromTheStorehouseRunsAndHoldsOffTrainingLoss()
        {
            this.BootCityWithStorehouse();
            // A fixed seed keeps any random rolls the same on every run.
            Random.InitState(13);
            ConsumableItemData booster = Give(TRAINING_BOOSTER);

            Click(StorehouseSlot(booster).useButton);

            Assert.False(Owned(booster));
            Assert.True(BoosterManager.Instance.CheckIfBoostersAreActive(BoosterType.TRAINING));
            Assert.False(BoosterManager.Instance.CheckIfBoostersAreActive(BoosterType.XP));
            // While it runs, a level-up schedules no training loss.
            FighterData data = this.Hire(FighterTypes.SWORD_SHIELD, 2).Data;
            data.training = 5;
            // The default date means no training loss is scheduled, so the check below sees only
            // what the level-up sets.
            data.trainingLostDate = default(System.DateTime);
            FighterManager.Instance.ForceLevelUp(data);
            // A level-up while the training booster runs leaves the loss unscheduled.
            Assert.False(data.HasTrainingLost());
        }

        [Fact]
        public void ABoosterOfAKindAlreadyRunningIsKeptUntilTheConflictWindowUsesIt()
        {
            this.BootCityWithStorehouse();
            ConsumableItemData first = Give(TRAINING_BOOSTER);
            ConsumableItemData second = Give(TRAINING_BOOSTER);
            Click(StorehouseSlot(first).useButton);
            // Closed so that the next StorehouseSlot call reopens the window with fresh slots.
            CityHud.Instance.storehouseWindow.Close(false);

            Click(StorehouseSlot(second).useButton);

            // While a training booster already runs, the second one is not used yet. It stays
            // owned until the conflict window is confirmed.
            Assert.True(Owned(second));
            FENLAREXStorehouseConflictWindow window = Object.FindObjectOfType<FENLAREXStorehouseConflictWindow>();
            Assert.True(window.IsOpened);
            Click(window.useButton);
            Assert.False(Owned(second));
            Assert.True(BoosterManager.Instance.CheckIfBoostersAreActive(BoosterType.TRAINING));
        }
    }
}
