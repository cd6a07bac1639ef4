/*
 * Saved mission state: the mission ids that fill the assigned slots, per-mission progress keyed by
 * id, and pending reward counts keyed by string.
 */
using System.Collections.Generic;
using UnityEngine;

public class NorrizaMissionsDataModel
{
    public class MissionData
    {
        public float currentValue;
        public int timesAssigned;
        public int lockedLevel = -1;
    }

    public string[] assignedMissions;
    public Dictionary<string, MissionData> missions = new Dictionary<string, MissionData>();
    public Dictionary<string, int> pendingRewards = new Dictionary<string, int>();
}
