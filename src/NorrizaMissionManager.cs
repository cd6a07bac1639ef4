using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton that owns every loaded mission, the persisted progress and the assigned mission slots,
/// and relays mission completion events.
/// </summary>
public class NorrizaMissionManager : MonoBehaviour
{
    public delegate void MissionUnlockedHandler(NorrizaMission _mission);

    [System.Diagnostics.DebuggerBrowsableAttribute( System.Diagnostics.DebuggerBrowsableState.Never )]
    private MissionUnlockedHandler missionUnlockedEvent;

    #region Renamed Accessors
    public event MissionUnlockedHandler MissionUnlockedEvent
    {
        add
        {
            // Lock-free add: retry the compare-exchange until no other thread has swapped the
            // delegate between the read and the write.
            MissionUnlockedHandler Handler = missionUnlockedEvent;
            MissionUnlockedHandler Comparand;
            do
            {
                Comparand = Handler;
                Handler = System.Threading.Interlocked.CompareExchange(ref missionUnlockedEvent, Comparand + value, Comparand);
            } while (Handler != Comparand);
        }
        remove
        {
            // Same retry loop as add, so a concurrent subscribe is never lost while removing.
            MissionUnlockedHandler Handler = missionUnlockedEvent;
            MissionUnlockedHandler Comparand;
            do
            {
                Comparand = Handler;
                Handler = System.Threading.Interlocked.CompareExchange(ref missionUnlockedEvent, Comparand - value, Comparand);
            } while (Handler != Comparand);
        }
    }
    #endregion

    #region Inspector
    [Tooltip("First missions will be equal to instantiatedMissions up to this variable. If missions are not in the loaded savedata => assign them.")]
    public int missions;        // first missions that serves as reference counter.
    [HideInInspector]
    public string path;         // inspector variable used to pick a custom Missions path in the Resources folder.
    [HideInInspector]
    public string missionsEditorPath;    // .asset files are only available to edit in editor path. Methods to create new missions by code only work in editor
    public bool debugMode;
    public bool allCompleted;   // set to true only if you want to force a number of missions to be all completed
    #endregion

    public Dictionary<string, NorrizaMission> instantiatedMissions = new Dictionary<string, NorrizaMission>();
    #region Editor
    // Cached & serialialized instantiatedMissions.Keys to keep a unique order even in .asset deletion (useful for the editor). Use instantiatedMissions.Keys.ToArray to get an array from list.
    [SerializeField]
    public List<string> missionsIds = new List<string>();

    #region Indexers
    /// <summary>
    /// Index into the serialized id list, not into instantiatedMissions, so order stays stable in
    /// the editor.
    /// </summary>
    public string this[int i]
    {
        get { return missionsIds[i]; }
        private set { missionsIds[i] = value; }
    }
    #endregion
    #endregion

    //properties
    /// <summary>
    /// Character that indicates whenever objective quantity needs to be replaced
    /// </summary>
    public string quantityLocalizationTag = "[QUANTITY]";
    public NorrizaMissionsDataModel SavedData { get; private set; }       // serialized data to be loaded. Cannot be NonSerialized.

    private List<NorrizaMission> latestCompletedMissions = new List<NorrizaMission>();

    private static NorrizaMissionManager instance;
    public static NorrizaMissionManager Instance
    {
        get
        {
            if (instance == null)
            {
                // Lazy lookup covers access before Awake has run; returns null if no manager
                // exists in the scene.
                instance = FindObjectOfType(typeof(NorrizaMissionManager)) as NorrizaMissionManager;
            }
            return instance;
        }
    }

    // File name for Saved Game
    private readonly string FILE_NAME = "Missions";

    [HideInInspector]
    public int selectedMissionIndex = -1;

