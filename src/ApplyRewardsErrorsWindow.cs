/*
 * Shows a list of reward errors and reports the player's choice. Open adds one copy of the
 * template text per error under the template's parent, then subscribes the two buttons. Either
 * button passes true or false to the stored callback and then calls Close, which unsubscribes,
 * destroys the copies and hides the window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ApplyRewardsErrorsWindow : MonoBehaviour {

    public RebornButton claimAnyway;
    public RebornButton notNow;
    public Text referenceErrorText;

    private Action<bool> claimResultCallback;

    private List<Text> errorTextCopies = new List<Text>();

    public void Open(string[] errors, Action<bool> _claimResult) {
        gameObject.SetActive(true);
        claimResultCallback = _claimResult;

        // The template is switched on only while copying so that each copy starts active; it is
        // hidden again right after the loop.
        referenceErrorText.gameObject.SetActive(true);
        foreach (var err in errors) {
            var copy = Instantiate<Text>(referenceErrorText);
            copy.transform.SetParent(referenceErrorText.transform.parent, false);
            copy.text = "- " + err;
            errorTextCopies.Add(copy);
        }
        referenceErrorText.gameObject.SetActive(false);

        claimAnyway.OnClickEvent += ClaimAnyway;
        notNow.OnClickEvent += NotNow;

        EventTracker.Instance.UIInteraction("ClaimPendingRewards", "No space","Error");
    }

    private void NotNow(GameObject _source) {
        claimResultCallback(false);
        Close();
    }

    private void ClaimAnyway(GameObject _source) {
        claimResultCallback(true);
        Close();
    }

    public void Close() {
        claimAnyway.OnClickEvent -= ClaimAnyway;
        notNow.OnClickEvent -= NotNow;

        foreach (var copyTxt in errorTextCopies) {
            Destroy(copyTxt.gameObject);
        }
        errorTextCopies.Clear();

        gameObject.SetActive(false);
    }
}
