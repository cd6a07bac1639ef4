using System;
using System.Collections.Generic;
using Reborn.TaskManaging;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offers to pay in hard coins for what is missing (resources, and finishing the running tasks
/// that block the action). Its hard-coin button pays; the callback gets true once paid, false when
/// the window is closed without paying.
/// </summary>
public class FENLAREXBuyHardWindow : FENLAREXWindow
{
    public static FENLAREXBuyHardWindow Instance { get; private set; }

    public Text messageText;
    public FENLAREXBuyHardButton hardButton;

    private Action<bool> callback;

    private ResourcesCollection<ResourceTypes>[] missing;

    public event Action<bool> OnYesNoEvent;

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void Open(string _message, Action<bool> _callback, params ResourcesCollection<ResourceTypes>[] _costs)
    {
        this.Open(_message, _callback, null, _costs);
    }

    /// <summary>
    /// _message: a localization key or a text.
    /// </summary>
    public void Open(string _message, Action<bool> _callback, List<Task<TaskTypes>> _activeTasks, params ResourcesCollection<ResourceTypes>[] _costs)
    {
        this.callback = _callback;
        this.missing = _costs;
        this.messageText.text = RebornLocalization.Get(_message);
        this.messageText.ArabicFix();
        this.hardButton.Initialize(0f, _message, this.name, this.HandleBought, _activeTasks, _costs);
        base.Open();
    }

    public override void Close(bool _withAnimation = true)
    {
        bool wasOpened = this.IsOpened;
        base.Close(_withAnimation);
        if (wasOpened)
        {
            this.Answer(false);
        }
    }

    /// <summary>
    /// Paid: the missing resources (the negative entries of the differences it was opened with) are
    /// handed to the player before the caller goes on and spends them.
    /// </summary>
    private void HandleBought(bool _paid)
    {
        if (_paid && this.missing != null)
        {
            foreach (ResourcesCollection<ResourceTypes> resource in this.missing)
            {
                if (resource != null && resource.quantity < 0 && resource.type != ResourceTypes.HARD_COIN)
                {
                    FENLAREXResourcesManager.Instance.TryAdd(resource.type, -resource.quantity, null, false, false);
                }
            }
        }
        this.Answer(_paid);
        base.Close(true);
    }

    private void Answer(bool _paid)
    {
        Action<bool> answer = this.callback;
        this.callback = null;
        if (answer == null)
        {
            return;
        }
        if (this.OnYesNoEvent != null)
        {
            this.OnYesNoEvent(_paid);
        }
        answer(_paid);
    }
}
