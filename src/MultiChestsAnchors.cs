using System;
using UnityEngine;

/// <summary>
/// The places in the arena where the chests of a multi-chest reward are set, row by row.
/// </summary>
public class MultiChestsAnchors : MonoBehaviour
{
    [Serializable]
    public class Row
    {
        public Transform[] columns = new Transform[0];
    }

    public Row[] rows = new Row[0];

    public int GetAnchorsCount()
    {
        int count = 0;
        foreach (Row row in this.rows)
        {
            count += row.columns.Length;
        }
        return count;
    }
}
