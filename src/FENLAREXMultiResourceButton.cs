/*
 * Shows a button listing several resource costs with icons, plus an optional duration, and on
 * click reports whether the player can cover them. Initialize stores the costs, duration, tasks
 * and callback, while InitializeAsFree switches to the free button. Both then run
 * RefreshStateBasedOnResources, which also runs again on every resource change while the component
 * is enabled. Clicking never subtracts anything: the callback only gets an affordability flag, or
 * true when free. Toggle dims the whole button by swapping the material on every child Image.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FENLAREXMultiResourceButton : MonoBehaviour
{
    public FENLAREXResourceIconPair[] resourceIconPairs;

    public Text time;

    /// <summary>
    /// Cost list from Initialize; InitializeAsFree leaves it as it was, and free mode bypasses it.
    /// </summary>
    public FENLAREXResourcesCollection[] Costs { get; private set; }

    public List<Reborn.TaskManaging.Task<TaskTypes>> ActiveTasks { get; private set; }

    private Action<bool> buyCallback;

    public Text buttonTitle;

    public RebornButton buyButton;

    public RebornButton buyFreeButton;

    public Material disabledMaterial;

    public Color normalColor;

    public Color hardColor;

    public bool showWithZeroQuantity;

    private FENLAREXResourcesCollection[] originalCost;

    private string targetName;

    private float seconds;

    private bool isFree;

    private void OnEnable()
    {
        FENLAREXResourcesManager.Instance.OnResourcesModified += HandleOnResourcesModified;
        buyButton.OnClickEvent += TryToBuy;
        if (buyFreeButton != null)
        {
            buyFreeButton.OnClickEvent += TryToBuy;
        }
    }

    private void OnDisable()
    {
        // Checks whether the manager instance still exists before unsubscribing, since this
        // handler may run after the manager has been destroyed.
        if (FENLAREXResourcesManager.Instance != null)
        {
            FENLAREXResourcesManager.Instance.OnResourcesModified -= HandleOnResourcesModified;
        }

        buyButton.OnClickEvent -= TryToBuy;

        if (buyFreeButton != null)
        {
            buyFreeButton.OnClickEvent -= TryToBuy;
        }
    }

    public void Initialize(FENLAREXResourcesCollection[] _costs, float _seconds, Action<bool> _buyCallback, string _titleKey, List<Reborn.TaskManaging.Task<TaskTypes>> _tasks = null)
    {
        buttonTitle.text = RebornLocalization.Get(_titleKey);
        buttonTitle.ArabicFix();

        Costs = _costs;
        seconds = _seconds;
        // The duration label is formatted once here and is not updated later by this component.
        time.text = Reborn.TaskManaging.Task<ResourceTypes>.GetFormatedDate(_seconds);
        ActiveTasks = _tasks;
        buyCallback = _buyCallback;
        RefreshStateBasedOnResources(false);
    }

    public void InitializeAsFree(Action<bool> _buyCallback, string _titleKey)
    {
        buttonTitle.text = RebornLocalization.Get(_titleKey);
        buttonTitle.ArabicFix();

        seconds = 0;
        ActiveTasks = null;
        buyCallback = _buyCallback;
        RefreshStateBasedOnResources(true);
    }

    public void TryToBuy(GameObject _source)
    {
        // A null cost list or free mode counts as paid. Otherwise the callback gets whether
        // AllPositives accepts the difference array from GetResourcesDiff.
        if (Costs != null && !isFree)
        {
            ResourcesCollection<ResourceTypes>[] possibleBuys = FENLAREXResourcesManager.Instance.GetResourcesDiff(Costs);
            var paid = ResourcesCollection<ResourceTypes>.AllPositives(possibleBuys);
            buyCallback(paid);
        }
        else
        {
            buyCallback(true);
        }
    }

    private void HandleOnResourcesModified(ResourceTypes _resource, int _oldQuantity, int _newQuantity, Transform _source)
    {
        // The current mode is passed back in, so a resource change never switches between free and
        // paid.
        RefreshStateBasedOnResources(isFree);
    }

    private void RefreshStateBasedOnResources(bool _free)
    {
        isFree = _free;

        if (isFree)
        {
            buyButton.gameObject.SetActive(false);
            if (buyFreeButton != null)
            {
                buyFreeButton.gameObject.SetActive(true);
            }
            // Free mode hides the time row and returns before the icon slots are touched, so they
            // keep their previous contents.
            ToggleTime(false);
            return;
        }

        buyButton.gameObject.SetActive(true);
        if (buyFreeButton != null)
        {
            buyFreeButton.gameObject.SetActive(false);
        }

        // Costs are packed into the first slots, skipping zero quantities unless
        // showWithZeroQuantity is set. For example, quantities [5, 0, 3] fill slots 0 and 1, and
        // every later slot is hidden. resourceIconPairs needs at least as many entries as there
        // are shown costs.
        int costIndex = 0;
        if (Costs != null)
        {
            for (int i = 0; i < Costs.Length; i++)
            {
                if (Costs[i].quantity > 0 || showWithZeroQuantity)
                {
                    FENLAREXResourcesCollection cost = Costs[i];
                    FENLAREXResourceIconPair iconAndText = resourceIconPairs[costIndex];
                    iconAndText.SetWithQuantityCheck(cost, FENLAREXResourcesManager.Instance.GetResourceIcon(Costs[i].type).sprite);
                    costIndex++;
                }
            }
        }

        for (int i = costIndex; i < resourceIconPairs.Length; i++)
        {
            resourceIconPairs[i].gameObject.SetActive(false);
        }

        // The container behind the slots, the parent of slot 0, is hidden when no cost is shown.
        // That means slot 0 must exist even for an empty list.
        if (costIndex == 0)
        {
            resourceIconPairs[0].transform.parent.GetComponent<Image>().enabled = false;
        }
        else
        {
            resourceIconPairs[0].transform.parent.GetComponent<Image>().enabled = true;
        }

        // The time row is shown only for a positive duration.
        if (seconds <= 0)
        {
            ToggleTime(false);
        }
        else
        {
            ToggleTime(true);
        }

        if (Costs != null)
        {
            // The hard color is used only when the whole price is a single hard-coin entry; with a
            // null cost list, the color is left unchanged.
            if (Costs.Length == 1 && Costs[0].type == ResourceTypes.HARD_COIN)
            {
                buyButton.Button.targetGraphic.color = hardColor;
            }
            else
            {
                buyButton.Button.targetGraphic.color = normalColor;
            }
        }
    }

    public void Toggle(bool _toggle)
    {
        buyButton.interactable = _toggle;
        SetMaterial(_toggle);
    }

    private void SetMaterial(bool _toggle)
    {
        // This affects every child Image, including the free button and the icons, not only the
        // paid button's graphic.
        foreach (var image in GetComponentsInChildren<Image>())
        {
            if (!_toggle)
            {
                image.material = disabledMaterial;
            }
            else
            {
                image.material = null;
            }
        }
        
    }

    private void ToggleTime(bool _toggle)
    {
        time.transform.parent.gameObject.SetActive(_toggle);
    }
}
