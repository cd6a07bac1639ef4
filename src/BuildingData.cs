/*
 * Serialisable record of one placed building: position, level, prefab name, unique id, upgrade
 * flag and statue bonuses. The position is kept as three doubles, which are converted from and
 * back to Unity's float Vector3.
 */
using System;
using UnityEngine;

public class BuildingData
{
    public double positionX;
    public double positionY;
    public double positionZ;
    public int level;
    public string originalPrefab;
    public string id;

    public bool upgrading;

    public BonusData.Group statuesBonuses = new BonusData.Group();

    /// <summary>
    /// Fields keep their defaults, so id and originalPrefab stay null until assigned.
    /// </summary>
    public BuildingData() { }

    public BuildingData(Vector3 _position, int _level, string _originalPrefab)
    {
        positionX = _position.x;
        positionY = _position.y;
        positionZ = _position.z;
        this.level = _level;
        this.originalPrefab = _originalPrefab;
        // The id joins the prefab name and a fresh GUID, e.g. "Forge_" followed by the GUID, so
        // two buildings from the same prefab get distinct ids.
        this.id = string.Format("{0}_{1}", _originalPrefab, Guid.NewGuid().ToString());
    }

    public Vector3 GetPosition()
    {
        return new Vector3((float)positionX, (float)positionY, (float)positionZ);
    }

    public void SetPosition(Vector3 _position)
    {
        positionX = _position.x;
        positionY = _position.y;
        positionZ = _position.z;
    }

    public override string ToString()
    {
        // Only X and Z are printed; Y is left out.
        return string.Format("[BuildingData] ({0}, {1}) LVL: {2} Prefab: {3} ID: {4} Upgrading: {5}", positionX, positionZ, level, originalPrefab, id, upgrading);
    }
}
