/*
 * Runs the opening city tutorial as a numbered stage machine. Init places the starting buildings
 * and resources when the city has no HQ yet. It then skips the tutorial if buildingToBuild already
 * exists with a level above zero, and otherwise starts it. UpdateStages runs the entry action of
 * CurrentStage: a dialog, an arrow on a HUD control, or a subscription whose handler later calls
 * Resume or GoToStage. Each handler removes its own subscriptions before moving on, so each wait
 * is meant to fire once. cachedBuilding links Init to stage 0, and stage 9 repoints it to the
 * gladiator residence.
 */
#pragma warning disable 0618

using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;

public class StartingTutorial : CityTutorial
{
    /// <summary>
    /// Pairs a building prefab with the world position where BuildInitialBuildings instantiates it.
    /// </summary>
    [System.Serializable]
    public class BuildingPosition
    {
        public Building building;
        public Vector3 position;
    }

    /// <summary>
    /// Placed in array order on a new city; an entry whose building is a headquarter also moves the
    /// camera there.
    /// </summary>
    public BuildingPosition[] startingBuildings;
    /// <summary>
    /// Each entry's type and quantity go to TryAdd after all starting buildings are placed.
    /// </summary>
    public FENLAREXResourcesCollection[] startingResources;

    public CityIntro introPrefab;

    /// <summary>
    /// Its original prefab name is used in Init to find an existing instance and in stage 6 to find
    /// its entry in the construction window.
    /// </summary>
    public Building buildingToBuild;

    /// <summary>
    /// Index where the building to build is located.
    /// </summary>
    public int buildingConstructionTab;

    /// <summary>
    /// Set in Init to the existing instance of buildingToBuild, or null; stage 0 plays the intro
    /// only when it is null, and stage 9 overwrites it with the gladiator residence.
    /// </summary>
    Building cachedBuilding;

    /// <summary>
    /// Both name generators in GenerateCityRandomName are built from this list, repeated entries
    /// included.
    /// </summary>
    private static readonly string[] CITY_NAMES  = new string[]
    {
        "Roma", "Augusta Praetoria", "Veii", "Antium", "Cumae", "Metapontum", "Aquæ Sextiae", "Pompeii", "Capua", "Herculaneum", "AElia Capitolina", "Pisae",
        "Venetiae", "Ravenna", "Mediolanum", "Paestum", "Viroconium", "Lugdunum", "Populonium", "Agrigentum", "Bracara", "Castra", "Augusta", "Lutetia",
        "Ostia", "Constantinopolis", "Stabiae", "Tergeste", "Brundisium", "Caesaraugusta", "Florentia", "Salernum", "Forum Luli", "Caesarea", "Spoletium",
        "Tarentum", "Seleucia", "Beneventum", "Aurelianorum", "Maritima", "Hippo", "Falerii", "Aquae", "Capena", "Londinium", "Augusta", "Eburacum", "Arretium",
        "Carthago", "Colonia", "Thuburbo", "Savona", "Agrippina", "Romanorum", "Oenipontum", "Caesaromagus", "Noviomagus", "Tibur", "Verona", "Corfinium",
        "Quinque", "Cirta", "Hispalis", "Aqua", "Marcianopolis", "Italica", "Rhegium", "Messana", "Colonia", "Tripontium", "Pisaurum", "Sirmium",
        "Augustadorum", "Trapezus", "Vindobona", "Carrhae", "Emesa", "Crotona", "Burdigala", "Concordia", "Taginae", "Claudiopolis", "Diocletianopolis", "Serdica",
        "Praesidium", "Tarquini", "Juliomagus", "Massilia", "Syracusae", "Leptis", "Emerita", "Tifernum", "Forum", "Hadria", "Hadrianutherae", "Lambaesis",
        "Thamugad", "Antinoüs", "Mutina", "Pax", "Tridentum", "Vindolanda", "Patavium", "Aqua", "Paratonium", "Canna", "Dyrrhachium", "Lauriacum",
        "Praetorium", "Teurnia", "Asisium", "Lindum", "Perusia", "Tergestum", "Comagena", "Ticinum", "Camulodunum", "Antipolis", "Durovernum", "Ratae",
        "Luguvallum", "Neropolis", "Mamucium", "Verulamium", "Segontium", "Mancunium", "Carsul", "Octodurus", "Novasium", "Bulla", "Sorviodunum", "Tyrus",
        "Volubilis", "Tusculum", "Pompaelo", "Ragusa", "Calleva", "Carnuntum", "Vercell", "Alba"
    };

    /// <summary>
    /// base.Init runs first so that consumed reflects the saved data; a consumed tutorial leaves
    /// the city untouched.
    /// </summary>
    public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
    {
        base.Init(_savedData, _t);
        if (!consumed)
        {
            // A missing HQ marks a fresh city; when a loaded save already has one, the starting
            // buildings are not placed again.
            if (CityManager.Instance.FindBuilding(UniqueBuildingTypes.HQ) == null)
            { 
                BuildInitialBuildings(GameFSM.userSaveGame.GetUserInfo());
            }

            // Looked up after the starting buildings are placed, so a starting building that
            // matches buildingToBuild is found here.
            cachedBuilding = CityManager.Instance.FindBuilding(buildingToBuild.GetOriginalPrefabName());

            // Only a level of 1 or more counts as already built; a found instance at level 0 still
            // runs the tutorial.
            if (cachedBuilding != null && cachedBuilding.GetLevel() > 0)
            {
                Skip();
            }
            else
                StartTutorial();
        }
    }

