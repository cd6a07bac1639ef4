/*
 * Fills a building's detail window and decides whether the upgrade button or an error text is
 * shown. RefreshUpgrade reads the building's current level each time it runs. The upgrade click
 * hands the level costs and the running upgrade tasks to CityManager. Its callback starts the
 * upgrade, reports it and closes the window, but only once the upgrade is paid.
 */
using System.Collections.Generic;
using Reborn.TaskManaging;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A building's detail window: name, level and description, and the upgrade to the next level
/// with its costs and time (or why it cannot be upgraded).
/// </summary>
public class FENLAREXBuildingSelectedWindow : FENLAREXWindow
{
    public Text titleText;
    public Text levelText;
    public Text descriptionText;
    public Text errorText;
    public FENLAREXMultiResourceButton upgradeButton;

    protected Building building;

    public virtual void Open(Building _building)
    {
        // building must be set first, because RefreshUpgrade and the upgrade click both read it.
        this.building = _building;
        this.titleText.text = RebornLocalization.Get(_building.nameKey);
        this.titleText.ArabicFix();
        this.levelText.text = RebornLocalization.Get("LEVEL") + " " + _building.GetLevel();
        this.levelText.ArabicFix();
        this.descriptionText.text = RebornLocalization.Get(_building.descriptionKey);
        this.descriptionText.ArabicFix();
        this.RefreshUpgrade();
        base.Open();
    }

    protected void RefreshUpgrade()
    {
        int level = this.building.GetLevel();
        string error = null;
        // Upgrading needs a build task property, approval from its CanCreateTask for the current
        // level, and no upgrade already running. CanCreateTask may fill error.
        bool canUpgrade = this.building.buildTaskProperty != null
            && this.building.buildTaskProperty.CanCreateTask(this.building, level, out error)
            && !this.building.IsUpgradeActive();

        this.upgradeButton.gameObject.SetActive(canUpgrade);
        // The error text shows only when the upgrade is refused and the error is non-empty. When
        // the refusal has an empty error, neither the button nor an error is visible.
        this.errorText.gameObject.SetActive(!canUpgrade && !string.IsNullOrEmpty(error));
        this.errorText.text = error;
        if (canUpgrade)
        {
            this.upgradeButton.Initialize(this.building.GetLevelCosts(level), this.building.GetTimeCostInSeconds(level), this.OnUpgradeClicked, "UPGRADE", null);
        }
    }

    private void OnUpgradeClicked(bool _affordable)
    {
        // The level and the building are captured in locals, so the callback upgrades and reports
        // that same level whenever it runs.
        int level = this.building.GetLevel();
        List<Task<TaskTypes>> activeTasks = TaskManager<TaskTypes>.Instance.GetActiveTasks(TaskTypes.UPGRADE);
        Building target = this.building;
        CityManager.Instance.TryToUpgradeBuilding(target, target.GetLevelCosts(level), activeTasks, delegate (bool _paid, int _hardCoins)
        {
            // An unpaid attempt changes nothing and leaves the window open.
            if (_paid)
            {
                target.UpgradeBuilding(level, false);
                EventTracker.Instance.BuildingActionDDNA(target.BuildingData, "buildingLevelUp", EventTracker.ProcessStatus.START, target.GetTimeCostInSeconds(level), _hardCoins, target.GetLevelCosts(level));
                this.Close(true);
            }
        });
    }
}