    void Awake()
    {
        // Awake overwrites any earlier instance, so a second manager in a later scene replaces the
        // first one.
        instance = this;

        DontDestroyOnLoad(gameObject);

        // reference is retained after loading.
        LocalSaveGame<NorrizaMissionsDataModel>.Load(FILE_NAME, GameFSM.Instance.writeMode, false);
        // SavedData keeps the loader's reference, so later changes to it are what a later save
        // writes out.
        SavedData = LocalSaveGame<NorrizaMissionsDataModel>.LoadedSaveGame;

        //There is no saved data: a fresh model, kept by the loader so the next save writes it
        if (SavedData == null || SavedData.assignedMissions == null)
        {
            SavedData = LocalSaveGame<NorrizaMissionsDataModel>.OverwriteData(new NorrizaMissionsDataModel());
        }

        // Resize the slots whenever the saved count differs from the inspector count; this drops
        // all previous assignments, which then get reassigned in Initialize.
        if (missions > 0)
        {
            if (SavedData.assignedMissions == null || (SavedData.assignedMissions != null && SavedData.assignedMissions.Length != missions))
            {
                SavedData.assignedMissions = new string[missions];
            }
            
        }

        // force complete missions - debug purpose
        if (allCompleted && !Debug.isDebugBuild)
        {
            // The forced-completion flag is ignored outside debug builds.
            allCompleted = false;
        }

        Initialize();

        if (Debug.isDebugBuild && debugMode)
        {
            DebugMissionCount();
            DebugMissionRewardsQuantity();
        }
    }

    void OnDestroy()
    {
        instance = null;
        
        foreach (KeyValuePair<string, NorrizaMission> pair in instantiatedMissions)
        {
            // Strip dependency entries that became null, for example because the referenced asset
            // was destroyed.
            pair.Value.missionDependencies.RemoveAll((NorrizaMission item) => item == null);
        }
    }

    void OnApplicationQuit()
    {
        if (SavedData == null)
        {
            return;
        }
    }

    void OnApplicationPause(bool _paused)
    {
        if (!_paused)
        {
            return;
        }
        if (SavedData == null)
        {
            return;
        }
    }

    /// <summary>
    /// Loads every mission asset only once, assigns starting missions if no slot is filled, then
    /// enables all assigned missions.
    /// </summary>
    void Initialize()
    {
        // Loading socres & missions is a time consuming task. Try to do it while game is loading.
        if (instantiatedMissions.Count == 0)
        {
            // load every mission for a given Resources path store it for later retreival when needed. It's heavy, but acceptable.
            // perform it first time only.
            UnityEngine.Object[] allMissions = Resources.LoadAll(path);

            if (allMissions.Length == 0)
            {
                // seems file is missing?
            }

            foreach (UnityEngine.Object myMission in allMissions)
            {

                // A non-mission asset in the path makes this cast null, and InitializeMission
                // would then throw.
                InitializeMission(myMission as NorrizaMission);
            }

            // Runs only after every mission is registered, because assignment reads
            // SavedData.missions for each candidate.
            if (!HasAssignedMissions()) InitializeMissionsByFirstTime();
        }

        // enable all assigned missions
        if (SavedData.assignedMissions != null)
            if (SavedData.assignedMissions.Length > 0)
            {
                foreach (string aMissionName in SavedData.assignedMissions)
                {
                    // An empty or unknown id in a slot makes Get return null, so it is skipped.
                    NorrizaMission assigned = Get(aMissionName);
                    if (assigned != null) assigned.enabled = true;
                }
            }
    }

    /// <summary>
    /// Call before each play so the completed list and the non-persistent progress reflect only
    /// that play.
    /// </summary>
    public void InitializeOnPlayStart()
    {
        // clear flags for missions completed in last play.
        latestCompletedMissions.Clear();

        // reset non-persistent
        foreach (string aMissionName in SavedData.assignedMissions)
        {
            NorrizaMission mission = Get(aMissionName);
            if (mission == null)
            {
                continue;
            }
            if (!mission.persistent)
            {
                Reset(aMissionName);
            }

            // Achievements are never cached here; only regular missions snapshot their values
            // before playing.
            if (!mission.isAchievement)
            {
                mission.CacheValuesBeforePlaying();
            }
        }
    }

