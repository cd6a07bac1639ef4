/*
 * Displays one recovery snapshot as a list row showing level, fame, prestige, power, local date
 * and sent state, and offers send, edit and raw-data actions. RefreshContent also
 * test-deserializes the snapshot into the static GameData shared with the edit panel. A failed
 * test shows an error image, disables Send and Edit, and replaces the shared GameData with a new
 * instance. The row's height toggles between its layout height and that height times
 * expansionFactor. The edit action opens a panel found through IRefreshContent and hands it this
 * row's record.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;

[RequireComponent(typeof(LayoutElement))]
public class UIRecoverySystemItem : MonoBehaviour, IRefreshContent {

    #region STATIC FIELDS

    /// <summary>
    /// One GameData object is shared by every row and by the edit panel; each validation
    /// deserializes into it, so it holds whichever snapshot was processed last.
    /// </summary>
    public static GameData gameDataTest;

    #endregion

    #region STATIC PROPERTIES

    #endregion

    #region STATIC METHODS

    #endregion

    #region EVENTS

    #endregion

    #region EVENT HANDLERS

    #endregion

    [SerializeField]
    private Button sendButton;
    [SerializeField]
    private Button editButton;
	[SerializeField]
    private GameObject sentObj;

    [SerializeField]
    private Text levelText;
    [SerializeField]
    private Text fameText;
    [SerializeField]
    private Text prestigeText;
    [SerializeField]
    private Image prestigeImage;
    [SerializeField]
    private GameObject prestigeSpacing;
    [SerializeField]
    private Text powerText;
    [SerializeField]
    private Text dateText;

    [SerializeField]
    private GameObject dataPopup;
    [SerializeField]
    private Text dataPopupText;
    [SerializeField]
    private GameObject editPopup;

    [SerializeField]
    private GameObject confirmationPopup;
    [SerializeField]
    private Button confirmationButton;
    [SerializeField]
    private Text confirmationText;

    [SerializeField]
    private Image errorImage;
    [SerializeField]
    private Image changesImage;

    private OnlineMessageRecoveryData data;
    private LayoutElement layoutElement;

    [SerializeField]
    private float expansionFactor = 2f;
    /// <summary>
    /// Stores the collapsed height; Awake overwrites the 90 default with the LayoutElement's
    /// preferred height.
    /// </summary>
    private float preferredHeight = 90f;

    #region PUBLIC METHODS

    private void Awake() {
        this.layoutElement = this.GetComponent<LayoutElement>();
        this.preferredHeight = this.layoutElement.preferredHeight;
    }

    /// <summary>
    /// The popup's RefreshRows calls this with no payload to redraw the record already held. A
    /// payload that is not an OnlineMessageRecoveryData sets data to null, and nothing is drawn.
    /// </summary>
    public void RefreshContent(object payload = null) {
        // The first row to refresh creates the shared GameData.
        if (gameDataTest == null) {
            ReloadGameData();
        }

        if (payload != null) {
            this.data = payload as OnlineMessageRecoveryData;
        }

        if (this.data != null) {
            this.levelText.text = this.data.HqLevel.ToString();
            this.fameText.text = this.data.Fame.ToString();
            this.prestigeText.text = this.data.Prestige.ToString();
            this.powerText.text = this.data.Power.ToString();
            
            // The timestamp is converted from epoch time, moved to local time and formatted with
            // the current culture's full date-time pattern.
            DateTime date = GameSparksManager.EpochToDateTime(this.data.Timestamp).ToLocalTime();
            this.dateText.text = date.ToString(CultureInfo.CurrentCulture.DateTimeFormat.FullDateTimePattern);

            this.changesImage.enabled = this.data.HasChanges;
            // The prestige text and icon are shown only when prestige is above zero.
            this.prestigeText.gameObject.SetActive(this.data.Prestige > 0);
            this.prestigeImage.gameObject.SetActive(this.data.Prestige > 0);
	        this.sendButton.gameObject.SetActive(!this.data.WasSent);
			this.sentObj.gameObject.SetActive(this.data.WasSent);

            // Validation runs on every refresh that has data; on success it leaves the shared
            // GameData holding this snapshot.
            ValidateGameData(this.data.Base64);
        }
    }

    #region LOCAL UI

    /// <summary>
    /// Example: with a layout height of 90 and an expansionFactor of 2, expanding sets 180 and
    /// collapsing sets 90 again.
    /// </summary>
    public void OnToggle(bool state) {
        if (state) {
            this.layoutElement.preferredHeight = this.preferredHeight * this.expansionFactor;
        }else{
            this.layoutElement.preferredHeight = this.preferredHeight;
        }
    }

    /// <summary>
    /// Follows the same confirmation flow as the edit panel, but uses this row's own popup fields.
    /// </summary>
    public void OnSendButton() {
        if (this.data != null && !String.IsNullOrEmpty(this.data.Base64)) {
            this.confirmationPopup.SetActive(true);
            this.confirmationText.text = "SEND";
            this.confirmationButton.onClick.RemoveAllListeners();
            this.confirmationButton.onClick.AddListener(this.OnSendConfirmation);
        }
    }

    public void OnSendConfirmation() {
        this.confirmationPopup.SetActive(false);
        this.confirmationButton.onClick.RemoveAllListeners();
        if (this.data != null && !String.IsNullOrEmpty(this.data.Base64)) {
            this.sendButton.interactable = false;
            // Send stays disabled while the request runs and is re-enabled only on failure.
            FENLAREXOnlineManager.Instance.SendRecoverySnapshot(this.data.PlayerID, this.data.Base64, this.data.HqLevel, this.data.Fame, this.data.Prestige, this.data.Power, this.data.Progress, this.data.CityLevel, this.data.Timestamp, success => {
                if (!success) {
                    this.sendButton.interactable = true;
                }else{
                    this.data.WasSent = true;
                    this.sendButton.gameObject.SetActive(false);
                    this.sentObj.gameObject.SetActive(true);
                }
            });
        }
    }

    public void OnEditButton() {
        this.editPopup.SetActive(true);
        // The record is passed as the payload; if the popup has no IRefreshContent component, it
        // is shown unchanged.
        IRefreshContent component = this.editPopup.GetComponent<IRefreshContent>();
        if (component != null) {
            component.RefreshContent(this.data);
        }
    }

    public void OnDataButton() {
        this.dataPopup.SetActive(true);
        // The raw Base64 string is shown as is; a missing record or an empty string shows <EMPTY>.
        if (this.data != null && !String.IsNullOrEmpty(this.data.Base64)) {
            this.dataPopupText.text = this.data.Base64;
        }else{
            this.dataPopupText.text = "<EMPTY>";
        }
    }

    #endregion

    #endregion

    /// <summary>
    /// The error image is cleared first and set again only if Deserialize returns false or throws;
    /// a valid snapshot leaves Send and Edit as they were.
    /// </summary>
    private void ValidateGameData(string base64) {
        this.errorImage.enabled = false;
        bool isInvalid = true;
        try {
            if (!gameDataTest.Deserialize(base64)) {
                this.SetInvalid(isInvalid);
            }
        }

        catch (Exception e) {
            this.SetInvalid(isInvalid);
        }
    }

    private void ReloadGameData() {
        gameDataTest = new GameData();
    }

    /// <summary>
    /// With the default arguments, a failure also replaces the shared GameData with a new empty
    /// instance, discarding whatever was deserialized into it.
    /// </summary>
    private void SetInvalid(bool isInvalid = true, bool gameDataCorrupted = true) {
        this.errorImage.enabled = isInvalid;
        this.sendButton.interactable = !isInvalid;
        this.editButton.interactable = !isInvalid;

        if (isInvalid) {
            if (gameDataCorrupted) {
                ReloadGameData();
            }
        }
    }
}
