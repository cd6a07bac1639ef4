/*
 * Links a ChestController on a map path to rewards given once. CanInstantiateChest checks the
 * path's progress for this object's name, and Initialize subscribes to the controller's opened
 * event. On opening, the chest is marked opened in that progress and rewards are generated. The
 * controller's object is then destroyed, and a static event is raised with the rewards.
 */
using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A chest placed on a map path, opened once: it gives its rewards and is remembered as opened in
/// the path's progress.
/// </summary>
public class MissionChestInMap : MonoBehaviour
{
    public static Action<MissionChestInMap, RewardsRegistry> OnMissionChestOpened;

    public ChestReward.ChestRewardInfo reward = new ChestReward.ChestRewardInfo();
    public string chestPath;
    public float appearDuration = 0.4f;

    private ChestController chest;
    /// <summary>
    /// Set by Initialize; the opened handler uses it to reach the right path progress.
    /// </summary>
    private string pathId;

    public bool CanInstantiateChest(string _pathId)
    {
        // The object's name is the key in the path progress, so each chest on a path needs its own
        // name.
        return !GetPathProgress(_pathId).IsChestOpened(this.name);
    }

    public void Initialize(ChestController _chest, string _pathId)
    {
        this.chest = _chest;
        this.pathId = _pathId;
        this.chest.OnChestOpened += this.HandleOnChestOpened;
    }

    /// <summary>
    /// Shows the chest, popping in from nothing.
    /// </summary>
    public void AppearAnimation()
    {
        this.gameObject.SetActive(true);
        Vector3 scale = this.transform.localScale;
        this.transform.localScale = Vector3.zero;
        this.transform.DOScale(scale, this.appearDuration).SetEase(Ease.OutBack);
    }

    private void HandleOnChestOpened(ChestController _chest)
    {
        // Unsubscribes first, so one controller gives rewards at most once.
        _chest.OnChestOpened -= this.HandleOnChestOpened;
        // Marked opened before the rewards are generated.
        GetPathProgress(this.pathId).SetChestOpened(this.name);

        RewardsRegistry rewards = GameFSM.Instance.prefabs.chestRewardGenerator.GenerateReward(this.reward, GameFSM.gameData.GetFightersTweakedMetalevel(), this.chestPath, true);
        Destroy(_chest.gameObject);

        if (OnMissionChestOpened != null)
        {
            OnMissionChestOpened(this, rewards);
        }
    }

    private static GameProgress.CampaignProgress.PathProgress GetPathProgress(string _pathId)
    {
        // Requires the default campaign progress to exist already; none is created here.
        return GameFSM.gameData.progress.GetCampaignProgress(MapManager.DEFAULT_CAMPAIGN_ID).GetPathProgress(_pathId);
    }
}
