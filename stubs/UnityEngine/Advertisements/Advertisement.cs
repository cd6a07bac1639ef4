// Stand-in for Unity Ads (UnityEngine.Advertisements): initialises, but no ad is ever ready; Show answers
// ShowResult.Failed through ShowOptions.resultCallback.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }
    public enum PlacementState { Ready, NotAvailable, Disabled, Waiting, NoFill }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
        public string gamerSid { get; set; }
    }

    public static class Advertisement
    {
        public static bool isSupported { get { return true; } }
        public static bool isInitialized { get; private set; }
        public static bool isShowing { get { return false; } }
        public static bool testMode { get; private set; }
        public static string gameId { get; private set; }

        public static void Initialize(string _gameId) { Initialize(_gameId, false); }
        public static void Initialize(string _gameId, bool _testMode)
        {
            gameId = _gameId;
            testMode = _testMode;
            // isInitialized turns true at once in this stub, whereas Unity Ads initialises
            // asynchronously and only reports itself initialised once the SDK has finished
            // starting up.
            isInitialized = true;
        }

        /// <summary>No ad is ever filled here.</summary>
        public static bool IsReady() { return false; }
        public static bool IsReady(string _placementId) { return false; }
        public static PlacementState GetPlacementState(string _placementId) { return isInitialized ? PlacementState.NoFill : PlacementState.NotAvailable; }

        public static void Show() { Show(null, null); }
        public static void Show(string _placementId) { Show(_placementId, null); }
        public static void Show(ShowOptions _showOptions) { Show(null, _showOptions); }

        /// <summary>Nothing to show: the callback hears Failed.</summary>
        public static void Show(string _placementId, ShowOptions _showOptions)
        {
            if (_showOptions != null && _showOptions.resultCallback != null) _showOptions.resultCallback(ShowResult.Failed);
        }
    }
}
