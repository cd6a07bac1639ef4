using UnityEngine;

/// <summary>
/// The 3D flag of a campaign mission: the stars earned (left, center, right for 1 to 3) and a lock
/// while the mission cannot be played yet.
/// </summary>
public class CampaignMissionButton : AbstractMissionButton
{
    public GameObject leftStarImg;
    public GameObject centerStarImg;
    public GameObject rightStarImg;
    public GameObject lockedImg;

    /// <summary>
    /// Number of the mission across all the paths (zero based).
    /// </summary>
    public int GlobalMissionIndex { get; set; }

    public override bool Setup(MapMission _mission)
    {
        this.missionType = MatchTypes.CAMPAIGN;
        bool available = base.Setup(_mission);

        int stars = 0;
        CampaignMatch match = _mission.mission as CampaignMatch;
        if (match != null && match.GetResultsData() != null)
        {
            stars = match.GetResultsData().stars;
        }
        this.leftStarImg.SetActive(stars >= 1);
        this.centerStarImg.SetActive(stars >= 2);
        this.rightStarImg.SetActive(stars >= 3);

        if (this.lockedImg != null)
        {
            this.lockedImg.SetActive(!available);
        }
        this.btn.interactable = available;
        return available;
    }
}
