/*
 * Looks up recovery snapshots for a player ID and lists each one as a UIRecoverySystemItem row
 * cloned from a hidden template. OnFindButton clears the old rows and blocks new searches while
 * the request is out. On reply it either shows the no-data text or builds the rows. RefreshRows
 * lets the edit panel redraw every row after it saves or sends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIRecoverySystemPopup : MonoBehaviour {

    [SerializeField]
    private Button findButton;

    [SerializeField]
    private UIRecoverySystemItem rowTemplate;
    [SerializeField]
    private Text noDataText;

    private string targetPlayerId;
    /// <summary>
    /// True while a lookup is pending; it keeps ID edits from re-enabling Find.
    /// </summary>
    private bool isBusy;
    private List<UIRecoverySystemItem> rows = new List<UIRecoverySystemItem>();

    private void Awake() {
        this.rowTemplate.gameObject.SetActive(false);
    }

    public void OnIDChanged(string id) {
        this.findButton.interactable = !String.IsNullOrEmpty(id) && !this.isBusy;
        this.targetPlayerId = id;
    }

    public void OnFindButton() {
        this.isBusy = true;
        this.noDataText.enabled = false;
        this.findButton.interactable = false;

        this.DestroyAllRows();

        // The reply re-enables Find; a failure, a null list or an empty list all show the no-data
        // text.
        FENLAREXOnlineManager.Instance.GetRecoveryData(this.targetPlayerId, (result, success) => {
            this.isBusy = false;
            this.findButton.interactable = true;
            if (!success || result == null || result.Count <= 0) {
                this.noDataText.enabled = true;
            }
            else {
                this.CreateRows(result);
            }
        });
    }

    public void RefreshRows() {
        for (int i = 0; i < this.rows.Count; i++) {
            this.rows[i].RefreshContent();
        }
    }

    private void CreateRows(List<OnlineMessageRecoveryData> result) {
        if (result != null && result.Count > 0) {
            for (int i = 0; i < result.Count; i++) {
                // Each clone is parented next to the template and activated only after its content
                // is set.
                GameObject obj = Instantiate(this.rowTemplate.gameObject, this.rowTemplate.transform.parent);
                if (obj != null) {
                    UIRecoverySystemItem item = obj.GetComponent<UIRecoverySystemItem>();
                    if (item != null) {
                        item.RefreshContent(result[i]);
                        item.gameObject.SetActive(true);
                        this.rows.Add(item);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each pass removes the row at i and steps i back to 0, so the loop keeps taking the first row
    /// until the list is empty.
    /// </summary>
    private void DestroyAllRows() {
        for (int i = 0; i < this.rows.Count; i++) {
            if (this.rows.Count > 0 && i >= 0) {
                UIRecoverySystemItem item = this.rows[i];
                this.rows.RemoveAt(i);

                Destroy(item.gameObject);
                i--;
            }
        }
    }
}
