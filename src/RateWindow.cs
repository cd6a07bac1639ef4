/*
 * Shows the rating prompt at most once per device. CanShow checks a PlayerPrefs flag and the city
 * level, Open sets that flag before showing, and the rate button opens storeUrl and then closes
 * the window.
 */
using UnityEngine;

/// <summary>
/// Asks the player once, from a city level on, to rate the game in the store.
/// </summary>
public class RateWindow : FENLAREXWindow
{
    private const string SHOWN_KEY = "RateWindowShown";

    public RebornButton rateButton;
    public string storeUrl;

    protected override void OnEnable()
    {
        base.OnEnable();
        // The handler is added while enabled and removed on disable, so reopening does not add a
        // second handler.
        this.rateButton.OnClickEvent += this.OnRate;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        this.rateButton.OnClickEvent -= this.OnRate;
    }

    public bool CanShow()
    {
        return PlayerPrefs.GetInt(SHOWN_KEY, 0) == 0 && CityManager.GetCityLevel() >= CityManager.CITY_MIN_CITYLEVEL_TO_SHOW_RATE_SCREEN;
    }

    public override void Open()
    {
        // The flag is set on opening, not on rating, so closing without rating also ends the
        // prompts.
        PlayerPrefs.SetInt(SHOWN_KEY, 1);
        PlayerPrefs.Save();
        base.Open();
    }

    private void OnRate(GameObject _source)
    {
        EventTracker.Instance.UIInteraction("Rate", "Store", "Window");
        Application.OpenURL(this.storeUrl);
        this.Close(true);
    }
}
