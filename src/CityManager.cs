/*
 * Turns saved GameData into a running city scene and keeps cityEntities, a dictionary keyed by
 * entity id, of every building and fighter it registers. Awake wires scene lookups, the grid with
 * its obstacles, the moving helpers, the FSM and event subscriptions. Initialize must come next:
 * it loads buildings and fighters, caches production and capacity, and only then enters the idle
 * state. Nested states handle selecting, moving and obstacle clicks, with DoSelectionTest as the
 * shared step between them. After scene or online initialization, a coroutine opens pending
 * windows one at a time, and the snow region swaps building shaders.
 */
using Reborn.TaskManaging;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Creates, destroys and manages all city entities.
/// </summary>
public partial class CityManager : MonoBehaviour
{
    /// <summary>
    /// Base of every city state. Init caches the owning CityManager and its camera behaviour so
    /// subclasses need no casts. Both stay null until Init runs, so Init must precede Enter and
    /// Update.
    /// </summary>
    [Serializable]
    public class CommonCityState : FSM.FSMState
    {
        protected CityManager myOwner;
        protected CameraBehaviour cityCameraBehaviour;

        public override void Init()
        {
            base.Init();
            // The state must belong to a CityManager; for any other owner the cast yields null and
            // reading its camera on the next line throws.
            myOwner = owner as CityManager;
            cityCameraBehaviour = myOwner.cityCameraBehaviour;
        }
    }

    /// <summary>
    /// Default state with nothing selected: it hides the grid projector on entry and every frame
    /// lets DoSelectionTest switch to a clicked building or obstacle.
    /// </summary>
    [Serializable]
    public class IdleState : CommonCityState
    {
        public IdleState() : base()
        {

        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
            myOwner.gridProjector.gameObject.SetActive(false);
        }

        public override void Update()
        {
            base.Update();
            // Passing null as the current selection means a click on any obstacle is accepted,
            // since none can equal the current selection.
            myOwner.DoSelectionTest(null);
        }
    }

    /// <summary>
    /// Entered with a Hashtable holding the clicked Building under "building". It highlights the
    /// building, raises OnSelectedBuilding, collects its production and shows the move helpers.
    /// Each frame it watches for the building starting to move and hands it to the moving state.
    /// </summary>
    [Serializable]
    public class SelectBuilding : CommonCityState
    {
        public Building SelectedBuilding { get; private set; }

        public SelectBuilding()
            : base()
        {
        }

        public override void Init()
        {
            base.Init();
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            // The "building" entry must be present and be a Building; otherwise b is null and
            // ToggleSelected below throws.
            Building b = _parameters["building"] as Building;

            SelectedBuilding = b;
            SelectedBuilding.ToggleSelected(true);

            // The selection sound sits inside this check, so it plays only while something listens
            // to OnSelectedBuilding.
            if (myOwner.OnSelectedBuilding != null)
            {
                myOwner.OnSelectedBuilding(SelectedBuilding);

                SoundManager.Instance.Play2DSound(b.selectedSound, SoundManager.SoundMangerAudiomixers.SFX);
            }

            // In spectator mode, resource collection, the full-warehouse message and the arrows
            // and grid are all skipped, so the building is only highlighted.
            if (!GameFSM.Instance.isSpectator)
            {
                ProductionBuilding pb = b.GetProduction();
                // Resources are collected only while warehouses have room. When they are full, the
                // error names the resource by looking up its enum name prefixed with an
                // underscore, so GOLD is looked up as "_GOLD".
                if (pb != null && !pb.AreWarehousesFilled())
                {
                    pb.CollectResources("Building Selected");
                }
                else if (pb != null && pb.AreWarehousesFilled())
                {
                    string ResourceName = RebornLocalization.Get("_" + pb.resource);
                    string messageNotFilled = RebornLocalization.Get("WAREHOUSE_FILLED_ERROR", ResourceName);
                    ErrorMessageManager.Instance.ShowError(messageNotFilled);
                }

                // Arrows attach only when the building's canMove is true, while the footprint grid
                // attaches in every case.
                myOwner.AttachBuildingArrows(SelectedBuilding, true);
                myOwner.AttachBuildingGrid(SelectedBuilding, true);
            }
        }

        public override void Update()
        {
            base.Update();

            if (!GameFSM.Instance.isSpectator)
            {
                bool iMOver = SelectedBuilding.IsMouseOver();
                // While any window is open the method returns early, so neither camera drag nor
                // the selection test runs and clicks aimed at the window cannot reselect something
                // in the city.
                bool anyOpenedWindow = (FENLAREXWindow.GetOpenedWindows() > 0);

                if (anyOpenedWindow)
                {
                    return;
                }
                else
                {
                    // Camera drag is turned off while the pointer is over the selected building,
                    // so pressing there can move the building instead of panning the view.
                    if (iMOver)
                    {
                        myOwner.cityCameraBehaviour.ToggleDrag(false);
                    }
                    else
                    {
                        myOwner.cityCameraBehaviour.ToggleDrag(true);
                    }
                }

                // Once the building reports it is moving, its cells are removed from the grid
                // before the switch, so the placement test in the moving state does not count the
                // building's own former cells.
                if (SelectedBuilding.IsMoving())
                {
                    // During a tutorial that blocks buttons, moving is refused and the frame ends
                    // before the selection test.
                    if (GameFSM.tutorialHelper.blockingButtons)
                    {
                        return;
                    }
                    myOwner.GridManager.RemoveObjectFromGrid(SelectedBuilding.transform, new Vector2(SelectedBuilding.xSize, SelectedBuilding.ySize));
                    ChangeState(myOwner.movingState, new Hashtable() { { "building", SelectedBuilding } });
                }
            }
            // Passing the selected object lets a click elsewhere switch to another building, an
            // obstacle or idle.
            myOwner.DoSelectionTest(SelectedBuilding.gameObject);
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            // The second argument tells listeners whether selection is ending because the building
            // is entering the moving state.
            if (CityManager.Instance.OnUnselectedBuilding != null)
            {
                CityManager.Instance.OnUnselectedBuilding(SelectedBuilding, _nextState == myOwner.movingState);
            }

            myOwner.AttachBuildingArrows(null, false);
            myOwner.AttachBuildingGrid(null, false);
            // The helpers are detached with null before the building is deselected;
            // SelectedBuilding is non-null here because Enter set it.
            SelectedBuilding.ToggleSelected(false);
        }
    }

    /// <summary>
    /// Drags a building across the floor, snapping it to grid cells and tinting the grid by whether
    /// the spot is free. On release, a building that is not yet placed gets OK and No buttons, and
    /// a placed one is checked and sent back when blocked. Exit commits the result: it registers
    /// the footprint in the grid and runs new buildings through purchase.
    /// </summary>
    [Serializable]
    public class MovingState : CommonCityState
    {
        /// <summary>
        /// Layers that the drag raycast may hit, so only floor colliders give a drop point.
        /// </summary>
        public LayerMask floorMask;
        public AudioClip okSound;
        public AudioClip errorSound;
        public AudioClip movedSound;

        public Color canBuyColor;
        public Color cantBuyColor;

        /// <summary>
        /// Position after the previous drag frame; a change after snapping triggers the move sound
        /// and a new placement test.
        /// </summary>
        Vector3 oldPosition;
        /// <summary>
        /// Set by the OK or No button so Exit knows a new building's fate was already decided and
        /// does not remove it a second time.
        /// </summary>
        bool buttonTouched;
        /// <summary>
        /// Cached at Enter because statues refresh their bonus area after every cell change during
        /// the drag.
        /// </summary>
        bool isStatue;

        public Building SelectedBuilding { get; private set; }

        public MovingState()
            : base()
        {
        }

        public override void Enter(Hashtable _parameters)
        {
            // Reset first so a button press from an earlier placement does not carry into this
            // one.
            buttonTouched = false;
            base.Enter(_parameters);

            Building b = _parameters["building"] as Building;

            SelectedBuilding = b;
            // The as cast gives null for other buildings, and Unity's implicit object-to-bool
            // conversion turns that into false.
            isStatue = SelectedBuilding as SculptorStatue;
            oldPosition = SelectedBuilding.transform.position;

            myOwner.AttachBuildingArrows(SelectedBuilding, true);
            myOwner.AttachBuildingGrid(SelectedBuilding, true);

            // If the start spot is blocked, PlaceObjectInGrid is called with false as its last
            // flag, unlike the commit in Exit, and the camera then glides to where the building
            // ends up so it stays in view.
            if (!CanBePlacedTest(SelectedBuilding))
            {
                Vector2 size = new Vector2(SelectedBuilding.xSize, SelectedBuilding.ySize);
                myOwner.GridManager.PlaceObjectInGrid(SelectedBuilding.transform, size, 0, false);
                MoveCameraIfPlacedOutisde(SelectedBuilding, false);
            }

            myOwner.gridProjector.gameObject.SetActive(true);

            // Forces moving mode even when the state was entered from PlaceTempBuilding rather
            // than by dragging a selected building.
            SelectedBuilding.ForceMoving();

            // Obstacle box colliders stay off for the whole move; Exit turns them back on.
            myOwner.ToggleObstaclesColliders(false);
        }

