/*
 * Shows a floating icon over a Building with tasks waiting for manual completion, and lets the
 * player complete them. A static map from building data id to icon lets other code check for or
 * fetch an existing icon. Setup registers the icon, evaluates it and subscribes, while OnDestroy
 * unsubscribes and unregisters. CheckState asks TaskManager for the building's active tasks in
 * WAITING_MANUAL_COMPLETE and reveals a button for the first one of a known type. Button clicks
 * and selecting the building move one waiting task to COMPLETED.
 */
using System.Collections.Generic;
using UnityEngine;
using Reborn.TaskManaging;

public class ManualTaskIcon : GFFUIFloat
{
    public RebornButton button_Upgrade;

    public RebornButton button_Training;

    public RebornButton button_Level;

    Building building;

    /// <summary>
    /// Shared by all icons and keyed by BuildingData.id; ClearCache empties it.
    /// </summary>
    static Dictionary<string, ManualTaskIcon> buildingsids = new Dictionary<string, ManualTaskIcon>();

    bool HasBuilding { get { return building != null; } }

    public bool disableOnBuildingSelect;

    public static void ClearCache()
    {
        buildingsids.Clear();
    }

    public static bool ManualTaskIconAlreadyExist(Building _building)
    {
        return buildingsids.ContainsKey(_building.BuildingData.id);
    }

    public static ManualTaskIcon GetManualTaskIcon(Building _building)
    {
        if (ManualTaskIconAlreadyExist(_building))
            return buildingsids[_building.BuildingData.id];
        return null;
    }

    private void GameFSM_SceneExit()
    {
        buildingsids.Clear();
    }

    public void Setup(Building _building)
    {
        building = _building;
        // The first icon set up for an id keeps the entry; later icons for the same id are not
        // registered.
        if (!buildingsids.ContainsKey(building.BuildingData.id)) buildingsids.Add(building.BuildingData.id, this);

        CheckState();
        ListenersToggle(true);
    }

    private void OnDestroy()
    {
        ListenersToggle(false);
        if (building != null && buildingsids.ContainsKey(building.BuildingData.id))
            buildingsids.Remove(building.BuildingData.id);
    }

    private void CheckState()
    {
        if (HasBuilding == false) return;
        // With disableOnBuildingSelect set, a selected building keeps the icon's current
        // visibility.
        if (disableOnBuildingSelect && building.IsSelected()) return;
        var completedTask = GetManualCompletedTask();
        if (completedTask != null && completedTask.Count > 0)
        {
            // All three buttons are hidden first so that only the one matched below is shown.
            button_Upgrade.interactable = false;
            button_Upgrade.gameObject.SetActive(false);
            button_Level.interactable   = false;
            button_Level.gameObject.SetActive(false);
            button_Training.interactable = false;
            button_Training.gameObject.SetActive(false);
            // The loop breaks at the first TRAINING, LEVELING_UP or UPGRADE task, so tasks
            // [UPGRADE, TRAINING] show only the upgrade button; other types are passed over.
            foreach (Task<TaskTypes> task in completedTask)
            {
                if (task.type == TaskTypes.TRAINING)
                {
                    button_Training.interactable = true;
                    button_Training.gameObject.SetActive(true);
                    break;
                }
                else if (task.type == TaskTypes.LEVELING_UP)
                {
                    button_Level.interactable = true;
                    button_Level.gameObject.SetActive(true);
                    break;
                }
                else if (task.type == TaskTypes.UPGRADE)
                {
                    button_Upgrade.interactable = true;
                    button_Upgrade.gameObject.SetActive(true);
                    break;
                }

            }
            // The icon opens whenever any task is waiting, even if no button matched.
            Toggle(true);
            return;
        }
        Toggle(false);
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
        // Closing an inactive icon is a no-op.
        if (gameObject.activeSelf == false)
        {
            return;
        }

        gameObject.SetActive(false);
    }

    public void Open()
    {
        if (building == null) return;
        Open(building.transform);
    }

    private void ListenersToggle(bool _toggle)
    {
        // The false branch removes only the two TaskManager handlers, and only while that
        // singleton still exists.
        if (_toggle)
        {
            TaskManager<TaskTypes>.Instance.OnManualTask += HandleOnTaskManualFinish;
            TaskManager<TaskTypes>.Instance.OnTaskComplete += HandleOnTaskCompleted;
            building.onSelectBuilding += OnSelectBuilding;
            button_Training.OnClickEvent += HandleOnClickTraining;
            button_Level.OnClickEvent += HandleOnClickLevel;
            button_Upgrade.OnClickEvent += HandleOnClickUpgrade;
        }
        else if (TaskManager<TaskTypes>.Instance != null)
        {
            TaskManager<TaskTypes>.Instance.OnManualTask -= HandleOnTaskManualFinish;
            TaskManager<TaskTypes>.Instance.OnTaskComplete -= HandleOnTaskCompleted;
        }
    }

    private void HandleOnTaskCompleted(Task<TaskTypes> _task)
    {
        // The task's source is compared with the building by reference.
        if (_task.GetSource() == building) CheckState();
    }

    private void HandleOnTaskManualFinish(Task<TaskTypes> _task)
    {
        if (_task.GetSource() == building) CheckState();
    }

    private void OnSelectBuilding(Building _building, bool _isSelected)
    {
        // In spectator mode, selecting the building completes nothing.
        if (!GameFSM.Instance.isSpectator)
        {
            if (_isSelected && _building == building){
                if (GetManualCompletedTask().Count > 0){
                    // CompleteTasks with its default NONE completes the first waiting task of any
                    // type.
                    CompleteTasks();
                }
            }
        }
    }

    private void HandleOnClickTraining(GameObject _source)
    {
       CompleteTasks(TaskTypes.TRAINING);
    }

    private void HandleOnClickLevel(GameObject _source)
    {
        CompleteTasks(TaskTypes.LEVELING_UP);
    }

    private void HandleOnClickUpgrade(GameObject _source)
    {
        CompleteTasks(TaskTypes.UPGRADE);
    }

    public List<Task<TaskTypes>> GetManualCompletedTask()
    {
        List<Task<TaskTypes>> tasks = TaskManager<TaskTypes>.Instance.GetActiveTasksFromSource(building);
            // Only tasks in WAITING_MANUAL_COMPLETE are kept from the building's active tasks.
            tasks.RemoveAll( ( obj ) => obj.status != Status.WAITING_MANUAL_COMPLETE );
        return tasks;
    }

    private void CompleteTasks(TaskTypes _type = TaskTypes.NONE)
    {
        List<Task<TaskTypes>> tasks = GetManualCompletedTask();
        foreach (Task<TaskTypes> _task in tasks)
        {
            if (_type == TaskTypes.NONE || _task.type == _type)
            {
                if (_task.status == Status.WAITING_MANUAL_COMPLETE)
                {
                    _task.ChangeStatus(Status.COMPLETED);
                    // At most one task changes status per call.
                    break;
                }
            }
        }
    }
}
