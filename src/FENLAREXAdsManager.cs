/*
 * Keeps a singleton that initializes the Unity Advertisement API on Awake, when it is supported
 * and not yet initialized. It plays the rewarded video placement on request and reports the
 * outcome through the static OnRewardedVideo event.
 */
using UnityEngine;
using System;
using UnityEngine.Advertisements;

public class FENLAREXAdsManager : MonoBehaviour
{
    public static FENLAREXAdsManager Instance { get; private set; }

    private string rewardedVideosZoneId = "rewardedVideo";

    public static event Action< bool > OnRewardedVideo;

    private string androidGameId = "YOUR_UNITY_ADS_GAME_ID";

    void Awake()
    {
        Instance = this;

        string gameId = null;

        gameId = androidGameId;
        if ( Advertisement.isSupported )
        {
            if ( !Advertisement.isInitialized )
            {
                Advertisement.Initialize( gameId, false );
            }
        }
    }

    void OnDestroy()
    {
        Instance = null;
        // The event is static, so clearing it here drops every subscriber.
        OnRewardedVideo = null;
    }

    public bool IsVideoAdsEnable()
    {
        return true;
    }

    public bool IsVideoAvailable()
    {
        return IsVideoAdsEnable() && Advertisement.IsReady( rewardedVideosZoneId );
    }

    public void ShowVideo()
    {
        if ( IsVideoAvailable() )
        {
            ShowOptions options = new ShowOptions() { resultCallback = HandleShowResult };
            // Before the ad takes over, the game state machine is told to skip initialization on
            // return from background, with 60 passed.
            GameFSM.Instance.SkipInitializationWhenReturningFromBackground( 60 );
            Advertisement.Show( rewardedVideosZoneId, options );
        }
    }

    private void HandleShowResult( ShowResult _result )
    {
        if ( OnRewardedVideo != null )
        {
            // True only for a finished view; skipped and failed views report false.
            OnRewardedVideo( _result == ShowResult.Finished );
        }
    }

}