    #region API
    public bool IncreaseValue(string _id, float _valueToAdd)
    {
        bool rewardReceived = false;
        NorrizaMission mission = Get(_id);
        if (mission != null)
        {
            rewardReceived = mission.IncreaseValue(_valueToAdd);
        }

        return rewardReceived;
    }

    public bool SetValue(string _id, float _totalValue)
    {
        NorrizaMission mission = Get(_id);
        // Returns false for an unknown id instead of throwing.
        return (mission != null && mission.SetValue(_totalValue, false));
    }

    public NorrizaMission Create(string _id, string _titleKey, string _descriptionKey, NorrizaMission.GLOBAL_DIFFICULTY _category, params float[] _targetQuantities)
    {
        if (instantiatedMissions.ContainsKey(_id))
        {
            return null;
        }

        NorrizaMission created = NorrizaMission._Constructor(_id, _titleKey, _descriptionKey, _category, _targetQuantities);
        // The id is recorded even in edit mode, while registration in instantiatedMissions only
        // happens in play mode.
        missionsIds.Add(created.missionUniqueId);

        if (Application.isPlaying)
        {
            InitializeMission(created);
        }

        if (debugMode)
        {
        }
        return created;
    }

    public NorrizaMission Get(string _id)
    {
        if (string.IsNullOrEmpty(_id))
        {
            return null;
        }

        // In edit mode the dictionary is empty, so the asset is loaded from Resources by file name
        // instead.
        if (Application.isPlaying)
        {
            if (instantiatedMissions.Count == 0)
            {
                return null;
            }
            if (!instantiatedMissions.ContainsKey(_id))
            {
                return null;
            }

            return instantiatedMissions[_id];
        }
        else
        {
            // try to load references directly from filename
            return Resources.Load(GetMissionResourcesPath(_id)) as NorrizaMission;
        }
    }

    public void Reset(string _mission)
    {
        NorrizaMission instantiatedMission = Get(_mission);
        // Completed missions keep their value. Otherwise the value falls back to the previous
        // level's target, or to 0 at level 0; e.g. level 2 resets to the level 1 target.
        if (!instantiatedMission.IsCompleted())
        {
            // Reset values. The mission wasn't completed, so we don't alter now both level.
            int lastLevelReceived = instantiatedMission.GetCurrentDifficulty();
            float lastTargetQuantity = 0;
            if (lastLevelReceived >= 1)
            {
                lastLevelReceived--;

                lastTargetQuantity = instantiatedMission.GetTargetQuantity(lastLevelReceived);
            }
            instantiatedMission.SetValue(lastTargetQuantity, true);
        }
    }

    /// <summary>
    /// List of missions depending on category and disposition
    /// </summary>
    /// <returns>The list by category.</returns>
    /// <param name="_category">Category.</param>
    /// <param name="_missionsToIgnore">Mission identifiers to ignore.</param>
    public List<NorrizaMission> GetListByCategory(NorrizaMission.GLOBAL_DIFFICULTY _category, params string[] _missionsToIgnore)
    {
        List<NorrizaMission> filteredList = new List<NorrizaMission>();

        foreach (KeyValuePair<string, NorrizaMission> entry in instantiatedMissions)
        {
            NorrizaMission currMission = entry.Value;
            bool add = false;

            //If we must ignore some missions, check if this mission is contained in that list, otherwise add it
            if (_missionsToIgnore != null && _missionsToIgnore.Length > 0)
            {
                for (int i = 0; i < _missionsToIgnore.Length; i++)
                {
                    // Despite its name, add = true here means the mission is skipped.
                    if (_missionsToIgnore[i] == entry.Key)
                    {
                        add = true;
                        break;
                    }
                }
            }

            // Includes every mission at or below the given difficulty, relying on the enum's
            // order.
            if (currMission.category <= _category && !add)
            {
                filteredList.Add(currMission);
            }
        }

        return filteredList;
    }

