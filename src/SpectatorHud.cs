/*
 * HUD shown while visiting another player's city: a back button leaves the city and a second
 * button opens the fighters window for the gladiator residence. Both buttons hide when a game
 * window opens and reappear when one closes. All subscriptions are added in OnEnable and removed
 * in OnDisable.
 */
using UnityEngine;

public class SpectatorHud : AbstractHud
{
    public static SpectatorHud Instance { get; private set; }

    public RebornButton goBackButton;
    public RebornButton viewGladiatorsButton;

    protected override void Awake()
    {
        base.Awake();
        // Set on every Awake, so the most recent instance replaces any earlier one.
        Instance = this;
    }

    private void OnEnable()
    {
        goBackButton.OnClickEvent += OnGoBack;
        viewGladiatorsButton.OnClickEvent += ViewGladiatorsButton_OnClickEvent;
        FENLAREXWindow.OnWindowsOpen += FENLAREXWindow_OnWindowsOpen;
        FENLAREXWindow.OnWindowsClose += FENLAREXWindow_OnWindowsClose;
    }

    private void OnDisable()
    {
        goBackButton.OnClickEvent -= OnGoBack;
        viewGladiatorsButton.OnClickEvent -= ViewGladiatorsButton_OnClickEvent;
        FENLAREXWindow.OnWindowsOpen -= FENLAREXWindow_OnWindowsOpen;
        FENLAREXWindow.OnWindowsClose -= FENLAREXWindow_OnWindowsClose;
    }

    private void ViewGladiatorsButton_OnClickEvent(GameObject _source)
    {
        var gladiatorResi = CityManager.Instance.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE);
        // Nothing opens if the residence is missing or at level 0.
        if (gladiatorResi != null && gladiatorResi.GetLevel() > 0)
        {
            CityHud.Instance.userFightersWindow.Open(gladiatorResi, null, "Spectator hud");
        }
    }

    private void OnGoBack(GameObject _source)
    {
        VisitCityManager.instance.LeaveCity();
    }

    private void FENLAREXWindow_OnWindowsClose()
    {
        goBackButton.gameObject.SetActive(true);
        viewGladiatorsButton.gameObject.SetActive(true);
    }

    private void FENLAREXWindow_OnWindowsOpen()
    {
        goBackButton.gameObject.SetActive(false);
        viewGladiatorsButton.gameObject.SetActive(false);
    }
}
