/*
 * Tests of the fighter service in a booted city. They check that an in-app class unlock, tried
 * once with the store declining and once after PayNextPurchaseForTest, leaves the class locked.
 * They check that the classes on offer follow the headquarters level, that snapshot textures are
 * shared by id and kept until their last user removes them, and that a gladiator's look is
 * generated on the first instantiation and reused after. Every test boots the city through the
 * base class and reaches each manager through its singleton instance.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
    /// <summary>FIGHTERS-9 (class locks; the in-app unlock meets the billing stand-in, which declines, and its receipt validator,
    /// which refuses every receipt), FIGHTERS-10 (thumbnails), FIGHTERS-11 (looks).</summary>
    public class FighterServiceTests : FighterTestBase
    {
        [Fact]
        public void ClassUnlockPurchaseUnlocksNothingWhileTheStoreDeclinesOrRefusesTheReceipt()
        {
            this.BootCity();
            // The product must exist in the shop first; otherwise the window would have nothing to
            // sell and the button assertions below would fail for a different reason.
            Assert.NotNull(ShopManager.Instance.GetShopInfoProductById("unlock_ss_female"));
            FighterTypeUnlockSO table = FighterManager.Instance.fighterTypeUnlockTable;
            UnlockGladiatorClassWindow window = CityHud.Instance.unlockNewClassWindow;

            window.Open(table, table.SearchUnlockGroup(FighterTypeUnlockSO.UnlockGroup.SS_FEMALE));
            Assert.True(window.unlockByInAppButton.gameObject.activeSelf);
            Assert.Equal("unlock_SS_FEMALE", window.unlockByInAppButton.shopItem.inGameItemName);
            // Clicking once before and once after PayNextPurchaseForTest tries both store
            // outcomes, and neither of them may unlock the group.
            Click(window.unlockByInAppButton.buyButton);
            UnityPurchasing.PayNextPurchaseForTest();
            Click(window.unlockByInAppButton.buyButton);

            // The lock is checked in two places, the unlock table and the saved game data, so a
            // change to only one of them would still fail here.
            Assert.False(table.IsUnlockByInApp(FighterTypeUnlockSO.UnlockGroup.SS_FEMALE));
            Assert.False(GameFSM.gameData.IsThisFigtherUnlockByInApp(FighterTypeUnlockSO.UnlockGroup.SS_FEMALE));
            Assert.True(window.IsOpened);
        }

        [Fact]
        public void ClassLocksFollowTheHeadquartersLevel()
        {
            this.BootCity();
            FighterTypeUnlockSO table = FighterManager.Instance.fighterTypeUnlockTable;

            Assert.Equal(new[] { FighterTypes.SWORD_SHIELD }, table.GetFighterTypesAtHqLevel(1));
            Assert.Equal(new[] { FighterTypes.SWORD_SHIELD, FighterTypes.TWO_HANDED, FighterTypes.DUAL_WEAPON }, table.GetFighterTypesAtHqLevel(3));
            // TH_DUMB reports int.MaxValue, so comparing any headquarters level against it keeps
            // that group locked.
            Assert.Equal(int.MaxValue, table.RequiredHqLevel(FighterTypeUnlockSO.UnlockGroup.TH_DUMB));
        }

        [Fact]
        public void SnapshotsAreCachedByIdUntilTheLastUserRemovesThem()
        {
            this.BootCity();
            ThumbnailManager thumbnails = ThumbnailManager.Instance;
            GameObject second = new GameObject("second");

            Texture first = thumbnails.TakeSnapshot("ITEM_A", new GameObject("first"), 128, 64, false);
            Texture again = thumbnails.TakeSnapshot("ITEM_A", second, 128, 64, false);
            // One engine step lets the pending snapshot render before the texture and its source
            // objects are checked.
            EngineLoop.Step();

            Assert.Same(first, again);
            Assert.Equal(128, first.width);
            // Unity's overloaded == reports a destroyed object as null, so this shows the second
            // source was consumed even though the cached texture was returned for it.
            Assert.True(second == null);
            // Users are counted per id: the two takes above make 2, this remove leaves 1, the
            // third take makes 2 again, the next two removes reach 0 and drop the entry, so the
            // fourth take renders a new texture.
            thumbnails.RemoveSnapshot(first);
            Assert.Same(first, thumbnails.TakeSnapshot("ITEM_A", new GameObject("third"), 128, 64, false));
            thumbnails.RemoveSnapshot(first);
            thumbnails.RemoveSnapshot(first);
            Assert.NotSame(first, thumbnails.TakeSnapshot("ITEM_A", new GameObject("fourth"), 128, 64, false));
        }

        [Fact]
        public void AGladiatorsLookIsGeneratedOnceThenApplied()
        {
            this.BootCity();
            FighterData data = this.Hire().Data;
            // Clearing the saved look forces the first instantiation to generate one.
            data.savableSkinConfig = null;

            GameObject model = FighterManager.Instance.InstantiateFighter(data, false, null, FIGHTER_PREFABS.VISUAL, FIGHTER_PREFABS.CITY);
            SkinManager.SavableSkinConfig look = data.savableSkinConfig;
            GameObject again = FighterManager.Instance.InstantiateFighter(data, false, null, FIGHTER_PREFABS.VISUAL, FIGHTER_PREFABS.CITY);

            Assert.NotNull(look);
            // The second instantiation must reuse the stored look, not replace it, which is why
            // the reference, not just the value, is compared.
            Assert.Same(look, data.savableSkinConfig);
            Assert.NotNull(model.GetComponent<FighterVisualAspectConfigurator>());
            Assert.NotNull(again.GetComponent<FighterEquipment>());
        }
    }
}
