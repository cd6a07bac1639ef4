/*
 * Moves the city's ambient walkers. Initialize destroys any NPCs from a previous call and spawns
 * npcCount random prefabs at random waypoints. npcs and targets are parallel lists: index i holds
 * an NPC and the waypoint it walks to. Every frame, Update turns each NPC toward its target on the
 * ground plane, moves it at walkSpeed and picks a different waypoint on arrival.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The townsfolk walking about the city: Initialize places npcCount of them at random waypoints
/// and each walks from waypoint to waypoint.
/// </summary>
public class CityNPCsManager : MonoBehaviour
{
    private static CityNPCsManager instance;

    public GameObject[] npcPrefabs = new GameObject[0];
    public Transform[] waypoints = new Transform[0];
    public int npcCount = 5;
    public float walkSpeed = 1.2f;

    private List<Transform> npcs = new List<Transform>();
    private List<Transform> targets = new List<Transform>();

    /// <summary>
    /// Found in the scene on first use, or created on a new GameObject when none exists. A created
    /// one has no prefabs or waypoints, so its Initialize spawns nothing.
    /// </summary>
    public static CityNPCsManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<CityNPCsManager>();
                if (instance == null)
                {
                    instance = new GameObject("CityNPCsManager").AddComponent<CityNPCsManager>();
                }
            }
            return instance;
        }
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public void Initialize()
    {
        foreach (Transform npc in this.npcs)
        {
            if (npc != null)
            {
                Destroy(npc.gameObject);
            }
        }
        this.npcs.Clear();
        this.targets.Clear();

        // At least one prefab and two waypoints are needed, because every NPC needs a target other
        // than its start.
        if (this.npcPrefabs.Length == 0 || this.waypoints.Length < 2)
        {
            return;
        }
        for (int i = 0; i < this.npcCount; i++)
        {
            GameObject prefab = this.npcPrefabs[Random.Range(0, this.npcPrefabs.Length)];
            Transform start = this.waypoints[Random.Range(0, this.waypoints.Length)];
            // NPCs are parented to the manager and start with the waypoint's rotation.
            GameObject npc = Instantiate(prefab, start.position, start.rotation, this.transform);
            this.npcs.Add(npc.transform);
            this.targets.Add(this.PickOtherWaypoint(start));
        }
    }

    private void Update()
    {
        for (int i = 0; i < this.npcs.Count; i++)
        {
            Transform npc = this.npcs[i];
            Transform target = this.targets[i];
            // An NPC or waypoint destroyed elsewhere is skipped rather than removed, which keeps
            // the indices of both lists aligned.
            if (npc == null || target == null)
            {
                continue;
            }
            Vector3 destination = target.position;
            Vector3 direction = destination - npc.position;
            if (direction.sqrMagnitude > 0.0001f)
            {
                // Rotation ignores height so NPCs stay upright on slopes. The tiny forward offset
                // keeps the LookRotation vector from being zero when the target is straight above
                // or below.
                npc.rotation = Quaternion.LookRotation(new Vector3(direction.x, 0f, direction.z).normalized + Vector3.forward * 0.0001f);
            }
            // For example, at walkSpeed 1.2 and 60 frames per second an NPC moves 0.02 units per
            // frame, and never past the target.
            npc.position = Vector3.MoveTowards(npc.position, destination, this.walkSpeed * Time.deltaTime);
            // A squared distance under 0.01 means closer than 0.1 units, which counts as arrived.
            if ((npc.position - destination).sqrMagnitude < 0.01f)
            {
                this.targets[i] = this.PickOtherWaypoint(target);
            }
        }
    }

    private Transform PickOtherWaypoint(Transform _current)
    {
        Transform next = _current;
        // Tries up to 8 random waypoints to get one different from the current one. If all fail,
        // the current one is returned and the NPC picks again on the next frame; with two
        // waypoints that happens with chance 1/256.
        for (int tries = 0; tries < 8 && next == _current; tries++)
        {
            next = this.waypoints[Random.Range(0, this.waypoints.Length)];
        }
        return next;
    }
}
