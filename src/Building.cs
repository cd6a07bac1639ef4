using System;
using System.Collections.Generic;
using Reborn.TaskManaging;
using UnityEngine;

/// <summary>
/// A city building on the square grid. Its level and position live in its BuildingData (level 0
/// means not yet built); upgrades are timed tasks whose properties are the buildTaskProperty.
/// </summary>
public class Building : AbstractEntity
{
    /// <summary>
    /// Raised when a statue bonus starts affecting a building.
    /// </summary>
    public static event Action<Building, SculptorStatue> BonusRegistered;

    public event Action<Building, bool> onSelectBuilding;

    public string nameKey;
    public string descriptionKey;
    public BuildingCategories category;
    public int xSize = 1;
    public int ySize = 1;
    public bool isHeadQuarter;
    public bool isSpecial;
    public bool canMove = true;
    public bool canDoActionsWhileUpgrading;
    public bool showOnlyWindowButton;
    public Vector3 selectedButtonsTopOffset;
    public Vector3 selectedButtonsBottomOffset;
    public AudioClip selectedSound;
    public BuildingTaskProperty buildTaskProperty;

    /// <summary>
    /// Screen distance in pixels a press must travel over the building before it counts as a move.
    /// </summary>
    private const float DRAG_THRESHOLD = 10f;

    public BuildingData BuildingData { get; protected set; }

    private bool placed;
    private bool selected;
    private bool pressedOnMe;
    private bool moving;
    private Vector3 pressPosition;
    private GameObject signboard;

