/*
 * World map window that hosts a chest rewards window, created once under the anchor in Awake and
 * kept hidden. Open closes all other windows, opens itself and shows every reward in the registry.
 * When the chest window closes, the handler unhooks itself and closes this window too.
 */
using UnityEngine;

public class WorldMapRewardsWindow : FENLAREXWindow {

	public RectTransform rewardsWindowAnchor;
	public ChestRewardsWindow chestRewardsWindowPrefab;

	private RewardsRegistry rewardsRegistry;
	private ChestRewardsWindow chestRewardsWindowInstance;

	protected override void Awake () {
		base.Awake();

		// Clicking the background does not dismiss the rewards.
		this.closeIfBackgroundIsClicked = false;

		this.chestRewardsWindowInstance = Object.Instantiate<ChestRewardsWindow>(this.chestRewardsWindowPrefab);
		this.chestRewardsWindowInstance.transform.SetParent(this.rewardsWindowAnchor, false);
		this.chestRewardsWindowInstance.gameObject.SetActive(false);
	}
	
	protected override void OnEnable () {
		base.OnEnable();
	}

	protected override void OnDisable () {
		base.OnDisable();
	}

	public void Open(RewardsRegistry _rewardsRegistry) {
		FENLAREXWindow.CloseAll(null);
        base.Open();

		this.rewardsRegistry = _rewardsRegistry;
		this.chestRewardsWindowInstance.OpenAndShowAll(this.rewardsRegistry, this.GetType().ToString());
		// Added on each Open and removed in HandleOnClose.
		this.chestRewardsWindowInstance.OnClose += this.HandleOnClose;
	}

	public override void Close (bool _withAnimation = true) {
		base.Close(_withAnimation);
		this.chestRewardsWindowInstance.Close();
	}

	private void HandleOnClose() {
		this.chestRewardsWindowInstance.OnClose -= this.HandleOnClose;
		this.Close();
	}
}
