/// <summary>
/// A point of a map path holding one mission of the campaign (its mission is a CampaignMatch).
/// It may also carry a MapBossInfo when the mission is a boss fight.
/// </summary>
public class CampaignMapMission : MapMission
{
}
