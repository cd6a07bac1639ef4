/*
 * Shows a hard-coin price on a button and charges it, or asks for confirmation, when the button is
 * clicked. Every Initialize overload ends up in the six-argument one, which adds three parts: the
 * coin value of the resources needed, the coin value of the remaining time, and a coin value for
 * launched tasks. The click handler is attached only while the component is enabled. On click,
 * either the confirmation window's answer is passed to the stored callback, or coins are taken at
 * once: success calls the callback with true, and failure opens the shop window. RefreshTime later
 * changes only the time part of the total.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FENLAREXBuyHardButton : MonoBehaviour
{
    public RebornButton buyHardButton;

    public Text hardCostLabel;

    public string buyHardTitleKey;

    public string buyHardMessageKey;

    public bool launchConfirmationWindow;

    public Material disabledMaterial;

    /// <summary>
    /// Sum of the three parts below, or the fixed price from the int overload. It is the amount
    /// charged and shown in the label.
    /// </summary>
    public int TotalHardCost { get; private set; }

    public int QuickCompleteCost { get; private set; }

    public int NeededResourcesCost { get; private set; }

    public int FinishOtherTasksCost { get; private set; }

    public bool timeToHardcoinsEquationForChests;

    /// <summary>
    /// Callback for the result of a purchase; it is set by Initialize and must be set before the
    /// button is clicked.
    /// </summary>
    private Action<bool> buyCallback;

    private string targetKey;

    private ResourcesCollection<ResourceTypes>[] costs;

    private static ResourcesCollection<ResourceTypes>[] originalCost;

    private Building building;

    private string context;

    private void TryLaunchBuyClick(GameObject _source)
    {
        LaunchBuyWindow();
    }

    private void OnEnable()
    {
        buyHardButton.OnClickEvent += TryLaunchBuyClick;
    }

    private void OnDisable()
    {
        buyHardButton.OnClickEvent -= TryLaunchBuyClick;
    }

    public void Initialize(float _time, string _targetKey, string _context,  Action<bool> _actionWhenBuy)
    {
        Initialize(_time, _targetKey, _context, _actionWhenBuy, null, null);
    }

    public void Initialize(string _targetKey, string _context, Action<bool> _actionWhenBuy, params ResourcesCollection<ResourceTypes>[] _costs)
    {
        Initialize(0f, _targetKey, _context, _actionWhenBuy, null, _costs);
    }

    public void Initialize(string _targetKey, string _context, Action<bool> _actionWhenBuy, int _hardCoinsCost)
    {
        Initialize(0f, _targetKey, _context, _actionWhenBuy, null, new ResourcesCollection<ResourceTypes>[0]);
        // The fixed price replaces whatever the empty cost array and zero time produced. The three
        // part properties keep their computed values and no longer add up to this total.
        TotalHardCost = _hardCoinsCost;
        hardCostLabel.text = TotalHardCost.ToString();
    }

    public void Initialize(float _time, string _targetKey, string _context, Action<bool> _actionWhenBuy, List<Reborn.TaskManaging.Task<TaskTypes>> _activeTasks, params ResourcesCollection<ResourceTypes>[] _costs)
    {
        // All four costs are reset first, so calling Initialize again on a reused button does not
        // carry old parts into the new sum.
        TotalHardCost = 0;
        QuickCompleteCost = 0;
        NeededResourcesCost = 0;
        FinishOtherTasksCost = 0;
        buyCallback = _actionWhenBuy;
        targetKey = _targetKey;
        costs = _costs;
        context = _context;

        if(originalCost == null)
        {
            originalCost = costs;
        }

        if (costs != null)
        {
            // When the only cost is hard coins, nothing is converted. The value is the player's
            // current hard-coin balance minus the requested quantity: for example, a cost of 30
            // with a balance of 100 gives 70.
            if (_costs.Length == 1 && _costs[0].type == ResourceTypes.HARD_COIN)
            {
                NeededResourcesCost = -_costs[0].quantity + FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN, true);
            }
            else
            {
                NeededResourcesCost = FENLAREXResourcesManager.Instance.ConvertToHardCoin(_costs);
            }
        }

        // The flag picks which time-to-coin conversion is used; chests have their own conversion.
        if (!timeToHardcoinsEquationForChests)
        {
            QuickCompleteCost = FENLAREXResourcesManager.Instance.ConvertToHardCoin(_time);
        }
        else
        {
            QuickCompleteCost = FENLAREXResourcesManager.Instance.ConvertToHardCoinForChests(_time);
        }

        // Only tasks with LAUNCHED status set FinishOtherTasksCost; with a null or empty list it
        // stays 0.
        if (_activeTasks != null && _activeTasks.Count > 0)
        {
            foreach (var task in _activeTasks)
            {
                if (task.status == TaskStatuses.LAUNCHED)
                {
                    FinishOtherTasksCost = FENLAREXResourcesManager.Instance.ConvertToHardCoin((float)task.GetRemainingSeconds());
                }
            }
        }

        TotalHardCost = NeededResourcesCost + QuickCompleteCost + FinishOtherTasksCost;
        hardCostLabel.text = TotalHardCost.ToString();
    }

    private void LaunchBuyWindow()
    {
        // The payment is built from the total at click time, so a RefreshTime called earlier is
        // included.
        FENLAREXResourcesCollection hardCoinsToPay = new FENLAREXResourcesCollection(ResourceTypes.HARD_COIN, TotalHardCost);

        if (launchConfirmationWindow)
        {
            var title = RebornLocalization.Get(buyHardTitleKey);
            var message = RebornLocalization.Get(buyHardMessageKey, RebornLocalization.Get(targetKey), hardCoinsToPay.quantity.ToString());
            FENLAREXBuySellWindow.Instance.Open(RebornLocalization.Get(title), RebornLocalization.Get(message), context, hardCoinsToPay, ConfirmationWindowCallback, true);
        }
        else
        {
            // The quantity left after TrySubstract decides the outcome: a negative value counts as
            // too few coins, and the shop opens instead of the callback running.
            int doneRest = FENLAREXResourcesManager.Instance.TrySubstract(hardCoinsToPay, buyHardButton.transform).quantity;

            if (doneRest >= 0)
            {
                buyCallback(true);
            }
            else
            {
                GladiatorShopWindows.Instance.Open(context, true);
            }
        }
    }

    /// <summary>
    /// The coin amount reported by the window is ignored; only the paid flag reaches the callback.
    /// </summary>
    private void ConfirmationWindowCallback(bool _paid, int _hardCoins)
    {
        buyCallback(_paid);
    }

    public void Toggle(bool _toggle)
    {
        buyHardButton.interactable = _toggle;
    }

    public void RefreshTime(float _newTime)
    {
        int newCost = FENLAREXResourcesManager.Instance.ConvertToHardCoin(_newTime);
        // diff is old minus new, so the total drops by it. For example, QuickCompleteCost 10 and a
        // new cost of 7 give diff 3, and a total of 25 becomes 22. When diff is zero, nothing
        // changes and the label is not rewritten.
        int diff = QuickCompleteCost - newCost;

        if (diff != 0)
        {
            QuickCompleteCost = newCost;
            TotalHardCost -= diff;
            hardCostLabel.text = TotalHardCost.ToString();
        }
    }
}
