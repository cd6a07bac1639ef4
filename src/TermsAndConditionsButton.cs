/*
 * Opens a help FAQ section, identified by a fixed id, when the button on the same object is
 * clicked. The click handler is attached only while enabled and is skipped if Awake found no
 * RebornButton.
 */
using UnityEngine;

public class TermsAndConditionsButton : MonoBehaviour {

    private RebornButton rebornButton;

    readonly string TERMS_AND_CONDITIONS_ID = "55";

    private void Awake()
    {
        this.rebornButton = GetComponent<RebornButton>();
    }

    void OnEnable() {
        if (rebornButton != null) {
            this.rebornButton.OnClickEvent += RebornButton_OnClickEvent;
        }
    }

    private void OnDisable() {
        if (this.rebornButton != null) {
            this.rebornButton.OnClickEvent -= RebornButton_OnClickEvent;
        }
    }

    private void RebornButton_OnClickEvent(GameObject _source) {
        GameFSM.Instance.HelpShiftProperty.ShowFAQSection(TERMS_AND_CONDITIONS_ID);
    }
}
