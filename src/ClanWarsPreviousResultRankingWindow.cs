/// <summary>
/// The final standing of the player's clan in the last clan war, against the enemy's score.
/// </summary>
public class ClanWarsPreviousResultRankingWindow : ClanWarsRankingWindow
{
    protected override string GetScoreText(ClanWarDetails _details)
    {
        return string.Format("{0} - {1}", _details.yourScore, _details.enemyScore);
    }
}
