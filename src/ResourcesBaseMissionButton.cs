/*
 * Conquer mission button that holds icon and production UI references; its Setup only runs the
 * base and returns true.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ResourcesBaseMissionButton : ConquerMissionButton
{
    public Image iconImg;
    public Image productionIconImg;
    public Text productionPerHourTxt;

    public override bool Setup(MapMission _mission)
    {
        base.Setup(_mission);
        return true;
    }
}
