using UnityEngine;

/// <summary>
/// A mission of the campaign map: where it sits (campaign and path), its title, an optional
/// intro played before the combat, and the stars earned, kept in the player's progress (one
/// star per difficulty beaten: NORMAL 1, HARD 2, EPIC 3).
/// </summary>
public class CampaignMatch : BaseMatch
{
    public string campaignId = "Default";
    public string pathId;
    public string missionTitleKey;
    public MatchIntro intro;

    public GameProgress.CampaignResultData GetResultsData()
    {
        return GameFSM.gameData.progress.GetCampaignResult(this.campaignId, this.pathId, this.GetName());
    }

    public override bool IsAlreadyPlayed(MatchDifficulties _difficulty)
    {
        GameProgress.CampaignResultData result = this.GetResultsData();
        return result != null && result.stars > (int)_difficulty;
    }

    /// <summary>
    /// A win raises the mission's stars to the difficulty beaten.
    /// </summary>
    public override void DoSaveGameOperationsBeforeExit(MatchResult _result)
    {
        if (_result == null || !_result.IAmTheWinner())
        {
            return;
        }
        GameProgress.CampaignResultData result = GameFSM.gameData.progress.CreateOrGetCampaignResult(this.campaignId, this.pathId, this.GetName());
        int stars = (int)_result.matchSnapshot.difficulty + 1;
        if (result != null && result.stars < stars)
        {
            GameFSM.gameData.progress.SetCampaignResultStars(this.campaignId, this.pathId, this.GetName(), stars);
        }
    }
}
