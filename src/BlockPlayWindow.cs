using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stops play with a message (maintenance, first run needs a connection...); with a retry button
/// when the cause may go away.
/// </summary>
public class BlockPlayWindow : FENLAREXWindow
{
    public Text titleText;
    public Text messageText;
    public RebornButton retryButton;

    protected override void Awake()
    {
        base.Awake();
        this.closeIfBackgroundIsClicked = false;
        if (this.retryButton != null)
        {
            this.retryButton.OnClickEvent += this.HandleRetry;
        }
    }

    public void Open(string _title, string _message, bool _canRetry)
    {
        this.titleText.text = _title;
        this.titleText.ArabicFix();
        this.messageText.text = _message;
        this.messageText.ArabicFix();
        if (this.retryButton != null)
        {
            this.retryButton.gameObject.SetActive(_canRetry);
        }
        base.Open();
    }

    public void Close()
    {
        base.Close(false);
    }

    /// <summary>
    /// Runs the start-up checks again.
    /// </summary>
    private void HandleRetry(GameObject _source)
    {
        this.Close();
        GameFSM.Instance.PartialInitBoostrap("Retry after blocked play");
    }
}