        public override void Update()
        {
            base.Update();

            // Drag branch: it needs the left button held with the pointer on the building itself,
            // so pressing elsewhere keeps normal camera control.
            if (Input.GetMouseButton(0) && SelectedBuilding.IsMouseOver())
            {
                if (GameFSM.tutorialHelper.blockingButtons)
                {
                    return;
                }
                // Camera control goes off and FollowOnBorders on while dragging; the release
                // branch and Exit both undo this.
                myOwner.cityCameraBehaviour.ToggleCamera(false);
                myOwner.cityCameraBehaviour.FollowOnBorders = true;

                // A pointer over a UI element does not move the building, so the OK and No buttons
                // can be pressed. The buttons close as soon as a real drag over the city begins.
                if (SelectedBuilding.IsMoving() && !myOwner.eventSystem.IsPointerOverGameObject())
                {
                    myOwner.cityHud.placeBuildingsButtons.Close();

                    // The ray comes from the render-texture camera assigned in Initialize, not
                    // Camera.main, and only hits floorMask layers within 9999 units.
                    Ray ray = myOwner.cityCameraRT.ScreenPointToRay(Input.mousePosition);
                    RaycastHit rayHit = new RaycastHit();
                    if (Physics.Raycast(ray, out rayHit, 9999, floorMask))
                    {
                        Vector3 p = rayHit.point;
                        SelectedBuilding.transform.position = p;
                        // Snapping replaces the raw hit point with a grid cell, so small mouse
                        // moves inside one cell leave the position unchanged and skip the sound
                        // and the test below.
                        myOwner.GridManager.SnapToGrid(SelectedBuilding.transform, new Vector2(SelectedBuilding.xSize, SelectedBuilding.ySize));

                        Vector3 currentPosition = SelectedBuilding.transform.position;
                        if (currentPosition != oldPosition)
                        {
                            // A random value between 0.9 and 1.1 is passed with the moved sound on
                            // each cell change.
                            SoundManager.Instance.Play2DSound(movedSound, UnityEngine.Random.Range(0.9f, 1.1f), SoundManager.SoundMangerAudiomixers.SFX);

                            //check if it can buy
                            CanBePlacedTest(SelectedBuilding);
                            if (isStatue)
                            {
                                myOwner.RefreshStatue(SelectedBuilding as SculptorStatue);
                            }
                        }
                    }
                    // Stored even when the raycast misses, so the next frame compares against the
                    // latest position.
                    oldPosition = SelectedBuilding.transform.position;
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {

                // Release branch. A building not yet placed is new, so the HUD shows buttons: OK
                // is offered only when the spot is free, and No is always offered.
                if (SelectedBuilding != null && !SelectedBuilding.IsPlaced())
                {
                    if (CanBePlacedTest(SelectedBuilding))
                    {
                        myOwner.cityHud.placeBuildingsButtons.Setup(SelectedBuilding, OkButtonClicked, NoButtonClicked);
                    }
                    else
                    {
                        myOwner.cityHud.placeBuildingsButtons.Setup(SelectedBuilding, null, NoButtonClicked);
                    }
                }
                else
                {
                    // For a placed building, a release that ended a camera drag is ignored.
                    // Otherwise a blocked spot restores the saved position, moves the camera there
                    // and returns to selection, while a free spot runs the selection test.
                    if (!cityCameraBehaviour.ThereWasADrag())
                    {
                        if (!CanBePlacedTest(SelectedBuilding))
                        {
                            SoundManager.Instance.Play2DSound(errorSound, SoundManager.SoundMangerAudiomixers.SFX);
                            ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("INVALID_BUILDING_POSITION"));
                            SelectedBuilding.transform.position = SelectedBuilding.GetSavedPosition();
                            // Saving straight after restoring keeps the saved and current
                            // positions equal for the next move.
                            SelectedBuilding.SaveCurrentPosition();
                            MoveCameraIfPlacedOutisde(SelectedBuilding, true);
                            // The "new" entry travels along, but SelectBuilding.Enter reads only
                            // "building".
                            ChangeState(myOwner.selectBuildingState, new Hashtable() { { "building", SelectedBuilding }, {"new", false } });
                        }
                        else
                        {
                            myOwner.DoSelectionTest(SelectedBuilding.gameObject);
                        }
                    }
                }

                // Camera control is restored on every release, whichever branch ran.
                myOwner.cityCameraBehaviour.ToggleCamera(true);
                myOwner.cityCameraBehaviour.FollowOnBorders = false;

            }
        }

        /// <summary>
        /// Exit detaches the helpers, restores camera control and obstacle colliders, then commits
        /// or rejects the position.
        /// </summary>
        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
            myOwner.cityCameraBehaviour.ToggleCamera(true);
            myOwner.cityCameraBehaviour.FollowOnBorders = false;
            myOwner.AttachBuildingArrows(null, false);
            myOwner.AttachBuildingGrid(null, false);
            myOwner.ToggleObstaclesColliders(true);
            // A new building whose placement no button decided is removed here. RemoveBuilding
            // sets SelectedBuilding to null, so the check below then returns.
            if (!buttonTouched && !SelectedBuilding.IsPlaced())
            {
                RemoveBuilding();
                myOwner.cityHud.placeBuildingsButtons.Close();
            }
            if (SelectedBuilding == null)
            {
                return;
            }
            // Commits the footprint with true as the last flag. A false result means the cells
            // could not be taken: both grids are tinted unavailable and an error is shown.
            bool placed = myOwner.GridManager.PlaceObjectInGrid(SelectedBuilding.transform, new Vector2(SelectedBuilding.xSize, SelectedBuilding.ySize), 0, true);
            if (placed)
            {
                // A new building goes through purchase, which may still open the buy window; a
                // moved building records its position as the new saved one.
                if (!SelectedBuilding.IsPlaced())
                {
                    myOwner.PlaceNewBuildingIfMoney(SelectedBuilding);
                    SoundManager.Instance.Play2DSound(okSound, SoundManager.SoundMangerAudiomixers.SFX);
                }
                else
                {
                    SelectedBuilding.SaveCurrentPosition();
                    SoundManager.Instance.Play2DSound(okSound, SoundManager.SoundMangerAudiomixers.SFX);
                }

                // Every statue is refreshed, not only a moved one, before a soft save with upload.
                myOwner.RefreshAllStatues();
                SaveGameManager.Instance.SaveGameSoftWithUpload("Moving Building");
            }
            else
            {
                myOwner.movingBuildingGrid.SetAvailablePlace(false, false);
                myOwner.movingStatueGrid.SetAvailablePlace(false, false);
                SoundManager.Instance.Play2DSound(errorSound, SoundManager.SoundMangerAudiomixers.SFX);
                ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("INVALID_BUILDING_POSITION"));
            }
        }

        /// <summary>
        /// A spot is free when the footprint intersects no occupied grid cell. The result also
        /// tints both helper grids, which is why it is called after each cell change even where the
        /// return value is unused.
        /// </summary>
        private bool CanBePlacedTest(Building _building)
        {
            bool isInGrid = !myOwner.GridManager.CheckIntersection(_building.transform, new Vector2(_building.xSize, _building.ySize));

            myOwner.movingBuildingGrid.SetAvailablePlace(isInGrid, false);
            myOwner.movingStatueGrid.SetAvailablePlace(isInGrid, false);

            return isInGrid;
        }

        /// <summary>
        /// The flag picks between two GoTo calls: immediate passes false and 1, otherwise true and
        /// 0.5, both with 0.5 as the second argument. The camera always targets SelectedBuilding's
        /// position.
        /// </summary>
        private void MoveCameraIfPlacedOutisde(Building _building, bool _inmediate)
        {
            if (_inmediate)
            {
                myOwner.cityCameraBehaviour.GoTo(SelectedBuilding.transform.position, 0.5f, false, 1f);
            }
            else
            {
                myOwner.cityCameraBehaviour.GoTo(SelectedBuilding.transform.position, 0.5f, true, 0.5f);
            }
        }

        /// <summary>
        /// OK marks the decision as made and leaves for idle; Exit then finds a new building and
        /// buys it through PlaceNewBuildingIfMoney.
        /// </summary>
        public void OkButtonClicked()
        {
            buttonTouched = true;
            ChangeState(myOwner.idleState);
        }

        /// <summary>
        /// No removes the building before the change of state, so in Exit SelectedBuilding is
        /// already null and the method returns before any grid placement.
        /// </summary>
        public void NoButtonClicked()
        {
            buttonTouched = true;
            SoundManager.Instance.Play2DSound(errorSound, SoundManager.SoundMangerAudiomixers.SFX);
            RemoveBuilding();
            ChangeState(myOwner.idleState);
        }

