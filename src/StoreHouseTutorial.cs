/*
 * Teaches the player to use a consumable from the storehouse. Init starts the tutorial when a
 * storehouse exists without an active upgrade, and otherwise listens for completed tasks.
 * OnBuildingCompleted waits for an open level-up window to close, then starts the tutorial when a
 * BUILDING_BUILD task on a building whose original prefab name is "Storehouse" completes.
 * StartTutorial grants one defaultItemPrefabIfEmpty item so stage 4 has a slot to point at. The
 * stages disable the upgrade button, lead to the storehouse, its special button and that item's
 * use button, and end when a booster becomes active.
 */
using UnityEngine;

public class StoreHouseTutorial : CityTutorial
{
    /// <summary>
    /// Assigned in HandleLevelUpOnClosed; the stages use cachedStoreHouse instead.
    /// </summary>
    public Storehouse storehouse;

    public int buildingConstructionTab = 1;

    /// <summary>
    /// Refreshed in StartTutorial and used by stage 1 and the selection handler.
    /// </summary>
    Storehouse cachedStoreHouse;

    /// <summary>
    /// Its infoPrefabPath both creates the granted item and finds that item's slot in stage 4.
    /// </summary>
    public ConsumableItemPrefab defaultItemPrefabIfEmpty;

    /// <summary>
    /// Holds the last completed task for HandleLevelUpOnClosed, which may run later from the
    /// level-up window's close event.
    /// </summary>
    Reborn.TaskManaging.Task<TaskTypes> task;

