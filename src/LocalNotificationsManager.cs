/*
 * Schedules Android local notifications when the app is paused and cancels them when it resumes.
 * Notifications come from active timed tasks and from multiplayer events, with a delay equal to
 * the time left. Every scheduled id is added to the user save, which lets ClearNotifications
 * cancel them on start or resume. The file also registers for push messaging, retrying once a
 * second until the registration event supplies an id.
 */
using Prime31;
using Reborn.TaskManaging;
using System;
using System.Collections;
using UnityEngine;

public class LocalNotificationsManager : MonoBehaviour
{
    public AudioClip notificationSound;

    /// <summary>
    /// Used as cancelsNotificationId. It is incremented for each multiplayer event notification,
    /// left unchanged for task notifications, and reset to 0 by ClearNotifications.
    /// </summary>
    private int androidNotificationsCount = 0;

    private static LocalNotificationsManager instance;
    /// <summary>
    /// Read from the save in Start and updated by ToggleNotifications; the pause handler checks
    /// this cached copy.
    /// </summary>
    private bool notificationsEnabled;

    /// <summary>
    /// When nothing is cached, for example before Awake or after OnDestroy cleared it, the getter
    /// falls back to the component on GameFSM's object.
    /// </summary>
    public static LocalNotificationsManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = GameFSM.Instance.GetComponent<LocalNotificationsManager>();
            }


            return instance;
        }
        private set
        {
            instance = value;
        }
    }

    public string TokenInStringFormat { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// If there is no save yet, notificationsEnabled keeps its default of false. The registration
    /// handler stores the id that the retry coroutine polls. Clearing at start cancels
    /// notifications left over from an earlier session.
    /// </summary>
    void Start()
    {
        if (GameFSM.userSaveGame != null)
            notificationsEnabled = GameFSM.userSaveGame.localNotifications;

        GoogleCloudMessagingManager.registrationSucceededEvent += (regId) =>
        {
            androidRegistratioId = regId;
           
        };
        ClearNotifications();
    }

    void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Reads the save directly rather than the cached field.
    /// </summary>
    public bool AreNotificationsEnabled()
    {
        bool enabled = false;

        enabled = GameFSM.userSaveGame.localNotifications;

        return enabled;
    }

    /// <summary>
    /// Updates both the cached flag and the save. Enabling also starts push registration and passes
    /// the token to the online manager when one exists; disabling only changes the flags.
    /// </summary>
    public void ToggleNotifications(bool _toggle)
    {
        notificationsEnabled = _toggle;

        GameFSM.userSaveGame.localNotifications = _toggle;

        if (_toggle)
            InitializeForPushNotifications((token) =>
            {
                if (token != null && FENLAREXOnlineManager.Instance != null)
                {
                    FENLAREXOnlineManager.Instance.InitializePushNotifications(token, null);
                }
            });
    }

    public void InitializeForPushNotifications(Action<string> _onComplete)
    {
        StartCoroutine(InitializeForPushNotificationsCoroutine(_onComplete));
    }

    /// <summary>
    /// Calls register, waits one second, and if the id is still empty starts a fresh copy of
    /// itself, so it polls once a second and repeats the register call each time. The callback runs
    /// once, with the first non-empty id.
    /// </summary>
    public IEnumerator InitializeForPushNotificationsCoroutine(Action<string> _onComplete)
    {
        GoogleCloudMessaging.register(ANDROIDGAMEID);

        yield return new WaitForSeconds(1f);

        if (androidRegistratioId != string.Empty)
        {
            _onComplete(androidRegistratioId);
        }
        else
        {
            StartCoroutine(InitializeForPushNotificationsCoroutine(_onComplete));
        }

        yield return null;
    }

    /// <summary>
    /// The index is shared across tasks and events. For tasks it advances only when a notification
    /// is actually created. Tasks waiting for manual completion are skipped.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            if (TaskManager<TaskTypes>.Instance == null || !notificationsEnabled)
                return;

            int index = 0;
            foreach (Task<TaskTypes> task in TaskManager<TaskTypes>.Instance.GetAllActiveTasks().Values)
            {
                if (task.status != Status.WAITING_MANUAL_COMPLETE)
                {
                    bool created = CreateLocalNotificationFromTask(task, index);

                    if (created)
                        index++;
                }
            }

            // Local events are always processed; cached server events only when the array is
            // non-null and non-empty.
            MultiplayerEvent[] localEvents = MultiplayerEventsController.Instance.GetAllLocalEvents();

            foreach (MultiplayerEvent multiplayerEvent in localEvents)
            {
                CreateLocalNotificationFromMultiplayerEvent(multiplayerEvent, index);
                index++;
            }

            MultiplayerEvent[] cachedEvents = MultiplayerEventsController.Instance.GetCachedEventsFromServer();

            if (cachedEvents != null && cachedEvents.Length > 0)
            {
                foreach (MultiplayerEvent multiplayerEvent in cachedEvents)
                {
                    CreateLocalNotificationFromMultiplayerEvent(multiplayerEvent, index);
                    index++;
                }
            }
        }
        else
        {
            // On resume, every scheduled notification is cancelled.
            ClearNotifications();
        }
    }

    /// <summary>
    /// Returns true only when the task type has a notification text. The delay is the time left
    /// until the task's end date.
    /// </summary>
    private bool CreateLocalNotificationFromTask(Task<TaskTypes> _task, int _index)
    {
        bool created = false;
        string body = GetBodyForNotification(_task);

        if (!string.IsNullOrEmpty(body))
        {
            // The delay is end minus now in UTC, truncated to whole seconds. For example, an end
            // of 10:30 and a now of 10:00 give 1800.
            TimeSpan dif = _task.GetUtcEndDate() - TimeManager.Instance.GetUTCNow();

            AndroidNotificationConfiguration androidNotification =
                new AndroidNotificationConfiguration((long)dif.TotalSeconds, body, body, body);

            androidNotification.sound = true;
            androidNotification.vibrate = true;
            created = true;
            // Uses the current counter without incrementing it.
            androidNotification.cancelsNotificationId = androidNotificationsCount;
            int notificationId =  EtceteraAndroid.scheduleNotification(androidNotification);
            // Kept in the save so ClearNotifications can cancel it later.
            GameFSM.userSaveGame.androidNotificationsId.Add(notificationId);
        }

        return created;
    }

    /// <summary>
    /// Produces text only for healing, levelling-up, training and upgrade tasks whose target has
    /// the expected type; anything else returns null, and no notification is made.
    /// </summary>
    private string GetBodyForNotification(Task<TaskTypes> _task)
    {
        string notificationBody = null;

        switch (_task.type)
        {
            case TaskTypes.HEALING:

                CityFighter fighterHealing = _task.GetTarget() as CityFighter;

                if (fighterHealing)
                {
                    notificationBody = RebornLocalization.Get("FIGHTER_HEALING_NOTIFICATION", fighterHealing.GetGladiatorName());
                }
                break;

            case TaskTypes.LEVELING_UP:

                CityFighter fighterLevelingUp = _task.GetTarget() as CityFighter;

                if (fighterLevelingUp)
                {
                    int metaLevel = fighterLevelingUp.Data.GetMetaLevel(false);

                    // The text shows the level being reached, so it passes one above the current
                    // meta level.
                    string metaLevelReadable = FighterManager.Instance.GetReadableRankAndMetaLevel(metaLevel + 1);

                    notificationBody = RebornLocalization.Get("FIGHTER_LEVELINGUP_NOTIFICATION", fighterLevelingUp.GetGladiatorName(), metaLevelReadable);
                }
                break;

            case TaskTypes.TRAINING:

                CityFighter fighterTraining = _task.GetTarget() as CityFighter;

                if (fighterTraining)
                {
                    notificationBody = RebornLocalization.Get("FIGHTER_TRAINING_NOTIFICATION", fighterTraining.GetGladiatorName());
                }
                break;

            case TaskTypes.UPGRADE:

                Building upgradingBuilding = _task.GetTarget() as Building;

                if (upgradingBuilding)
                {
                    notificationBody = RebornLocalization.Get("BUILDING_UPGRADE_NOTIFICATION", RebornLocalization.Get(upgradingBuilding.nameKey));
                }
                break;
        }

        return notificationBody;
    }

    public void CreateLocalNotificationFromMultiplayerEvent(MultiplayerEvent _multiplayerEvent, int _index)
    {

        // Events with exactly one season get no notification.
        if (_multiplayerEvent.GetMaxSeasons(GameFSM.userSaveGame.GetUserInfo()) == 1)
            return;

        string eventName = RebornLocalization.Get(_multiplayerEvent.eventNameKey);
        string body = RebornLocalization.Get("MULTIPLAYER_EVENT_OUTDATED_NOTIFICATION", eventName);
        DateTime expirationTime = _multiplayerEvent.GetNextEndOfSeason();

        bool expireTimeReached = _multiplayerEvent.HasExpired(expirationTime);

        if (!expireTimeReached)
        {
            // Both sides are in local time; the expiration is converted from its stored value
            // before subtracting.
            TimeSpan dif = expirationTime.ToLocalTime() - DateTime.Now;

            AndroidNotificationConfiguration androidNotification =
                new AndroidNotificationConfiguration((long)dif.TotalSeconds, body, body, body);

            androidNotification.sound = true;
            androidNotification.vibrate = true;
            // Incremented before assignment, so the first event notification after a reset uses 1.
            androidNotificationsCount++;
            androidNotification.cancelsNotificationId = androidNotificationsCount;
            int notificationId = EtceteraAndroid.scheduleNotification(androidNotification);
            GameFSM.userSaveGame.androidNotificationsId.Add(notificationId);
        }

    }

    /// <summary>
    /// Does nothing when there is no save. Otherwise it cancels every stored id, empties the list
    /// and resets the counter.
    /// </summary>
    void ClearNotifications()
    {
        if (GameFSM.userSaveGame != null)
        {
            for (int i = 0; i < GameFSM.userSaveGame.androidNotificationsId.Count; i++)
            {
                EtceteraAndroid.cancelNotification(GameFSM.userSaveGame.androidNotificationsId[i]);
            }

            GameFSM.userSaveGame.androidNotificationsId.Clear();
            androidNotificationsCount = 0;
        }
    }

    /// <summary>
    /// Either answer persists the choice; only "yes" also starts push registration.
    /// </summary>
    public void AskToEnableNotifications()
    {
        CityHud.Instance.yesNoWindow.Open((_yes) =>
        {
            if (_yes)
            {
                ToggleNotifications(true);

            }
            else
            {
                ToggleNotifications(false);
            }
        }, "ASK_NOTIFICATIONS_TITLE", "ASK_NOTIFICATIONS_BODY");
    }

    #region Android --------------------- 

    /// <summary>
    /// Empty until the registration event fires; the coroutine polls it.
    /// </summary>
    string androidRegistratioId = string.Empty;
    readonly string ANDROIDGAMEID = "YOUR_GCM_SENDER_ID";

    #endregion --------------------- 
}