        /// <summary>
        /// Plays removal particles at the building, closes the buttons and grid, unloads it and
        /// sets SelectedBuilding to null; callers must not use SelectedBuilding afterwards.
        /// </summary>
        private void RemoveBuilding()
        {
            if (myOwner.removeBuildingParticles != null)
            {
                ParticleSystemManager.Instance.Play(myOwner.removeBuildingParticles, SelectedBuilding.transform.position, true);
            }
            myOwner.cityHud.placeBuildingsButtons.Close();
            myOwner.AttachBuildingGrid(null, false);
            SelectedBuilding.Unload();
            SelectedBuilding = null;
        }
    }

    /// <summary>
    /// Entered with a CityObstacle under "obstacle". An obstacle the save already lists as removed
    /// sends the machine straight back to idle. Otherwise the obstacle is animated, its footprint
    /// grid shown and OnSelectedObstacle raised.
    /// </summary>
    [Serializable]
    public class SelectingObstacle : CommonCityState
    {
        public CityObstacle currentObstacle { get; private set; }

        public SelectingObstacle()
            : base()
        {
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            var obstacleToRemove = _parameters["obstacle"] as CityObstacle;

            currentObstacle = obstacleToRemove;

            // The id is checked against the global game data, not the city data passed to
            // Initialize.
            if (GameFSM.gameData.IsObstacleRemoved(currentObstacle.GetId()))
            {
                //this obstacle has been removed!
                ChangeState(myOwner.idleState);
            }
            else
            {
                currentObstacle.SelectionAnimation();
                myOwner.AttachObstacleGrid(currentObstacle, true);

                if (myOwner.OnSelectedObstacle != null)
                {
                    myOwner.OnSelectedObstacle(currentObstacle);
                }
            }
        }

        public override void Update()
        {
            base.Update();

            if (currentObstacle != null)
            {
                // Passing the obstacle's object keeps a second click on the same obstacle from
                // re-entering this state.
                myOwner.DoSelectionTest(currentObstacle.gameObject);
            }
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
            // The footprint grid is detached before listeners hear that the obstacle is no longer
            // selected.
            myOwner.AttachObstacleGrid(currentObstacle, false);

            if (myOwner.OnUnselectedObstacle != null)
            {
                myOwner.OnUnselectedObstacle(currentObstacle);
            }
        }
    }

    /// <summary>
    /// Adds nothing to the common state. While it is current no selection test runs, so clicks in
    /// the city change nothing.
    /// </summary>
    [Serializable]
    public class MiniGameState : CommonCityState
    {
        public MiniGameState()
            : base()
        {

        }

        public override void Init()
        {
            base.Init();
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
        }

        public override void Update()
        {
            base.Update();
        }
    }

    #region EVENTS
    /// <summary>
    /// Raised by AddXp with the amount gained, the level afterwards, progress within it, whether a
    /// level boundary was crossed and the transform the xp came from.
    /// </summary>
    public delegate void AddedXpHandler(int _xp, int _level, float _progress, bool _newLevel, Transform _source);
    public event AddedXpHandler OnAddXp;

    /// <summary>
    /// Raised by CheckDivisionChange only when the division computed from fame differs from the
    /// stored one.
    /// </summary>
    public delegate void DivisionChangeHandler(int _currentDivision, int _newDivision);
    public event DivisionChangeHandler OnDivisionChange;

    public delegate void BuildingHandler(Building _building);
    public event BuildingHandler OnSelectedBuilding;

    /// <summary>
    /// _toMoving is true when selection ends because the building enters the moving state.
    /// </summary>
    public delegate void UnselectHandler(Building _building, bool _toMoving);
    public event UnselectHandler OnUnselectedBuilding;

    /// <summary>
    /// Raised from HandleOnTaskComplete when an UPGRADE task whose target is a Building finishes.
    /// </summary>
    public event BuildingHandler OnBuildingLevelUp;

    public delegate void GladiatorHandler(CityFighter _gladiator);
    /// <summary>
    /// Raised by AddGladiator after the fighter is spawned and registered, before its stats are
    /// refreshed.
    /// </summary>
    public event GladiatorHandler OnGladiatorHired;

    public delegate void GladiatorRemovedHandler(FighterData _gladiator);
    /// <summary>
    /// Carries the FighterData because SellGladiator may already have destroyed the CityFighter
    /// object.
    /// </summary>
    public event GladiatorRemovedHandler OnGladiatorSold;

    public delegate void SelectedObstacleHandler(CityObstacle _obstacle);
    public event SelectedObstacleHandler OnSelectedObstacle;

    public event SelectedObstacleHandler OnUnselectedObstacle;

    public delegate void Initialized();
    /// <summary>
    /// Raised near the end of Initialize, after buildings and fighters exist and caches are filled,
    /// but before IsInitialized is set and the idle state is entered.
    /// </summary>
    public event Initialized OnEndedInitialization;
    #endregion


    public int gladiatorsAlive = 0;
    /// <summary>
    /// Static caches filled by CacheProduction and CacheCapacity and read by the static getters.
    /// Being static they outlive a scene; before the first fill, the getters fall back to resource
    /// manager values.
    /// </summary>
    private static Dictionary<string, int> productionDictionary;
    private static Dictionary<string, int> capacityDictionary;
    /// <summary>
    /// Resources folder from which Awake loads every Building prefab.
    /// </summary>
    public string availableBuildingsResourcesFolder;
    public string availableOrnamentsResourcesFolder;
    public AudioClip mainMusic;

    public AudioClip defaultUpgradeSound;
    public AudioClip defaultDeleteBuilding;
    public AudioClip defaultBuildingReadySound;

    public static int AVAILABLE_GLADIATORS_TO_HIRE = 3;
    /// <summary>
    /// Multiplied by city level plus one in GetCostToRefreshFightersRoster.
    /// </summary>
    public static int BASE_REFRESH_FIGHTERS_ROSTER_PRICE = 1000;
    public static int CITY_NAME_MAX_LENGTH = 30;
    public static int CITY_MIN_CITYLEVEL_TO_SHOW_RATE_SCREEN = 4;
    /// <summary>
    /// Limits on simultaneous non-statue upgrades; GetMaxNumberOfConstructionAtTheSameTime picks
    /// the VIP value for VIP players.
    /// </summary>
    private static readonly int MAX_NUMBER_OF_CONSTRUCTIONS_AT_THE_SAME_TIME = 1;
    private static readonly int MAX_NUMBER_OF_CONSTRUCTIONS_AT_THE_SAME_TIME_VIP = 2;

    public Transform seasonEventPlaceHolder;

    public GameObject updateSignboard;

    #region SKYBOX
    public Material gladiatorsSkyboxMaterial; //skybox
    #endregion

    /// <summary>
    /// Instantiated under this object in Awake; its ClanBannerCapture draws the city banner from
    /// base64 data.
    /// </summary>
    [SerializeField]
    private UnityEngine.Object capturePrefab;

    ClanBannerCapture captureInstance;

    #region RESOLUTION
    /// <summary>
    /// Prefab instantiated in Awake only when the main camera has no changer among its children.
    /// </summary>
    public ScreenResolutionChanger screenResolutionChanger;
    #endregion

    #region PARTICLES
    public GameObject removeBuildingParticles;
    public GameObject removeObstacleParticles;
    public GameObject builingFinishParticlesSmall;
    public GameObject builingFinishParticlesBig;
    public GameObject buildingReadyParticlesSmall;
    public GameObject buildingReadyParticlesBig;
    #endregion

    #region SOUNDS
    public AudioClip removeObstacleSound;
    #endregion

    #region MOVING
    /// <summary>
    /// These hold prefabs from the inspector and Awake replaces each with its own instance.
    /// </summary>
    public MovingBuildingArrows movingBuildingArrows;
    public MovingBuildingGrid movingBuildingGrid;
    /// <summary>
    /// Second grid for a statue's bonus area, sized by its intersection instead of its footprint.
    /// </summary>
    public MovingBuildingGrid movingStatueGrid;   
    #endregion

    /// <summary>
    /// Every building added through AddBuilding or AddSculptorStatue; snow and debug shaders are
    /// applied over this list.
    /// </summary>
    public List<Building> buildingsInsideCity;
    /// <summary>
    /// Filled in Awake with only the enabled, active prefabs; the name overload of
    /// InstantiateBuilding searches it.
    /// </summary>
    public Building[] availableBuildings;
    /// <summary>
    /// Layers the selection raycast in DoSelectionTest can hit.
    /// </summary>
    public LayerMask buildingAndObstaclesSelectionMask;

    /// <summary>
    /// Awake sets its orthographic size to half a grid square; it is shown while moving and hidden
    /// in idle.
    /// </summary>
    public Projector gridProjector;
    /// <summary>
    /// Prefab reference whose original prefab name identifies the saved headquarters, so Initialize
    /// can centre the camera on it.
    /// </summary>
    public Building headQuarter;
    public CityLevelUpRewardsSO levelUpRewards;
    public LeagueEvent leagueEvent;

    /// <summary>
    /// Supplies the stat list used when game data computes global fighter bonuses in
    /// InstantiateGladiator.
    /// </summary>
    public FighterStatsMonobehaviourWrapper exampleFighterStats;

    public ClanCityBanner3D cityClanBanner;
    public ArFsm arFsm;

    public FSM Fsm { get; private set; }
    public bool IsInitialized { get; private set; }

    private CameraBehaviour cityCameraBehaviour;
    private CityHud cityHud;
    /// <summary>
    /// Save data this city is built from: the argument to Initialize or, when that is null, the
    /// global game data.
    /// </summary>
    private GameData cityData;
    /// <summary>
    /// New building waiting for purchase; set by PlaceTempBuilding and cleared by
    /// PlaceNewBuildingWithHardCoins.
    /// </summary>
    private Building tempBuilding;
    private EventSystem eventSystem;
    /// <summary>
    /// Id of the headquarters, set when AddBuilding registers it and read by GetMaxHqLevel and
    /// GetHQId.
    /// </summary>
    private string hqEntityId;

    #region Snow Configuration

    /// <summary>
    /// Prefabs spawned at given transforms on every Initialize, independent of the save.
    /// </summary>
    public List<SpecialsBuildingToBuildAutomactlyAtTheBeginning> specialBuildings = new List<SpecialsBuildingToBuildAutomactlyAtTheBeginning>();

    public Shader defaultBuildingShader;
    public Shader snowBuildingShader;
    public Shader debugBuildingShader;
    public Texture2D snowBuildingTexture;

    /// <summary>
    /// Material swap groups toggled by SetSnowy; SetSkin overwrites their materials from the loaded
    /// skin.
    /// </summary>
    public CityMaterialSwapGroup[] snowSwapGroups;

    /// <summary>
    /// Trilight ambient colours that Awake writes into RenderSettings.
    /// </summary>
    [SerializeField]
    private Color skyColor = Color.white;
    [SerializeField]
    private Color equatorColor = Color.white;
    [SerializeField]
    private Color groundColor = Color.white;

    /// <summary>
    /// isSnowy decides whether buildings added later receive the snow shader; SetSnowy also clears
    /// isDebugShader.
    /// </summary>
    private bool isSnowy = false;
    private bool isDebugShader = false;
    private GameObject snowDecorations;
    private CitySkin citySkin;
    #endregion

    #region STATES
    /// <summary>
    /// Serialized so inspector values reach the states; Awake registers these exact instances with
    /// the FSM.
    /// </summary>
    public IdleState idleState;
    public SelectBuilding selectBuildingState;
    public SelectingObstacle selectObstacleState;
    public MovingState movingState;
    public MiniGameState minigameState;
    #endregion

    /// <summary>
    /// fighterEntities lists city fighters in the order added; cityEntities maps each registered
    /// building and fighter by id, and most lookups in this class scan it.
    /// </summary>
    public List<CityFighter> fighterEntities = new List<CityFighter>();
    public Dictionary<string, AbstractEntity> cityEntities = new Dictionary<string, AbstractEntity>();

    // It holds the buildings that need to check the IntegrityCheck method once OnSceneInitialized
    private List<Building> buildingListForItegrityCheck = new List<Building>();

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it reads null once the manager is destroyed.
    /// </summary>
    public static CityManager Instance { get; private set; }

    public FENLAREXGridManager GridManager { get; private set; }
    /// <summary>
    /// Running pending-windows coroutine, kept so a relaunch or ExitScene can stop it first.
    /// </summary>
    Coroutine autoWindowsCoroutine;

    public ClanBannerCapture BannerCapture { get { return captureInstance; } }

    /// <summary>
    /// Render-texture camera from ScreenResolutionChanger, assigned in Initialize; raycasts made
    /// before Initialize would find it null.
    /// </summary>
    private Camera cityCameraRT;
    /// <summary>
    /// Prepares everything that needs no save data, in order: singleton, scene lookups, resolution
    /// changer, music, FSM, available buildings, moving helpers, grid with obstacles, ambient
    /// light, banner capture and event subscriptions. The grid must be created before obstacles are
    /// placed into it.
    /// </summary>
    void Awake()
    {
        Instance = this;

        Blackboard.Instance.Initialize();

        GridManager = FindObjectOfType<FENLAREXGridManager>();
        cityCameraBehaviour = FindObjectOfType<CameraBehaviour>();
        cityHud = FindObjectOfType<CityHud>();

        eventSystem = FindObjectOfType<EventSystem>();

        // Instantiate screen Resolutionchanger
        if (Camera.main != null)
        {
            // Inactive children count too, so a disabled changer still prevents a second one being
            // made.
            bool screenResolutionChangerExists = (Camera.main.gameObject.GetComponentsInChildren<ScreenResolutionChanger>(true).Length > 0);
            if (!screenResolutionChangerExists)
            {
                ScreenResolutionChanger change = Instantiate<ScreenResolutionChanger>(screenResolutionChanger);

                float multiplier = QualitySettingsConfigurator.Instance.resolutionMultiplier;
                // A non-positive multiplier from quality settings falls back to 1.
                if (multiplier <= 0)
                {
                    multiplier = 1f;
                }
                change.Initialize(Camera.main, multiplier);
            }
        }

        SoundManager.Instance.PlayMusic(mainMusic);

        // Initialize FSM.
        Fsm = FSM.CreateFSM(this);
        // States are registered idle, select, moving, obstacle, mini game; none is entered until
        // Initialize changes to idle.
        Fsm.AddFSMState(new FSM.FSMState[] {
            idleState,
            selectBuildingState,
            movingState,
            selectObstacleState,
            minigameState
        });

        //Treat the 'availableBuildings' array taking in account disabled buildings
        
        List<Building> allBuildings = new List<Building>();
        // Disabled prefabs are gathered first and removed afterwards, because removing from
        // allBuildings inside its own foreach would throw.
        List<Building> buildingList = new List<Building>();

        Building[] buildingsFromResources = Resources.LoadAll<Building>(availableBuildingsResourcesFolder);
       
        allBuildings.AddRange(buildingsFromResources);

        foreach (Building building in allBuildings)
        {
            // A prefab is dropped when its Building component is disabled or its root object
            // inactive; ten loaded prefabs with two inactive leave eight available.
            if (!building.enabled || !building.gameObject.activeSelf)
            {
                buildingList.Add(building);
            }
        }

        foreach (Building allBuilding in buildingList)
        {
            allBuildings.Remove(allBuilding);
        }
        availableBuildings = allBuildings.ToArray();
        allBuildings = null;
        buildingList = null;

        // Instantiate movinig arrows
        movingBuildingArrows = Instantiate(movingBuildingArrows);
        // Helpers are sized by the grid square size so their cells line up with the grid.
        movingBuildingArrows.Setup(this.transform, GridManager.squareSize);

        // Instatntiate moving grid
        movingBuildingGrid = Instantiate(movingBuildingGrid);
        movingStatueGrid = Instantiate(movingStatueGrid);
        movingBuildingGrid.Setup(this.transform, GridManager.squareSize);
        movingStatueGrid.Setup(this.transform, GridManager.squareSize);

        // Setup projector
        gridProjector.orthographicSize = GridManager.squareSize * 0.5f;
        gridProjector.gameObject.SetActive(false);

        // Create and setup grid and obstacles
        GridManager.CreateGrid();
        // Scene obstacles found by tag take their cells immediately, with 0.01 as third argument
        // where buildings use 0, so buildings cannot overlap them. Initialize later removes those
        // the save marks as gone.
        GameObject[] obstacles = GameObject.FindGameObjectsWithTag("CityObstacle");
        foreach (GameObject obs in obstacles)
        {
            // Every object tagged CityObstacle must carry a CityObstacle component, or this loop
            // throws.
            CityObstacle cs = obs.GetComponent<CityObstacle>();
            GridManager.PlaceObjectInGrid(cs.transform, new Vector2(cs.xSize, cs.ySize), 0.01f, true);
        }

        FENLAREXOnlineManager.Instance.AddOnlineMessageCallback(OnOnlineMessageReceive);

        //Configure ambient light
        RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Trilight;
        RenderSettings.ambientSkyColor = skyColor;
        RenderSettings.ambientEquatorColor = equatorColor;
        RenderSettings.ambientGroundColor = groundColor;

        //Instantiate clanBanner capture tool
        GameObject capturePlaceholder = (GameObject)Instantiate(capturePrefab, transform);
        captureInstance = capturePlaceholder.GetComponent<ClanBannerCapture>();

        // All three subscriptions are undone in OnDestroy; the task manager handlers are added
        // later, in Initialize.
        GameFSM.SceneInitialized += GameFSM_SceneInitialized;
        GameFSM.OnOnlineInitialized += OnOnlineInitializedHanler;
        OnlineMessagesController.OnNewAutomaticallyShowedMessage += OnNewAutomaticallyShowedMessage;
    }

    /// <summary>
    /// Unsubscribes from static events so a destroyed manager is not called back. The online and
    /// task managers are null-checked because either may already be gone during teardown.
    /// </summary>
    void OnDestroy()
    {
        GameFSM.SceneInitialized -= GameFSM_SceneInitialized;
        GameFSM.OnOnlineInitialized -= OnOnlineInitializedHanler;
        OnlineMessagesController.OnNewAutomaticallyShowedMessage -= OnNewAutomaticallyShowedMessage;
        if (FENLAREXOnlineManager.Instance != null)
        {
            FENLAREXOnlineManager.Instance.RemoveOnlineMessageCallback(OnOnlineMessageReceive);
        }
        if (TaskManager<TaskTypes>.Instance != null)
        {
            TaskManager<TaskTypes>.Instance.OnTaskComplete -= HandleOnTaskComplete;
            TaskManager<TaskTypes>.Instance.OnTaskAdded -= HandleOnTaskAdded;
        }

        Instance = null;
    }

    /// <summary>
    /// Builds the city from save data and ends in the idle state; call it after Awake. Saved
    /// buildings already registered in cityEntities are skipped, and a null argument selects the
    /// global game data.
    /// </summary>
    public void Initialize(GameData _cityData = null)
    {
        cityCameraRT = ScreenResolutionChanger.RtCamera;
        if (_cityData == null)
        {
            cityData = GameFSM.gameData;
        }
        else
        {
            cityData = _cityData;
        }

        // Removing before adding leaves exactly one subscription of each handler even if
        // Initialize runs more than once.
        TaskManager<TaskTypes>.Instance.OnTaskComplete -= HandleOnTaskComplete;
        TaskManager<TaskTypes>.Instance.OnTaskAdded -= HandleOnTaskAdded;
        TaskManager<TaskTypes>.Instance.OnTaskComplete += HandleOnTaskComplete;
        TaskManager<TaskTypes>.Instance.OnTaskAdded += HandleOnTaskAdded;

        CameraBehaviour.Instance.Initialize(Blackboard.Instance.cityCamPos);

        #region SNOW ENABLER
        // Snow is switched on before buildings spawn, so AddBuilding applies the snow shader to
        // each as it is added.
        if (GameFSM.Instance.GameVars.winterTheme == true)
        {
            SetSnowy(true);
        }
        #endregion

        GameObject[] obstacles = GameObject.FindGameObjectsWithTag("CityObstacle");
        foreach (GameObject obs in obstacles)
        {
            CityObstacle cs = obs.GetComponent<CityObstacle>();
            // Obstacles vanish silently, with no cost, sound or save, when the city state removes
            // all of them or the save lists their id.
            if (GameFSM.Instance.cityState.removeAllObstacles || (cityData.IsObstacleRemoved(cs.GetId())))
            {
                RemoveObstacle(cs, 0, true);
            }
        }

        for (int j = 0; j < specialBuildings.Count; j++)
        {
            // Each special entry is instantiated at its transform's world position and initialized
            // by its own name; nothing here places it in the grid or cityEntities.
            Building buildingAutomaticallyToAdded = Instantiate<Building>(specialBuildings[j].building);
            Transform buildingPositioning = specialBuildings[j].positioToBuild;

            buildingAutomaticallyToAdded.transform.localPosition = new Vector3(buildingPositioning.position.x, buildingPositioning.position.y, buildingPositioning.position.z);

            buildingAutomaticallyToAdded.ManuallyInitializeBuilding(buildingAutomaticallyToAdded.name);

            buildingAutomaticallyToAdded.transform.localRotation = new Quaternion(buildingPositioning.rotation.x, buildingPositioning.rotation.y, buildingPositioning.rotation.z, buildingPositioning.rotation.w);
        }

        // A season prefab goes under the placeholder with zero local position and unit scale, and
        // takes the placeholder's world rotation as its local rotation.
        if (SeasonEventsManager.Instance != null && SeasonEventsManager.Instance.ThereIsASeasonEventActiveAndNotFinished())
        {
            var seasonCityObject = Instantiate(SeasonEventsManager.Instance.ActiveSeasonEvent.LoadSeasonCustomPrefab(SerializableSeasonEvent.CustomPrefabType.CityPrefab));
            seasonCityObject.transform.SetParent(this.seasonEventPlaceHolder);
            seasonCityObject.GetComponent<SeasonCityConfigurator>().Initialize();
            seasonCityObject.transform.localPosition = new Vector3(0, 0, 0);
            seasonCityObject.transform.localScale = new Vector3(1, 1, 1);
            seasonCityObject.transform.localRotation = new Quaternion(this.seasonEventPlaceHolder.rotation.x, this.seasonEventPlaceHolder.rotation.y, this.seasonEventPlaceHolder.rotation.z, this.seasonEventPlaceHolder.rotation.w);
        }

        Dictionary<string, BuildingData> buildingCollection = cityData.GetAllBuildings();
        foreach (KeyValuePair<string, BuildingData> kp in buildingCollection)
        {
            // Entries already registered are skipped, keeping ids unique across repeated calls.
            if (cityEntities.ContainsKey(kp.Key))
            {
                continue;
            }
            // With false, this overload registers the footprint in the grid instead of only
            // snapping. A prefab name not among availableBuildings returns null and the entry is
            // skipped.
            Building newB = InstantiateBuilding(kp.Value.originalPrefab, kp.Value.GetPosition(), false);
            if (newB == null)
            {
                continue;
            }

            //check differences between gridmanager and saved position.
            if (newB.transform.position != kp.Value.GetPosition())
            {
                // The grid may shift a building off its saved spot; the save is then corrected to
                // the grid position so both agree.
                kp.Value.SetPosition(newB.transform.position);
            }

            newB.InitializeBuilding(kp.Value);
            AddBuilding(newB, false);

            // Integrity checks wait for the scene-initialized event, when GameFSM_SceneInitialized
            // runs them.
            buildingListForItegrityCheck.Add(newB);

            // The headquarters is recognized by prefab name, and the camera moves there with the
            // same call used for an immediate move in MovingState.
            if (newB.GetOriginalPrefabName() == headQuarter.GetOriginalPrefabName())
            {
                cityCameraBehaviour.GoTo(newB.transform.position, 0.5f, false, 1f);
            }
        }

        // Statues are refreshed once every saved building is registered.
        RefreshAllStatues();

        foreach (FighterData fd in cityData.fighters)
        {
            // false keeps fighters from the save from being added to game data or saved again.
            AddGladiator(fd, false);
        }

        CalculateFame();
        CacheProduction();
        CacheCapacity();

        if (OnEndedInitialization != null)
        {
            OnEndedInitialization();
        }

        // Spectators see no update signboards on any building.
        if (GameFSM.Instance.isSpectator)
        {
            foreach (Building b in buildingsInsideCity)
            {
                b.ToggleUpdateSignboard(false);
            }
        }

        string dataBase64 = cityData.bannerBase64;                 //Custom values loaded on city

        // A spectator banner replaces the saved one only when it is non-empty.
        if (GameFSM.Instance.isSpectator && !string.IsNullOrEmpty(GameFSM.Instance.spectatorBanner))
        {
            dataBase64 = GameFSM.Instance.spectatorBanner;
        }

        captureInstance.SetDataAndCapture(dataBase64);

        IsInitialized = true;

        if (cityClanBanner != null)
        {
            cityClanBanner.CheckIfActivationIsNeeded();
        }

        //Update Orbs request with days
        if (GameFSM.gameData.isOrbsRequestActive)
        {
            var targetRequestDate = GameFSM.gameData.orbsRequestDate;
            var currentDateTime = TimeManager.Instance.GetServerTime();

            // An active orbs request older than this fraction of a day is closed locally; the
            // server entry is then read to report how much was donated.
            if (((currentDateTime - targetRequestDate).TotalDays) > 0.4583333134651184)
            {
                GameFSM.gameData.isOrbsRequestActive = false;

                // The callback only feeds tracking. Both totals must be present; when both are
                // positive the donated percentage is reported, so 30 of 120 gives 25, otherwise 0.
                FENLAREXOnlineManager.Instance.GetMyCollectionEntry("orbRequests", (Dictionary<string, object> donateParameters, bool _success) =>
                {

                    if (donateParameters != null)
                    {
                        if (_success)
                        {

                            bool totalRequested = donateParameters.TryGetValue("totalRequested", out object total);
                            bool totalDonatedFound = donateParameters.TryGetValue("totalDonated", out object totalDonated);

                            if (totalRequested && totalDonatedFound)
                            {
                                // Totals arrive as doubles and are truncated to int before the
                                // percentage is computed.
                                int totalRequestedValue = (int)((double)total);
                                int totalDonatedValue = (int)((double)totalDonated);

                                if (totalRequestedValue > 0 && totalDonatedValue > 0)
                                {
                                    EventTracker.Instance.DonateRequestFinish((float)totalDonatedValue / totalRequestedValue * 100f);
                                }
                                else
                                {
                                    EventTracker.Instance.DonateRequestFinish(0);
                                }
                            }
                        }
                    }
                });
            }
        }

        // Entering idle last means no selection state runs until everything above is in place.
        Fsm.ChangeState(idleState);
    }

    /// <summary>
    /// Stops the windows coroutine and stores the camera position in the blackboard, which
    /// Initialize passes to the camera on the next visit.
    /// </summary>
    public void ExitScene()
    {
        if (autoWindowsCoroutine != null)
        {
            StopCoroutine(autoWindowsCoroutine);
        }
        Blackboard.Instance.cityCamPos = CameraBehaviour.Instance.transform.position;
    }

    public void Save()
    {
        SaveGameManager.Instance.SaveGame();
    }

    /// <summary>
    /// Returns null for a null or empty id and for an id not registered, so callers never hit a
    /// missing-key exception.
    /// </summary>
    public AbstractEntity GetEntity(string _id)
    {
        if (string.IsNullOrEmpty(_id))
        {
            return null;
        }

        if (cityEntities.ContainsKey(_id) == false)
        {
            return null;
        }

        return cityEntities[_id];
    }

    /// <summary>
    /// Matches the exact runtime type: entities of a type derived from T are not returned, only
    /// those whose type is T itself.
    /// </summary>
    public List<T> GetEntitiesOfType<T>() where T : AbstractEntity
    {
        List<T> l = new List<T>();

        foreach (KeyValuePair<string, AbstractEntity> kp in cityEntities)
        {
            if (kp.Value.GetType() == typeof(T))
            {
                l.Add((T)kp.Value);
            }
        }
        return l;
    }

    /// <summary>
    /// Opens pending windows one at a time after entering the city. It waits out the tutorial and
    /// open windows, then goes through the ongoing-match warning, notification prompt, pending
    /// hire, pending skills, pending rewards, multiplayer results, clan war info, online messages,
    /// division change, news, like and rate prompts and a new single-player event. Each step waits
    /// for its window to close, and most steps stop once the game is exiting.
    /// </summary>
    public IEnumerator CheckForAutomaticWindowsCoroutine()
    {
        yield return new WaitForEndOfFrame();

        // Polls once a second while a tutorial is active; leaving the game ends the coroutine.
        while (GameFSM.Instance.IsTutorialActive())
        {
            yield return new WaitForSeconds(1);
            if (GameFSM.Instance.IsExitting)
            {
                yield break;
            }
        }

        yield return new WaitForEndOfFrame();

        while (FENLAREXWindow.GetOpenedWindows() > 0)
        {
            yield return new WaitForEndOfFrame();
            if (GameFSM.Instance.IsExitting)
            {
                yield break;
            }
        }

        if (GameFSM.gameData.ThereIsAnOnGoingMatch())
        {
            // The warning shows which fighters and how much fame are at stake for the unfinished
            // match.
            CityHud.Instance.onGoingMatchWarningWindow.Open(GameFSM.gameData.GetFighterIdsForPenalty(), GameFSM.gameData.GetFamePenalty());
            yield return new WaitForEndOfFrame();
        }

        while (CityHud.Instance.onGoingMatchWarningWindow.IsOpened)
        {
            yield return new WaitForEndOfFrame();
        }

        // The notification prompt is asked once per save; the flag is set at once, whatever the
        // answer.
        if (FENLAREXWindow.GetOpenedWindows() == 0 && !GameFSM.userSaveGame.hasBeenAskedAboutNotifications)
        {
            yield return new WaitForSeconds(1);
            LocalNotificationsManager.Instance.AskToEnableNotifications();
            GameFSM.userSaveGame.hasBeenAskedAboutNotifications = true;
        }

        while (CityHud.Instance.yesNoWindow.IsOpened)
        {
            yield return new WaitForEndOfFrame();
        }

        if (GameFSM.Instance.IsExitting)
        {
            yield break;
        }

        //Pending hired fighters that came from an event...
        bool thereArePendingFighters = GameFSM.gameData.ThereIsAPendingFighterToHire();
        // Only one pending fighter is presented, and only if the presentation window is not
        // already open.
        if (thereArePendingFighters)
        {
            if (!CityHud.Instance.gladiatorPresentationWindow.IsOpened)
            {
                yield return new WaitForEndOfFrame();
                CityHud.Instance.OpenGladiatorPresentationWindow(
                        GameFSM.gameData.GetPendingFighterToHire(),
                        false
                    );
            }
        }

        while (CityHud.Instance.gladiatorPresentationWindow.IsOpened)
        {
            yield return new WaitForEndOfFrame();
        }

        if (GameFSM.Instance.IsExitting)
        {
            yield break;
        }

        //Pending skills to select!
        if (!CityHud.Instance.FighterWindow.IsOpened &&
            GameFSM.gameData.pendingSkillsToSelect.Count > 0
            )
        {
            yield return new WaitForEndOfFrame();
            // Only the first key of pendingSkillsToSelect is handled; the rest wait for a later
            // run of this coroutine.
            string name = string.Empty;

            foreach (KeyValuePair<string, string[]> kp in GameFSM.gameData.pendingSkillsToSelect)
            {
                name = kp.Key;
                break;
            }
            // A key with no matching entity has its pending skills removed, so it cannot block
            // every later run.
            AbstractEntity entity = CityManager.Instance.GetEntity(name);
            if (entity != null)
            {
                CityFighter fighter = entity.GetComponent<CityFighter>();
                CityHud.Instance.FighterWindow.OpenPromoteFighter(fighter, false, null, false, "AutoOpen for Pending Skills");
            }
            else
            {
                //if fighter was deleted by any reason we removed it
                GameFSM.gameData.RemovePendingSkills(name);
            }
        }

        while (CityHud.Instance.FighterWindow.IsOpened)
        {
            yield return new WaitForEndOfFrame();
        }

        //Pending rewards stored in the save (chests left unopened, offers, savings, event rewards)...
        foreach (RewardsRegistry pendingReward in new List<RewardsRegistry>(GameFSM.gameData.pendingRewards))
        {
            // A reward window already showing (a chest, a spin's prize) may claim it first.
            while (FENLAREXWindow.GetOpenedWindows() > 0)
            {
                yield return new WaitForEndOfFrame();
                if (GameFSM.Instance.IsExitting)
                {
                    yield break;
                }
            }
            // The loop walks a copy of the list, so a reward that another window claimed during
            // the wait leaves the live list without breaking iteration, and is skipped here.
            if (!GameFSM.gameData.pendingRewards.Contains(pendingReward))
            {
                continue;
            }
            // Gifts and other rewards open in separate windows.
            PendingRewardsWindow rewardsWindow = pendingReward.isAGift ? CityHud.Instance.pendingGiftRewardsWindow : CityHud.Instance.pendingRewardsWindow;
            rewardsWindow.Open(pendingReward);
            while (rewardsWindow.IsOpened)
            {
                yield return new WaitForEndOfFrame();
                if (GameFSM.Instance.IsExitting)
                {
                    yield break;
                }
            }
        }

        if (GameFSM.Instance.IsExitting)
        {
            yield break;
        }

        //Multiplayer results!
        if (!CityHud.Instance.multiplayerResultsWindow.IsOpened)
        {
            bool multiplayerResultsCheckEnded = false;

            // Declared before it is assigned so the lambda can refer to itself when unsubscribing.
            System.Action onMultiplayerResultsEnded = null;

            onMultiplayerResultsEnded = () =>
            {
                // The handler unsubscribes and signals the end only while the city state is
                // current and the game is not exiting; otherwise it keeps listening and the loop
                // below keeps waiting.
                if (GameFSM.Instance.IsExitting)
                {
                    return;
                }
                if (GameFSM.Instance.fsm.GetCurrentState() != GameFSM.Instance.cityState)
                {
                    return;
                }

                MultiplayerEventsController.OnNewMultiplayerResultsRequestEnds -= onMultiplayerResultsEnded;
                multiplayerResultsCheckEnded = true;

            };
            MultiplayerEventsController.OnNewMultiplayerResultsRequestEnds += onMultiplayerResultsEnded;

            MultiplayerEventsController.Instance.ForceCheckForNewMultiplayerResults();

            // Waits until the check has ended, then for as long as the results window stays open.
            while (!multiplayerResultsCheckEnded || (multiplayerResultsCheckEnded && CityHud.Instance.multiplayerResultsWindow.IsOpened))
            {
                yield return new WaitForEndOfFrame();
            }


            // Results still new after the wait open the results window.
            if (MultiplayerEventsController.Instance.ThereAreNewMatchResults())
            {
                CityHud.Instance.OpenMultiplayerResultsWindow(true);
            }
        }

        // The past clan war window appears only while the end of the war has not been notified.
        if (ClanWarsManager.Instance != null && !ClanWarsManager.Instance.CheckIfEndWarIsNotificated())
        {
            if (CityHud.Instance != null && !CityHud.Instance.pastClanWarInfoWindow.IsOpened)
                CityHud.Instance.pastClanWarInfoWindow.Open();
            yield return new WaitForEndOfFrame();

            while (CityHud.Instance.pastClanWarInfoWindow.IsOpened)
            {
                yield return new WaitForEndOfFrame();
            }
        }


        if (!CityHud.Instance.onlineMessageAndSocialWindow.IsOpened)
        {
            //Online Messages!
            OnlineMessagesController.Instance.ForceCheckForNewOnlineMessages();
        }
        if (GameFSM.Instance.IsExitting)
        {
            yield break;
        }

        yield return new WaitForSeconds(0.2f);

        /*Start DivisionChanged popup*/
        int currentDivision = CheckDivisionChange();
        int newDivision = GameFSM.userSaveGame.GetUserInfo().GetDivision();

        // The window is opened even when both divisions match; the wait loop runs only when they
        // differ.
        CityHud.Instance.OpenDivisionChangeWindow(currentDivision, newDivision);

        while (currentDivision != newDivision && CityHud.Instance.divisionChangeWindow.IsOpened)
        {
            yield return new WaitForEndOfFrame();
        }

        if (GameFSM.Instance.IsExitting)
        {
            yield break;
        }

        // News Window
        yield return new WaitForSeconds(0.2f);

        while (FENLAREXWindow.GetOpenedWindows() > 0)
        {
            yield return new WaitForEndOfFrame();
        }

        if (GameFSM.Instance.IsExitting)
        {
            yield break;
        }

        UpdateNewsWindow.OpenAutomaticallyIfNeeded();

        while (CityHud.Instance.updateNewsWindow.IsOpened)
        {
            yield return new WaitForEndOfFrame();
        }

        // The like and rate prompts open only when no other window is open and their own CanShow
        // allows; their closing is polled every 0.1 seconds.
        if (FENLAREXWindow.GetOpenedWindows() == 0 && CityHud.Instance.likeFacebookWindow.CanShow())
        {
            CityHud.Instance.likeFacebookWindow.Open();
        }

        while (CityHud.Instance.likeFacebookWindow.IsOpened)
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (FENLAREXWindow.GetOpenedWindows() == 0 && CityHud.Instance.rateWindow.CanShow())
        {
            CityHud.Instance.rateWindow.Open();
        }

        while (CityHud.Instance.rateWindow.IsOpened)
        {
            yield return new WaitForSeconds(0.1f);
        }


        SerializableSinglePlayerEvent spe = SinglePlayerEventsManager.Instance.GetNewEvent();
        string unlockMessage = null;
        // A new single-player event opens only with no window open and when it meets its private
        // prerequisites.
        if (FENLAREXWindow.GetOpenedWindows() == 0 && spe != null && spe.MeetPrivatePreRequiremenets(out unlockMessage))
        {
            CityHud.Instance.singlePlayerEventInfoWindow.Open(spe.id);
        }

        if (GameFSM.Instance.IsExitting)
        {
            yield break;
        }
    }

    /// <summary>
    /// Stores the hourly base production of every ResourceTypes value under its enum name, keeping
    /// only the first element of GetBaseProduction. Rerun after Initialize and after each completed
    /// upgrade.
    /// </summary>
    public void CacheProduction()
    {
        Dictionary<string, int> dic = new Dictionary<string, int>();
        foreach (ResourceTypes r in Enum.GetValues(typeof(ResourceTypes)))
        {
            int[] r1 = GetBaseProduction(r, false);
            dic.Add(r.ToString(), r1[0]);
        }
        productionDictionary = dic;
    }

    /// <summary>
    /// Caches GetAllMaxCapacities, initial plus warehouse capacity per resource, for
    /// GetCityBaseCapacity.
    /// </summary>
    private void CacheCapacity()
    {
        Dictionary<string, int> dic = new Dictionary<string, int>();
        foreach (ResourceTypes r in Enum.GetValues(typeof(ResourceTypes)))
        {
            dic.Add(r.ToString(), GetCapacityBonification(r));
        }
        capacityDictionary = GetAllMaxCapacities();
    }

    /// <summary>
    /// Falls back to the resource manager's max capacity before the cache is built or when the key
    /// is missing.
    /// </summary>
    public static int GetCityBaseCapacity(ResourceTypes _type)
    {
        if (capacityDictionary != null && capacityDictionary.ContainsKey(_type.ToString()))
        {
            return capacityDictionary[_type.ToString()];
        }
        else
        {
            return FENLAREXResourcesManager.Instance.GetMaxCapacity(_type);
        }
    }

    /// <summary>
    /// Gets the max capacity of a given resource.
    /// </summary>
    /// <param name="_type">Resource to get the max capacity of.</param>
    /// <param name="_withBonus">Should the known bonus be included?</param>
    /// <returns>Max capacity.</returns>
    public int GetMaxCapacity(ResourceTypes _type, bool _withBonus)
    {
        // GetCapacityBonification always returns 0, so both branches give the same value.
        int resourceCapacity = FENLAREXResourcesManager.Instance.GetMaxCapacity(_type);
        if (_withBonus)
            return resourceCapacity + GetCapacityBonification(_type);
        return resourceCapacity;
    }

    /// <summary>
    /// Gets the max capacity bonus of a resource.
    /// </summary>
    /// <param name="_type">Resource to get the capacity of.</param>
    /// <returns></returns>
    public int GetCapacityBonification(ResourceTypes _type)
    {
        int buildingBonus = 0;

        return buildingBonus;
    }

    /// <summary>
    /// Gets all the max cpacities for each resource in a dictionary.
    /// </summary>
    /// <returns></returns>
    public Dictionary<string, int> GetAllMaxCapacities()
    {
        Dictionary<string, int> dic = new Dictionary<string, int>();
        foreach (ResourceTypes key in Enum.GetValues(typeof(ResourceTypes)))
        {
            string resource = key.ToString();

            if (!dic.ContainsKey(resource))
            {
                ResourcesOptions<ResourceTypes> res = FENLAREXResourcesManager.Instance.GetResourceOption(key);
                if (res != null)
                {
                    dic.Add(resource, res.initialCapacity);
                }
                else
                {
                    dic.Add(resource, 0);
                }
            }

            dic[resource] += CalculateBuildingsCapacities(key); //Building Capacity.
        }
        return dic;
    }

    /// <summary>
    /// Gets the build time modifier of the city residence.
    /// </summary>
    /// <returns>Build time modifier</returns>
    public float GetResidenceBonification()
    {
        float value = 0f;
        foreach (KeyValuePair<string, AbstractEntity> kp in cityEntities)
        {
            CityResidence cs = kp.Value.GetComponent<CityResidence>();
            if (cs != null)
            {
                value = cs.GetBuildTimeMod();
            }
        }
        return value;
    }

    /// <summary>
    /// Counts registered buildings sharing the argument's original prefab name, so two placed
    /// copies of one prefab give 2; fighters are skipped.
    /// </summary>
    public int GetCountBuildingInCity(Building _building)
    {
        int i = 0;
        foreach (KeyValuePair<string, AbstractEntity> kp in cityEntities)
        {
            Building b = kp.Value as Building;
            if (b != null)
            {
                if (b.GetOriginalPrefabName() == _building.GetOriginalPrefabName())
                {
                    i++;
                }
            }
        }

        return i;
    }

    /// <summary>
    /// Gets all the available buildings for a given category.
    /// </summary>
    /// <param name="_category"></param>
    /// <returns></returns>
    public Building[] GetAvailableBuildings(BuildingCategories _category)
    {
        List<Building> l = new List<Building>();

        foreach (Building b in availableBuildings)
        {
            if (b.category == _category)
            {
                l.Add(b);
            }
        }

        return l.ToArray();
    }

    public Building[] GetAllAvailableBuildings()
    {
        return availableBuildings;
    }

    /// <summary>
    /// Lists prefabs whose allowed count rises at this headquarters level: a maximum of 1 at level
    /// 2 and 2 at level 3 puts the prefab in the list for level 3. Statues are never listed, and at
    /// level 0 the previous maximum counts as 0.
    /// </summary>
    public Building[] GetUnlockedBuildings(int _hqLvl)
    {
        List<Building> newLis = new List<Building>();

        foreach (Building b in availableBuildings)
        {
            if (b.category == BuildingCategories.SCULPTOR_STATUE)
                continue;

            int currentMax = b.buildTaskProperty.GetMaxAllowed(_hqLvl);
            int previousMax = 0;

            if (_hqLvl > 0)
            {
                previousMax = b.buildTaskProperty.GetMaxAllowed(_hqLvl - 1);
            }

            int difference = currentMax - previousMax;

            if (difference > 0)
            {
                newLis.Add(b);
            }
        }

        return newLis.ToArray();
    }

    /// <summary>
    /// Returns the live list, so changes made by callers affect the manager.
    /// </summary>
    public List<CityFighter> GetAllFighters()
    {
        return fighterEntities;
    }

    /// <summary>
    /// Before CacheProduction has run, or for a missing key, falls back to the resource option's
    /// initialCapacity.
    /// </summary>
    public static int GetCityBaseProduction(ResourceTypes _resource)
    {
        if (productionDictionary != null && productionDictionary.ContainsKey(_resource.ToString()))
        {
            return productionDictionary[_resource.ToString()];
        }
        else
        {
            return FENLAREXResourcesManager.Instance.GetResourceOption(_resource).initialCapacity;
        }
    }

    /* Calculates how much ResourcesTypes it will produce in an hour */
    private int[] GetBaseProduction(ResourceTypes _resource, bool _withBonus)
    {
        int[] ints = new int[2];
        float b = 0f;
        float sum = 0f;

        foreach (KeyValuePair<string, AbstractEntity> kp in cityEntities)
        {
            Building bi = kp.Value as Building;
            if (bi != null)
            {
                ProductionBuilding pb = bi.GetProduction();
                if (pb != null && pb.resource == _resource)
                    sum += pb.GetProductionRatioInSeconds();
            }
        }
        // Per-second rates are summed, scaled to an hour and floored: two buildings at 0.5 and
        // 0.25 per second give 2700.
        ints[0] = Mathf.FloorToInt(sum * 3600);
        ints[1] = Mathf.FloorToInt(ints[0] * b - ints[0]);
        return ints;
    }

    /// <summary>
    /// Levels past the table clamp to its last entry, so level 12 with ten entries reads index 9; a
    /// negative level passes through unchanged.
    /// </summary>
    public CityLevelUpRewardsSO.Level GetLevelRewards(int _level)
    {
        if (_level >= levelUpRewards.levels.Length)
        {
            _level = levelUpRewards.levels.Length - 1;
        }
        CityLevelUpRewardsSO.Level l = levelUpRewards.levels[_level];
        return l;
    }

    public void ChangeName(string _newName)
    {
        // The new name is stored and saved at once; no length check happens here.
        GameFSM.userSaveGame.user.SetUserName(_newName);
        SaveGameManager.Instance.SaveGame();
    }

    /// <summary>
    /// Derives the division from fame through the league event. On a change it stores the division,
    /// outdates that league's multiplayer event data and raises OnDivisionChange. It returns the
    /// division held before the call.
    /// </summary>
    public int CheckDivisionChange()
    {
        int fame = GameFSM.userSaveGame.GetUserInfo().GetFame();
        int currentDivision = GameFSM.userSaveGame.GetUserInfo().GetDivision();
        int newDivision = 0;

        //New division calculate from the fame (the division number may be differents depending on the evironment used)
        leagueEvent.CheckDivisionChange(fame, currentDivision, out newDivision);

        if (newDivision != currentDivision)
        {
            GameFSM.userSaveGame.GetUserInfo().SetDivision(newDivision);

            MultiplayerEventData eventData = GameFSM.gameData.SearchMultiplayerEvent(leagueEvent.GetName());
            if (eventData != null)
            {
                eventData.ForceOutdate();
            }

            if (OnDivisionChange != null)
            {
                OnDivisionChange(currentDivision, newDivision);
            }
        }
        return currentDivision;
    }

    #region STATUES
    /// <summary>
    /// Uses the exact-type lookup, so only entities whose type is SculptorStatue itself are
    /// refreshed.
    /// </summary>
    public void RefreshAllStatues()
    {
        List<SculptorStatue> statues = GetEntitiesOfType<SculptorStatue>();

        foreach (SculptorStatue ss in statues)
        {
            RefreshStatue(ss);
        }
    }

    public void RefreshStatue(SculptorStatue _sculptorStatue)
    {
        _sculptorStatue.RefreshBonus();
    }
    #endregion

    #region Armory
    public List<EquipableItemData> GetAvaiableItems()
    {
        return cityData.armory.GetAllItems();
    }
    #endregion


    #region Obstacles

    /// <summary>
    /// A silent removal skips effects, payment, tracking, the change to idle and the save, but
    /// still frees the grid cells, records the removal and destroys the object. When hard coins
    /// were spent, tracking records those coins instead of the obstacle's cost.
    /// </summary>
    public void RemoveObstacle(CityObstacle _obstacle, int _hardCoins, bool _silently = false)
    {
        if (_obstacle == null)
        {
            return;
        }

        if (!_silently)
        {
            //Do Fancy Animation
            if (removeObstacleParticles != null)
            {
                GameObject sp = GameObject.Instantiate(removeObstacleParticles) as GameObject;
                sp.transform.position = _obstacle.transform.position;
                // The particle object is destroyed after the constant of its start lifetime.
                Destroy(sp, sp.GetComponent<ParticleSystem>().main.startLifetime.constant);
                // The sound sits inside the particle check, so it plays only when particles are
                // set.
                SoundManager.Instance.Play2DSound(removeObstacleSound, SoundManager.SoundMangerAudiomixers.SFX);
            }

            //Pay!
            ResourcesCollection<ResourceTypes> cost = _obstacle.cost;
            // The cost is taken and the obstacle's reward granted at the obstacle's position.
            FENLAREXResourcesManager.Instance.TrySubstract(cost, this.transform);
            FENLAREXResourcesManager.Instance.TryAdd(_obstacle.resource.type, _obstacle.resource.quantity, _obstacle.transform);

            if (_hardCoins == 0)
            {
                EventTracker.Instance.RemoveResource(cost.type, cost.quantity, EventTracker.ResourcesEventsTypes.City, "RemoveObstacle");
            }
            else
            {
                EventTracker.Instance.RemoveResource(ResourceTypes.HARD_COIN, _hardCoins, EventTracker.ResourcesEventsTypes.City, "RemoveObstacle");
            }

            EventTracker.Instance.AddResource(_obstacle.resource.type, _obstacle.resource.quantity, EventTracker.ResourcesEventsTypes.City, "RemoveObstacle");
            // Only a visible removal leaves obstacle selection for idle.
            Fsm.ChangeState(idleState);
        }

        GridManager.RemoveObjectFromGrid(_obstacle.transform, new Vector2(_obstacle.xSize, _obstacle.ySize));

        // The removal is recorded in cityData, which Initialize reads to remove the obstacle again
        // on the next load.
        cityData.RemoveObstacle(_obstacle.GetId());
        GameObject.Destroy(_obstacle.gameObject);

        if (!_silently)
        {
            SaveGameManager.Instance.SaveGameSoftWithUpload("Remove Obstacle");
        }
    }

    /// <summary>
    /// Each tagged obstacle must carry a BoxCollider, or this loop throws.
    /// </summary>
    public void ToggleObstaclesColliders(bool _toggle)
    {
        GameObject[] obstacles = GameObject.FindGameObjectsWithTag("CityObstacle");
        foreach (GameObject obs in obstacles)
        {
            obs.GetComponent<BoxCollider>().enabled = _toggle;
        }
    }

    #endregion

    #region FIGHTERS

    /// <summary>
    /// Spawns the fighter with its city and stats prefabs and the global stat bonuses from the
    /// save, parented under this manager.
    /// </summary>
    GameObject InstantiateGladiator(FighterData _data)
    {
        Dictionary<StatType, float> fighterBonuses = cityData.GetGlobalAccumulatedStatsBonus(exampleFighterStats.fighterStats);
        GameObject o = FighterManager.Instance.InstantiateFighter(_data, false, fighterBonuses, new FIGHTER_PREFABS[] { FIGHTER_PREFABS.CITY, FIGHTER_PREFABS.STATS });
        o.transform.parent = transform;
        return o;
    }

    /// <summary>
    /// Returns null and changes nothing when the id is already registered. New fighters are added
    /// to game data, tracked and saved before spawning; fighters loaded from the save skip that.
    /// </summary>
    public CityFighter AddGladiator(FighterData _data, bool _isNew = true)
    {
        /* gladitors must be unique */
        if (cityEntities.ContainsKey(_data.id))
        {
            return null;
        }

        if (_isNew == true)
        {
            GameFSM.gameData.AddFighter(_data);

            EventTracker.Instance.AnalyticsData.RegisterFighterLevelUpDate(_data);
            FighterManager.Instance.UpdatePlayerItemsRaritiesForBotsGeneration();
            SaveGameManager.Instance.SaveGame();
        }

        GameObject o = InstantiateGladiator(_data);

        CityFighter cf = o.GetComponent<CityFighter>();

        fighterEntities.Add(cf);
        // Both collections receive the fighter, and SellGladiator removes it from both.
        cityEntities.Add(_data.id, cf);

        if (OnGladiatorHired != null)
        {
            OnGladiatorHired(cf);
        }
        cf.RefreshStats();
        return cf;
    }

    /// <summary>
    /// Shows an error only when no infirmary exists; a refusal by the infirmary just returns false.
    /// </summary>
    public bool CanHealGladiator(CityFighter _fighter)
    {
        Infirmary i = FindBuilding(UniqueBuildingTypes.INFIRMARY) as Infirmary;
        if (i == null)
        {
            ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("NEED_INFIRMARY_ERROR"));
        }
        else
        {
            if (i.CanDoAction(_fighter, "INFIRMARY_BUILDING").canDoAction)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns a localization key, or an empty string when hiring is allowed; a residence allowing
    /// 3 with 3 fighters already present yields the upgrade key.
    /// </summary>
    public string CanHireFighter()
    {
        string error = string.Empty;
        GladiatorResidence gr = FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE) as GladiatorResidence;
        if (gr == null)
        {
            error = "NEED_GLADIATOR_RESIDENCE_ERROR";
        }
        else
        {
            if (gr.GetMaxGladiatorsAllowed() <= fighterEntities.Count)
            {
                error = "NEED_TO_UPGRADE_GLADIATOR_RESIDENCE_ERROR";
            }
        }

        return error;
    }

    /// <summary>
    /// Gold only: (city level + 1) times the base price, so city level 4 with the base of 1000
    /// costs 5000.
    /// </summary>
    public FENLAREXResourcesCollection[] GetCostToRefreshFightersRoster()
    {
        int cityLevel = GetCityLevel() + 1;
        int goldValue = cityLevel * BASE_REFRESH_FIGHTERS_ROSTER_PRICE;
        FENLAREXResourcesCollection goldCost = new FENLAREXResourcesCollection(ResourceTypes.GOLD, goldValue);
        FENLAREXResourcesCollection[] costs = new FENLAREXResourcesCollection[] { goldCost };
        return costs;
    }

    /// <summary>
    /// Hands the sale price to EventTracker, refreshes the gold bar, unregisters and optionally
    /// destroys the fighter, raises OnGladiatorSold, drops it from multiplayer event lineups and
    /// saves.
    /// </summary>
    public void SellGladiator(CityFighter _fighter, bool _destroyCityFighter)
    {
        FighterData data = _fighter.Data;
        FENLAREXResourcesCollection[] p = FighterManager.Instance.GetFighterPrice(_fighter.Data, true);
        EventTracker.Instance.AddResources(p, EventTracker.ResourcesEventsTypes.Sell, "Gladiator");
        int goldResource = FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.GOLD, true);
        // The gold bar is refreshed from the resource manager's current gold value.
        CityHud.Instance.goldBar.ManualUpdate(goldResource, true);

        if (fighterEntities.Contains(_fighter))
        {
            fighterEntities.Remove(_fighter);
        }

        if (cityEntities.ContainsKey(_fighter.GetId()))
        {
            cityEntities.Remove(_fighter.GetId());
        }

        GameFSM.gameData.RemoveFighter(_fighter.Data);

        if (_destroyCityFighter)
        {
            GameObject.Destroy(_fighter.gameObject);
        }



        if (OnGladiatorSold != null)
        {
            OnGladiatorSold(data);
        }

        EventTracker.Instance.GladiatorSell(_fighter.Data, p);

        List<MultiplayerEventData> data1 = GameFSM.gameData.SearchFighterFromMultiplayerEvents(_fighter.Data);
        for (int i = 0; i < data1.Count; i++)
        {
            // Removing inside the foreach works only because the loop breaks right after; each
            // event loses at most one entry and is marked outdated.
            foreach (MultiplayerEventData.FighterEventConfig fighterConfig in data1[i].fightersConfig)
            {
                if (fighterConfig.fighterId == _fighter.id)
                {
                    data1[i].fightersConfig.Remove(fighterConfig);
                    data1[i].ForceOutdate();
                    break;
                }
            }
        }


        FighterManager.Instance.UpdatePlayerItemsRaritiesForBotsGeneration();
        SaveGameManager.Instance.SaveGame();
    }
    #endregion

    #region BUILDINGS
    /// <summary>
    /// Sums warehouse capacity for the resource over registered buildings; entities without a
    /// warehouse add nothing.
    /// </summary>
    public int CalculateBuildingsCapacities(ResourceTypes _type)
    {
        int i = 0;
        foreach (KeyValuePair<string, AbstractEntity> kp in cityEntities)
        {
            Building building = kp.Value as Building;
            if (building == null)
            {
                continue;
            }

            Warehouse warehouse = building.GetWarehouse();
            if (warehouse == null)
            {
                continue;
            }

            i += warehouse.GetCapacity(_type);
        }

        return i;
    }

    /// <summary>
    /// Each saved building adds its level plus one, so three buildings at levels 0, 2 and 4 give 9.
    /// </summary>
    public int CalculateFame()
    {
        int fame = 0;

        foreach (KeyValuePair<string, BuildingData> kp in cityData.buildings)
        {
            fame += kp.Value.level + 1;
        }

        return fame;
    }

    /// <summary>
    /// Gets the city level based on the player's saved experiencie.
    /// </summary>
    /// <returns>City level.</returns>
    public static int GetCityLevel()
    {
        return GetCityLevel(GameFSM.userSaveGame.user.GetXp());
    }

    /// <summary>
    /// Levels come from the experience module in the game prefabs, with xp passed as float.
    /// </summary>
    public static int GetCityLevel(int _exp)
    {
        return GameFSM.Instance.prefabs.cityExperienceModule.GetLevel((float)_exp);
    }

    public float GetCityLevelProgress()
    {
        return GetCityLevelProgress(GameFSM.userSaveGame.user.GetXp());
    }

    public static float GetCityLevelProgress(int _exp)
    {
        return GameFSM.Instance.prefabs.cityExperienceModule.GetLevelProgress((float)_exp);
    }

    public static int GetExperienceToLevel(int _level)
    {
        return (int)GameFSM.Instance.prefabs.cityExperienceModule.GetNeededExpToLevelUp(_level);
    }

    public static int GetTotalExperienceToLevel(int _level)
    {
        return (int)GameFSM.Instance.prefabs.cityExperienceModule.GetLevelTotalExp(_level);
    }

    /// <summary>
    /// XP within the current level: total xp minus the total needed to reach it, so 1500 total with
    /// 1200 needed gives 300.
    /// </summary>
    public int GetCityXP()
    {
        int totalPreviousXp = GetTotalExperienceToLevel(GetCityLevel());
        return GameFSM.userSaveGame.user.GetXp() - totalPreviousXp;
    }

    public int GetCityTotalXP()
    {
        return GameFSM.userSaveGame.user.GetXp();
    }

    /// <summary>
    /// Reads the save directly, matching the literal prefab name "Headquarters"; it returns 0 when
    /// none is saved.
    /// </summary>
    public static int GetHqLevel()
    {
        int lvl = 0;
        foreach (KeyValuePair<string, BuildingData> kp in GameFSM.gameData.buildings)
        {
            if (kp.Value.originalPrefab == "Headquarters")
            {
                lvl = kp.Value.level;
                break;
            }
        }
        return lvl;
    }

    /// <summary>
    /// The maximum is the length of the headquarters' level table, or 0 when no headquarters is
    /// registered.
    /// </summary>
    public int GetMaxHqLevel()
    {
        Building hq = GetEntity(hqEntityId) as Building;
        if (hq != null)
        {
            return hq.buildTaskProperty.levels.Length;
        }
        return 0;
    }

    public string GetHQId()
    {
        return hqEntityId;
    }

    /// <summary>
    /// Compares the level for the xp after the gain with the current level before storing, so
    /// newLevel is known in advance. On a level change both stored level fields are overwritten
    /// with the new level; then it saves and raises OnAddXp.
    /// </summary>
    public void AddXp(int _xp, Transform _source)
    {
        bool newLevel = GetCityLevel(GameFSM.userSaveGame.user.GetXp() + _xp) > GetCityLevel();
        GameFSM.userSaveGame.user.AddXp(_xp, newLevel);
        if (newLevel)
        {
            GameFSM.userSaveGame.user.OverrideLevelOLD(GetCityLevel());
            GameFSM.userSaveGame.user.OverrideLevel(GetCityLevel());
        }
        SaveGameManager.Instance.SaveGame();

        if (OnAddXp != null)
        {
            OnAddXp(_xp, GetCityLevel(), GetCityLevelProgress(), newLevel, _source);
        }
    }

    public Dictionary<string, int> GetResources()
    {
        return cityData.resources;
    }
    public Dictionary<string, int> GetOrbs()
    {
        return cityData.orbs;
    }
    #endregion

    #region EVENT SUBSCRIPTION
    /// <summary>
    /// Triggers when a game's module (world map, city, etc) is ready and all their components are set (but not bente initialized) .
    /// </summary>
    /// <param name="_userInfo"></param>
    void GameFSM_SceneInitialized(UserInfo _userInfo)
    {
        // Starts the pending-windows coroutine and logs resource status before the deferred
        // integrity checks run.
        LaunchAutomaticWindows();
        EventTracker.Instance.ResourceStatus();

        // We cannot ensure that the buildings will be initialized so we need the OnSceneInitialized callback to call the integrity check
        for (int i = 0; i < buildingListForItegrityCheck.Count; i++)
        {
            buildingListForItegrityCheck[i].IntegrityCheck();
        }
    }

    /// <summary>
    /// Spectators get no automatic windows. A running coroutine is stopped first, so the
    /// scene-initialized and online-initialized events together still leave a single run.
    /// </summary>
    private void LaunchAutomaticWindows()
    {
        if (GameFSM.Instance.isSpectator)
        {
            return;
        }

        if (autoWindowsCoroutine != null)
        {
            StopCoroutine(autoWindowsCoroutine);
        }
        autoWindowsCoroutine = StartCoroutine(CheckForAutomaticWindowsCoroutine());
    }

    /// <summary>
    /// Only UPGRADE tasks targeting a Building matter: caches and statues are refreshed,
    /// OnBuildingLevelUp fires, and a headquarters upgrade updates every leaderboard score.
    /// </summary>
    void HandleOnTaskComplete(Reborn.TaskManaging.Task<TaskTypes> _task)
    {
        if (_task.type == TaskTypes.UPGRADE)
        {
            Building b = _task.GetTarget() as Building;
            if (b == null)
            {
                return;
            }

            CacheProduction();
            CacheCapacity();
            RefreshAllStatues();

            if (OnBuildingLevelUp != null)
            {
                OnBuildingLevelUp(b);
            }
            if (b.isHeadQuarter)
            {
                MultiplayerEventsController.Instance.UpdateAllLeaderboardsScores(
                    MultiplayerEvent.LeaderboardUptdateTrigger.HQ_LEVEL_UP);
            }
        }
    }

    void HandleOnTaskAdded(Reborn.TaskManaging.Task<TaskTypes> _task)
    {
        // Every added task triggers a full save.
        SaveGameManager.Instance.SaveGame();
    }

    private void OnOnlineInitializedHanler()
    {
        LaunchAutomaticWindows();
    }

    private void OnNewAutomaticallyShowedMessage(OnlineMessage _message)
    {
        CityHud.Instance.OpenOnlineMessage(_message);
    }

    /// <summary>
    /// For clan action messages, decodes the body; on JOIN or NONE it fetches the clan again and
    /// initializes clan wars only for a JOIN performed by the current member. Errors thrown while
    /// decoding are caught and ignored.
    /// </summary>
    void OnOnlineMessageReceive(OnlineMessage _message)
    {
        if (_message.messageType == OnlineMessageType.TYPE_CLAN_ACTION)
        {
            try
            {
                OnlineMessageClanAction clanMessage = FENLAREXSerializator<OnlineMessageClanAction>.Deserialize(
                    _message.body);
                if (clanMessage.actionType == OnlineMessageClanAction.ActionType.JOIN ||
                    clanMessage.actionType == OnlineMessageClanAction.ActionType.NONE)
                {
                    Clan.GetMyClan((bool succes) =>
                    {
                        if (succes && clanMessage.actionType == OnlineMessageClanAction.ActionType.JOIN &&
                            Clan.CurrentMember != null &&
                            clanMessage.clanMemberDoAction == Clan.CurrentMember.name)
                        {
                            ClanWarsManager.Instance.Initialize();
                        }
                    });
                }
            }
            catch
            { }
        }
    }
    #endregion
    #region CLAN BANNER BASE64

    /// <summary>
    /// Only a changed banner is stored, saved and captured again; passing the same string does
    /// nothing.
    /// </summary>
    public void SetBannerBase64(string bannerBase64)
    {
        if (GameFSM.gameData.bannerBase64 != bannerBase64)
        {
            GameFSM.gameData.bannerBase64 = bannerBase64;
            SaveGameManager.Instance.SaveGame();

            SetCaptureData(bannerBase64);
        }
    }

    public void SetCaptureData(string bannerBase64)
    {
        captureInstance.SetDataAndCapture(bannerBase64);
    }
    #endregion

    #region SNOW
    /// <summary>
    /// Keeps the loaded skin when the name matches; otherwise destroys it and loads
    /// CitySkins/&lt;name&gt; from Resources under this object. It then copies the snow texture and
    /// all six materials of each swap group by index, up to the shorter of the two arrays.
    /// </summary>
    private void SetSkin(string skinName)
    {
        if (citySkin != null && citySkin.name != skinName)
        {
            Destroy(citySkin.gameObject);
            citySkin = null;
        }

        if (citySkin == null)
        {
            var resource = Resources.Load(("CitySkins/" + skinName));

            if (resource != null)
            {
                GameObject test = (GameObject)Instantiate(resource, transform);
                citySkin = test.GetComponent<CitySkin>();
            }
        }

        if (citySkin != null)
        {
            snowBuildingTexture = citySkin.texture1;

            for (int i = 0; i < snowSwapGroups.Length; i++)
            {
                if (i < citySkin.snowSwapGroups.Length)
                {
                    CityMaterialSwapGroup group1 = snowSwapGroups[i];
                    CityMaterialSwapGroup group2 = citySkin.snowSwapGroups[i];

                    group1.defaultMaterial = group2.defaultMaterial;
                    group1.defaultMaterial2 = group2.defaultMaterial2;
                    group1.defaultMaterial3 = group2.defaultMaterial3;

                    group1.swapMaterial = group2.swapMaterial;
                    group1.swapMaterial2 = group2.swapMaterial2;
                    group1.swapMaterial3 = group2.swapMaterial3;

                    snowSwapGroups[i] = group1;
                }
            }
        }
    }

    /// <summary>
    /// Applies or removes snow on every listed building and swap group, and shows or hides the
    /// decoration object, loading it on first use. The skin is loaded only when turning snow on, so
    /// turning it off keeps the snow skin's materials in the groups.
    /// </summary>
    public void SetSnowy(bool state = true)
    {
        isSnowy = state;
        isDebugShader = false;

        if (isSnowy) SetSkin("CitySkinSnow");

        if (buildingsInsideCity != null)
        {
            for (int i = 0; i < buildingsInsideCity.Count; i++)
            {
                SetBuildingSnow(buildingsInsideCity[i], isSnowy);
            }
        }

        if (snowSwapGroups != null)
        {
            for (int i = 0; i < snowSwapGroups.Length; i++)
            {
                snowSwapGroups[i].SetState(state);
            }
        }

        if (state)
        {
            if (snowDecorations == null)
            {
                var loadedObj = Resources.Load("Christmas_Decoration");
                // The decorations are loaded from Resources once; later calls only toggle them.
                if (loadedObj != null) snowDecorations = Instantiate(loadedObj) as GameObject;
            }
            else
            {
                snowDecorations.SetActive(true);
            }
        }
        else
        {
            if (snowDecorations != null) snowDecorations.SetActive(false);
        }
    }

    /// <summary>
    /// Turning debug on swaps default and snow materials for the debug shader while keeping the
    /// main texture. Turning it off reapplies the current snow state, which also turns debug
    /// materials back.
    /// </summary>
    public void SetDebug(bool state = true)
    {
        isDebugShader = state;

        if (isDebugShader)
        {
            for (int i = 0; i < buildingsInsideCity.Count; i++)
            {
                Building building = buildingsInsideCity[i];

                // Buildings whose name contains Spin_Christmas keep their materials in both debug
                // and snow modes.
                if (building.name.Contains("Spin_Christmas"))
                {
                    continue;
                }

                Renderer[] renderers = building.gameObject.GetComponentsInChildren<Renderer>(true);
                for (int j = 0; j < renderers.Length; j++)
                {
                    // Reading material gives each renderer its own material instance before the
                    // shader test.
                    Shader shader = renderers[j].material.shader;

                    if (shader == defaultBuildingShader || shader == snowBuildingShader)
                    {
                        Material newMaterial = new Material(debugBuildingShader);

                        newMaterial.SetTexture("_MainTex", renderers[j].material.mainTexture);

                        renderers[j].material = newMaterial;
                    }
                }
            }
        }
        else
        {
            SetSnowy(isSnowy);
        }
    }

    /// <summary>
    /// Swaps materials by shader and leaves any other shader alone. Adding snow turns default or
    /// debug materials into snow ones with the snow texture tiled 5 by 5; removing turns snow or
    /// debug into default. Only the main texture carries over.
    /// </summary>
    private void SetBuildingSnow(Building building, bool addSnow = true)
    {
        if (building.name.Contains("Spin_Christmas"))
        {
            return;
        }

        Renderer[] renderers = building.gameObject.GetComponentsInChildren<Renderer>(true);

        for (int i = 0; i < renderers.Length; i++)
        {
            Shader shader = renderers[i].material.shader;

            if (addSnow)
            {
                if (shader == defaultBuildingShader || shader == debugBuildingShader)
                {
                    Material newMaterial = new Material(snowBuildingShader);

                    newMaterial.SetTexture("_MainTex", renderers[i].material.mainTexture);
                    newMaterial.SetTexture("_SnowTex", snowBuildingTexture);
                    newMaterial.SetTextureScale("_SnowTex", new Vector2(5, 5));

                    renderers[i].material = newMaterial;
                }
            }
            else
            {
                if (shader == snowBuildingShader || shader == debugBuildingShader)
                {
                    Material newMaterial = new Material(defaultBuildingShader);

                    newMaterial.SetTexture("_MainTex", renderers[i].material.mainTexture);

                    renderers[i].material = newMaterial;
                }
            }
        }
    }

    /// <summary>
    /// Lets buildings created outside AddBuilding pick up snow while it is on.
    /// </summary>
    public void OnBuildingInstantiated(Building building)
    {
        if (isSnowy)
        {
            SetBuildingSnow(building, true);
        }
    }
    #endregion
}
