/*
 * Opens the city level-up window for a new level and grants that level's rewards on opening. It
 * shows each reward in an icon slot. It then adds every reward through the resources manager,
 * records it with the event tracker and saves the game once. Finally it raises OnLevelUpFinish,
 * whether or not there were rewards.
 */
using System;
using UnityEngine.UI;

/// <summary>
/// Celebrates a new city level and hands out that level's rewards.
/// </summary>
public class CityLevelUpWindow : FENLAREXWindow
{
    public Text levelText;
    public FENLAREXResourceIconPair[] rewardIcons;

    /// <summary>
    /// Raised once the rewards of the new level have been given.
    /// </summary>
    public event Action OnLevelUpFinish;

    /// <summary>
    /// True from the moment Close is called, so callers can tell a window already on its way out.
    /// </summary>
    public bool IsClosing { get; private set; }

    public void Open(int _newLevel)
    {
        this.IsClosing = false;
        this.levelText.text = _newLevel.ToString();

        CityLevelUpRewardsSO.Level rewards = CityManager.Instance.GetLevelRewards(_newLevel);
        for (int i = 0; i < this.rewardIcons.Length; i++)
        {
            // Slots beyond the level's rewards are hidden. Rewards beyond the number of slots are
            // still granted below, but get no icon.
            bool used = rewards.rewards != null && i < rewards.rewards.Length;
            this.rewardIcons[i].gameObject.SetActive(used);
            if (used)
            {
                FENLAREXResourcesCollection reward = rewards.rewards[i];
                this.rewardIcons[i].Set(reward.quantity, FENLAREXResourcesManager.Instance.GetResourceIcon(reward.type).sprite);
            }
        }
        base.Open();

        if (rewards.rewards != null)
        {
            foreach (FENLAREXResourcesCollection reward in rewards.rewards)
            {
                // Resources are added once the window is open; this window's transform is handed
                // to TryAdd with each reward.
                FENLAREXResourcesManager.Instance.TryAdd(reward.type, reward.quantity, this.transform);
                EventTracker.Instance.AddResource(reward.type, reward.quantity, EventTracker.ResourcesEventsTypes.City, "CityLevelUp");
            }
            // A single save after all rewards, not one per reward.
            SaveGameManager.Instance.SaveGame();
        }
        if (this.OnLevelUpFinish != null)
        {
            this.OnLevelUpFinish();
        }
    }

    public override void Close(bool _withAnimation = true)
    {
        this.IsClosing = true;
        base.Close(_withAnimation);
    }
}
