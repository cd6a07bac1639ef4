/*
 * Base HUD that shows the player's XP, name, fame, prestige and division. Unless it is a spectator
 * HUD, it subscribes Init to GameFSM.SceneInitialized in Awake and unsubscribes in OnDestroy.
 * Start hides the HUD if Init has not run yet, and Init turns it back on. RefreshFame re-reads the
 * saved user to update fame and division.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class AbstractHud : MonoBehaviour
{
    public RadialXpBar xpBar;
    public bool isSpectatorHud;

    public Text userName;

    public Text fame;
    public Text prestige;

    public DivisionLogo divisionIcon;
    public LeagueEvent leagueEvent;

    public GameObject prestigeParent;

    private bool hasBeenInitialized;

    protected virtual void Awake()
    {
        if (!isSpectatorHud)
        {
            GameFSM.SceneInitialized += Init;
        }
    }

    protected virtual void Start()
    {
        // Init may arrive before Start; the flag keeps an already-filled HUD visible, while one
        // still waiting for data stays hidden until Init turns it on.
        if (!hasBeenInitialized)
        {
            gameObject.SetActive(false);
        }
    }

    public virtual void Init(UserInfo _user)
    {
        this.gameObject.SetActive(true);

        ExperienceModuleGeneric _xpModule = GameFSM.Instance.prefabs.cityExperienceModule;
        xpBar.Initialize(_xpModule, _user.GetXp(false));

        // The name label is left untouched for users with useFB set.
        if (!_user.useFB)
        {
            userName.text = _user.Username;
            userName.ArabicFix();
        }

        fame.text = _user.GetFame(false).ToString();

        // The prestige row appears only for a value above zero; a value of 0 hides its parent
        // object.
        if (PrestigeShouldBeEnabled(_user))
        {
            prestigeParent.gameObject.SetActive(true);
            prestige.text = _user.GetPrestige(false).ToString();
        }
        else
        {
            prestigeParent.gameObject.SetActive(false);
        }

        if (divisionIcon != null)
        {
            divisionIcon.Initialize(leagueEvent, _user.GetDivision(false));
        }

        hasBeenInitialized = true;
    }

    protected virtual void OnDestroy()
    {
        if (!isSpectatorHud)
        {
            GameFSM.SceneInitialized -= Init;
        }
    }

    public void RefreshFame()
    {
        UserInfo _user = GameFSM.userSaveGame.GetUserInfo();
        int _currentFame = _user.GetFame(false);
        fame.text = _currentFame.ToString();
        // Like Init, this checks divisionIcon for null.
        if (divisionIcon != null)
        {
            divisionIcon.Initialize(leagueEvent, _user.GetDivision(false));
        }
    }

    private bool PrestigeShouldBeEnabled(UserInfo _user)
    {
        return _user.GetPrestige(false) > 0;
    }
}
