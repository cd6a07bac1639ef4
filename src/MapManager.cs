/*
 * Runs the world map scene. It keeps a static singleton, owns the mission paths and the serialized
 * state objects of a small state machine, and starts that machine when Initialize is called. Awake
 * sets the singleton and spawns a resolution changer. Initialize registers the eight state fields
 * with a new FSM and enters the idle state, which then walks through the map setup steps in a
 * fixed order. The class also offers lookups over the paths, the reward applied when a random map
 * chest opens, and a static helper that raises the caravan level and marks campaign missions as
 * played up to a given path and mission.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class MapManager : MonoBehaviour
{
    /// <summary>
    /// Key under which the map states read and write campaign progress.
    /// </summary>
    public static readonly string DEFAULT_CAMPAIGN_ID = "Default";

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null outside the lifetime of the map scene's
    /// manager.
    /// </summary>
    public static MapManager Instance { get; private set; }

    public int hoursToGenerateRandomMissions = 3;
    /// <summary>
    /// Target of the normal-combat HUD progress bar, set up by the consume-last-challenge state;
    /// the hard threshold below plays the same role for the hard bar.
    /// </summary>
    public int normalChallengesToUnlockHard = 3;
    public int hardChallengesToUnlockEpic = 4;

    /// <summary>
    /// Assigned by the path-generation state to the button of the next campaign mission to play, or
    /// to the last played mission when no next one exists.
    /// </summary>
    public AbstractMissionButton LastCampaignMission3DButton { get; private set; }

    /// <summary>
    /// Assigned to the caravan upgrade button that the path-generation state creates on the highest
    /// unlocked path.
    /// </summary>
    public CaravanUpgradeButton Caravan3DButton { get; private set; }
    public FSM Fsm { get; private set; }

    public AudioClip music;
    public MissionPath[] paths;
    public AbstractMissionButton randomMissionsPrefab;

    public int secondsToOutdateHardChallenges;
    public int secondsToOutdateEpicChallenges;
    [Header("challenges to spawn by index heroes challenges won")]
    public int[] randomMissionCount;

    public Tutorial tutorial;
    public ScreenResolutionChanger screenResolutionChanger;

    /// <summary>
    /// The challenge-generation fields share one state type; every field in this block is
    /// registered with the FSM in Initialize.
    /// </summary>
    [Header("FSM")]
    public MapManager.MapManagerIdleState idleState;
    public MapManager.MapManagerGenerateAndUnlockPathsState generateAndUnlockPathsState;
    public MapManager.MapManagerGenerateBossesState showBossState;
    public MapManager.MapManagerConsumeLastChallengeState consumeLastChallengeState;
    public MapManagerGenerateChallengeState generateNormalChallenges;
    public MapManagerGenerateChallengeState generateHardChallenges;
    public MapManagerGenerateChallengeState generateEpicChallenges;
    public MapManager.MapManagerGenerateSinglePlayerEventState generateSinglePlayerEvents;

    private void Awake()
    {
        Instance = this;
        // The changer is created from a prefab and initialized with the main camera and the
        // quality multiplier before any map state runs.
        ScreenResolutionChanger resolutionChanger = GameObject.Instantiate(screenResolutionChanger);
        resolutionChanger.Initialize(Camera.main, QualitySettingsConfigurator.Instance.resolutionMultiplier);
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Must run after Awake and before IsIdle is queried, because Fsm stays null until this method
    /// creates it.
    /// </summary>
    public void Initialize()
    {
        CameraBehaviour.Instance.Initialize(Blackboard.Instance.mapCamPos);

        SoundManager.Instance.PlayMusic(music);

        Fsm = FSM.CreateFSM(this);

        // Registration order does not drive the flow: the idle state's progress counter picks
        // which state runs next.
        Fsm.AddFSMState(new FSM.FSMState[]
        {
            idleState,
            generateAndUnlockPathsState,
            showBossState,
            generateNormalChallenges,
            generateHardChallenges,
            generateEpicChallenges,
            generateSinglePlayerEvents,
            consumeLastChallengeState
        });

        // The states are only registered above; the sequence starts from the idle hub.
        Fsm.ChangeState(idleState);
    }

    public void ExitScene()
    {
        // Stores the camera position so that the next Initialize restores the same view through
        // CameraBehaviour.
        Blackboard.Instance.mapCamPos = CameraBehaviour.Instance.transform.position;

        // The states start their coroutines on this component, so stopping them here ends any
        // animation that is still running when the scene is left.
        StopAllCoroutines();
    }

    /// <summary>
    /// Joins the available missions of the unlocked paths in path-array order, passing the
    /// full-path flag to each path; locked paths add nothing.
    /// </summary>
    public List<MapMission> GetAvailableMissionButtons(bool _getFullPath)
    {
        List<MapMission> availableMissionMax = new List<MapMission>();
        foreach (var path in paths)
        {
            if (path.isUnlocked)
            {
                availableMissionMax.AddRange(path.GetAvailableMissionButtons(_getFullPath));
            }
        }

        return availableMissionMax;
    }

    /// <summary>
    /// Finds the random mission whose GameObject name equals the spawn point id inside the path
    /// with the given id, and returns null when either lookup fails. The outer loop breaks after
    /// the first path with a matching id, so only that path is searched.
    /// </summary>
    public RandomMapMission SearchChallenge(string _pathId, string _spawnPointId)
    {
        RandomMapMission challengeFound = null;

        for (int i = 0; i < paths.Length; i++)
        {
            var path = paths[i];

            if (path.id == _pathId)
            {
                for (int j = 0; j < path.randomMissions.Length; j++)
                {
                    RandomMapMission mission = path.randomMissions[j];

                    if (mission.name == _spawnPointId)
                    {
                        challengeFound = mission;
                        break;
                    }
                }

                break;
            }
        }

        return challengeFound;


    }

    /// <summary>
    /// True only when the idle state is current and its progress counter has reached the final
    /// step, that is, after the whole setup sequence has run.
    /// </summary>
    public bool IsIdle()
    {
        return Fsm.GetCurrentState() == idleState && idleState.AllStatesHaveFinished();
    }

    /// <summary>
    /// Runs when a random map chest opens. It draws a random item from the fixed chest loot table,
    /// applies the item's resource reward with particles at the chest, lowers the count of chests
    /// left to pick, and logs the quantity as a hard-coin collection.
    /// </summary>
    private void ApplyRewardForRanomMapChests(ChestController _chest)
    {
        GameProgress.CampaignProgress campaignProgress = GameFSM.gameData.progress.GetCampaignProgress(DEFAULT_CAMPAIGN_ID);

        _chest.OnChestOpened -= ApplyRewardForRanomMapChests;

        StaticLootTable silverBookChests = Resources.Load<StaticLootTable>("LootTables/Fixed/FixedLootTable_Chests");
        // The drawn item is a prefab whose RewardCollectionMonobehavior holds the reward data; the
        // cast below requires its reward type to be a ResourceReward.
        var rewardInfo = silverBookChests.RandomItem().GetComponent<RewardCollectionMonobehavior>().reward;

        ResourceReward reward = (rewardInfo.rewardType as ResourceReward);
        reward.ApplyRewardWithParticleEffects(rewardInfo, _chest.transform);

        int numHardCoins = rewardInfo.quantity;
        campaignProgress.chestsToPick--;

        EventTracker.Instance.AddResource(ResourceTypes.HARD_COIN, numHardCoins, EventTracker.ResourcesEventsTypes.Collect, EventTracker.Scene.WorldMap);
    }

    /// <summary>
    /// Moves campaign progress to a given point. It sets the caravan building level to the target
    /// path's caravan distance plus one, unlocks every path up to _pathIndex, and gives one star to
    /// each mission without stars, up to _missionIndex on the target path and all missions on
    /// earlier paths. Example: _pathIndex 1 and _missionIndex 2 touch every mission of path 0 and
    /// missions 0 to 2 of path 1. Nothing happens if no caravan building exists.
    /// </summary>
    public static void UnlockPaths(int _pathIndex, int _missionIndex, MapManager _mapManager, bool _goToMap = false)
    {
        int caravanDistance = _mapManager.paths[_pathIndex].availableAtCaravanDistance;
        var caravan = GameFSM.gameData.GetBuildingsByName(_mapManager.generateAndUnlockPathsState.caravan.GetOriginalPrefabName());
        if (caravan != null && caravan.Length > 0)
        {
            caravan[0].level = caravanDistance + 1;
            GameProgress.CampaignProgress progress = GameFSM.gameData.progress.GetCampaignProgress(DEFAULT_CAMPAIGN_ID);
            // Creates the campaign progress entry when it is missing, so the result calls below
            // have somewhere to write.
            if (progress == null)
            {
                GameFSM.gameData.SetCampaignProgress(DEFAULT_CAMPAIGN_ID, new GameProgress.CampaignProgress());
            }

            for (int i = 0; i <= _pathIndex; i++)
            {
                var path = _mapManager.paths[i];
                GameFSM.gameData.UnlockCampaignPathIfNeeded("Default", path.id);

                int max = 0;
                if (i == _pathIndex)
                {
                    max = _missionIndex;
                }
                else
                {
                    max = path.campaignMissions.Length - 1;
                }

                for (int j = 0; j <= max; j++)
                {
                    var mission = path.campaignMissions[j];
                    var cameResult = GameFSM.gameData.progress.CreateOrGetCampaignResult(DEFAULT_CAMPAIGN_ID, path.id, mission.mission.GetName());

                    if (cameResult != null)
                    {
                        // Only zero-star results are raised to one, so running this again never
                        // lowers a better score.
                        if (cameResult.stars == 0)
                        {
                            GameFSM.gameData.progress.SetCampaignResultStars("Default", path.id, mission.mission.GetName(), 1);
                        }
                    }
                }
            }

            // Optionally reloads the map scene so the new progress is shown.
            if (_goToMap)
            {
                GameFSM.Instance.GoToMapScene();
            }
        }
    }
}
