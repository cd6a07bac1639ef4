/*
 * Drives one chest panel of the season merchant window. Its type selects the event's small or
 * special getters for the open cost, the key bundle, the prefab path and the contents. Initialize
 * wires the handlers, fills the open button and the key price, and loads the chest prefab
 * asynchronously to render a thumbnail. Any resource change rebuilds the open button, and scene
 * exit drops the subscriptions. A paid open deducts the cost and hands off to the window's
 * ShowRewards, while the buy button swaps the window for the key purchase window and reopens the
 * merchant afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SeasonEventMerchantWindowChest : MonoBehaviour
{
    public enum ChestType
    {
        /// <summary>
        /// The type of chest that will need the regular key to be opened
        /// </summary>
        REGULAR,
        /// <summary>
        /// The type of chest that will need the special key to be opened
        /// </summary>
        SPECIAL
    }

    /// <summary>
    /// REGULAR uses the event's Small chest getters; any other value uses the Special ones.
    /// </summary>
    public ChestType type;
    public Thumbnail thumbnail;
    public FENLAREXResourceIconPair buyResource;
    public FENLAREXResourceIconPair openResource;
    public MerchantResourcesBarUpdate userResources;
    public RebornButton buyButton;
    public FENLAREXMultiResourceButton openButton;

    /// <summary>
    /// Localization key of the error shown when the open button reports that the player did not
    /// pay.
    /// </summary>
    private const string SEASON_MERCHANT_CHEST_NOT_RESOURCES_ERROR_KEY = "SEASON_MERCHANT_CHEST_NOT_RESOURCES_ERROR_KEY";

    private FENLAREXResourcesCollection[] costToOpen;
    private FENLAREXResourcesCollection[] resourcesToBuy;
    private string chestPath;
    private ChestReward.ChestRewardInfo chestContent;
    SeasonEventMerchantWindow window;
    public void Initialize(SerializableSeasonEvent _event, SeasonEventMerchantWindow _window)
    {
        // Removing each handler before adding it keeps exactly one subscription, however many
        // times Initialize runs.
        buyButton.OnClickEvent -= OnClickBuyButton;
        buyButton.OnClickEvent += OnClickBuyButton;
        FENLAREXResourcesManager.Instance.OnResourcesModified -= UpdateResources;
        FENLAREXResourcesManager.Instance.OnResourcesModified += UpdateResources;
        GameFSM.SceneExit -= OnSceneExit;
        GameFSM.SceneExit += OnSceneExit;
        window = _window;
        if (type == ChestType.REGULAR)
        {
            costToOpen = _event.GetSmallChestOpenCost();

            resourcesToBuy = _event.GetSmallChestResourcesToBuy();

            chestPath = _event.GetSmallChestPath();
            chestContent = _event.GetSmallChestContent();

        }
        else
        {
            costToOpen = _event.GetSpecialChestOpenCost();

            resourcesToBuy = _event.GetSpecialChestResourcesToBuy();

            chestPath = _event.GetSpecialChestPath();
            chestContent = _event.GetSpecialChestContent();

        }
        // Only the first cost entry drives the resource bar, so costToOpen must hold at least one
        // element, and resourcesToBuy likewise.
        userResources.type = costToOpen[0].type;
        userResources.UpdateResourceValues();
        // The same call is repeated on every resource change, so the button always reflects the
        // current balances.
        openButton.Initialize(costToOpen, 10000000f, OnClickOpenButton, "_GET_IT", null);
        buyResource.Set(resourcesToBuy[0].quantity, FENLAREXResourcesManager.Instance.GetResourceIcon(resourcesToBuy[0].type).sprite);

        CreateRender(this.chestPath);

    }
    /// <summary>
    /// Removes all three subscriptions, including this handler, so the panel stops reacting after
    /// the scene ends.
    /// </summary>
    private void OnSceneExit()
    {
        GameFSM.SceneExit -= OnSceneExit;
        buyButton.OnClickEvent -= OnClickBuyButton;
        FENLAREXResourcesManager.Instance.OnResourcesModified -= UpdateResources;
    }

    /// <summary>
    /// The arguments are ignored, so a change to any resource triggers the refresh.
    /// </summary>
    private void UpdateResources(ResourceTypes _resource, int _oldQuantity, int _newQuantity, Transform _source)
    {
        userResources.UpdateResourceValues();
        openButton.Initialize(costToOpen, 10000000f, OnClickOpenButton, "_GET_IT", null);
    }

    public void UptadeResourcesInfo()
    {
        userResources.UpdateResourceValues();
        openButton.Initialize(costToOpen, 10000000f, OnClickOpenButton, "_GET_IT", null);
    }

    /// <summary>
    /// Callback linked when the buy button from the UI is pressed.
    /// Closes this window and opens the purchase window for the keys; the merchant window is reopened afterwards.
    /// </summary>
    /// <param name="_source"></param>
    private void OnClickBuyButton(GameObject _source)
    {
        FENLAREXResourcesCollection resourcesToTake = new FENLAREXResourcesCollection();
        resourcesToTake.type = resourcesToBuy[0].type;
        // Negated for the purchase window; for example, a bundle of 5 keys is passed as -5.
        resourcesToTake.quantity = resourcesToBuy[0].quantity * -1;

        window.Close();
        // The callback ignores its result and reopens the merchant either way.
        FENLAREXBuyHardWindow.Instance.Open("SPECIAL_SEASON_KEY_MESSAGE", (bool _b) => { window.Open(); }, resourcesToTake);
    }
    /// <summary>
    /// Callback linked when the open button form the UI is pressed -which implicts there are resources to open it-.
    /// If the player pays it, the chest's rewards are shown in the reward window.
    /// </summary>
    private void OnClickOpenButton(bool _payed)
    {
        if (_payed)
        {
            // Order: track the open, subtract the cost, then ShowRewards, which records the spend
            // again under the chest kind.
            EventTracker.Instance.EventSeasonChest(type.ToString());
            FENLAREXResourcesManager.Instance.TrySubstract(this.costToOpen);
            window.ShowRewards(type.ToString(), costToOpen, chestPath, chestContent);
        }
        else
        {
            ErrorMessageManager.Instance.ShowError(RebornLocalization.Get(SEASON_MERCHANT_CHEST_NOT_RESOURCES_ERROR_KEY), true);
        }
    }


    public void CreateRender(string _path)
    {
        StartCoroutine(CreateRenderFromPath(_path, (obj) =>
        {
            // The load can finish after this panel is destroyed or hidden; the loaded instance is
            // then destroyed so it is not left in the scene.
            if (this == null)
            {
                Destroy(obj);
                return;
            }

            if (!gameObject.activeSelf)
            {
                Destroy(obj);
                return;
            }

            thumbnail.TakeSnapshot(obj.name, obj, "DEFAULT");
        }));
    }

    public virtual IEnumerator CreateRenderFromPath(string _chest, Action<GameObject> _callback)
    {
        GameObject chestInstance = null;
        // The path is resolved inside the Resources folders, and yielding the request waits until
        // loading completes.
        ResourceRequest request = Resources.LoadAsync(_chest);
        yield return request;
        if (request != null && request.asset != null)
        {
            // The callback receives null when the asset is missing or is not a GameObject.
            chestInstance = Instantiate(request.asset) as GameObject;
        }

        _callback(chestInstance);
    }
}