    public List<NorrizaMission> GetRandomListByCategory(NorrizaMission.GLOBAL_DIFFICULTY _category, params string[] _missionsToIgnore)
    {
        List<NorrizaMission> list = GetListByCategory(_category, _missionsToIgnore);

        // Fisher-Yates shuffle. Each call makes a new Random seeded from the clock, so calls very
        // close together can give the same order.
        System.Random rng = new System.Random();
        int n = list.Count;
        while (n > 1)
        {
            n--;
            int k = rng.Next(n + 1);
            NorrizaMission value = list[k];
            list[k] = list[n];
            list[n] = value;
        }

        return list;
    }

    /// <summary>
    /// Check if a mission has received the reward in the last game.
    /// </summary>
    public bool IsSomeMissionCompleted()
    {
        return latestCompletedMissions.Count > 0;
    }

    public void ForceClearCompletedMissions()
    {
        latestCompletedMissions.Clear();
    }

    public NorrizaMission[] GetLatestCompletedMissions()
    {
        return latestCompletedMissions.ToArray();
    }

    /// <summary>
    /// Check if a mission has received the reward in the last game.
    /// </summary>
    public bool MissionWasCompletedInLastGame(NorrizaMission _mission)
    {
        return latestCompletedMissions.Contains(_mission);
    }
    #endregion

    #region Private
    void InitializeMissionsByFirstTime()
    {
        // assign first x missions in random order
        List<NorrizaMission> missions = GetRandomListByCategory(NorrizaMission.GLOBAL_DIFFICULTY.BASIC);

        if (missions.Count == 0)
        {
            return;
        }

        // Indexes the shuffled list up to the slot count, or up to the number of BASIC missions
        // if there are fewer.
        for (int i = 0; i < this.missions && i < missions.Count; i++)
        {
            AssignMission(missions[i], i);
        }
    }

    public bool HasAssignedMissions()
    {
        bool assignedMissions = false;

        //GAMESPARKS COMPLIANT: No assigned missions
        if (SavedData.assignedMissions == null)
            return assignedMissions;


        for (int i = 0; i < SavedData.assignedMissions.Length; i++)
        {
            if (!string.IsNullOrEmpty(SavedData.assignedMissions[i]))
            {
                assignedMissions = true;
                break;
            }
        }

        return assignedMissions;
    }

    public NorrizaMission GetAssignedMissions(int _index)
    {
        if (_index >= SavedData.assignedMissions.Length)
        {
            return null;
        }

        return Get(SavedData.assignedMissions[_index]);
    }

    public NorrizaMission GetNewAssignedMission(NorrizaMission.GLOBAL_DIFFICULTY _maxCategory, int _indexToReplace)
    {
        NorrizaMission newMissionAssigned = null;

        List<NorrizaMission> missions = GetRandomListByCategory(_maxCategory, GetNotAssignableMissions());
        // Picks the least-assigned mission; ties go to whichever comes first in the shuffled list.
        int value = int.MaxValue;
        for (int i = 0; i < missions.Count; i++)
        {
            //we have a new lowest value
            if (GetMissionWeight(missions[i].missionUniqueId) < value)
            {
                value = GetMissionWeight(missions[i].missionUniqueId);
                newMissionAssigned = missions[i];
            }
        }

        // If every mission is filtered out, newMissionAssigned stays null and AssignMission
        // throws.
        AssignMission(newMissionAssigned, _indexToReplace);

        return newMissionAssigned;
    }

	int GetMissionWeight(string _id)
	{
		// Throws for an id with no saved entry; InitializeMission creates an entry for every
		// loaded mission.
		return SavedData.missions[_id].timesAssigned;
	}

