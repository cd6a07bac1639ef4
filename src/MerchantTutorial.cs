/*
 * Walks the player through the merchant: reveal it, open it and buy one chest with wood tokens.
 * Init starts the tutorial only if it is unconsumed, a Merchant is in the scene and the player
 * holds either kind of token; the token kind is stored in tokenAvailable. If the player has no
 * tokens, the merchant's collider is turned off. UpdateStages then moves through stages 0 to 6,
 * and the selection and click handlers detach themselves before advancing, so each event moves the
 * tutorial on only once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MerchantTutorial : CityTutorial
{
	/// <summary>
	/// Prefab that RemoveTordo instantiates and places at the merchant's position.
	/// </summary>
	public GameObject removeTordoParticles;
	/// <summary>
	/// Tokens granted in stage 4 on top of the chosen chest's own cost.
	/// </summary>
	public int numberOfTokensToAdd;

	/// <summary>
	/// Chosen in Init, with challenge tokens preferred when the player has both. Stage 4 uses it to
	/// pick chest column 0 for challenge tokens or column 1 for multiplayer tokens.
	/// </summary>
	private ResourceTypes tokenAvailable;
	/// <summary>
	/// Assigned only in Init. StartTutorial is reached only after it was found, so the stages can
	/// dereference it.
	/// </summary>
	private Merchant merchant;

	public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
	{
		base.Init(_savedData, _t);
		if (!consumed)
		{
			merchant = FindObjectOfType<Merchant>();
			if (merchant != null)
			{
				// Shows the locked-state objects; RemoveTordo turns them off again after the
				// camera move.
				merchant.ToggleObjectsToEnableWhenLocked(true);

				int woodToken = FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.TOKEN_MULTIPLAYER_WOOD, true);
				int challengeToken = FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.TOKEN_CHALLENGE_WOOD, true);

				// Example: 0 challenge and 3 wood tokens takes the multiplayer path; 2 and 3 takes
				// the challenge path; 0 and 0 disables the collider and never starts.
				if (challengeToken > 0 || woodToken > 0)
				{
					if(challengeToken > 0)
						tokenAvailable = ResourceTypes.TOKEN_CHALLENGE_WOOD;
					else
						tokenAvailable = ResourceTypes.TOKEN_MULTIPLAYER_WOOD;

					StartTutorial();
				}
				else
					merchant.GetComponent<Collider>().enabled = false;
			}
		}
	}
	
	protected override void UpdateStages()
	{
		switch (CurrentStage)
		{
			case 0:
				// One duration drives both the camera move and the coroutine delay, so the effect
				// fires 0.15 s after the camera arrives. Resume does not wait for it.
				float duration = 1;
				CameraBehaviour.Instance.GoTo(merchant.gameObject.transform.position, .2f, true, duration);
				GameFSM.Instance.StartCoroutine(RemoveTordo(duration));
				Resume();
				break;
			case 1:
				ShowDialog(0, true);
				break;
			case 2:
				GameFSM.tutorialHelper.ShowArrow3D(merchant.gameObject, this);
				// Stage 3 is reached through OnSelectedBuildingHandler once the merchant is
				// selected.
				merchant.onSelectBuilding += OnSelectedBuildingHandler;
				break;
			case 3:
				GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildingSelectedButtons.specialButton, null);
				// Keeps the merchant window open until stage 6 makes its close button interactive
				// again.
				CityHud.Instance.merchantWindow.closeButton.interactable = false;
				// The move to stage 4 comes from OnClickSpecialButton, not from the arrow.
				CityHud.Instance.buildingSelectedButtons.specialButton.OnClickEvent += OnClickSpecialButton;
				break;
			case 4:
				FENLAREXResourcesCollection[] costOfChest = new FENLAREXResourcesCollection[1];
				if (tokenAvailable == ResourceTypes.TOKEN_CHALLENGE_WOOD) 
				{
					// Two grants follow. With numberOfTokensToAdd = 5 and a chest cost of 10,
					// AddNeededResources is called first with 5 and then with 10.
					AddNeededResources(new FENLAREXResourcesCollection(ResourceTypes.TOKEN_CHALLENGE_WOOD,numberOfTokensToAdd));

					costOfChest = CityHud.Instance.merchantWindow.chestColumns[0].chestButtons[0].chestRewardGenerator.GetChestCost();
					AddNeededResources(new FENLAREXResourcesCollection(ResourceTypes.TOKEN_CHALLENGE_WOOD,costOfChest[0].quantity));//only one type of resource for this chest

					GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.merchantWindow.chestColumns[0].chestButtons[0].chestButton, this);
				}
				else
				{
					AddNeededResources(new FENLAREXResourcesCollection(ResourceTypes.TOKEN_MULTIPLAYER_WOOD,numberOfTokensToAdd));

					costOfChest = CityHud.Instance.merchantWindow.chestColumns[1].chestButtons[0].chestRewardGenerator.GetChestCost();
					AddNeededResources(new FENLAREXResourcesCollection(ResourceTypes.TOKEN_MULTIPLAYER_WOOD,costOfChest[0].quantity));//only one type of resource for this chest

					GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.merchantWindow.chestColumns[1].chestButtons[0].chestButton, this);
				}
				break;
			case 5:
				// The preview cannot be closed until the purchase carries the tutorial to stage 6.
				CityHud.Instance.merchantPreviewWindow.closeButton.interactable = false;
				GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.merchantPreviewWindow.buyButton.buyButton, this, 75f);
				break;
			case 6:
				// Unlocks both close buttons that stages 3 and 5 locked before the module ends.
				CityHud.Instance.merchantWindow.closeButton.interactable = true;
				CityHud.Instance.merchantPreviewWindow.closeButton.interactable = true;
				EndTutorialModule();
				break;
			default:
				break;
		}
	}

	public void OnSelectedBuildingHandler(Building _source, bool _isSeleceted)
	{
		// Detaches first, so a later selection cannot advance the tutorial a second time.
		merchant.onSelectBuilding -= OnSelectedBuildingHandler;
		GameFSM.tutorialHelper.EndArrowAndResume(this);
	}

	public void OnClickSpecialButton(GameObject _source)
	{
		CityHud.Instance.buildingSelectedButtons.specialButton.OnClickEvent -= OnClickSpecialButton;
		GameFSM.Instance.StartCoroutine(WaitToOpenWindow());
	}

	public IEnumerator WaitToOpenWindow()
	{
		// Defers stage 4 until the end of the current frame, after this click has been handled.
		yield return new WaitForEndOfFrame();

		GoToStage(4);
	}

	private IEnumerator RemoveTordo(float _delay)
	{
		// Waits for the camera duration plus 0.15 s.
		yield return new WaitForSeconds(_delay + .15f);

		merchant.ToggleObjectsToEnableWhenLocked(false);
		merchant.TordoAnimation();
		GameObject newParticles = Instantiate(removeTordoParticles);
		newParticles.transform.position = merchant.transform.position;
		newParticles.gameObject.SetActive(true);
	}
}
