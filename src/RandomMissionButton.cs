/*
 * Map button for a random mission. Setup shows the snapshot's total power and, when a time label
 * is assigned and the snapshot has an end date, starts a countdown against server time that
 * refreshes once a second. When one second or less remains, the countdown stops and the map's
 * removal sequence for this mission is played.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System;
using Reborn.TaskManaging;

public class RandomMissionButton : AbstractMissionButton
{
    public EasyFontTextMesh missionName;
    public EasyFontTextMesh power;
    public EasyFontTextMesh timeLeftLabel;

    private RandomMapMission randomMapMission;

    public override bool Setup(MapMission _mission)
    {
        base.Setup(_mission);
        randomMapMission = _mission as RandomMapMission;
        power.Text = randomMapMission.RandomMatchSnapshot.totalPower.ToString();
        
        if (timeLeftLabel != null && randomMapMission.RandomMatchSnapshot.HasEndDate())
        {
            // The first refresh runs at once, so the label is filled without waiting a second.
            InvokeRepeating("RefreshTime", 0.0f, 1.0f);
        }

        return true;
    }

    private void RefreshTime()
    {
        DateTime? timeLeft = this.randomMapMission.RandomMatchSnapshot.GetEndDate();
        DateTime now = TimeManager.Instance.GetServerTime();

        TimeSpan? span = timeLeft - now;
        // A null end date makes the span null, which counts as zero and so removes the mission on
        // the first refresh.
        float timeSpan = span == null ? 0 : (float) span.Value.TotalSeconds;

        // One second or less left triggers removal, once.
        if (timeSpan <= 1.0f)
        {
            CancelInvoke("RefreshTime");
            Sequence sequence = MapManager.Instance.consumeLastChallengeState.RemoveChallengeFromMapSequence(randomMapMission);
            sequence.Play();
        }
        else
        {
            string time = Task<TaskTypes>.GetFormatedDate(timeSpan);
            timeLeftLabel.Text = time;
        }
    }
}