    protected virtual void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            this.pressedOnMe = this.IsUnderPointer();
            this.pressPosition = Input.mousePosition;
        }
        else if (Input.GetMouseButton(0))
        {
            if (this.pressedOnMe && this.canMove && !this.moving && (Input.mousePosition - this.pressPosition).magnitude > DRAG_THRESHOLD)
            {
                this.moving = true;
            }
        }
        else
        {
            this.pressedOnMe = false;
            this.moving = false;
        }
    }

    protected virtual void OnDestroy()
    {
        if (TaskManager<TaskTypes>.Instance != null)
        {
            TaskManager<TaskTypes>.Instance.OnTaskCancel -= this.HandleOnTaskCancel;
        }
    }

    #region Identity and data
    public override string GetId()
    {
        return (this.BuildingData != null) ? this.BuildingData.id : this.GetOriginalPrefabName();
    }

    public override int GetMaxActivesTasks()
    {
        return 1;
    }

    public string GetOriginalPrefabName()
    {
        if (this.BuildingData != null && !string.IsNullOrEmpty(this.BuildingData.originalPrefab))
        {
            return this.BuildingData.originalPrefab;
        }
        return this.name.Replace("(Clone)", string.Empty).Trim();
    }

    public int GetLevel()
    {
        return (this.BuildingData != null) ? this.BuildingData.level : 0;
    }

    public bool IsAtMaxLevel()
    {
        return this.buildTaskProperty == null || this.GetLevel() >= this.buildTaskProperty.levels.Length;
    }

    public virtual FENLAREXResourcesCollection[] GetLevelCosts(int _level)
    {
        return this.buildTaskProperty.levels[_level].resources;
    }

    public float GetTimeCostInSeconds(int _level)
    {
        return this.buildTaskProperty.GetTaskTime(_level, this);
    }

    public ProductionBuilding GetProduction()
    {
        return this.GetComponent<ProductionBuilding>();
    }

    public Warehouse GetWarehouse()
    {
        return this.GetComponent<Warehouse>();
    }

    /// <summary>
    /// Loads a saved building: it is placed and takes the saved level.
    /// </summary>
    public virtual void InitializeBuilding(BuildingData _buildingData)
    {
        this.BuildingData = _buildingData;
        this.placed = true;
        this.ListenTasks();
    }

    /// <summary>
    /// Gives a building that is not in the save (the special ones built on every load) its data at
    /// level 1, keyed by its name, and adds it to the city.
    /// </summary>
    public void ManuallyInitializeBuilding(string _name)
    {
        string prefabName = _name.Replace("(Clone)", string.Empty).Trim();
        BuildingData data = new BuildingData(this.transform.position, 1, prefabName);
        data.id = prefabName;
        this.InitializeBuilding(data);
        CityManager.Instance.AddBuilding(this, false);
    }

    /// <summary>
    /// A building just taken from the catalogue gets fresh data at level 0; it is not placed yet.
    /// </summary>
    public void CreateNewBuilding()
    {
        this.BuildingData = new BuildingData(this.transform.position, 0, this.GetOriginalPrefabName());
        this.placed = false;
    }

    /// <summary>
    /// Brings the saved upgrading flag and the signboard in line with the live tasks.
    /// </summary>
    public void IntegrityCheck()
    {
        if (this.BuildingData == null)
        {
            return;
        }
        this.BuildingData.upgrading = this.IsUpgradeActive();
        this.ToggleUpdateSignboard(this.BuildingData.upgrading && !GameFSM.Instance.isSpectator);
    }
    #endregion

    #region Upgrading
    public bool IsUpgradeActive()
    {
        if (TaskManager<TaskTypes>.Instance == null)
        {
            return false;
        }
        return TaskManager<TaskTypes>.Instance.GetActiveTasksFromSource(this, TaskTypes.UPGRADE).Count > 0;
    }

    /// <summary>
    /// Pays the costs of _level and starts the upgrade task into the next level. _rightNow (the
    /// buildings a new city starts with) costs nothing and finishes at once.
    /// </summary>
    public void UpgradeBuilding(int _lvl, bool _rightNow)
    {
        if (!_rightNow)
        {
            FENLAREXResourcesManager.Instance.TrySubstract(this.GetLevelCosts(_lvl), this.transform);
        }
        this.StartUpgradeTask(this.GetTimeCostInSeconds(_lvl), this.buildTaskProperty, _rightNow);
    }

    protected void StartUpgradeTask(float _time, TaskProperties<TaskTypes> _property, bool _rightNow)
    {
        if (this.BuildingData == null)
        {
            this.CreateNewBuilding();
        }
        this.placed = true;
        this.BuildingData.upgrading = true;
        this.ListenTasks();

        Task<TaskTypes> task = new Task<TaskTypes>(this, _time, TaskTypes.UPGRADE, true, _property, this);
        TaskManager<TaskTypes>.Instance.AddTask(task);
        this.ToggleUpdateSignboard(true);
        SoundManager.Instance.Play2DSound(CityManager.Instance.defaultUpgradeSound, SoundManager.SoundMangerAudiomixers.SFX);

        if (_rightNow)
        {
            // Completed by the task manager's next pass, once the caller has put the building in the save (the
            // completion reads the saved headquarters level).
            task.ChangeStatus(Status.QUICK_COMPLETED, false);
        }
    }

    /// <summary>
    /// Called by the task property when the upgrade ends.
    /// </summary>
    public void IncreaseBuildingLevel()
    {
        this.BuildingData.level++;
        this.BuildingData.upgrading = false;
        this.ToggleUpdateSignboard(false);

        GameObject particles = (this.xSize * this.ySize > 4) ? CityManager.Instance.builingFinishParticlesBig : CityManager.Instance.builingFinishParticlesSmall;
        if (particles != null)
        {
            ParticleSystemManager.Instance.Play(particles, this.transform.position, true);
        }
        SoundManager.Instance.Play2DSound(CityManager.Instance.defaultBuildingReadySound, SoundManager.SoundMangerAudiomixers.SFX);
        this.OnLevelIncreased();
    }

    /// <summary>
    /// Hook for kinds that start work once built.
    /// </summary>
    protected virtual void OnLevelIncreased()
    {
    }

    private void ListenTasks()
    {
        if (TaskManager<TaskTypes>.Instance != null)
        {
            TaskManager<TaskTypes>.Instance.OnTaskCancel -= this.HandleOnTaskCancel;
            TaskManager<TaskTypes>.Instance.OnTaskCancel += this.HandleOnTaskCancel;
        }
    }

    /// <summary>
    /// Cancelling the first construction removes the building and gives its costs back.
    /// </summary>
    private void HandleOnTaskCancel(Task<TaskTypes> _task)
    {
        if (_task.type != TaskTypes.UPGRADE || _task.GetTarget() != this)
        {
            return;
        }
        this.BuildingData.upgrading = false;
        this.ToggleUpdateSignboard(false);
        if (this.GetLevel() == 0)
        {
            CityManager.Instance.DeleteBuilding(this, true);
        }
    }

    public void ToggleUpdateSignboard(bool _show)
    {
        if (this.signboard == null)
        {
            if (!_show || CityManager.Instance == null || CityManager.Instance.updateSignboard == null)
            {
                return;
            }
            this.signboard = Instantiate(CityManager.Instance.updateSignboard, this.transform);
        }
        this.signboard.SetActive(_show);
    }
    #endregion

    #region Placing and selection
    public bool IsPlaced()
    {
        return this.placed;
    }

    public bool IsSelected()
    {
        return this.selected;
    }

    public bool IsMoving()
    {
        return this.moving;
    }

    public void ForceMoving()
    {
        this.moving = true;
    }

    public bool IsMouseOver()
    {
        return this.pressedOnMe || this.IsUnderPointer();
    }

    private bool IsUnderPointer()
    {
        if (CityManager.Instance == null || ScreenResolutionChanger.RtCamera == null)
        {
            return false;
        }
        Transform hit = CityManager.Instance.CastEntityWithMouse(CityManager.Instance.buildingAndObstaclesSelectionMask);
        return hit != null && (hit == this.transform || hit.IsChildOf(this.transform));
    }

    public void ToggleSelected(bool _selected)
    {
        this.selected = _selected;
        if (!_selected)
        {
            this.moving = false;
        }
        if (this.onSelectBuilding != null)
        {
            this.onSelectBuilding(this, _selected);
        }
    }

    public Vector3 GetSavedPosition()
    {
        return this.BuildingData.GetPosition();
    }

    public void SaveCurrentPosition()
    {
        this.BuildingData.SetPosition(this.transform.position);
    }

    /// <summary>
    /// Takes a building that was never bought out of the scene and frees any cells it marked.
    /// </summary>
    public void Unload()
    {
        if (CityManager.Instance != null && CityManager.Instance.GridManager != null)
        {
            CityManager.Instance.GridManager.RemoveObjectFromGrid(this.transform, new Vector2(this.xSize, this.ySize));
        }
        Destroy(this.gameObject);
    }
    #endregion

    #region Statue bonuses
    /// <summary>
    /// Sums the statue bonuses of a type that reach this building (plus the global ones when
    /// asked): additive bonuses add up, the others give a factor, e.g. 0.1 and 0.2 give 0.9*0.8.
    /// </summary>
    public void GetBonus(BonusTypes _type, bool _includeGlobal, bool _additive, out float _value)
    {
        _value = _additive ? 0f : 1f;
        if (this.BuildingData != null)
        {
            foreach (BonusData bonus in this.BuildingData.statuesBonuses.bonuses)
            {
                if (bonus.bonusType == _type)
                {
                    _value = _additive ? _value + bonus.value : _value * (1f - bonus.value);
                }
            }
        }
        if (_includeGlobal)
        {
            float global = GameFSM.gameData.GetGlobalAccumulatedBonus(_type);
            _value = _additive ? _value + global : _value * (1f - global);
        }
    }

    /// <summary>
    /// Records that a statue's bonus reaches this building; false when it already did.
    /// </summary>
    public bool RegisterStatueBonus(SculptorStatue _statue, BonusData _bonus)
    {
        if (this.BuildingData == null || !this.BuildingData.statuesBonuses.Add(_bonus))
        {
            return false;
        }
        if (BonusRegistered != null)
        {
            BonusRegistered(this, _statue);
        }
        return true;
    }

    public void UnregisterStatueBonus(string _bonusId)
    {
        if (this.BuildingData != null)
        {
            this.BuildingData.statuesBonuses.Remove(_bonusId);
        }
    }
    #endregion
}
