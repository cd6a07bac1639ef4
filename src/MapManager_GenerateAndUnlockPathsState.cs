/*
 * A map state that builds the campaign layer of the world map and reveals the paths unlocked since
 * the last visit. Init unlocks every path up to the caravan building level and records which paths
 * were unlocked for the first time. It then spawns campaign mission buttons, mission chests and
 * hard-coin chests. Enter clears the clouds of every newly unlocked path except the last one at
 * once, and runs a camera-and-clouds animation for the last one before returning to idle; with no
 * new path it returns to idle at once. Chest positions persist in campaign progress as
 * "pathId-spawnPointName" strings, and a timer refills chests up to a count set by the caravan
 * upgrades.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class MapManager
{
    [System.Serializable]
    public class MapManagerGenerateAndUnlockPathsState : FSM.FSMState
    {
        /// <summary>
        /// Its prefab name is the key used to read the caravan building's level from game data.
        /// </summary>
        public Caravan caravan;
        public AbstractMissionButton campaignMissionPrefab;
        public GameObject chestPrefab;
        public CaravanUpgradeButton caravanUpgradePrefab;
        public ChestController missionChestPrefab;
        public AudioClip missionChestAppearSound;
        /// <summary>
        /// Minimum number of hours between two chest refills, measured against server time.
        /// </summary>
        public int hoursToRespawnChests = 8;
        [Header("with index is number of caravan upgrades")]
        public int[] chestCount;
        public GameObject missionChestAppearParticles;
        private MapManager myOwner;
        private GameProgress.CampaignProgress campaignProgress;
        private Coroutine unlockPathCoroutine;

        /// <summary>
        /// Paths unlocked for the first time during Init, in path order; Enter uses them and Exit
        /// clears the list.
        /// </summary>
        private List<MissionPath> newUnlockedPath = new List<MissionPath>();

        public override void Init()
        {
            base.Init();
            ParticleSystemManager.Instance.CacheParticleSystem(missionChestAppearParticles, false);
            myOwner = this.owner as MapManager;

            // Created and stored when missing, so every later step can write to it.
            campaignProgress = GameFSM.gameData.progress.GetCampaignProgress(DEFAULT_CAMPAIGN_ID);
            if (campaignProgress == null)
            {
                campaignProgress = new GameProgress.CampaignProgress();
                GameFSM.gameData.SetCampaignProgress(DEFAULT_CAMPAIGN_ID, campaignProgress);
            }

            // Paths must be unlocked first, because the mission, chest and hard-coin steps each
            // stop at the first locked path.
            newUnlockedPath = UnlockNewPath();

            CreateCampaignMissions();
            CreateMissionChests();
            CreateChestsWithHardCoins();
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            if (newUnlockedPath.Count > 0)
            {
                // Every new path except the last loses its clouds at once; only the last one gets
                // the animated reveal.
                for (int i = 0; i < newUnlockedPath.Count - 1; i++)
                {
                    newUnlockedPath[i].ClearClouds();
                }

                unlockPathCoroutine = myOwner.StartCoroutine(UnlockPathWithAnimation(newUnlockedPath[newUnlockedPath.Count - 1], () => { ChangeState(myOwner.idleState); }));
            }
            else
            {
                ChangeState(myOwner.idleState);
            }
        }


        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            newUnlockedPath.Clear();

            if (unlockPathCoroutine != null)
            {
                myOwner.StopCoroutine(unlockPathCoroutine);
            }
        }

        /// <summary>
        /// Unlocks the paths named "Path 0" to "Path N", where N is the caravan level, or 0 when no
        /// positive level is stored. Example: level 2 unlocks Path 0, Path 1 and Path 2. Unless 2
        /// equals the last path's caravan distance, it also puts the caravan upgrade button on Path
        /// 2. Returns only the paths whose unlock was new to saved progress.
        /// </summary>
        private List<MissionPath> UnlockNewPath()
        {
            List<MissionPath> missionPathsAvailable = new List<MissionPath>();

            int level = 0;
            int[] levelArray = GameFSM.gameData.GetBuildingLevels(caravan.GetOriginalPrefabName());
            if (levelArray.Length > 0 && levelArray[0] > 0)
            {
                level = levelArray[0];
            }

            for (int i = 0; i <= level; i++)
            {
                string pathName = string.Format("Path {0}", i);
                MissionPath missionPath = FindPath(pathName);
                if (missionPath != null)
                {
                    bool isNew = UnlockPath(missionPath);
                    if (isNew)
                    {
                        missionPathsAvailable.Add(missionPath);
                    }
                }


                // The upgrade button goes on the highest unlocked path and is left out once the
                // caravan level equals the last path's required distance.
                if (i == level && level != myOwner.paths[myOwner.paths.Length - 1].availableAtCaravanDistance)
                {
                    CreateCaravanUpgrade(missionPath);
                }
            }

            return missionPathsAvailable;
        }

        /// <summary>
        /// Marks the path unlocked and visible. When saved progress already had it, its clouds are
        /// cleared at once, so only new paths keep clouds for the reveal animation.
        /// </summary>
        private bool UnlockPath(MissionPath _path)
        {
            _path.isUnlocked = true;
            _path.Toggle(true);
            bool isNew = campaignProgress.UnlockPathIfNeeded(_path.id);

            if (!isNew)
            {
                _path.ClearClouds();
            }

            return isNew;
        }

        /// <summary>
        /// Changes no state. A path already flagged unlocked counts as unlocked. Otherwise it
        /// counts as unlocked when its required caravan distance is at most the travel distance of
        /// the current caravan level; level n reads travelDistanceLevels[n - 1], and no level means
        /// distance 0.
        /// </summary>
        public bool IsPathUnlocked(MissionPath _path)
        {
            bool isUnlocked = _path.isUnlocked;

            if (!_path.isUnlocked)
            {
                int[] levelArray = GameFSM.gameData.GetBuildingLevels(caravan.GetOriginalPrefabName());

                int added = 0;
                if (levelArray != null && levelArray.Length > 0 && levelArray[0] > 0)
                {
                    added = caravan.travelDistanceLevels[levelArray[0] - 1];
                }


                isUnlocked = _path.availableAtCaravanDistance <= added;
            }

            return isUnlocked;
        }


        /// <summary>
        /// Linear search by path id; returns null when no path matches.
        /// </summary>
        private MissionPath FindPath(string _id)
        {
            foreach (var path in myOwner.paths)
            {
                if (path.id == _id)
                {
                    return path;
                }
            }

            return null;
        }

        /// <summary>
        /// Spawns a button on every campaign mission of the unlocked paths, numbers the buttons
        /// with a running index across paths, and marks played missions as available. It tracks the
        /// last played mission and the last unplayed one, and creates results for unplayed missions
        /// that lie before the last played one. It then picks the next mission to play and records
        /// it as the last available story mission.
        /// </summary>
        private void CreateCampaignMissions()
        {
            int globalMissionIndex = 0;

            int lastPlayedPathIndex = -1;
            int lastPlayedMissionIndex = -1;
            int lastMissionPathIndex = -1;
            int lastMissionIndex = -1;

            for (int pathIndex = 0; pathIndex < myOwner.paths.Length; pathIndex++)
            {
                MissionPath path = myOwner.paths[pathIndex];

                if (!path.isUnlocked)
                {
                    // Paths unlock in array order, so the first locked path ends the scan.
                    break;
                }

                GameProgress.CampaignProgress.PathProgress pathProgress = campaignProgress.GetPathProgress(path.id);

                for (int missionIndex = 0; missionIndex < path.campaignMissions.Length; missionIndex++)
                {
                    CampaignMapMission mapMission = path.campaignMissions[missionIndex];

                    if (mapMission == null) { continue; }

                    string missionName = mapMission.mission.GetName();

                    if (pathProgress.IsMissionPlayed(missionName))
                    {
                        mapMission.isAvailable = true;

                        lastPlayedPathIndex = pathIndex;
                        lastPlayedMissionIndex = missionIndex;
                    }
                    else
                    {
                        lastMissionPathIndex = pathIndex;
                        lastMissionIndex = missionIndex;
                    }

                    // The index counts every non-null mission across paths. Example: if path 0 has
                    // 4 missions, path 1's first mission gets index 4.
                    AbstractMissionButton missionButton = GameObject.Instantiate(campaignMissionPrefab);
                    (missionButton as CampaignMissionButton).GlobalMissionIndex = globalMissionIndex;
                    missionButton.transform.SetParent(mapMission.transform);
                    missionButton.transform.localPosition = Vector3.zero;
                    missionButton.Setup(mapMission);

                    globalMissionIndex++;
                }

            }

            // True when no unplayed mission comes after the last played one. Example: on a
            // three-mission path 0, missions 0 and 2 played and mission 1 unplayed give a last
            // unplayed (0,1) before the last played (0,2), so the search below runs.
            bool shouldLookForMissinWithoutResult = lastMissionPathIndex < lastPlayedPathIndex ||
                                                    (lastMissionPathIndex == lastPlayedPathIndex && !(lastMissionIndex > lastPlayedMissionIndex));

            if (shouldLookForMissinWithoutResult)
            {
                for (int pathIndex = 0; pathIndex < myOwner.paths.Length; pathIndex++)
                {
                    MissionPath path = myOwner.paths[pathIndex];

                    if (!path.isUnlocked)
                    {
                        break;
                    }

                    GameProgress.CampaignProgress.PathProgress pathProgress = campaignProgress.GetPathProgress(path.id);

                    for (int missionIndex = 0; missionIndex < path.campaignMissions.Length; missionIndex++)
                    {
                        CampaignMapMission mapMission = path.campaignMissions[missionIndex];

                        if (mapMission == null) { continue; }

                        string missionName = mapMission.mission.GetName();

                        bool missionPlayed = pathProgress.IsMissionPlayed(missionName);

                        if (!missionPlayed)
                        {
                            // Unplayed missions placed before the last played one get a campaign
                            // result entry created for them.
                            if (pathIndex < lastPlayedPathIndex || (pathIndex == lastPlayedPathIndex && missionIndex <= lastPlayedMissionIndex))
                            {
                                GameFSM.gameData.progress.CreateOrGetCampaignResult(DEFAULT_CAMPAIGN_ID, path.id, missionName);
                            }
                        }
                    }

                }
            }

            CampaignMapMission lastAvailableMission = null;

            // The next mission to play is the first mission when nothing was played, the mission
            // after the last played one on its path, or the first mission of the next path when
            // the last played mission was its path's final one.
            if (lastPlayedMissionIndex == -1 && lastPlayedPathIndex == -1)
            {
                // ini game conditions
                lastAvailableMission = myOwner.paths[0].campaignMissions[0];
            }
            else if (lastPlayedMissionIndex < myOwner.paths[lastPlayedPathIndex].campaignMissions.Length - 1)
            {
                // append to the end of current path
                lastAvailableMission = myOwner.paths[lastPlayedPathIndex].campaignMissions[lastPlayedMissionIndex + 1];
            }
            else if (lastPlayedMissionIndex == myOwner.paths[lastPlayedPathIndex].campaignMissions.Length - 1 &&
                    lastPlayedPathIndex + 1 < myOwner.paths.Length)
            {
                // append to the first position of next path
                lastAvailableMission = myOwner.paths[lastPlayedPathIndex + 1].campaignMissions[0];
            }


            // With no next mission, which happens when the last mission of the last path was
            // played, the last played mission's button is used and no story mission is recorded.
            if (lastAvailableMission != null)
            {
                lastAvailableMission.isAvailable = true;

                CampaignMissionButton lastButton = lastAvailableMission.uiBtn as CampaignMissionButton;

                myOwner.LastCampaignMission3DButton = lastButton;

                if (lastButton != null)
                {
                    lastButton.Setup(lastAvailableMission);
                    GameFSM.gameData.lastAvailableStoryMission = lastAvailableMission.mission.name;
                }
            }
            else
            {
                myOwner.LastCampaignMission3DButton = myOwner.paths[lastPlayedPathIndex].campaignMissions[lastPlayedMissionIndex].uiBtn;
                GameFSM.gameData.lastAvailableStoryMission = null;
            }
        }

        /// <summary>
        /// First recreates the chests saved in campaign progress. Then, when more than
        /// hoursToRespawnChests hours have passed since the last refill, it sets the number of
        /// chests to pick from chestCount for the upgrades bought. The shortfall is spawned on
        /// random empty spawn points of the unlocked paths.
        /// </summary>
        private void CreateChestsWithHardCoins()
        {
            var freeSpawnPoints = new List<Transform>();

            foreach (var chestPosition in campaignProgress.chestsPositions)
            {
                // A saved position has the form "pathId-spawnPointName": the first dash-separated
                // part is the path id and the second is the spawn point name.
                string[] split = chestPosition.Split('-');

                string pathName = split[0];
                string chestPointName = split[1];

                // search path
                var path = FindPath(pathName);

                foreach (Transform spawnPoint in path.chestSpawnPoints)
                {
                    if (spawnPoint.name == chestPointName)
                    {
                        CreateChestAux(spawnPoint, chestPosition);
                        break;
                    }
                }
            }

            foreach (var path in myOwner.paths)
            {
                if (!path.isUnlocked)
                {
                    break;
                }

                foreach (var spawnPoint in path.chestSpawnPoints)
                {
                    if (spawnPoint == null)
                    {
                        continue;
                    }

                    // A spawn point with no children counts as free; the chests restored above are
                    // parented to their points, so those points are not counted.
                    if (spawnPoint.childCount == 0)
                    {
                        freeSpawnPoints.Add(spawnPoint);
                    }

                }
            }

            // With no free point, the timer and the chest counters are left unchanged.
            if (freeSpawnPoints.Count == 0)
            {
                return;
            }

            System.DateTime serverTime = TimeManager.Instance.GetServerTime();

            double hoursSinceLastChestCreation = (serverTime - campaignProgress.lastPicked).TotalHours;

            if (hoursSinceLastChestCreation > hoursToRespawnChests)
            {
                // Path 0 comes without an upgrade: the upgrades are the unlocked paths minus one.
                int upgradesBought = Mathf.Clamp(campaignProgress.pathProgress.Count - 1, 0, chestCount.Length - 1);
                int chestsToPick = chestCount[upgradesBought];

                // Only the shortfall is spawned. Example: 3 path entries in progress give
                // upgradesBought 2; if chestCount[2] is 5 and 2 chests are still left to pick, 3
                // chests spawn, limited by the number of free points.
                int chestsToRespawn = chestsToPick - campaignProgress.chestsToPick;

                campaignProgress.chestsToPick = chestsToPick;
                campaignProgress.lastPicked = serverTime;

                int iterations = Mathf.Clamp(chestsToRespawn, 0, freeSpawnPoints.Count);
                for (int i = 0; i < iterations; i++)
                {
                    int freeIndex = Random.Range(0, freeSpawnPoints.Count);
                    Transform spawnPoint = freeSpawnPoints[freeIndex];
                    freeSpawnPoints.RemoveAt(freeIndex);

                    // The path id is read from the name of the spawn point's great-grandparent;
                    // that name must equal the path's id for FindPath to match it when the chest
                    // is restored.
                    string pathId = spawnPoint.transform.parent.parent.parent.name;
                    string chestPosition = pathId + "-" + spawnPoint.name;

                    campaignProgress.chestsPositions.Add(chestPosition);


                    CreateChestAux(spawnPoint, chestPosition);
                }
            }
        }

        /// <summary>
        /// Spawns a chest on a point, parents it to the point and turns it 180 degrees around the
        /// vertical axis. Opening the chest removes its saved position and applies the random chest
        /// reward through the owner.
        /// </summary>
        private void CreateChestAux(Transform _point, string _chestId)
        {
            var chestGO = Instantiate(chestPrefab);
            chestGO.transform.position = _point.position;
            chestGO.transform.SetParent(_point, true);
            chestGO.transform.Rotate(Vector3.up * 180.0f);

            var chest = chestGO.GetComponent<ChestController>();

            chest.OnChestOpened += (ChestController _chest) =>
            {
                EventTracker.Instance.UIInteraction("OpenChest", "Random", "3DButton");
                campaignProgress.chestsPositions.Remove(_chestId);
                myOwner.ApplyRewardForRanomMapChests(_chest);
            };
        }

        /// <summary>
        /// Creates the caravan upgrade button under the path's caravan anchor; a null path, which
        /// happens when no path matches the caravan level, creates nothing.
        /// </summary>
        public void CreateCaravanUpgrade(MissionPath _missionPath)
        {
            if (_missionPath == null)
            {
                return;
            }

            var caravan = Instantiate(caravanUpgradePrefab);
            caravan.transform.SetParent(_missionPath.caravanTransform, false);
            caravan.transform.localPosition = Vector3.zero;
            caravan.Initialize(_missionPath);

            myOwner.Caravan3DButton = caravan;
        }

        /// <summary>
        /// Each mission chest of an unlocked path decides, through CanInstantiateChest, whether it
        /// gets a chest instance.
        /// </summary>
        private void CreateMissionChests()
        {
            foreach (var path in myOwner.paths)
            {
                if (!path.isUnlocked)
                {
                    break;
                }

                foreach (var chest in path.missionChests)
                {
                    if (chest.CanInstantiateChest(path.id))
                    {
                        var chestGo = Instantiate(missionChestPrefab);
                        chestGo.transform.SetParent(chest.transform);
                        chestGo.transform.localPosition = Vector3.zero;
                        chestGo.transform.localRotation = Quaternion.identity;

                        chestGo.OnChestOpened += (ChestController _chest) =>
                        {
                            EventTracker.Instance.UIInteraction("OpenChest", "Mission", "3DButton");
                        };

                        chest.Initialize(chestGo, path.id);
                    }
                }
            }
        }

        /// <summary>
        /// A reveal of 5.5 s plus 0.2 s per chest. It hides the path's mission chests, waits 1.5 s,
        /// moves the camera to the clouds, waits 1 s, then clears the clouds over 3 s and waits for
        /// that. Finally each chest appears with particles and sound, 0.2 s apart, before the
        /// callback runs.
        /// </summary>
        public IEnumerator UnlockPathWithAnimation(MissionPath _path, System.Action _animationEnds)
        {
            foreach (var chest in _path.missionChests)
            {
                chest.gameObject.SetActive(false);
            }

            yield return new WaitForSeconds(1.5f);

            CameraBehaviour.Instance.GoTo(_path.cloudsParent.transform.position, 0.5f, true, 1.0f);

            yield return new WaitForSeconds(1.0f);

            _path.ClearClouds(3.0f);

            yield return new WaitForSeconds(3.0f);

            foreach (var missionChest in _path.missionChests)
            {
                missionChest.AppearAnimation();

                ParticleSystemManager.Instance.Play(missionChestAppearParticles, missionChest.transform.position);
                SoundManager.Instance.Play2DSound(missionChestAppearSound);

                yield return new WaitForSeconds(0.2f);
            }

            if (_animationEnds != null)
            {
                _animationEnds();
            }
        }
    }
}
