using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The store message panel: "contacting the store" while a purchase or a restore is under way,
/// closed when the store answers, or the failure text with a close button.
/// </summary>
public class GenericMesageWindows : MonoBehaviour
{
    [SerializeField] private GameObject contactingGroup;
    [SerializeField] private Text contactingText;
    [SerializeField] private GameObject failedGroup;
    [SerializeField] private Text failedText;
    [SerializeField] private RebornButton closeButton;

    private void OnEnable()
    {
        this.closeButton.OnClickEvent += this.HandleCloseClicked;
    }

    private void OnDisable()
    {
        this.closeButton.OnClickEvent -= this.HandleCloseClicked;
    }

    /// <summary>
    /// loadingMessage: restoring purchases rather than buying.
    /// </summary>
    public void SendContactingMSG(bool loadingMessage)
    {
        this.gameObject.SetActive(true);
        this.failedGroup.SetActive(false);
        this.contactingGroup.SetActive(true);
        this.contactingText.text = RebornLocalization.Get(loadingMessage ? "STORE_RESTORING_MSG" : "STORE_CONTACTING_MSG");
        this.contactingText.ArabicFix();
    }

    /// <summary>
    /// The store has answered: the contacting message closes.
    /// </summary>
    public void SendMsgSuccess()
    {
        this.contactingGroup.SetActive(false);
        this.gameObject.SetActive(false);
    }

    public void SendMsgFailed(string _log)
    {
        this.gameObject.SetActive(true);
        this.contactingGroup.SetActive(false);
        this.failedGroup.SetActive(true);
        this.failedText.text = _log;
    }

    private void HandleCloseClicked(GameObject _source)
    {
        this.gameObject.SetActive(false);
    }
}
