/*
 * A plain holder of game-wide flags and a fame clamp value, with their defaults.
 */
using UnityEngine;


public class GameVars
{
    public bool freeChestForGlobalLaunchPromotion;
    public bool winterTheme;
    public bool showSubscription = true;

    public int fameClampLeagueEvent = 31000;
}
