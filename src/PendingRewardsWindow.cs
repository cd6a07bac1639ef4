/*
 * Shows a chest holding pending rewards over the city. Open closes other windows, hides the HUD
 * floating layers and has the loader helper create the chest from registry.chestPath. The tap area
 * is enabled only once the chest exists. Tapping opens the chest, and OnChestOpened shows the
 * nested ChestRewardsWindow with every reward. When that window closes, this window closes too,
 * restoring the HUD and destroying the chest.
 */
using UnityEngine;

public class PendingRewardsWindow : FENLAREXWindow {
	public RectTransform chestAnchor;
	public RectTransform rewardsWindowAnchor;
	public ChestController chestprefab;
	public ChestRewardsWindow chestRewardsWindowPrefab;
	public GameObject touchToOpenMsg;
	public RebornButton areaToClickAndOpenChest;

	public RewardsWindowLoadAndRenderChestHelper chestLoaderHelper;

	private ChestController chestControllerInstance;
	protected RewardsRegistry rewardsRegistry;
	private ChestRewardsWindow chestRewardsWindowInstance;

	protected override void Awake() {
		base.Awake();
		// Background clicks should not close this window, because taps are used to open the chest.
		closeIfBackgroundIsClicked = false;
		// The nested rewards window is created once, hidden, and reused on every Open.
		chestRewardsWindowInstance = Instantiate(chestRewardsWindowPrefab);
		chestRewardsWindowInstance.transform.SetParent(rewardsWindowAnchor, false);
		chestRewardsWindowInstance.gameObject.SetActive(false);
	}

	protected override void OnEnable() {
		base.OnEnable();
		areaToClickAndOpenChest.OnClickEvent += HandleBackgroundClicked;
		chestRewardsWindowInstance.OnClose += HandleOnClose;
	}

	protected override void OnDisable() {
		base.OnDisable();
		if(areaToClickAndOpenChest != null) {
			areaToClickAndOpenChest.OnClickEvent -= HandleBackgroundClicked;
		}
		if(chestControllerInstance != null) {
			chestControllerInstance.OnChestOpened -= HandleOnChestOpened;
		}
		if(chestRewardsWindowInstance != null) {
			chestRewardsWindowInstance.OnClose -= HandleOnClose;
		}
	}

	public virtual void Open(RewardsRegistry _rewardsRegistry) {
		CloseAll(null);

		CityHud.Instance.buildingSelectedButtons.Close();
		CityHud.Instance.obstacleSelectedButtons.Close();

		CityHud.Instance.GetHudLayerGroup(ResourceHud.CanvasLayer.FLOATING_BACK).alpha = 0;
		CityHud.Instance.GetHudLayerGroup(ResourceHud.CanvasLayer.FLOATING_FRONT).alpha = 0;

		base.Open();
		rewardsRegistry = _rewardsRegistry;
		// Stays hidden until the loader callback supplies a chest, so taps cannot reach a missing
		// chest.
		areaToClickAndOpenChest.gameObject.SetActive(false);

		chestLoaderHelper.Initialize(_newChest => {
			chestControllerInstance = _newChest;
			chestControllerInstance.OnChestOpened += HandleOnChestOpened;
			touchToOpenMsg.gameObject.SetActive(true);
			areaToClickAndOpenChest.gameObject.SetActive(true);
		}, rewardsRegistry.chestPath);

		// The isViewed flag makes the in-app analytics event fire at most once per registry.
		if(!_rewardsRegistry.isViewed && _rewardsRegistry.sendAnalitycs) {
			_rewardsRegistry.isViewed = true;
			EventTracker.Instance.InAppReceived(_rewardsRegistry.analitycsId);
		}
	}

	public override void Close(bool _withAnimation = true) {
		base.Close(_withAnimation);
		CityHud.Instance.GetHudLayerGroup(ResourceHud.CanvasLayer.FLOATING_BACK).alpha = 1;
		CityHud.Instance.GetHudLayerGroup(ResourceHud.CanvasLayer.FLOATING_FRONT).alpha = 1;

		if(chestControllerInstance != null) {
			Destroy(chestControllerInstance.gameObject);
		}
		chestRewardsWindowInstance.Close();
		chestLoaderHelper.Close();
	}

	void HandleBackgroundClicked(GameObject _sender) {
		// Repeated taps do not reopen a chest that is already open.
		if(!chestControllerInstance.IsAlreadyOpen) {
			chestControllerInstance.Open();
		}
	}

	#region Event Handlers

	void HandleOnChestOpened(ChestController _chest) {
		touchToOpenMsg.gameObject.SetActive(false);

		chestRewardsWindowInstance.OpenAndShowAll(rewardsRegistry, GetType().ToString());

		// The chest is hidden and unsubscribed after its first opening; it is destroyed only in
		// Close.
		chestControllerInstance.gameObject.SetActive(false);
		chestControllerInstance.OnChestOpened -= HandleOnChestOpened;

		areaToClickAndOpenChest.gameObject.SetActive(false);
	}

	void HandleOnClose() {
		Close(true);
	}

	#endregion

	#region Private methods

	ChestController LoadAndInstantiateChest() {
		ChestController newChest = null;

		string chestPath = rewardsRegistry.chestPath;

		// Falls back to chestprefab when the path is empty or nothing loads from it.
		if(!string.IsNullOrEmpty(chestPath)) {
			ChestController loadedChest = Resources.Load<ChestController>(chestPath);
			if(loadedChest != null) {
				newChest = Instantiate(loadedChest);
			}
		}

		if(newChest == null) {
			newChest = Instantiate(chestprefab);
		}

		return newChest;
	}
	#endregion
}
