/*
 * Drives a floating harvest button for one ProductionBuilding, recolouring it and switching its
 * material to match the building's storage state. Setup drops the old subscriptions, binds the new
 * building, shows its resource sprite and subscribes to building, task-manager, button and
 * resource-manager events. Each handler funnels back into CheckState or Toggle. CheckState checks
 * cases in priority order: warehouses full, then minimum reached while not upgrading, then below
 * minimum. An UPGRADE task on the building hides the icon until that task completes or is
 * cancelled, and a click either collects or shows a localized error.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Reborn.TaskManaging;

public class HarvestIcon : GFFUIFloat
{
    public Image icon;

    public Image bkg;

    /// <summary>
    /// Chosen by CheckState: minumReachedCol when the minimum is reached and normalized capacity is
    /// below 1, maxReachedCol at 1 or more, notMinumReachedCol below the minimum, and
    /// warehouseFullCol when the warehouses are filled.
    /// </summary>
    public Color minumReachedCol;
    public Color notMinumReachedCol;
    public Color maxReachedCol;
    public Color warehouseFullCol;

    /// <summary>
    /// When true, a building below its minimum (or being upgraded) hides the icon instead of
    /// showing it with notMinumReachedCol.
    /// </summary>
    public bool disableIfNoMinimum;

    ProductionBuilding productionBuilding;
    RebornButton myButton;
    /// <summary>
    /// Set by OnTaskAdded and cleared by OnTaskEnded for UPGRADE tasks on this building; while set,
    /// CheckState handles the building as if its minimum were not reached.
    /// </summary>
    bool buildingBeingUpgraded;

    bool HasBuilding { get { return productionBuilding != null; } }

    protected override void Awake()
    {
        base.Awake();
    }

    public void Setup(ProductionBuilding _production)
    {
        // Fetched before ListenersToggle, which subscribes to and unsubscribes from this button's
        // click event.
        myButton = GetComponent<RebornButton>();

        //Remove listeners before we clear the scups
        if (HasBuilding)
        {
            // ListenersToggle works on the current productionBuilding field, so it must run before
            // the field is replaced, or the old building keeps calling this icon.
            ListenersToggle(false);
        }

        productionBuilding = _production;

        if (HasBuilding)
        {
            // Open returns early for an active floating icon, so deactivating first makes Open
            // always reposition and run CheckState.
            gameObject.SetActive(false);
            Open();
            icon.sprite = FENLAREXResourcesManager.Instance.GetResourceIcon( _production.resource ).sprite;
            icon.preserveAspect = true;

            ListenersToggle(true);
        }
        else
        {
            Close();
        }
    }

    private void CheckState()
    {
        if(!HasBuilding) return;
        // While the building is selected the floating icon is left as is; OnSelectBuilding hides
        // it.
        if (floating && productionBuilding.IsSelected()) return;
        if (productionBuilding.AreWarehousesFilled())
        {
            myButton.SwitchMaterial(true);
            bkg.color = warehouseFullCol;
        }
        else
        {
            bool minimumConstructionReached = productionBuilding.IsMinimumCapacityReached();

            if (minimumConstructionReached && !buildingBeingUpgraded)
            {
                float cap = productionBuilding.GetNormalizedStorageCapacity();

                // For example, a normalized capacity of 0.6 gives minumReachedCol and 1.0 gives
                // maxReachedCol.
                bkg.color = cap < 1 ? minumReachedCol : maxReachedCol;

                myButton.SwitchMaterial(true);
            }
            else
            {
                if (disableIfNoMinimum)
                {
                    // Toggle(false) closes the icon; HandleOnMinResourcesReached reopens it later.
                    Toggle(false);
                }
                else
                {
                    // More than 1 stored unit keeps SwitchMaterial(true); 1 or 0 units switch to
                    // the false material.
                    if (productionBuilding.GetStoredResources() > 1)
                    {
                        myButton.SwitchMaterial(true);
                    }
                    else
                    {
                        myButton.SwitchMaterial(false);
                    }
              
                    bkg.color = notMinumReachedCol;
                }
            }
        }       
    }

    public void Toggle(bool _show)
    {
        if (_show)
        {
            Open();
        }
        else
        {
            Close();
        }
    }

    public override void Close()
    {
        // Close does nothing on an icon that is already inactive, so repeated calls are harmless.
        if (gameObject.activeSelf == false) return;
        gameObject.SetActive(false);
    }

    public void Open()
    {
        // An already active floating icon is not repositioned or re-evaluated.
        if (gameObject.activeSelf && floating) return;
        if (productionBuilding == null) return;
        if (floating && productionBuilding.IsSelected()) return;
        // The base Open(Transform) anchors the icon to the building, then CheckState sets its
        // look.
        Open(productionBuilding.transform);
        CheckState();
    }

    private void ListenersToggle(bool _toggle)
    {
        if (_toggle)
        {
            productionBuilding.OnMaxCapacity += HandleOnMaxCapacity;
            productionBuilding.OnMinResourcesReached += HandleOnMinResourcesReached;
            productionBuilding.OnResourcesCollected += HandleOnResourcesCollected;
            productionBuilding.onSelectBuilding += OnSelectBuilding;
            TaskManager<TaskTypes>.Instance.OnTaskAdded += OnTaskAdded;
            TaskManager<TaskTypes>.Instance.OnTaskCancel += OnTaskEnded;
            TaskManager<TaskTypes>.Instance.OnTaskComplete += OnTaskEnded;

            myButton.OnClickEvent += HarvestIconClicked;

            FENLAREXResourcesManager.Instance.OnResourcesModified += HandleOnResourcesModified;
        }
        else
        {
            productionBuilding.OnMaxCapacity -= HandleOnMaxCapacity;
            productionBuilding.OnMinResourcesReached -= HandleOnMinResourcesReached;
            productionBuilding.OnResourcesCollected -= HandleOnResourcesCollected;
            productionBuilding.onSelectBuilding -= OnSelectBuilding;

            // The TaskManager singleton may already be gone at this point, so only its
            // unsubscriptions are guarded.
            if (TaskManager<TaskTypes>.Instance != null)
            {
                TaskManager<TaskTypes>.Instance.OnTaskAdded -= OnTaskAdded;
                TaskManager<TaskTypes>.Instance.OnTaskCancel -= OnTaskEnded;
                TaskManager<TaskTypes>.Instance.OnTaskComplete -= OnTaskEnded;
            }

            myButton.OnClickEvent -= HarvestIconClicked;

            FENLAREXResourcesManager.Instance.OnResourcesModified -= HandleOnResourcesModified;
        }
    }

    private void HandleOnResourcesCollected(Building _building)
    {
        if(MatchBuildings(_building))CheckState();
    }

    private void HandleOnResourcesModified(ResourceTypes _resource, int _oldQuantity, int _newQuantity, Transform _source)
    {
        // Any change to the quantity of this building's resource type, from any source,
        // re-evaluates the icon.
        if(_resource == productionBuilding.resource) CheckState();
    }

    private void HandleOnMinResourcesReached(Building _building)
    {
        if (MatchBuildings(_building))
        {
            // Reopens an icon that CheckState closed because of disableIfNoMinimum.
            Toggle(true);
            CheckState();
        }
    }

    private void HandleOnMaxCapacity(Building _building)
    {
        if (MatchBuildings(_building))
        {
            CheckState();
        }
    }

    private void OnSelectBuilding(Building _building, bool _isSelected)
    {
        // The icon is hidden while its building is selected and shown again on deselect.
        if(MatchBuildings(_building)) Toggle(!_isSelected);
    }

    private void OnTaskAdded(Task<TaskTypes> _task)
    {
        if (_task.type != TaskTypes.UPGRADE) return;
        if (_task.GetTarget() == null) return;
        if (MatchBuildings(_task.GetTarget() as Building))
        {
            buildingBeingUpgraded = true;
            Close();
        }
    }

    private void OnTaskEnded(Task<TaskTypes> _task)
    {
        if (_task.type != TaskTypes.UPGRADE) return;
        if (_task.GetTarget() == null) return;
        if (MatchBuildings(_task.GetTarget() as Building))
        {
            buildingBeingUpgraded = false;
            // Open reruns CheckState now that the upgrade flag is cleared.
            Open();
        }   
    }

    private bool MatchBuildings(Building _building)
    {
        if(!HasBuilding) return false;
        return _building.Equals(productionBuilding);
    }

    public void HarvestIconClicked(GameObject _source)
    {
        // Cases are checked in order: a full warehouse shows an error, a reached minimum collects,
        // and fewer than 1 stored unit shows an empty error. Below the minimum with at least 1
        // unit stored, a click does nothing.
        bool minimumConstructionReached = productionBuilding.IsMinimumCapacityReached();

        if (productionBuilding.AreWarehousesFilled())
        {
            // The localization key for the resource name is "_" followed by the resource value's
            // string form.
            string resourceString = RebornLocalization.Get("_" + productionBuilding.resource );
            string msg = RebornLocalization.Get("WAREHOUSE_FILLED_ERROR",resourceString);
            ErrorMessageManager.Instance.ShowError(msg,true);
        }
        else if (minimumConstructionReached)
        {
			productionBuilding.CollectResources("Harvest Icon");

			ResourcesOptions<ResourceTypes> _option = FENLAREXResourcesManager.Instance.GetResourceOption (productionBuilding.resource);

			SoundManager.Instance.Play2DSound(_option.sound, SoundManager.SoundMangerAudiomixers.SoundTwoD);
        }
        else if (productionBuilding.GetStoredResources() < 1)
        {
            string msg = RebornLocalization.Get("WAREHOUSE_EMPTY_ERROR");
            ErrorMessageManager.Instance.ShowError(msg, true);
        }
    }
}
