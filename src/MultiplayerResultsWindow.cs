/*
 * Fills a results window from the match results MultiplayerEventsController reports. Open sets the
 * title, rebuilds one row per result and only then shows the window. Rebuilding destroys the
 * previous rows, so reopening never stacks lines. The revenges map ties each revenge button's
 * GameObject to its result, and a click looks the result up there, closes the window and starts
 * the revenge combat.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The results of the player's multiplayer matches fought while away; with new ones it says so.
/// Each result is a line (attacker, won or lost); a lost defence not avenged yet offers revenge.
/// </summary>
public class MultiplayerResultsWindow : FENLAREXWindow
{
    public Text titleText;
    public Transform resultsContent;
    public Text resultLabelTemplate;
    public RebornButton revengeButtonTemplate;

    /// <summary>
    /// Every clone made by ListResults, labels and buttons alike, so that the next rebuild can
    /// destroy them all.
    /// </summary>
    private readonly List<GameObject> rows = new List<GameObject>();
    private readonly Dictionary<GameObject, MatchResultSummary> revenges = new Dictionary<GameObject, MatchResultSummary>();

    public void Open(bool _newOnes)
    {
        this.titleText.text = RebornLocalization.Get(_newOnes ? "MULTIPLAYER_NEW_RESULTS" : "MULTIPLAYER_RESULTS");
        this.titleText.ArabicFix();
        // Results are listed before base.Open, so the window never appears with the old rows.
        this.ListResults(MultiplayerEventsController.Instance.GetMatchResults());
        base.Open();
        EventTracker.Instance.UIInteraction("View", this.name, _newOnes ? "New" : "All");
    }

    private void ListResults(List<MatchResultSummary> _results)
    {
        foreach (GameObject row in this.rows)
        {
            Destroy(row);
        }
        this.rows.Clear();
        this.revenges.Clear();
        // The templates stay hidden in the list, and each clone is switched on by hand.
        this.resultLabelTemplate.gameObject.SetActive(false);
        this.revengeButtonTemplate.gameObject.SetActive(false);

        string myId = GameFSM.userSaveGame.GetUserInfo().GetUserId();
        foreach (MatchResultSummary result in _results)
        {
            // Any result whose winner is not this user counts as a lost defence, so revenge is
            // offered only where the other side won.
            bool lost = result.winnerId != myId;
            Text label = Instantiate(this.resultLabelTemplate, this.resultsContent, false);
            label.text = result.attacker.name + ": " + RebornLocalization.Get(lost ? "MULTIPLAYER_RESULT_DEFENSE_LOST" : "MULTIPLAYER_RESULT_DEFENSE_WON");
            label.ArabicFix();
            label.gameObject.SetActive(true);
            this.rows.Add(label.gameObject);
            // A revengeTaken of 0 means revenge is still open; for example, a loss with
            // revengeTaken 1 gets its line but no button.
            if (lost && result.revengeTaken == 0)
            {
                RebornButton revenge = Instantiate(this.revengeButtonTemplate, this.resultsContent, false);
                revenge.gameObject.SetActive(true);
                revenge.OnClickEvent += this.Revenge_OnClickEvent;
                this.revenges[revenge.gameObject] = result;
                this.rows.Add(revenge.gameObject);
            }
        }
    }

    private void Revenge_OnClickEvent(GameObject _source)
    {
        MatchResultSummary result = this.revenges[_source];
        this.Close();
        GameFSM.Instance.GoToRevengeCombat(result);
    }
}
