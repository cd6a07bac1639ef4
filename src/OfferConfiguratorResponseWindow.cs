using GameSparks.Api.Responses;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Admin tool pop-up with the server's answer to a send: done, or the errors.
/// </summary>
public class OfferConfiguratorResponseWindow : MonoBehaviour
{
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text bodyText;
    [SerializeField]
    private Button closeButton;

    private void Awake()
    {
        if (this.closeButton != null)
        {
            this.closeButton.onClick.AddListener(() => this.gameObject.SetActive(false));
        }
    }

    public void Open(LogEventResponse _response)
    {
        this.Open(_response, true);
    }

    /// <summary>
    /// _sent false reports a failure even when the response itself has no errors.
    /// </summary>
    public void Open(LogEventResponse _response, bool _sent)
    {
        this.gameObject.SetActive(true);
        bool success = _sent && _response != null && !_response.HasErrors;
        if (this.titleText != null)
        {
            this.titleText.text = success ? "DONE" : "ERROR";
        }
        if (this.bodyText != null)
        {
            this.bodyText.text = (_response != null && _response.HasErrors) ? _response.Errors.JSON : string.Empty;
        }
    }
}
