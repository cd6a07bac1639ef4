using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One side's lineup for one round: the fighters' ids with their positions, rotations and scales
/// (parallel lists), and the side's power for the round.
/// </summary>
[Serializable]
public class RoundSnapshot
{
    public List<string> fightersIds = new List<string>();
    public List<Vector3> positions = new List<Vector3>();
    public List<Quaternion> rotations = new List<Quaternion>();
    public List<float> scales = new List<float>();
    public int roundPower;

    /// <summary>
    /// A fighter already in the lineup (written again when its combat starts) keeps its one entry,
    /// moved to the new place.
    /// </summary>
    public void AddFighter(string _fighterId, Vector3 _position, Quaternion _rotation, float _scale)
    {
        int index = this.fightersIds.IndexOf(_fighterId);
        if (index >= 0)
        {
            this.positions[index] = _position;
            this.rotations[index] = _rotation;
            this.scales[index] = _scale;
            return;
        }
        this.fightersIds.Add(_fighterId);
        this.positions.Add(_position);
        this.rotations.Add(_rotation);
        this.scales.Add(_scale);
    }

    public void UpdateFighterPosition(string _fighterId, Vector3 _position, Quaternion _rotation)
    {
        int index = this.fightersIds.IndexOf(_fighterId);
        if (index >= 0)
        {
            this.positions[index] = _position;
            this.rotations[index] = _rotation;
        }
    }

    public void UpdatePower(int _power)
    {
        this.roundPower = _power;
    }
}
