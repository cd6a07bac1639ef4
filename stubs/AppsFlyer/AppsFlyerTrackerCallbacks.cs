// Stand-in for the AppsFlyer SDK's AppsFlyerTrackerCallbacks component: records nothing.
using UnityEngine;

public class AppsFlyerTrackerCallbacks : MonoBehaviour
{
}