    private void BuildInitialBuildings(UserInfo _userInfo)
    {
        foreach (BuildingPosition bp in startingBuildings)
        {
            Building b = CityManager.Instance.InstantiateBuilding(bp.building, bp.position);
            // Subtracts the building's first-level experience from the user before AddBuilding
            // registers it; a level exp of 50 gives AddXp(-50, false).
            GameFSM.userSaveGame.user.AddXp(-b.buildTaskProperty.levels[0].GetLevelExp(), false);
            CityManager.Instance.AddBuilding(b, true, true, 0);

            if (b.isHeadQuarter)
            {
                // If several starting buildings are headquarters, the camera ends on the last one.
                CameraBehaviour.Instance.GoTo(b.transform.position, 0.6f, false);
            }
        }

        FENLAREXResourcesManager invMan = FENLAREXResourcesManager.Instance;

        foreach(var res in startingResources)
        {
            // The return value of TryAdd is not checked.
            invMan.TryAdd(res.type, res.quantity);
        }
    }

    /// <summary>
    /// Each case is the entry action of one stage; stages that wait for the player rely on the
    /// handlers below to advance.
    /// </summary>
    protected override void UpdateStages()
    {
        if (!consumed)
        {
            switch (CurrentStage)
            {
                case 0:
                    // The build button stays hidden from here until stage 4, and the intro's
                    // completion callback opens the first dialog.
                    if (cachedBuilding == null)
                    {
                        CityHud.Instance.buildButton.gameObject.SetActive(false);

                        CityIntro city = GameObject.Instantiate(introPrefab);

                        city.Initialize(
                            () =>
                                {
                                    ShowDialog();
                                });
                    }
                    else
                        // The building is already built, to we go straight to the end of the tutorial
                        GoToStage(9);
                    break;
                case 1:
                    RaiseEvent(1);
                    ShowDialog();
                    break;
                case 2:
                    RaiseEvent(2);

                    // A generated name is pre-filled so the player can accept it as it is.
                    string randomName = GenerateCityRandomName();

                    // launch procedure for putting name
                    WriteTextWindow window = CityHud.Instance.OpenWriteTextWindow(randomName, "CITY_NAME",
                        CityManager.CITY_NAME_MAX_LENGTH, CityNameValidator, CityHud.Instance.userName, CityHud.Instance.userName3d);

                    // HandleOnWriteNameEnd renames the city and resumes once the name is
                    // confirmed.
                    window.OnWriteNameEnd += HandleOnWriteNameEnd;
                    // Every button except the window's OK button is blocked, so the naming step
                    // cannot be left another way.
                    GameFSM.tutorialHelper.BlockAllButtons(window.okButton);

                    break;
                case 3:
                    RaiseEvent(3);
                    // The achievement is reported only for an authenticated local user, and the
                    // callback ignores the result.
                    if (Social.localUser.authenticated)
                        Social.ReportProgress("ACHIEVEMENT_ID_1", 100, (bool success) => { });

                    ShowDialog();

                    break;
                case 4:
                    RaiseEvent(4);
                    // Re-enables the build button hidden in stage 0; stage 7's cancel handler also
                    // brings the flow back here.
                    CityHud.Instance.buildButton.gameObject.SetActive(true);
                    GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.buildButton, this, 75f);
                    break;
                case 5:
                    RaiseEvent(5);
                    // buildingConstructionTab indexes the construction window's buttons, so it
                    // must be a valid index into that array.
                    GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.constructionWindow.buttons[buildingConstructionTab], this, 75f);
                    break;
                case 6:
                    RaiseEvent(6);
                    GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.constructionWindow.SearchBuildingInfo(buildingToBuild.GetOriginalPrefabName()).buildButton, this, 75f);
                    break;
                case 7:
                    RaiseEvent(7);
                    // Camera drag stays locked from here until stage 10, and cancelling placement
                    // sends the flow back to stage 4.
                    GameFSM.tutorialHelper.ShowArrowUI(CityHud.Instance.placeBuildingsButtons.okButton, this, 75f);
                    CameraBehaviour.Instance.TutorialLockDrag(true);
                    CityHud.Instance.placeBuildingsButtons.noButton.OnClickEvent += HandleOnCancelClickEvent;
                    break;
                case 8:
                    RaiseEvent(8);
                    // All buttons are blocked while waiting for the construction task: a quick
                    // completion re-enters this stage, a manual task resumes.
                    GameFSM.tutorialHelper.BlockAllButtons();
                    Reborn.TaskManaging.TaskManager<TaskTypes>.Instance.OnTaskQuickComplete += HandleOnTaskQuickComplete;
                    Reborn.TaskManaging.TaskManager<TaskTypes>.Instance.OnManualTask += HandleOnTask;
                    break;
                case 9:
                    RaiseEvent(9);
                    {
                        // Reached after stage 8 or straight from stage 0 when buildingToBuild
                        // already exists; completing any task here resumes through HandleOnTask.
                        cachedBuilding = CityManager.Instance.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE);

