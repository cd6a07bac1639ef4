/*
 * Preview window for one merchant chest. Open shows the localized chest kind and sets up the buy
 * button with the chest cost. When the button reports the cost affordable, OnBuy subtracts it,
 * tracks the purchase and generates the rewards. It then closes every window, opens the rewards
 * window and saves.
 */
using UnityEngine.UI;

/// <summary>
/// Shows a merchant chest and its price; buying it pays the tokens and opens the chest.
/// </summary>
public class MerchantRewardPreviewWindow : FENLAREXWindow
{
    public Text titleText;
    public FENLAREXMultiResourceButton buyButton;
    public ChestRewardGenerator rewardGenerator;

    /// <summary>
    /// Set by Open, and OnBuy reads it, so Open must come first.
    /// </summary>
    private MerchantWindow.MerchantChest chest;

    public void Open(MerchantWindow.MerchantChest _chest)
    {
        this.chest = _chest;
        this.titleText.text = RebornLocalization.Get(_chest.chestKind);
        this.titleText.ArabicFix();
        this.buyButton.Initialize(_chest.GetChestCost(), 0f, this.OnBuy, "BUY", null);
        base.Open();
    }

    private void OnBuy(bool _affordable)
    {
        if (!_affordable)
        {
            ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("NOT_ENOUGH_RESOURCES"));
            return;
        }
        FENLAREXResourcesCollection[] cost = this.chest.GetChestCost();
        FENLAREXResourcesManager.Instance.TrySubstract(cost, this.transform);
        EventTracker.Instance.RemoveResources(cost, EventTracker.ResourcesEventsTypes.Purchase, this.chest.chestKind);
        // Rewards use the fighters' tweaked metalevel; the chest path goes to the generator and
        // then to the rewards window.
        RewardsRegistry rewards = this.rewardGenerator.GenerateReward(this.chest.content, GameFSM.gameData.GetFightersTweakedMetalevel(), this.chest.chestPath, true);
        FENLAREXWindow.CloseAll();
        CityHud.Instance.OpenMerchantsRewardsWindow(rewards, this.chest.chestPath);
        // Saving comes last, after the tokens are spent and the rewards generated.
        SaveGameManager.Instance.SaveGame();
    }
}
