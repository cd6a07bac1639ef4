using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// One route of the world map ("Path N", the object's name is its id): its campaign missions, the
/// spawn points for challenges, events and hard-coin chests, its mission chests and the clouds
/// that hide it until the caravan reaches it.
/// </summary>
public class MissionPath : MonoBehaviour
{
    public bool isUnlocked;
    public int availableAtCaravanDistance;
    public CampaignMapMission[] campaignMissions;
    public RandomMapMission[] randomMissions;
    public RandomMapMission[] singlePlayerEvents;
    public Transform[] chestSpawnPoints;
    public MissionChestInMap[] missionChests;
    public Transform caravanTransform;
    public GameObject cloudsParent;

    public string id
    {
        get { return this.name; }
    }

    private void Awake()
    {
        this.Toggle(this.isUnlocked);
    }

    /// <summary>
    /// Shows or hides what stands on the path.
    /// </summary>
    public void Toggle(bool _value)
    {
        foreach (MapMission mission in this.campaignMissions)
        {
            if (mission != null)
            {
                mission.gameObject.SetActive(_value);
            }
        }
        foreach (MapMission mission in this.randomMissions)
        {
            if (mission != null)
            {
                mission.gameObject.SetActive(_value);
            }
        }
        foreach (MapMission mission in this.singlePlayerEvents)
        {
            if (mission != null)
            {
                mission.gameObject.SetActive(_value);
            }
        }
        foreach (MissionChestInMap chest in this.missionChests)
        {
            if (chest != null)
            {
                chest.gameObject.SetActive(_value);
            }
        }
    }

    public void ClearClouds()
    {
        if (this.cloudsParent != null)
        {
            this.cloudsParent.SetActive(false);
        }
    }

    /// <summary>
    /// The clouds shrink away over the given seconds.
    /// </summary>
    public void ClearClouds(float _duration)
    {
        if (this.cloudsParent == null)
        {
            return;
        }
        this.cloudsParent.transform.DOScale(Vector3.zero, _duration).SetEase(Ease.InQuad).OnComplete(this.ClearClouds);
    }

    /// <summary>
    /// The missions of the path the player can go to: the campaign missions reached (all of them
    /// with _getFullPath) and the points holding a challenge.
    /// </summary>
    public IEnumerable<MapMission> GetAvailableMissionButtons(bool _getFullPath)
    {
        List<MapMission> missions = new List<MapMission>();
        foreach (CampaignMapMission mission in this.campaignMissions)
        {
            if (mission != null && (_getFullPath || mission.isAvailable))
            {
                missions.Add(mission);
            }
        }
        foreach (RandomMapMission mission in this.randomMissions)
        {
            if (mission != null && !mission.ItsFree())
            {
                missions.Add(mission);
            }
        }
        return missions;
    }
}
