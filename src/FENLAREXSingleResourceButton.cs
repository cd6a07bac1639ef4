/*
 * A button that either buys with or grants a single resource amount, chosen by the isBuying flag
 * passed to Initialize, and reports the outcome through a callback. In buy mode the background
 * turns cantBuyColor whenever the resource manager reports too little of that resource, re-checked
 * on every resources-modified event while enabled. A click with enough resources reports success
 * at once; otherwise a hard-coin shortage opens the shop and other shortages open the buy-hard
 * window.
 */
using System;
using System.Collections.Generic;
using Reborn.TaskManaging;
using UnityEngine;
using UnityEngine.UI;

public class FENLAREXSingleResourceButton : MonoBehaviour
{
	public Text costLabel;

	public Image resourceIcon;

	public Image btnImg;

	public Color canBuyColor;

	public Color cantBuyColor;

	private RebornButton uiButton;

	private FENLAREXResourcesCollection cost;

	private Action<bool, int> callback;

	private bool isBuying;

	private string context;

	private void Awake()
	{
		uiButton = GetComponent<RebornButton>();
	}

	private void OnEnable()
	{
		FENLAREXResourcesManager.Instance.OnResourcesModified += HandleOnResourcesModified;
		uiButton.OnClickEvent += OnClickTryBuy;
	}

	private void OnClickTryBuy(GameObject _source)
	{
		if (isBuying)
		{
			TryToBuy();
		}
		else
		{
			TryToAdd();
		}
	}

	private void OnDisable()
	{
		if (FENLAREXResourcesManager.Instance != null)
		{
			FENLAREXResourcesManager.Instance.OnResourcesModified -= HandleOnResourcesModified;
		}
		uiButton.OnClickEvent -= OnClickTryBuy;
	}

	public void Initialize(FENLAREXResourcesCollection _cost, string _context, Action<bool, int> _callback, bool _isBuying)
	{
		// Grant mode shows the amount as "+25", buy mode as plain "25".
		costLabel.text = ((!_isBuying) ? string.Format("+{0}", _cost.quantity) : _cost.quantity.ToString());
		resourceIcon.sprite = FENLAREXResourcesManager.Instance.GetResourceIcon(_cost.type).sprite;
		resourceIcon.preserveAspect = true;
		cost = _cost;
		callback = _callback;
		isBuying = _isBuying;
		RefreshStateBasedOnResources();
		context = _context;
	}

	private void TryToAdd()
	{
		FENLAREXResourcesManager.Instance.TryAdd(cost.type, cost.quantity, uiButton.transform);
		// Grant mode reports true with zero hard coins after asking the manager to add the amount,
		// with the button as the source transform.
		callback(arg1: true, 0);
	}

	private void TryToBuy()
	{
		ResourcesCollection<ResourceTypes> resourcesDiff = FENLAREXResourcesManager.Instance.GetResourcesDiff(cost);
		List<Task<TaskTypes>> activeTasks = TaskManager<TaskTypes>.Instance.GetActiveTasks(TaskTypes.UPGRADE);
		// AllPositives on the difference means no resource is short, so the callback gets paid
		// true and zero hard coins.
		if (ResourcesCollection<ResourceTypes>.AllPositives(resourcesDiff))
		{
			CallbackWrapper(_paid: true, 0);
		}
		else if (cost.type == ResourceTypes.HARD_COIN)
		{
			GladiatorShopWindows.Instance.Open(context, _showItems: true);
		}
		else
		{
			// The window receives the shortfall and the active upgrade tasks; its answer and the
			// hard cost it computed are passed to the callback.
			FENLAREXBuyHardWindow.Instance.Open("BUY_RESOURCES_SIMPLE_MESSAGE", delegate(bool _paid)
			{
				CallbackWrapper(_paid, FENLAREXBuyHardWindow.Instance.hardButton.TotalHardCost);
			}, activeTasks, resourcesDiff);
		}
	}

	private void CallbackWrapper(bool _paid, int _hardCoins)
	{
		callback(_paid, _hardCoins);
	}

	private void HandleOnResourcesModified(ResourceTypes _resource, int _oldQuantity, int _newQuantity, Transform _source)
	{
		RefreshStateBasedOnResources();
	}

	private void RefreshStateBasedOnResources()
	{
		// Only buy mode can show cantBuyColor; grant mode always shows canBuyColor.
		btnImg.color = ((!(isBuying && !FENLAREXResourcesManager.Instance.HasEnoughResource(cost.type, cost.quantity))) ? canBuyColor : cantBuyColor);
	}
}