                        CameraBehaviour.Instance.GoTo(cachedBuilding.transform.position, 0.5f, false);
                        GameFSM.tutorialHelper.ShowArrow3D(cachedBuilding.gameObject, null);
                        Reborn.TaskManaging.TaskManager<TaskTypes>.Instance.OnTaskComplete += HandleOnTask;
                        break;
                    }
                case 10:
                    RaiseEvent(10);
                    // Releases the drag lock set in stage 7 before ending the module.
                    CameraBehaviour.Instance.TutorialLockDrag(false);
                    CityManager.Instance.UnselectBuilding();
                    EndTutorialModule();
                    break;
            }
        }
    }

    /// <summary>
    /// Two generators built from the same list and arguments each give one word, and the words are
    /// joined by a space, so "A" and "B" give "A B".
    /// </summary>
    private string GenerateCityRandomName()
    {
        string newName = string.Empty;

        SCG.General.MarkovNameGenerator nameGen = new SCG.General.MarkovNameGenerator(CITY_NAMES, 3, 5);
        SCG.General.MarkovNameGenerator nameGen2 = new SCG.General.MarkovNameGenerator(CITY_NAMES, 3, 5);

        newName = string.Format("{0} {1}", nameGen.NextName, nameGen2.NextName);

        return newName;
    }

    /// <summary>
    /// Returns the input unchanged unless it is empty or only spaces, in which case a generated
    /// name replaces it: "   " becomes "" after Replace and is replaced, while " Roma " is kept
    /// with its spaces.
    /// </summary>
    private string CityNameValidator(string _string)
    {
        string res = _string;

        // We remove the blank spaces
        string str = res.Replace(" ", string.Empty);

        if (string.IsNullOrEmpty(res))
            res = GenerateCityRandomName();
        else
            if (str.Length <= 0)
                res = GenerateCityRandomName();
        return res;
    }

    void HandleOnWriteNameEnd(string _newName)
    {
        CityHud.Instance.writeNameWindow.OnWriteNameEnd -= HandleOnWriteNameEnd;

        // We do this to give it a last change of having a perfect name without need for the player
        string validName = CityNameValidator(_newName);

        // Change name and display static text frame with new name.
        CityManager.Instance.ChangeName(validName);

        Resume();
    }

    /// <summary>
    /// Drops all three task subscriptions and returns to stage 8, which blocks the buttons and
    /// subscribes again, so a quick completion does not move the tutorial forward.
    /// </summary>
    void HandleOnTaskQuickComplete(Reborn.TaskManaging.Task<TaskTypes> _task)
    {
        GameFSM.tutorialHelper.RestoreButtons();
        Reborn.TaskManaging.TaskManager<TaskTypes>.Instance.OnManualTask -= HandleOnTask;
        Reborn.TaskManaging.TaskManager<TaskTypes>.Instance.OnTaskComplete -= HandleOnTask;
        Reborn.TaskManaging.TaskManager<TaskTypes>.Instance.OnTaskQuickComplete -= HandleOnTaskQuickComplete;
        GoToStage(8);
    }

    /// <summary>
    /// Shared by OnManualTask in stage 8 and OnTaskComplete in stage 9; it removes all three
    /// subscriptions whichever one fired, and removing a delegate that is not subscribed leaves a
    /// C# event unchanged.
    /// </summary>
    void HandleOnTask(Reborn.TaskManaging.Task<TaskTypes> _task)
    {
        GameFSM.tutorialHelper.RestoreButtons();
        Reborn.TaskManaging.TaskManager<TaskTypes>.Instance.OnManualTask -= HandleOnTask;
        Reborn.TaskManaging.TaskManager<TaskTypes>.Instance.OnTaskComplete -= HandleOnTask;
        Reborn.TaskManaging.TaskManager<TaskTypes>.Instance.OnTaskQuickComplete -= HandleOnTaskQuickComplete;
        GameFSM.tutorialHelper.EndArrowAndResume(null);
        Resume();
    }

    /// <summary>
    /// Unsubscribes before going back to stage 4, so reaching stage 7 again does not attach the
    /// handler twice.
    /// </summary>
    void HandleOnCancelClickEvent(GameObject _source)
    {
        CityHud.Instance.placeBuildingsButtons.noButton.OnClickEvent -= HandleOnCancelClickEvent;
        GoToStage(4);
    }

    void HandleOnOkClickEvent(GameObject _source)
    {
        CityHud.Instance.placeBuildingsButtons.noButton.OnClickEvent -= HandleOnCancelClickEvent;
        CityHud.Instance.placeBuildingsButtons.okButton.OnClickEvent -= HandleOnOkClickEvent;
        Resume();
    }
}
