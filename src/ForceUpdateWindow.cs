using UnityEngine;

/// <summary>
/// Tells the player this version may no longer be played; its button opens the store page.
/// </summary>
public class ForceUpdateWindow : FENLAREXWindow
{
    public string storeUrl;
    public RebornButton updateButton;

    protected override void Awake()
    {
        base.Awake();
        this.closeIfBackgroundIsClicked = false;
        if (this.updateButton != null)
        {
            this.updateButton.OnClickEvent += this.HandleUpdate;
        }
    }

    private void HandleUpdate(GameObject _source)
    {
        if (!string.IsNullOrEmpty(this.storeUrl))
        {
            Application.OpenURL(this.storeUrl);
        }
    }
}
