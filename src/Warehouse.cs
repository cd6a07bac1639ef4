using System;
using UnityEngine;

/// <summary>
/// Raises the storage caps of resources; storageLevels[i] holds the capacities of level i+1.
/// </summary>
public class Warehouse : Building
{
    [Serializable]
    public class WarehouseLevels
    {
        public FENLAREXResourcesCollection[] resources;
    }

    public WarehouseLevels[] storageLevels;

    /// <summary>
    /// Capacity for the resource at the current level; 0 before it is built.
    /// </summary>
    public int GetCapacity(ResourceTypes _resource)
    {
        if (this.GetLevel() == 0)
        {
            return 0;
        }
        return this.GetCapacity(_resource, Mathf.Min(this.GetLevel(), this.storageLevels.Length) - 1);
    }

    /// <summary>
    /// Capacity for the resource in the table entry _levelIndex; 0 when it stores none of it.
    /// </summary>
    public int GetCapacity(ResourceTypes _resource, int _levelIndex)
    {
        if (_levelIndex < 0 || _levelIndex >= this.storageLevels.Length)
        {
            return 0;
        }
        foreach (FENLAREXResourcesCollection res in this.storageLevels[_levelIndex].resources)
        {
            if (res.type == _resource)
            {
                return res.quantity;
            }
        }
        return 0;
    }

    /// <summary>
    /// How many warehouses of this kind the HQ level allows.
    /// </summary>
    public int GetMaxBuildings(int _hqLevel)
    {
        return this.buildTaskProperty.GetMaxAllowed(_hqLevel);
    }
}
