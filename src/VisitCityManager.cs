using UnityEngine;

/// <summary>
/// Opens another player's city in spectator mode, with what that player lets visitors see, and
/// brings the player back to their own city.
/// </summary>
public class VisitCityManager : MonoBehaviour
{
    public static VisitCityManager instance;

    public bool viewFighters;
    public bool viewStorehouse;
    public bool viewArmory;

    private const string SPECTATOR_ID_SUFFIX = "_SPECTATOR";

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Loads the given city as a spectator of its owner.
    /// </summary>
    public void VisitCity(GameData _city, UserInfo _owner, bool _viewFighters, bool _viewStorehouse, bool _viewArmory)
    {
        this.viewFighters = _viewFighters;
        this.viewStorehouse = _viewStorehouse;
        this.viewArmory = _viewArmory;
        GameFSM.Instance.GoToCityScene(_city, _owner);
    }

    /// <summary>
    /// Visits a copy of the player's own city under another user id, showing everything.
    /// </summary>
    public void VisitMyCityAsSpectator()
    {
        GameData copy = new GameData();
        copy.Deserialize(GameFSM.gameData.Serialize());
        UserInfo owner = new UserInfo();
        owner.Initialize(GameFSM.userSaveGame.user);
        owner.SetUserId(GameFSM.userSaveGame.user.GetUserId(false) + SPECTATOR_ID_SUFFIX);
        this.VisitCity(copy, owner, true, true, true);
    }

    public void LeaveCity()
    {
        GameFSM.Instance.GoToCityScene();
    }
}
