/*
 * A map state that places single-player event buildings on free event spawn points of the unlocked
 * paths. Init only looks at events whose private prerequisites are met. Inactive events are
 * processed; previewable or started events that are not new get a building, on their saved spot
 * when it is still free; finished events are processed only when some event is new. Enter places
 * each new event on a free spot, saves that spot in the event data, animates its appearance, and
 * can move the camera to an existing event before returning to idle. Exit saves the game so the
 * new flags and positions persist.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public partial class MapManager
{
    [System.Serializable]
    public class MapManagerGenerateSinglePlayerEventState : FSM.FSMState
    {
        /// <summary>
        /// Every event button this state has placed, in creation order.
        /// </summary>
        public List<SinglePlayerEventMissionButton> SinglePlayersEventsButtonsCreated { get; private set; }

        /// <summary>
        /// Static, so a request made before the map scene exists still reaches the next Enter; set
        /// by MoveCameraToEventNextTimeWeEnterInMap and cleared once Enter reaches an eligible
        /// event.
        /// </summary>
        private static bool MOVE_CAMERA_TO_THE_EVENT = false;
        private static readonly float MOVE_CAMERA_TIME_TO_NEW_SINGLE_PLAYER_EVENT = 0.8f;
        /// <summary>
        /// Resources path of the building used when an event names no prefab of its own.
        /// </summary>
        private const string DEFAULT_SPE_BUILDING_PATH = "DefaultSinglePlayerEventWorldMapBuilding";
        private MapManager myOwner;
        public GameObject singlePlayerEventAppearParticles;

        GameData gameData;

        List<SerializableSinglePlayerEvent> eventList = new List<SerializableSinglePlayerEvent>();

        public override void Init()
        {
            base.Init();
            myOwner = this.owner as MapManager;

            gameData = GameFSM.gameData;

            ParticleSystemManager.Instance.CacheParticleSystem(singlePlayerEventAppearParticles, false);

            this.SinglePlayersEventsButtonsCreated = new List<SinglePlayerEventMissionButton>();

            bool thereIsNewSinglePlayerEvent = false;

            var allEvents = SinglePlayerEventsManager.Instance.GetAllEvents();
            var eventsThatHasFinished = new List<SerializableSinglePlayerEvent>();

            for (int i = 0; i < allEvents.Count; i++)
            {
                SerializableSinglePlayerEvent currentSPE = allEvents[i];

                string reason = null;
                // An event whose private prerequisites fail is ignored: it is neither placed nor
                // processed.
                if (!allEvents[i].MeetPrivatePreRequiremenets(out reason))
                {
                    continue;
                }

                if (gameData.IsEventInactive(currentSPE))
                {
                    gameData.ProcessInactiveEvent(currentSPE);
                }
                else if (currentSPE.CanBePreviewed() || currentSPE.HasStarted()) // Island should be available
                {
                    var eventData = GameFSM.gameData.GetSinglePlayerEventData(allEvents[i].GetId());

                    if (eventData == null) { continue; }

                    // New events are left to Enter, which gives them a fresh spot and an
                    // animation; events that are not new are rebuilt here.
                    if (eventData.isNew == true)
                    {
                        thereIsNewSinglePlayerEvent = true;
                    }
                    else
                    {
                        CreateSinglePlayerEvent(currentSPE);
                    }
                }
                else if (currentSPE.HasFinished())
                {
                    eventsThatHasFinished.Add(currentSPE);
                }
            }

            // Finished events are processed as inactive only during a visit that also brings a new
            // event.
            if(eventsThatHasFinished.Count > 0)
            {
                if(thereIsNewSinglePlayerEvent)
                {
                    for (int i = 0; i < eventsThatHasFinished.Count; i++)
                    {
                        SerializableSinglePlayerEvent currentEvent = eventsThatHasFinished[i];
                        GameFSM.gameData.ProcessInactiveEvent(currentEvent);
                    }
                }
            }
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            // Here we can check if there's a singleplayerevent new.
            eventList = SinglePlayerEventsManager.Instance.GetAllEvents();

            for (int i = 0; i < eventList.Count; i++)
            {
                // Events already in the inactive list are skipped.
                if (!gameData.inactiveEvents.ContainsKey(eventList[i].GetId()))
                { 
                    string reason = null;
                    if (!eventList[i].MeetPrivatePreRequiremenets(out reason))
                    {
                        continue;
                    }

                    SinglePlayerEventData singlePlayerEventData = GameFSM.gameData.GetSinglePlayerEventData(eventList[i].GetId());
                    if (singlePlayerEventData == null) { continue; }
                    RandomMapMission freeMapMissionPoint = GetNewFreePosition();

                    if (singlePlayerEventData.isNew)
                    {
                        CreateNewSinglePlayerEvent(eventList[i], freeMapMissionPoint);
                    }
                    else if (!singlePlayerEventData.isNew && MOVE_CAMERA_TO_THE_EVENT)
                    {
                        RandomMapMission existingMapMission = SearchAnchorInMap(eventList[i]);

                        if (existingMapMission != null)
                        {
                            CameraBehaviour.Instance.GoTo(existingMapMission.transform.position, 0.2f, true, MOVE_CAMERA_TIME_TO_NEW_SINGLE_PLAYER_EVENT);
                        }
                    }

                    MOVE_CAMERA_TO_THE_EVENT = false;
                }
            }

            // Returns to idle at once; the appear animations started for new events keep running
            // on the owner.
            ChangeState(myOwner.idleState);
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
            SaveGameManager.Instance.SaveGame();
        }

        /// <summary>
        /// Asks the next Enter to move the camera to an existing event.
        /// </summary>
        public static void MoveCameraToEventNextTimeWeEnterInMap()
        {
            MOVE_CAMERA_TO_THE_EVENT = true;
        }

        /// <summary>
        /// Picks a uniformly random free event spawn point on the unlocked paths, or returns null
        /// when none is free.
        /// </summary>
        public RandomMapMission GetNewFreePosition()
        {
            RandomMapMission spawnPoint = null;
            var allFreeSinglePlayerEventSpawnPoints = new List<RandomMapMission>();

            // Get free spawn points
            allFreeSinglePlayerEventSpawnPoints = GetFreeSinglePlayerEventSpawnPoints();

            if (allFreeSinglePlayerEventSpawnPoints != null && allFreeSinglePlayerEventSpawnPoints.Count > 0)
            {
                spawnPoint = allFreeSinglePlayerEventSpawnPoints[Random.Range(0, allFreeSinglePlayerEventSpawnPoints.Count)];
            }

            return spawnPoint;
        }

        /// <summary>
        /// Reuses the event's saved spot only while it is still free; otherwise, or when no spot
        /// was saved, a random free spot is used. With no free spot, the event gets no building.
        /// </summary>
        public void CreateSinglePlayerEvent(SerializableSinglePlayerEvent _singlePlayerEvent)
        {
            RandomMapMission existingMapMissionPoint = SearchAnchorInMap(_singlePlayerEvent);
            List<RandomMapMission> allFreeSinglePlayerEventSpawnPoints = new List<RandomMapMission>();

            allFreeSinglePlayerEventSpawnPoints = GetFreeSinglePlayerEventSpawnPoints();

            if (existingMapMissionPoint == null)
            {
                // It hasn't exist before.
                existingMapMissionPoint = GetNewFreePosition();
            }
            else if (!allFreeSinglePlayerEventSpawnPoints.Contains(existingMapMissionPoint))
            {
                // The spawn point is occupied.
                existingMapMissionPoint = GetNewFreePosition();
            }

            if (existingMapMissionPoint != null)
            {
                AbstractMissionButton abstractMissionButton = InstantiateSinglePlayerEvent(existingMapMissionPoint, _singlePlayerEvent);
                var singlePlayerEventUI = abstractMissionButton as SinglePlayerEventMissionButton;
                singlePlayerEventUI.Setup(_singlePlayerEvent);
                SinglePlayersEventsButtonsCreated.Add(singlePlayerEventUI);
            }
        }

        /// <summary>
        /// Clears the event's new flag only when a free spot exists, so an event with no room stays
        /// new and is tried again on the next visit. The building is created hidden, its spot is
        /// saved as the path name and transform name, and it is shown through the appear coroutine.
        /// </summary>
        public void CreateNewSinglePlayerEvent(SerializableSinglePlayerEvent _singlePlayerEvent, RandomMapMission _randomMapMission)
        {
            var singlePlayerEventData = GameFSM.gameData.GetSinglePlayerEventData(_singlePlayerEvent.GetId());

            RandomMapMission freePosition = GetNewFreePosition();

            if (freePosition != null)
            {
                singlePlayerEventData.isNew = false;

                AbstractMissionButton abstractMissionButton = InstantiateSinglePlayerEvent(freePosition, _singlePlayerEvent);
                abstractMissionButton.gameObject.SetActive(false);

                singlePlayerEventData.SetPathAndCityTrasnformId(freePosition.GetPathname(), freePosition.transform.name);

                var singlePlayerEventUI = abstractMissionButton as SinglePlayerEventMissionButton;

                singlePlayerEventUI.Setup(_singlePlayerEvent);

                SinglePlayersEventsButtonsCreated.Add(singlePlayerEventUI);

                myOwner.StartCoroutine(CreateSinglePlayerEventAnimation(freePosition, singlePlayerEventUI));
            }
        }

        /// <summary>
        /// Loads the event's building prefab from Resources, or the default building when the event
        /// names none. It places the building under the spot at the offset given by its
        /// SinglePlayerEventMissionButton and gives the spot a new snapshot.
        /// </summary>
        public AbstractMissionButton InstantiateSinglePlayerEvent(RandomMapMission _freePosition, SerializableSinglePlayerEvent _event)
        {
            string path; 

            if(string.IsNullOrEmpty(_event.worldMapPrefabPath))
            {
                path = DEFAULT_SPE_BUILDING_PATH; 
            }
            else
            {
                path = _event.worldMapPrefabPath; 
            }

            var go = Resources.Load(path) as GameObject;
            GameObject instantiated = Instantiate(go);
            instantiated.transform.SetParent(_freePosition.transform, false);
            instantiated.transform.localPosition = instantiated.GetComponent<SinglePlayerEventMissionButton>().positionToSetTheBuilding;

            var snapshot = new RandomMatchSnapshot();
            _freePosition.SetRandomMatchSnapshot(snapshot, 0);

            AbstractMissionButton abstractMissionButton = instantiated.GetComponent<AbstractMissionButton>();

            return abstractMissionButton;
        }

        /// <summary>
        /// Moves the camera to the spot over 0.8 s and waits 0.5 s. It then plays the normal
        /// challenge state's appear animation on the hidden button and switches back to idle.
        /// </summary>
        public IEnumerator CreateSinglePlayerEventAnimation(RandomMapMission _freePoint, SinglePlayerEventMissionButton _button)
        {
            float moveCameraTime = 0.0f;

            moveCameraTime = MOVE_CAMERA_TIME_TO_NEW_SINGLE_PLAYER_EVENT;

            CameraBehaviour.Instance.GoTo(_freePoint.transform.position, 0.2f, true, moveCameraTime);

            yield return new WaitForSeconds(0.5f);

            myOwner.generateNormalChallenges.AppearAnimation(_button.gameObject);

            myOwner.StartCoroutine(DelayedExit(0.0f));
        }

       
        private IEnumerator DelayedExit(float _delay)
        {
            yield return new WaitForSeconds(_delay);
            ChangeState(myOwner.idleState);
        }

        /// <summary>
        /// Collects the non-null spots that report themselves free, on unlocked paths up to the
        /// first locked one.
        /// </summary>
        public List<RandomMapMission> GetFreeSinglePlayerEventSpawnPoints()
        {
            List<RandomMapMission> freeSpawnPoints = new List<RandomMapMission>(); 

            foreach (var path in myOwner.paths)
            {
                if (!path.isUnlocked)
                {
                    break;
                }

                foreach (var spawnPointsSinglePlayerEvent in path.singlePlayerEvents)
                {
                    if (spawnPointsSinglePlayerEvent == null)
                    {
                        continue;
                    }

                    if (spawnPointsSinglePlayerEvent.ItsFree())
                    {
                        freeSpawnPoints.Add(spawnPointsSinglePlayerEvent);
                    }
                }
            }

            return freeSpawnPoints;
        }

        /// <summary>
        /// Looks for the spot named in the event's saved data by path name and transform name,
        /// counting only spots that are still free; returns null when there is none.
        /// </summary>
        private RandomMapMission SearchAnchorInMap(SerializableSinglePlayerEvent _spEvent)
        {
            var singlePlayerEventData = GameFSM.gameData.GetSinglePlayerEventData(_spEvent.GetId());
            string pathId = singlePlayerEventData.GetPathId();
            string cityId = singlePlayerEventData.GetCityId();

            RandomMapMission existingMapMissionPoint = null;

            foreach (var path in myOwner.paths)
            {
                if (!path.isUnlocked)
                {
                    break;
                }

                foreach (var spawnPoint in path.singlePlayerEvents)
                {
                    if (spawnPoint == null)
                    {
                        continue;
                    }

                    if (spawnPoint.GetPathname() == pathId && spawnPoint.transform.name == cityId && spawnPoint.ItsFree())
                    {
                        existingMapMissionPoint = spawnPoint;
                        break;
                    }
                }
            }

            return existingMapMissionPoint;
        }
    }
}
