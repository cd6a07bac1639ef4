using System;
using UnityEngine;

/// <summary>
/// Singleton class that allows us to compute different times. Base on <see cref="UnbiasedTime.IUnbiasedTime.UtcNow()"/>
/// 
/// GetServerTime: The estimated server time, computed by the system time / plugin time offset.
/// GetUTCNow: effective UTC now (raw time from the plugin).
/// </summary>
[RequireComponent(typeof(UnbiasedTime))]
public class TimeManager : MonoBehaviour
{

    [Header("Only Development")]
    public float devOffsetInSeconds;

    const string OFFSET_KEY = "TIME_OFFSET_SERVER";

    /// <summary>
    /// Time format for debug purposes
    /// </summary>
    public const string TIME_FORMAT = "dd/MM/yyyy HH:mm:ss";

    private static TimeManager instance;
    public static TimeManager Instance {
        get {
            return instance;
        }
    }

    private bool isDevelopment;

    /// <summary>
    /// Gets the Unbiased Time plugin reference.
    /// </summary>
    UnbiasedTime unbiasedTime;

    /// <summary>
    /// True if the manager is initialized and the <seealso cref="GetServerTime"/> is operative.
    /// </summary>
    public bool IsInitialized { get; private set; }
    /// <summary>
    /// Both values default to the system clock until Awake or Initialize sets them.
    /// </summary>
    DateTime initialUnbiasedDeviceTime = DateTime.UtcNow;
    DateTime initialServerTime = DateTime.UtcNow;

    private void Awake()
    {
        instance = this;
        this.unbiasedTime = this.GetComponent<UnbiasedTime>();
        initialUnbiasedDeviceTime = GetUTCNow();

        GameObject.DontDestroyOnLoad(gameObject);

        isDevelopment = Debug.isDebugBuild || DeveloperMenu.DeveloperMenuEnabled;
    }

    void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Initialize the manager with the latest server time stamp, alernatively we can use the offset persisted in the storage.
    /// </summary>
    public void Initialize()
    {
        isDevelopment = Debug.isDebugBuild || DeveloperMenu.DeveloperMenuEnabled;

        // initialize the time;
        if (GameFSM.liveData.serverTimeSet)
        {
            // The offset is stored as a TimeSpan string and parsed back with TimeSpan.TryParse on
            // offline starts.
            this.initialServerTime = GameFSM.liveData.authenticateUTC;
            this.initialUnbiasedDeviceTime = GetUTCNow();
            TimeSpan serverOffset = this.initialServerTime - this.initialUnbiasedDeviceTime;
            string serverOffsetStr = serverOffset.ToString();

            this.IsInitialized = true;
            string debug = string.Format("<color=green>[TimeManager]: Online Init, Server Time: {0}, Plugin Time: {1}, Offset: {2}</color>", this.initialServerTime.ToString(TIME_FORMAT), this.initialUnbiasedDeviceTime.ToString(TIME_FORMAT), serverOffset.ToString());

            PlayerPrefs.SetString(OFFSET_KEY, serverOffsetStr);
            PlayerPrefs.Save();
        }
        else
        {
            // Try to init the time diff for the current user.
            string offsetStr = PlayerPrefs.GetString(OFFSET_KEY, null);
            // When there is no stored or parseable offset, the manager stays uninitialized and
            // GetServerTime falls back to the plugin's UTC.
            if (!string.IsNullOrEmpty(offsetStr))
            {
                TimeSpan offset;
                if (TimeSpan.TryParse(offsetStr, out offset))
                {
                    // If we have the offset, try to init and validate if it's possible to compute a valid server time
                    this.initialUnbiasedDeviceTime = GetUTCNow();
                    this.initialServerTime = this.initialUnbiasedDeviceTime + offset;
                    this.IsInitialized = true;
                    string debug = string.Format("<color=green>[TimeManager]: Offline Init, Server Time (Estimated): {0}, Plugin Time: {1}, Offset: {2}</color>", this.initialServerTime.ToString(TIME_FORMAT), this.initialUnbiasedDeviceTime.ToString(TIME_FORMAT), offset.ToString());
                }
            }
        }
    }

    /// <summary>
    /// Server time equals the initial server time plus the plugin time elapsed since then, so
    /// changes to the device clock do not move it.
    /// </summary>
    public DateTime GetServerTime()
    {
        DateTime time = DateTime.MinValue;
        if (this.IsInitialized)
        {
            TimeSpan timePassed = this.GetUTCNow() - this.initialUnbiasedDeviceTime;
            time = this.initialServerTime.AddSeconds(timePassed.TotalSeconds);
        }
        else
        {
            time = GetUTCNow();
        }

        return time;
    }

    public DateTime GetUTCNow()
    {
        DateTime time = DateTime.MinValue;
        time = GetUnbiasedTime().UtcNow();

        return time;
    }

    UnbiasedTime GetUnbiasedTime()
    {
        if (this.unbiasedTime == null)
        {
            this.unbiasedTime = this.GetComponent<UnbiasedTime>();
        }
        return this.unbiasedTime;
    }
}
