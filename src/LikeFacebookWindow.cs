/*
 * Invitation window shown at most once. CanShow needs the PlayerPrefs flag unset and a city level
 * of at least minCityLevel. Open sets and saves the flag before showing. The like button records
 * the interaction, opens the configured page URL and closes the window.
 */
using UnityEngine;

/// <summary>
/// Invites the player once, from a city level on, to like the game's Facebook page.
/// </summary>
public class LikeFacebookWindow : FENLAREXWindow
{
    private const string SHOWN_KEY = "LikeFacebookWindowShown";

    public RebornButton likeButton;
    public string facebookPageUrl;
    public int minCityLevel = 3;

    protected override void OnEnable()
    {
        base.OnEnable();
        this.likeButton.OnClickEvent += this.OnLike;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        this.likeButton.OnClickEvent -= this.OnLike;
    }

    public bool CanShow()
    {
        return PlayerPrefs.GetInt(SHOWN_KEY, 0) == 0 && CityManager.GetCityLevel() >= this.minCityLevel;
    }

    public override void Open()
    {
        // The flag is saved on opening, so closing without liking still counts as shown.
        PlayerPrefs.SetInt(SHOWN_KEY, 1);
        PlayerPrefs.Save();
        base.Open();
    }

    private void OnLike(GameObject _source)
    {
        EventTracker.Instance.UIInteraction("Like", "Facebook", "Window");
        Application.OpenURL(this.facebookPageUrl);
        this.Close(true);
    }
}
