/*
 * Edits one recovery snapshot by loading its Base64 save into the shared GameData, applying
 * developer actions to it and keeping a colored change log. RefreshContent deserializes the
 * payload and reinitializes the resource and orb managers. Each edit goes through ChangeMade,
 * which enables Save and disables Send until the next save. OnSaveButton serializes GameData back
 * into the record with a copy of the log, and sending goes through a confirmation popup to
 * FENLAREXOnlineManager. After a save or send, the parent popup's rows are refreshed and this
 * panel's snapshot is reloaded.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class UIRecoveryEditPanel : MonoBehaviour, IRefreshContent {

    #region INNER CLASS

    /// <summary>
    /// LogChange writes every value except None, lowercased, into a rich-text color tag; for
    /// example Orange gives &lt;color=orange&gt;text&lt;/color&gt;.
    /// </summary>
    private enum LogColor { None, Yellow, Orange, Green, Purple, Red };

    [Serializable]
    private class OverviewBlock {
        public Text label1;
        public Text changeLogText;
    }

    [Serializable]
    private class ConfirmationPopup {
        /// <summary>
        /// A elérendő cél címe
        /// </summary>
        public Text title;
        /// <summary>
        /// A gomb, amihez a callback függ
        /// </summary>
        public Button button;
        /// <summary>
        /// A fő objektum, ami tartalmazza
        /// </summary>
        public GameObject gameObject;

        /// <summary>
        /// Shows the popup with msg and makes callback the button's only listener, replacing any
        /// earlier one.
        /// </summary>
        public void Open(string msg, UnityEngine.Events.UnityAction callback) {
            this.gameObject.SetActive(true);
            this.title.text = msg;
            this.button.onClick.RemoveAllListeners();
            this.button.onClick.AddListener(callback);
        }
    }

    #endregion

    #region STATIC METHODS

    /// <summary>
    /// Reads the static instance owned by UIRecoverySystemItem, so this panel and every row work on
    /// one shared GameData object.
    /// </summary>
    private GameData gameData { get { return UIRecoverySystemItem.gameDataTest; } }

    #endregion

    #region STATIC FIELDS

    #endregion

    #region STATIC PROPERTIES

    #endregion

    #region EVENTS

    #endregion

    #region EVENT HANDLERS

    #endregion

    [SerializeField]
    private OverviewBlock overview = new OverviewBlock();

    [SerializeField]
    private Button saveButton;

    [SerializeField]
    private Button sendButton;
    [SerializeField]
    private GameObject sentObj;

    [SerializeField]
    private ConfirmationPopup confirmationPopup;

    /// <summary>
    /// Holds the record being edited; a save writes its d, ChangeLog, HqLevel and WasSent fields.
    /// </summary>
    private OnlineMessageRecoveryData data;
    private List<string> changeLog = new List<string>();
    /// <summary>
    /// True from the first edit until the next save or refresh; it gates the Save button and the
    /// unsaved-changes prompt on close.
    /// </summary>
    private bool anyChanges;

    #region PUBLIC METHODS
    
    public void RefreshContent(object payload) {
        this.changeLog = new List<string>();
        // The payload is cast with as, so a null or other payload leaves the overview labels and
        // Send state untouched.
        this.data = payload as OnlineMessageRecoveryData;
        
		try{
            gameData.Deserialize(this.data.Base64);
			FENLAREXResourcesManager.Instance.Initialize(gameData);
            OrbManager.Instance.Initialize(gameData);
		}
		
		catch(Exception e){}

        if (this.data != null) {
            this.overview.label1.text = this.data.ToString();
            this.changeLog = this.data.ChangeLog;
            this.RebuildChangeLog();
			this.sendButton.gameObject.SetActive(!this.data.WasSent);
			this.sentObj.gameObject.SetActive(this.data.WasSent);
        }

        // Resets the edit state: Save stays off until a change is made, and Send is on.
        this.anyChanges = false;
        this.saveButton.interactable = false;
        this.sendButton.interactable = true;
    }

    #region LOCAL UI

    /// <summary>
    /// Every edit action calls this; the log line is optional, but the dirty flag and the button
    /// swap always happen.
    /// </summary>
    private void ChangeMade(string logStr = null, LogColor color = LogColor.None) {
        if (!String.IsNullOrEmpty(logStr)) {
            this.LogChange(logStr, color);
        }
        this.anyChanges = true;
        this.saveButton.interactable = true;
        this.sendButton.interactable = false;
    }

    private void LogChange(string logStr, LogColor color = LogColor.None) {
        if (color != LogColor.None) {
            logStr = String.Format("<color={0}>{1}</color>", color.ToString().ToLower(), logStr);
        }

        // The same formatted line is not added twice, so repeating an action leaves one entry;
        // because the match includes the color tag, the same text in another color counts as new.
        if (!this.changeLog.Contains(logStr)) {
            this.changeLog.Add(logStr);
        }
        this.RebuildChangeLog();
    }

    /// <summary>
    /// Joins the entries with newlines and puts none after the last; an empty log clears the text.
    /// </summary>
    private void RebuildChangeLog() {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < this.changeLog.Count; i++) {
            sb.Append(this.changeLog[i]);
            if (i < this.changeLog.Count - 1) {
                sb.Append("\n");
            }
        }
        this.overview.changeLogText.text = sb.ToString();
    }

    /// <summary>
    /// Does nothing without unsaved changes. If serialization throws or gives an empty string, the
    /// record is left as it was, but the dirty state is still cleared and Send is shown again.
    /// </summary>
    public void OnSaveButton() {
        if (this.anyChanges) {
            string result = null;
            
			try{
                result = gameData.Serialize();
			}
			
			catch(Exception e){
				result = null;
			}

            if (!String.IsNullOrEmpty(result)) {
                this.data.d = result;
                // The log is copied entry by entry so the record keeps its own list, separate from
                // the working log.
                List<string> newLog = new List<string>();
                for (int i = 0; i < this.changeLog.Count; i++) {
                    newLog.Add(String.Copy(this.changeLog[i]));
                }

                this.data.ChangeLog = newLog;
                this.data.HqLevel = gameData.GetHqLevel();
                this.data.WasSent = false;
                
				// Refreshing the rows deserializes each row's snapshot into the shared GameData,
				// so the saved result is loaded again right after to restore this panel's data.
				this.RefreshRows();

				try{
                    gameData.Deserialize(result);
					FENLAREXResourcesManager.Instance.Initialize(gameData);
                    OrbManager.Instance.Initialize(gameData);
				}
				
				catch(Exception e){}
            }
            this.anyChanges = false;
            this.saveButton.interactable = false;
            this.sendButton.interactable = true;
			this.sentObj.SetActive(false);
			this.sendButton.gameObject.SetActive(true);
        }

    }

    /// <summary>
    /// Asks for confirmation only when the record has Base64 data; confirming calls
    /// OnSendConfirmation.
    /// </summary>
    public void OnSendButton() {
        if (this.data != null && !String.IsNullOrEmpty(this.data.Base64)) {
            this.confirmationPopup.gameObject.SetActive(true);
            this.confirmationPopup.title.text = "SEND";
            this.confirmationPopup.button.onClick.RemoveAllListeners();
            this.confirmationPopup.button.onClick.AddListener(this.OnSendConfirmation);
        }
    }

    public void OnCloseButton() {
        if (this.anyChanges) {
            // With unsaved changes, closing asks first; confirming closes without saving, and the
            // edits remain in the shared GameData.
            this.confirmationPopup.Open("UNSAVED CHANGES!", this.CloseNow);
        }else{
            this.CloseNow();
        }
    }

    /// <summary>
    /// Sets training to 5 and its lost date to one day from now in UTC for every fighter, then
    /// records the change as an orange log line.
    /// </summary>
    public void OnRefreshTrainingButton() {
        for (int i = 0; i < this.gameData.fighters.Count; i++) {
            FighterData fd = this.gameData.fighters[i];
            fd.training = 5;
            fd.trainingLostDate = DateTime.UtcNow.AddDays(1.0d);
        }

        this.ChangeMade("Training refreshed", LogColor.Orange);
    }

    #endregion

    private void CloseNow() {
        this.confirmationPopup.gameObject.SetActive(false);
        this.gameObject.SetActive(false);
    }

    public void OnSendConfirmation() {
        this.confirmationPopup.gameObject.SetActive(false);
        this.confirmationPopup.button.onClick.RemoveAllListeners();
        if (this.data != null && !String.IsNullOrEmpty(this.data.Base64)) {
            this.sendButton.interactable = false;
            // Send stays disabled while the request runs. A failure re-enables it; a success marks
            // the record as sent and swaps the button for the sent marker.
            FENLAREXOnlineManager.Instance.SendRecoverySnapshot(this.data.PlayerID, this.data.Base64, this.data.HqLevel, this.data.Fame, this.data.Prestige, this.data.Power, this.data.Progress, this.data.CityLevel, this.data.Timestamp, success => {
                if (!success) {
                    this.sendButton.interactable = true;
                }else{
                    this.data.WasSent = true;
                    this.sendButton.gameObject.SetActive(false);
                    this.sentObj.gameObject.SetActive(true);
                }
                // As after a save, the rows are refreshed and this panel's snapshot is
                // deserialized back into the shared GameData, overwriting what the rows left
                // there.
                this.RefreshRows();

				try{
                    gameData.Deserialize(this.data.Base64);
					FENLAREXResourcesManager.Instance.Initialize(gameData);
                    OrbManager.Instance.Initialize(gameData);
				}
				
				catch(Exception e){}
            });
        }
    }

    private void RefreshRows() {
        // The recovery popup is looked up among this panel's parents; if there is none, no rows
        // are refreshed.
        UIRecoverySystemPopup popup = this.GetComponentInParent<UIRecoverySystemPopup>();
        if (popup != null){
            popup.RefreshRows();
        }
    }

    #endregion
}