    /// <summary>
    /// Tells HandleLevelUpOnClosed whether a close subscription was made that it must remove.
    /// </summary>
    bool levelUpWindowOpened;

    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);
        if (!consumed)
        {
            // Removing the handler first means the adds below leave a single subscription even if
            // Init runs again.
            Reborn.TaskManaging.TaskManager<TaskTypes>.Instance.OnTaskComplete -= OnBuildingCompleted;
            cachedStoreHouse = (Storehouse)CityManager.Instance.FindBuilding(UniqueBuildingTypes.STOREHOUSE);
            if (cachedStoreHouse != null)
            {
                if (!cachedStoreHouse.IsUpgradeActive())
                    StartTutorial();
                else
                    Reborn.TaskManaging.TaskManager<TaskTypes>.Instance.OnTaskComplete += OnBuildingCompleted;
            }
            else
                Reborn.TaskManaging.TaskManager<TaskTypes>.Instance.OnTaskComplete += OnBuildingCompleted;
        }
    }

    public override void StartTutorial(bool _skipQueue = false)
    {
        // Every call grants one more item of this consumable.
        base.StartTutorial(_skipQueue);

        // We add one item of consumable we use for the tutorial.
        GameFSM.gameData.AddConsumableItem(new ConsumableItemData(defaultItemPrefabIfEmpty.infoPrefabPath));

        cachedStoreHouse = (Storehouse)CityManager.Instance.FindBuilding(UniqueBuildingTypes.STOREHOUSE);
        // Once started, task completions no longer need to be watched.
        Reborn.TaskManaging.TaskManager<TaskTypes>.Instance.OnTaskComplete -= OnBuildingCompleted;
    }

    /// <summary>
    /// Unlike Init, this switch does not check consumed.
    /// </summary>
    protected override void UpdateStages()
    {
        switch (CurrentStage)
        {
            case 0:
                // The upgrade button stays non-interactable from here until stage 5.
                CityHud.Instance.buildingSelectedButtons.upgradeButton.interactable = false;

                FENLAREXWindow.CloseAll();

                ShowDialog(0);

                break;
            case 1:
                CameraBehaviour.Instance.GoTo(cachedStoreHouse.transform.position, 0.5f, false);
                GameFSM.tutorialHelper.ShowArrow3D(cachedStoreHouse.gameObject, this, 2f);
                // The handler ignores its arguments, so any selection change on the storehouse
                // advances the stage.
                cachedStoreHouse.onSelectBuilding += OnSelectedBuildingHandler;
                break;
            case 2:
                GameFSM.tutorialHelper.exception = null;
                GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildingSelectedButtons.specialButton, this, 75);
                // Opening the storehouse window ends the arrow and resumes.
                CityHud.Instance.storehouseWindow.OnStorehouseWindowOpen += HandleOpenWindows;
                break;
            case 3:
                ShowDialog(1);
                break;
            case 4:
                FENLAREXSlotUI slot = null;
                // Picks the first slot whose item path matches the granted consumable.
                foreach (FENLAREXSlotUI s in CityHud.Instance.storehouseWindow.slots)
                {
                    if (s.GetComponent<FENLAREXConsumableStorehouseSlotBase>().Item.objPath == defaultItemPrefabIfEmpty.infoPrefabPath)
                    {
                        slot = s;
                        break;
                    }
                }

                GameFSM.tutorialHelper.ShowArrowUI(slot.GetComponent<FENLAREXConsumableStorehouseSlotBase>().useButton, this);
                // Any booster activation advances the stage, whatever its type.
                BoosterManager.OnBoosterActive += HandleOnBoosterActive;
                break;
            case 5:
                // Restores the upgrade button disabled in stage 0 before ending.
                CityHud.Instance.buildingSelectedButtons.upgradeButton.interactable = true;
                CityHud.Instance.storehouseWindow.Close(false);
                EndTutorialModule();
                break;
        }
    }

    /// <summary>
    /// Scans every consumable in the inventory and returns true at the first one whose definition
    /// type is BOOSTER; an empty inventory gives false.
    /// </summary>
    protected bool CheckIfAnyBoosterAvailable()
    {
        bool hasAnyBooster = false;

        System.Collections.Generic.List<ConsumableItemData> itemsInStorehouse = null;

        itemsInStorehouse = GameFSM.gameData.inventoryConsumable.GetAllItems();

        foreach (ConsumableItemData item in itemsInStorehouse)
        {
            if (FENLAREXConsumableItemManager.Instance.GetItemPrefabObjectData(item.objPath).GetConsumableItemDefinition().type == ConsumableType.BOOSTER)
            {
                hasAnyBooster = true;
                break;
            }
        }

        return hasAnyBooster;
    }

    void OnBuildingCompleted(Reborn.TaskManaging.Task<TaskTypes> _task)
    {
        task = _task;
        // A level-up window that is already closing counts as closed, so the handler runs at once.
        if (CityHud.Instance.levelUpWindow.IsOpened && !CityHud.Instance.levelUpWindow.IsClosing)
        {
            // We wait untill this window closes to get hold of the control
            levelUpWindowOpened = true;
            CityHud.Instance.levelUpWindow.OnClose += HandleLevelUpOnClosed;
        }
        else
            HandleLevelUpOnClosed();
    }

    void HandleLevelUpOnClosed()
    {     
        // Removes the close subscription only when OnBuildingCompleted made one.
        if (levelUpWindowOpened)
            CityHud.Instance.levelUpWindow.OnClose -= HandleLevelUpOnClosed;

        // check it's a building upgrade
        if (task.type == TaskTypes.BUILDING_BUILD)
        {
            // check it's Storehouse building
            Building b = task.GetTarget() as Building;
            if (b != null && b.GetOriginalPrefabName() == "Storehouse")
            {
                storehouse = (Storehouse)CityManager.Instance.FindBuilding(UniqueBuildingTypes.STOREHOUSE);
                StartTutorial();
            }
        }
    }

    protected void OnSelectedBuildingHandler(Building _source, bool _isSeleceted)
    {
        // Removes itself so the stage advances only once.
        cachedStoreHouse.onSelectBuilding -= OnSelectedBuildingHandler;
        GameFSM.tutorialHelper.EndArrowAndResume(this);
    }

    protected void HandleOnBoosterActive(BoosterType type)
    {
        // Removes itself so later booster activations do not resume again.
        BoosterManager.OnBoosterActive -= HandleOnBoosterActive;
        GameFSM.tutorialHelper.EndArrowAndResume(this);
    }

    protected void HandleOpenWindows()
    {
        CityHud.Instance.storehouseWindow.OnStorehouseWindowOpen -= HandleOpenWindows;
        GameFSM.tutorialHelper.EndArrowAndResume(null);
    }
}
