/*
 * Keeps a savings pot of hard coins stored in the game data. Once a remote flag activates it, a
 * fraction of each reported amount is added. Every change raises a static event carrying the new
 * total. The savings can also be packaged as a reward registry or consumed.
 */
using System;
using UnityEngine;

public class HardCoinsSavingsController : MonoBehaviour
{
    public static event Action<int> OnSavingsChangeValue;

    [SerializeField] private bool addSavingsWhenSpend;
    [SerializeField] private bool addSavingsWhenEarn;
    /// <summary>
    /// Fraction of each amount that goes into savings, limited to 0–1 in the inspector.
    /// </summary>
    [SerializeField, Range(0f, 1f)] private float percentajeToAddToTheSavingsNormalized;
    /// <summary>
    /// Changed only through DataReceivedFromDelta; while it is false, AddHardCoins does nothing.
    /// </summary>
    private bool _activatedFromDelta;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy.
    /// </summary>
    public static HardCoinsSavingsController Instance;
    public bool activatedFromDelta => _activatedFromDelta;

    public event Action<bool> onDataRecivedFromDelta;

    void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// The fraction is truncated toward zero and then raised to a minimum of one. For example, 0.1
    /// × 25 = 2.5 gives 2, while 0.1 × 5 = 0.5 gives 0 and is raised to 1. So while active, every
    /// call adds at least one coin, even for zero or negative quantities.
    /// </summary>
    public void AddHardCoins(int _quantity)
    {
        if (!_activatedFromDelta) return;
        int howManyHardCoinsToAdd = (int)(percentajeToAddToTheSavingsNormalized * _quantity);

        if (howManyHardCoinsToAdd <= 0)
            howManyHardCoinsToAdd = 1;

        GameFSM.gameData.AddHardCoinsToSavings(howManyHardCoinsToAdd);
        OnSavingsChangeValue?.Invoke(GetSavings());
    }

    /// <summary>
    /// The event fires with the value read after consumption.
    /// </summary>
    public void ConsumeTheHardCoinsSavings()
    {
        GameFSM.gameData.ConsumeHardCoinsSavings();
        OnSavingsChangeValue?.Invoke(GetSavings());
    }

    public bool AddSavingsWhenSpend()
    {
        return addSavingsWhenSpend;
    }

    public bool AddSavingsWhenEarn()
    {
        return addSavingsWhenEarn;
    }

    public int GetSavings()
    {
        return GameFSM.gameData.GetHardCoinsSavings();
    }

    /// <summary>
    /// Builds a registry holding a single R5 reward for the current savings. The "Hard Reward"
    /// asset is loaded from a Resources folder by name. The analytics id embeds the amount; for
    /// example, 40 saved coins give "savings_40".
    /// </summary>
    public RewardsRegistry GetSavingsRegistry(bool isPayment = false)
    {
        RewardsRegistry registry = new RewardsRegistry();

        RewardCollection savings = new RewardCollection();

        savings.rewardType = Resources.Load<RewardSO>("Hard Reward");
        savings.rarity = Rarity.R5;
        savings.quantity = GetSavings();

        registry.isPayment = isPayment;
        registry.chestPath = "Gift_Chest";
        registry.RegisterReward(savings);

        registry.analitycsId = $"{"savings"}_{GetSavings().ToString()}";
        registry.sendAnalitycs = true;
        return registry;
    }

    /// <summary>
    /// The flag is stored before listeners are notified, so handlers that read activatedFromDelta
    /// see the new value.
    /// </summary>
    public void DataReceivedFromDelta(bool _activate)
    {
        _activatedFromDelta = _activate;
        onDataRecivedFromDelta?.Invoke(_activate);
    }
}