    void AssignMission(NorrizaMission _mission, int _index)
    {
        SavedData.assignedMissions[_index] = _mission.missionUniqueId;
        _mission.enabled = true;

        // Each assignment raises timesAssigned, which lowers that mission's chance of being picked
        // again.
        UpdateMissionHistory(_mission.missionUniqueId);
    }

    string[] GetNotAssignableMissions()
    {
        List<string> notAssignableMissions = new List<string>();
        foreach (KeyValuePair<string, NorrizaMission> entry in instantiatedMissions)
        {
            if (entry.Value.isAchievement)
            {
                notAssignableMissions.Add(entry.Key);
            }
            else if (!entry.Value.AreDependenciesCompleted(0))
            {
                notAssignableMissions.Add(entry.Key);
            }
            else if (SavedData.assignedMissions != null && System.Array.IndexOf(SavedData.assignedMissions, entry.Key) >= 0)
            {
                notAssignableMissions.Add(entry.Key);
            }
        }

        return notAssignableMissions.ToArray();
    }

    void InitializeMission(NorrizaMission _mission)
    {
        // Required to add MissionData here, cannot be created when loading key. Otherwise SetValue() would be called twice and IsCompleted() reset.
        if (!SavedData.missions.ContainsKey(_mission.missionUniqueId))
        {
            // Expected to create the saved entry that the next line reads.
            _mission.UpdateSavedValue(0);
        }

        //set the id for the mission
        _mission._Initialize(SavedData.missions[_mission.missionUniqueId]);

        //Subscribe to event
        _mission.MissionUnlockedEvent += new NorrizaMission.MissionUnlockedHandler(MissionCompletedHandler);

        // Add throws on a duplicate id, so two assets sharing an id break initialization.
        instantiatedMissions.Add(_mission.missionUniqueId, _mission);
    }

    void UpdateMissionHistory(string _id)
    {
        SavedData.missions[_id].timesAssigned++;
    }

    void MissionCompletedHandler(NorrizaMission _mission)
    {
        if (!latestCompletedMissions.Contains(_mission))
        {
            // Keeps each mission once, even if it fires again in the same play.
            latestCompletedMissions.Add(_mission);
        }

        if (missionUnlockedEvent != null)
        {
            missionUnlockedEvent(_mission);
        }
    }
    #endregion

    #region Editor
    public string GetMissionCompletePath(string _id)
    {
        if (!System.IO.Directory.Exists(missionsEditorPath))
        {
            System.IO.Directory.CreateDirectory(missionsEditorPath);
        }

        // Plain concatenation, so missionsEditorPath must end with a separator.
        return missionsEditorPath + _id + ".asset";
    }

    public string GetMissionResourcesPath(string _id)
    {
        return "Missions/" + _id;
    }    
    #endregion

    #region Debug
    void DebugMissionCount()
    {
        int totalCompletion = 0;
        foreach (KeyValuePair<string, NorrizaMission> entry in instantiatedMissions)
        {
            totalCompletion += entry.Value.GetMaxDifficulty();
        }
    }

    void DebugMissionRewardsQuantity()
    {
        // max rewards of each mission count
        Dictionary<string, int> rewards = new Dictionary<string, int>();
        foreach (KeyValuePair<string, NorrizaMission> entry in instantiatedMissions)
        {
            // Skips the last level; e.g. GetMaxDifficulty 3 sums rewards for levels 0 and 1 only.
            for (int i = 0; i < entry.Value.GetMaxDifficulty() - 1; i++)
            {
                // add category name so the editor can easily sort out the output
                if(entry.Value.GetRewardAt(i) != null && entry.Value.GetRewardAt(i).rewardType != null)
                {
                    string key = entry.Value.GetRewardAt(i).rewardType.ToString();
                    if (!rewards.ContainsKey(key))
                        rewards.Add(key, 0);

                    rewards[key] += entry.Value.GetRewardAt(i).quantity;
                }
            }
        }  
    }
    #endregion
}
