/*
 * Finds, buys, places and deletes city buildings, and provides the moving helpers and mouse
 * selection used by the city states. A new building starts in PlaceTempBuilding, which spawns it
 * snapped but outside the grid and enters the moving state. On commit, PlaceNewBuildingIfMoney
 * sends it through TryToUpgradeBuilding or the statue path, whose callbacks add it with
 * AddBuilding or unload it. tempBuilding is the shared state linking these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Reborn.TaskManaging;
using UnityEngine;

public partial class CityManager : MonoBehaviour
{
    #region Buildings

    #region Buy, Sell and Place

    /// <summary>
    /// Returns the first registered building with this original prefab name in dictionary order, or
    /// null.
    /// </summary>
    public Building FindBuilding(string _originalPrefabName)
    {
        foreach (KeyValuePair<string, AbstractEntity> kp in cityEntities)
        {
            Building b = kp.Value as Building;
            if (b != null && b.GetOriginalPrefabName() == _originalPrefabName)
            {
                return b;
            }
        }
        return null;
    }

    /// <summary>
    /// Looks for a training building of the fighter's type that accepts it. On success it returns
    /// null and sets the out building. Otherwise it returns the error of the last refusing
    /// building, or a need-building message when none of that type exists.
    /// </summary>
    public string FindFreeTrainingBuilding(CityFighter _cityFighter, out TrainingBuilding _trainingBuilding)
    {
        List<TrainingBuilding> buildings = GetEntitiesOfType<TrainingBuilding>();

        string error = null;
        _trainingBuilding = null;
        foreach (TrainingBuilding tb in buildings)
        {
            if (tb.type == _cityFighter.Data.type)
            {
                var start = tb.CanDoAction(_cityFighter, "PROMOTE_WINDOW", false);
                if (start.canDoAction)
                {
                    _trainingBuilding = tb;
                    // Clearing the error lets a later success override refusals from earlier
                    // buildings.
                    error = null;
                    break;
                }
                else
                {
                    string typeName = RebornLocalization.Get(tb.nameKey);
                    error = RebornLocalization.Get(start.errorMsg, typeName);
                }
            }
        }

        if (error == null && _trainingBuilding == null)
        {
            string typeName = RebornLocalization.Get(_cityFighter.Data.type.ToString());
            error = RebornLocalization.Get("NEED_COMPATIBLE_TRAINING_BUILDING_ERROR", typeName);
        }

        return error;
    }

    /// <summary>
    /// Each case returns the first entity carrying the matching component or training type, cast to
    /// Building. HQ and any unlisted value search for isHeadQuarter.
    /// </summary>
    public Building FindBuilding(UniqueBuildingTypes _building)
    {
        switch (_building)
        {
            case UniqueBuildingTypes.INFIRMARY:
            {
                foreach (KeyValuePair<string, AbstractEntity> kp in cityEntities)
                {
                    // Unity's implicit conversion turns the component into a bool; the entity is
                    // then cast to Building, which gives null for entities that are not buildings.
                    if (kp.Value.GetComponent<Infirmary>())
                    {
                        return kp.Value as Building;
                    }
                }
                break;
            }
            case UniqueBuildingTypes.ARMORY:
            {
                foreach (KeyValuePair<string, AbstractEntity> kp in cityEntities)
                {
                    if (kp.Value.GetComponent<Armory>())
                    {
                        return kp.Value as Building;
                    }
                }
                break;
            }
            case UniqueBuildingTypes.SWORD_SHIELD_TRAINING:
            {
                foreach (KeyValuePair<string, AbstractEntity> kp in cityEntities)
                {
                    TrainingBuilding b = kp.Value.GetComponent<TrainingBuilding>();
                    if (b != null && b.type == FighterTypes.SWORD_SHIELD)
                    {
                        return kp.Value as Building;
                    }
                }
                break;
            }
            case UniqueBuildingTypes.DUAL_WEAPON_TRAINING:
            {
                foreach (KeyValuePair<string, AbstractEntity> kp in cityEntities)
                {
                    TrainingBuilding b = kp.Value.GetComponent<TrainingBuilding>();
                    if (b != null && b.type == FighterTypes.DUAL_WEAPON)
                    {
                        return kp.Value as Building;
                    }
                }
                break;
            }
            case UniqueBuildingTypes.TWO_HANDED_TRAINING:
            {
                foreach (KeyValuePair<string, AbstractEntity> kp in cityEntities)
                {
                    TrainingBuilding b = kp.Value.GetComponent<TrainingBuilding>();
                    if (b != null && b.type == FighterTypes.TWO_HANDED)
                    {
                        return kp.Value as Building;
                    }
                }
                break;
            }
            case UniqueBuildingTypes.SPEAR_TRAINING:
            {
                foreach (KeyValuePair<string, AbstractEntity> kp in cityEntities)
                {
                    TrainingBuilding b = kp.Value.GetComponent<TrainingBuilding>();
                    if (b != null && b.type == FighterTypes.SPEAR)
                    {
                        return kp.Value as Building;
                    }
                }
                break;
            }
            case UniqueBuildingTypes.GLADIATOR_RESIDENCE:
            {
                foreach (KeyValuePair<string, AbstractEntity> kp in cityEntities)
                {
                    if (kp.Value.GetComponent<GladiatorResidence>())
                    {
                        return kp.Value as Building;
                    }
                }
                break;
            }
            case UniqueBuildingTypes.HQ:
            // default shares the HQ branch, so unknown values find the headquarters.
            default:
            {
                foreach (KeyValuePair<string, AbstractEntity> kp in cityEntities)
                {
                    Building b = kp.Value as Building;
                    if (b != null && b.isHeadQuarter)
                    {
                        return kp.Value as Building;
                    }
                }
                break;
            }
            case UniqueBuildingTypes.FORGE:
            {
                foreach (KeyValuePair<string, AbstractEntity> kp in cityEntities)
                {
                    if (kp.Value.GetComponent<Forge>())
                    {
                        return kp.Value as Building;
                    }
                }
                break;
            }
            case UniqueBuildingTypes.MERCHANT:
            {
                foreach (KeyValuePair<string, AbstractEntity> kp in cityEntities)
                {
                    if (kp.Value.GetComponent<Merchant>())
                    {
                        return kp.Value as Building;
                    }
                }
                break;
            }
            case UniqueBuildingTypes.STOREHOUSE:
            {
                foreach (KeyValuePair<string, AbstractEntity> kp in cityEntities)
                {
                    if (kp.Value.GetComponent<Storehouse>())
                    {
                        return kp.Value as Building;
                    }
                }
                break;
            }
            case UniqueBuildingTypes.SCULPTOR:
            {
                foreach (KeyValuePair<string, AbstractEntity> kp in cityEntities)
                {
                    if (kp.Value.GetComponent<Sculptor>())
                    {
                        return kp.Value as Building;
                    }
                }
                break;
            }
            case UniqueBuildingTypes.CLAN:
            {
                foreach (KeyValuePair<string, AbstractEntity> kp in cityEntities)
                {
                    if (kp.Value.GetComponent<ClanBuilding>())
                    {
                        return kp.Value as Building;
                    }
                }
                break;
            }
        }

        return null;
    }

    /// <summary>
    /// Spawns the prefab at the floor point at the camera's centre, snapped but not registered in
    /// the grid, keeps it as tempBuilding and enters the moving state with it. Always returns true.
    /// </summary>
    public bool PlaceTempBuilding(Building _newBuilding)
    {
        Building temp = InstantiateBuilding(_newBuilding, cityCameraBehaviour.GetFloorCenteredPosition(), true);
        temp.CreateNewBuilding();
        gridProjector.gameObject.SetActive(true);
        tempBuilding = temp;
        Fsm.ChangeState(movingState, new Hashtable() { { "building", temp } });

        return true;
    }

    /// <summary>
    /// Statues go through TryToBuildSculptorStatue; other buildings pay their level-0 costs with
    /// PlaceNewBuildingWithHardCoins as the callback, which acts on tempBuilding rather than on the
    /// argument.
    /// </summary>
    public void PlaceNewBuildingIfMoney(Building _newBuilding)
    {
        if (_newBuilding.category != BuildingCategories.SCULPTOR_STATUE)
        {
            FENLAREXResourcesCollection[] costs = _newBuilding.GetLevelCosts(0);
            List<Task<TaskTypes>> activeTasks = TaskManager<TaskTypes>.Instance.GetActiveTasks(TaskTypes.UPGRADE);

            TryToUpgradeBuilding(_newBuilding, costs, activeTasks, PlaceNewBuildingWithHardCoins);
        }
        else
        {
            TryToBuildSculptorStatue(_newBuilding as SculptorStatue);
        }
    }

    /// <summary>
    /// When resources suffice and a construction slot is free, it calls back with (true, 0) at once
    /// and returns true. Otherwise it opens the buy window with a message for missing resources, a
    /// busy slot or both, and returns false; the window's answer later reaches the callback with
    /// the window's total hard cost.
    /// </summary>
    public bool TryToUpgradeBuilding(Building _building, FENLAREXResourcesCollection[] _costs, List<Task<TaskTypes>> _activeTasks, Action<bool, int> _callback)
    {
        ResourcesCollection<ResourceTypes>[] diff = FENLAREXResourcesManager.Instance.GetResourcesDiff((ResourcesCollection<ResourceTypes>[])_costs);
        // AllPositives over the per-resource differences from GetResourcesDiff decides whether the
        // costs are covered right now.
        bool canBuyRightNow = ResourcesCollection<ResourceTypes>.AllPositives(diff);

        //Remove statue tasks from 'activeTasks'
        List<Task<TaskTypes>> activeTasksNoStatue = new List<Task<TaskTypes>>();
        activeTasksNoStatue.Capacity = _activeTasks.Count;
        for (int i = 0; i < _activeTasks.Count; i++)
        {
            // Tasks without a target are dropped first, because the cast to Building and the
            // category read below would fail on them.
            if (_activeTasks[i].GetTarget() != null)
            {
                activeTasksNoStatue.Add(_activeTasks[i]);
            }
        }
        // Statue upgrades take no construction slot: a non-VIP player with one statue upgrade
        // running still has the single slot free.
        _activeTasks = activeTasksNoStatue.FindAll(x => ((Building)x.GetTarget()).category != BuildingCategories.SCULPTOR_STATUE);

        // A slot is free when fewer non-statue upgrades run than allowed: 1 normally, 2 for VIP.
        bool noNeedToFinishOtherTasks = _activeTasks.Count < GetMaxNumberOfConstructionAtTheSameTime();

        int hardCoins = 0;
        // Time for the building's current level, used only for tracking.
        float time = _building.GetTimeCostInSeconds(_building.GetLevel());

        if (canBuyRightNow && noNeedToFinishOtherTasks)
        {
            BuildingData bd = _building.BuildingData;
            // A building without BuildingData is new, so tracking gets a temporary level-0 record
            // at its position.
            if (bd == null)
            {
                bd = new BuildingData(_building.transform.position, 0, _building.GetOriginalPrefabName());
                EventTracker.Instance.BuildingActionDDNA(bd, "buildingLevelUp", EventTracker.ProcessStatus.OPEN, time, hardCoins, _costs);
            }
            _callback(true, 0);
            return true;
        }

        string buildingName = RebornLocalization.Get(_building.nameKey);
        string message = string.Empty;
        // Missing resources with a free slot ask the player to buy them. A busy slot asks to
        // finish the upgrade of the first active task's building, and also to buy resources when
        // they are short.
        if (!canBuyRightNow && noNeedToFinishOtherTasks)
        {
            //buying resources message
            message = RebornLocalization.GetAndReplace("BUY_RESOURCES_MESSAGE", "[VALUE]", buildingName);
        }
        else if (!noNeedToFinishOtherTasks)
        {
            string otherBuildingName = string.Empty;

            Building otherBuilding = _activeTasks[0].GetTarget() as Building;
            if (otherBuilding != null)
            {
                otherBuildingName = RebornLocalization.Get(otherBuilding.nameKey);
            }
            string key = (!canBuyRightNow) ? "FINISH_PREVIOUS_UPGRADE_AND_BUY_RESOURCES" : "FINISH_PREVIOUS_UPGRADE";

            message = RebornLocalization.GetAndReplace(key, "[VALUE]", buildingName);
            message = message.Replace("[VALUE1]", otherBuildingName);
        }

        FENLAREXBuyHardWindow.Instance.Open(
            message,
            delegate (bool _paid)
            {
                //because the boolean here indicates the "buyButton" not the "buyWithHardButton"
                _callback(_paid, FENLAREXBuyHardWindow.Instance.hardButton.TotalHardCost);

                // On payment with no free slot, the INITIALIZING task with the least time left is
                // quick-completed and its cost tracked; tasks already quick-completed are passed
                // over.
                if (_paid)
                {
                    if (!noNeedToFinishOtherTasks)
                    {
                        // Placeholder that the search below replaces with the best candidate.
                        Task<TaskTypes> taskToFinish = new Task<TaskTypes>();
                        float minCompletionTimeInSecs = float.MaxValue;
                        foreach (Task<TaskTypes> task in _activeTasks)
                        {
                            //in case we have a task 'almost completed' (QUICK_COMPLETED status), make sure we do not use it to complete the new task
                            if (task.status != Status.INITIALIZING) continue;

                            float timeLeft = task.GetRemainingSeconds();
                            if (minCompletionTimeInSecs > timeLeft)
                            {
                                minCompletionTimeInSecs = timeLeft;
                                taskToFinish = task;
                            }
                        }

                        int finishBuildingCost = FENLAREXBuyHardWindow.Instance.hardButton.FinishOtherTasksCost;
                        Building otherBuilding = taskToFinish.GetSource() as Building;
                        if (otherBuilding != null)
                        {
                            EventTracker.Instance.RemoveResource(ResourceTypes.HARD_COIN, finishBuildingCost, EventTracker.ResourcesEventsTypes.SpeedUp, otherBuilding.GetOriginalPrefabName());
                        }

                        taskToFinish.ChangeStatus(Status.QUICK_COMPLETED, true);
                    }

                    int resourcesSpent = FENLAREXBuyHardWindow.Instance.hardButton.NeededResourcesCost;
                    EventTracker.Instance.RemoveResource(ResourceTypes.HARD_COIN, resourcesSpent, EventTracker.ResourcesEventsTypes.Build, _building.GetOriginalPrefabName());
                }
            },
            _activeTasks,
            diff
        );
        // Read right after Open, before any answer, and tracked as an OPEN event together with the
        // costs.
        hardCoins = FENLAREXBuyHardWindow.Instance.hardButton.TotalHardCost;
        if (_building.BuildingData == null)
        {
            BuildingData bd = new BuildingData(_building.transform.position, 0, _building.GetOriginalPrefabName());
            EventTracker.Instance.BuildingActionDDNA(bd, "buildingLevelUp", EventTracker.ProcessStatus.OPEN, time, hardCoins, _costs);
        }
        else
        {
            EventTracker.Instance.BuildingActionDDNA(_building.BuildingData, "buildingLevelUp", EventTracker.ProcessStatus.OPEN, time, hardCoins, _costs);
        }

        return false;
    }

    /// <summary>
    /// Returns the max number of constructions depending in the player's condition.
    /// </summary>
    /// <returns></returns>
    private int GetMaxNumberOfConstructionAtTheSameTime()
    {
        int maxNumberOfConstruction = MAX_NUMBER_OF_CONSTRUCTIONS_AT_THE_SAME_TIME;

        if (GameFSM.gameData.GetImVIP())
        {
            maxNumberOfConstruction = MAX_NUMBER_OF_CONSTRUCTIONS_AT_THE_SAME_TIME_VIP;
        }

        return maxNumberOfConstruction;
    }

    /// <summary>
    /// Only one statue upgrade may run at a time. With none running, the statue is added at once
    /// and true returned. Otherwise the buy window offers to finish the running one, adding the new
    /// statue on payment and unloading it on refusal. A failed task check shows its error and
    /// unloads the statue.
    /// </summary>
    public bool TryToBuildSculptorStatue(SculptorStatue _newStatue)
    {
        string errorMessage = string.Empty;
        bool canCreateTask = _newStatue.statueTaskProperty.CanCreateTask(_newStatue, 0, out errorMessage);

        if (canCreateTask)
        {
            Task<TaskTypes> statueUpgradeActiveTask = null;
            List<Task<TaskTypes>> activeTasks = TaskManager<TaskTypes>.Instance.GetActiveTasks(TaskTypes.UPGRADE);
            foreach (Task<TaskTypes> task in activeTasks)
            {
                Building target = task.GetTarget() as Building;
                if(target != null && target.category == BuildingCategories.SCULPTOR_STATUE)
                {
                    statueUpgradeActiveTask = task;
                    break;
                }
            }

            if (statueUpgradeActiveTask == null)
            {
                AddSculptorStatue(_newStatue, true);
                return true;
            }
            else
            {
                string message = string.Empty;
                {
                    string key = "FINISH_PREVIOUS_UPGRADE";
                    SculptorStatue activeStatue = statueUpgradeActiveTask.GetTarget() as SculptorStatue;
                    if (activeStatue == null)
                    {
                        return false;
                    }

                    message = RebornLocalization.GetAndReplace(key, "[VALUE]", RebornLocalization.Get(_newStatue.nameKey));
                    message = message.Replace("[VALUE1]", RebornLocalization.Get(activeStatue.nameKey));
                }

                List<Task<TaskTypes>> tasks = new List<Task<TaskTypes>> (1);
                tasks.Add(statueUpgradeActiveTask);
                
                FENLAREXBuyHardWindow.Instance.Open(
                    message,
                    delegate (bool _paid)
                    {
                        if (_paid)
                        {
                            AddSculptorStatue(_newStatue, true);
                            // The running task is completed only if still INITIALIZING, while the
                            // new statue is added either way.
                            if (statueUpgradeActiveTask.status == Status.INITIALIZING)
                            {
                                statueUpgradeActiveTask.ChangeStatus(Status.QUICK_COMPLETED, true);

                                int finishBuildingCost = FENLAREXBuyHardWindow.Instance.hardButton.FinishOtherTasksCost;
                                Building otherBuilding = statueUpgradeActiveTask.GetSource() as Building;
                                if (otherBuilding != null)
                                {
                                    EventTracker.Instance.RemoveResource(ResourceTypes.HARD_COIN, finishBuildingCost, EventTracker.ResourcesEventsTypes.SpeedUp, otherBuilding.GetOriginalPrefabName());
                                }
                            }
                        }
                        else
                        {
                            _newStatue.Unload();
                        }
                    },
                    tasks,
                    new ResourcesCollection<ResourceTypes>[0]
                );
            }
        }
        else
        {
            ErrorMessageManager.Instance.ShowError(RebornLocalization.Get(errorMessage));

            _newStatue.Unload();
        }

        return false;
    }

    /// <summary>
    /// Buy-window callback for new buildings. When paid, tempBuilding is added as new at level 0
    /// and a START event is tracked; otherwise it is unloaded. tempBuilding is cleared either way,
    /// so PlaceTempBuilding must have set it beforehand.
    /// </summary>
    public void PlaceNewBuildingWithHardCoins(bool _paid, int _hardCoins)
    {
        if (_paid)
        {
            AddBuilding(tempBuilding, true, false, 0);
            EventTracker.Instance.BuildingActionDDNA(tempBuilding.BuildingData, "buildingLevelUp", EventTracker.ProcessStatus.START, tempBuilding.GetTimeCostInSeconds(0), _hardCoins, tempBuilding.GetLevelCosts(0));
        }
        else
        {
            tempBuilding.Unload();
        }

        tempBuilding = null;
    }

    /// <summary>
    /// With _avoidGridRegister the building is only snapped, leaving cells free while it is still
    /// being placed; otherwise its cells are registered at once.
    /// </summary>
    public Building InstantiateBuilding(Building _buildingPrefab, Vector3 _position, bool _avoidGridRegister = false)
    {
        Building newBuilding = null;

        newBuilding = Instantiate<Building>(_buildingPrefab, _position, Quaternion.identity);

        if (_avoidGridRegister)
        {
            GridManager.SnapToGrid(newBuilding.transform, new Vector2(newBuilding.xSize, newBuilding.ySize));
        }
        else
        {
            GridManager.PlaceObjectInGrid(newBuilding.transform, new Vector2(newBuilding.xSize, newBuilding.ySize), 0, true);
        }
        return newBuilding;
    }

    /// <summary>
    /// Finds the prefab by exact object name among availableBuildings; an unknown or disabled name
    /// gives null. _isNew is passed on as the avoid-grid flag, so new buildings are only snapped.
    /// </summary>
    public Building InstantiateBuilding(string _buildingName, Vector3 _position, bool _isNew)
    {
        Building newBuilding = null;
        foreach (Building b in availableBuildings)
        {
            if (b.name == _buildingName)
            {
                newBuilding = b;
                break;
            }
        }

        if (newBuilding == null)
        {
            return null;
        }

        return InstantiateBuilding(newBuilding, _position, _isNew);
    }

    /// <summary>
    /// For new buildings, upgrades to _lvl, immediately when _rightNow, and records the data in the
    /// save. The list and snow are updated even for an id already registered; registration, the
    /// headquarters id and the save happen only for ids not yet seen.
    /// </summary>
    public void AddBuilding(Building _building, bool _isNew, bool _rightNow = false, int _lvl = 0)
    {
        if (_isNew)
        {
            _building.UpgradeBuilding(_lvl, _rightNow);
            cityData.AddBuilding(_building.GetId(), _building.BuildingData);
        }

        if (!buildingsInsideCity.Contains(_building))
        {
            buildingsInsideCity.Add(_building);
        }

        if (isSnowy)
        {
            SetBuildingSnow(_building);
        }

        if (cityEntities.ContainsKey(_building.GetId()))
        {
            return;
        }

        if (_building.isHeadQuarter)
        {
            hqEntityId = _building.GetId();
        }

        cityEntities.Add(_building.GetId(), _building);

        if (_isNew)
        {
			SaveGameManager.Instance.SaveGame();
		}
	}

    /// <summary>
    /// Like AddBuilding but without snow, headquarters tracking or a chosen level; new statues
    /// upgrade with the method's defaults.
    /// </summary>
    public void AddSculptorStatue(SculptorStatue _sculptorStatue, bool _isNew)
    {
        if (_isNew)
        {
            _sculptorStatue.UpgradeBuilding();
            cityData.AddBuilding(_sculptorStatue.GetId(), _sculptorStatue.BuildingData);
        }

        if (!buildingsInsideCity.Contains(_sculptorStatue))
        {
            buildingsInsideCity.Add(_sculptorStatue);
        }
        
        if (cityEntities.ContainsKey(_sculptorStatue.GetId()))
        {
            return;
        }

        cityEntities.Add(_sculptorStatue.GetId(), _sculptorStatue);
        if (_isNew)
        {
            SaveGameManager.Instance.SaveGame();
        }
    }


    #endregion

    #region Moving arrows and grid attaching.
    /// <summary>
    /// Attaches or detaches the movingBUilding gameObject to a building.
    /// </summary>

    private void AttachBuildingArrows(Building _newBuilding, bool _attach)
    {
        // Arrows attach only to movable buildings; otherwise, and on detach, any current
        // attachment is removed. A null building is allowed only with _attach false.
        if (_attach && _newBuilding.canMove)
        {
            movingBuildingArrows.Attach(_newBuilding);
        }
        else
        {
            movingBuildingArrows.Detach();
        }
    }

    /// <summary>
    /// Attaches or detaches the movingBuildingGrid gameObject to a building.
    /// </summary>
    private void AttachBuildingGrid(Building _newBuilding, bool _attach)
    {
        // Attaches the footprint grid, plus a statue grid in the statue colour sized to its
        // intersection unless its bonus is global. Detaching clears both grids; null is allowed
        // only when detaching.
        SculptorStatue statueCheck = _newBuilding as SculptorStatue;

        if (_attach)
        {
            movingBuildingGrid.Attach(_newBuilding.transform, _newBuilding.xSize, _newBuilding.ySize);

            if (statueCheck != null && !statueCheck.bonusIsGlobal)
            {
                Vector2 intersection = statueCheck.GetIntersectionSize();
                movingStatueGrid.SetOriginalColor(statueCheck.GetStatueRGBColor());
                movingStatueGrid.Attach(_newBuilding.transform, (int)intersection.x, (int)intersection.y);
            }
        }
        else
        {
            movingBuildingGrid.Detach();
            movingStatueGrid.Detach();
        }
    }

    private void AttachObstacleGrid(CityObstacle _obstacle, bool _attach)
    {
        // Reuses the building grid to show an obstacle's footprint.
        if (_attach)
        {
            movingBuildingGrid.Attach(_obstacle.transform, _obstacle.xSize, _obstacle.ySize);
        }
        else
        {
            movingBuildingGrid.Detach();
        }
    }
    #endregion

    public Transform CastEntityWithMouse(LayerMask _mask)
    {
        // Casts from the render-texture camera through the mouse position up to 9999 units and
        // returns the hit transform, or null.
        Ray ray = cityCameraRT.ScreenPointToRay(Input.mousePosition);
        RaycastHit rayHit = new RaycastHit();
        if (Physics.Raycast(ray, out rayHit, 9999, _mask))
        {
            return rayHit.transform;
        }
        return null;
    }

    public void UnselectBuilding()
    {
        // Goes idle only from building selection, so moving and obstacle states are left as they
        // are.
        if (this.Fsm.GetCurrentState() == this.selectBuildingState)
        {
            this.Fsm.ChangeState(this.idleState);
        }
    }

    /// <summary>
    /// Acts on a left-button release that did not end a camera drag, with no window open and input
    /// not blocked. Empty floor goes idle, hides the projector and returns true. A placed building
    /// opens selection, and a different obstacle opens obstacle selection outside spectator mode.
    /// Every other path returns false, including those that change state.
    /// </summary>
    public bool DoSelectionTest(GameObject _currentSelection)
    {
        bool ok = false;

        bool anyOpenedWindow = (FENLAREXWindow.GetOpenedWindows() > 0);

        if (anyOpenedWindow || BlockInputHelperForWindows.IsBlockingInput())
        {
            return false;
        }

        if (Input.GetMouseButtonUp(0) && cityCameraBehaviour.ThereWasADrag() == false)
        {
            Transform t = CastEntityWithMouse(buildingAndObstaclesSelectionMask);

            // While a tutorial blocks buttons, only a click on its exception building gets
            // through.
            if (GameFSM.tutorialHelper.blockingButtons)
            {
                if (t != null)
                {
                    Building b = t.GetComponent<Building>();
                    if (b == null || (b != null && b != GameFSM.tutorialHelper.exception))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            if (t == null)
            {
                Fsm.ChangeState(idleState);
                gridProjector.gameObject.SetActive(false);
                ok = true;
            }
            else
            {
                Building b = t.GetComponent<Building>();
                // Buildings not yet placed, such as one still being positioned, are ignored.
                if (b != null && b.IsPlaced())
                {
                    Fsm.ChangeState(selectBuildingState, new Hashtable() { { "building", b }, {"new", false} });
                }

                CityObstacle obs = t.GetComponent<CityObstacle>();
                if (obs != null && obs.gameObject != _currentSelection && !GameFSM.Instance.isSpectator)
                {
                    Fsm.ChangeState(selectObstacleState, new Hashtable() { { "obstacle", obs }, {"new", false} });
                }
            }
        }
        return ok;
    }

    #endregion

    /// <summary>
    /// Removes the building from the save, entities, scene and grid, and refunds level-0 costs plus
    /// statue orbs on request. It then goes idle.
    /// </summary>
    public void DeleteBuilding(Building _target, bool _returnResources)
    {
        // A null target does nothing at all.
        if (_target != null)
        {
            cityData.RemoveBuilding(_target.GetId());
            cityEntities.Remove(_target.GetId());
            buildingsInsideCity.Remove(_target);

            if (_target.gameObject != null)
            {
                GameObject.Destroy(_target.gameObject);
                // Grid cells are freed after Destroy is requested; Unity destroys at the end of
                // the frame, so the transform is still readable here.
                GridManager.RemoveObjectFromGrid(_target.transform, new Vector2(_target.xSize, _target.ySize));
            }

            if (_returnResources)
            {
                // Only level-0 costs are refunded, whatever the building's level.
                FENLAREXResourcesCollection[] costs = _target.GetLevelCosts(0);

                foreach (FENLAREXResourcesCollection c in costs)
                {
                    FENLAREXResourcesManager.Instance.TryAdd(c.type, c.quantity, _target.transform);
                    EventTracker.Instance.AddResource(c.type, c.quantity, EventTracker.ResourcesEventsTypes.Construction_Cancel, _target.GetOriginalPrefabName());
                }

                if (_target.category == BuildingCategories.SCULPTOR_STATUE)
                {
                    SculptorStatue ss = _target as SculptorStatue;
                    OrbManager.Instance.Add(ss.statueTaskProperty.orbCost);
                    EventTracker.Instance.AddOrbs(ss.statueTaskProperty.orbCost, EventTracker.ResourcesEventsTypes.Construction_Cancel, _target.GetOriginalPrefabName());
                }
            }

            Fsm.ChangeState(idleState);
            SoundManager.Instance.Play2DSound(defaultDeleteBuilding, SoundManager.SoundMangerAudiomixers.SFX);

            // Particles play at the transform, still valid because destruction waits until the end
            // of the frame.
            if (removeBuildingParticles != null && _target.transform != null)
            {
                ParticleSystemManager.Instance.Play(removeBuildingParticles, _target.transform.position, true);
            }
        }
    }
}
