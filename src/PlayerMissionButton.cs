/*
 * Conquer mission button whose Setup only runs the base and returns true.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;


public class PlayerMissionButton : ConquerMissionButton
{
    public override bool Setup(MapMission _mission)
    {
        base.Setup(_mission);
        return true;

    }
}
