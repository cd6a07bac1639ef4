using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Explains a missing Android permission and sends the player to the app settings
/// </summary>
public class AndroidPermissionWindow : FENLAREXWindow {
    public Text titleLabel;
    public Text msgLabel;
    public RebornButton goToSettingsButton;

    Action closedCallback;

    /// <summary>
    /// Initializes the Window
    /// </summary>
    protected override void Awake() {
        base.Awake();
        this.closeIfBackgroundIsClicked = false;
    }

    /// <summary>
    /// Opens the window.
    /// </summary>
    /// <param name="_localizedTitle">The localized title text.</param>
    /// <param name="_localizedBody">The localized message text.</param>
    /// <param name="_whenClosed">What happens when the window closes.</param>
    public void Open(string _localizedTitle, string _localizedBody, Action _whenClosed) {

        // The handler is added on every Open and never removed, so each reopen adds another
        // subscription.
        goToSettingsButton.OnClickEvent += OnClickGoToSettings;

        base.Open();

        // Moving to the last sibling draws this window above the other windows under the same
        // parent.
        this.transform.SetAsLastSibling();

        this.titleLabel.text = _localizedTitle;
        this.titleLabel.ArabicFix();
        this.msgLabel.text = _localizedBody;
        this.msgLabel.ArabicFix();

        this.closedCallback = _whenClosed;
    }

    /// <summary>
    /// Closes this instance.
    /// </summary>
    public override void Close(bool _withAnimation=true)
    {
        base.Close(_withAnimation);

        if (this.closedCallback != null)
        {
            // The callback is cleared after it runs, so it fires once per Open.
            this.closedCallback();
        }
        this.closedCallback = null;
    }

    void OnClickGoToSettings(GameObject _source)
    {
        using (AndroidJavaClass _classPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject _objActivity = _classPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            // The package URI opens this app's own details page in Android settings.
            var _packageName = _objActivity.Call<string>("getPackageName");

            using (var _uriClass = new AndroidJavaClass("android.net.Uri"))
            using (AndroidJavaObject _uriObject = _uriClass.CallStatic<AndroidJavaObject>("fromParts", "package", _packageName, null))
            using (var _objIntent = new AndroidJavaObject("android.content.Intent", "android.settings.APPLICATION_DETAILS_SETTINGS", _uriObject))
            {
                _objIntent.Call<AndroidJavaObject>("addCategory", new object[] { "android.intent.category.DEFAULT" });
                // FLAG_ACTIVITY_NEW_TASK launches settings as its own task.
                _objIntent.Call<AndroidJavaObject>("setFlags", new object[] { 0x10000000 });
                _objActivity.Call("startActivity", _objIntent);
            }
        }
    }
}
