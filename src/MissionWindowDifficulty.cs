/*
 * One selectable difficulty entry for a campaign match. Initialize asks game progress whether its
 * difficulty is available, already played or disabled, sets the button and dot icons to match, and
 * shows the match's total power for that difficulty. A click highlights the entry, raises
 * OnDifficultyClicked with its difficulty and plays a short scale pulse. Clearing the highlight is
 * left to whoever calls Unselect.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class MissionWindowDifficulty : MonoBehaviour
{
    public RebornButton rebornButton = null;
    public GameObject[] dots = null;
    public MatchDifficulties difficulty = MatchDifficulties.NONE;
    public GameObject selectedBackground = null;
    public GameObject circleParent = null;
    public Text power = null;

    public event Action<MatchDifficulties> OnDifficultyClicked;

    void OnEnable()
    {
        rebornButton.OnClickEvent += HandleOnClickEvent;
    }

    void OnDisable()
    {
        rebornButton.OnClickEvent -= HandleOnClickEvent;
    }

    public void Initialize(CampaignMatch _match)
    {
        // A state outside these three cases leaves the button and dots as they were.
        switch (GameFSM.gameData.progress.IsDifficultyUnlocked(_match, difficulty))
        {
            case GameProgress.CampaignMissionState.AVAILABLE:
                Available();
                break;
            case GameProgress.CampaignMissionState.ALREADY_PLAYED:
                AlreadyPlayed();
                break;
            case GameProgress.CampaignMissionState.DISABLED:
                Disabled();
                break;
        }

        power.text = _match.GetTotalPower(difficulty).ToString();
    }

    public void Disabled()
    {
        rebornButton.interactable = false;
        ToggleDots(false);
    }

    public void Available()
    {
        rebornButton.interactable = true;
        ToggleDots(false);
    }

    public void AlreadyPlayed()
    {
        rebornButton.interactable = true;
        ToggleDots(true);
    }

    /// <summary>
    /// Each dot needs at least two children: child 0 is shown when the difficulty is not yet
    /// played, and child 1 when it has already been played.
    /// </summary>
    void ToggleDots(bool _toggle)
    {
        if (_toggle)
        {
            foreach (GameObject dot in dots)
            {
                dot.transform.GetChild(0).gameObject.SetActive(false);
                dot.transform.GetChild(1).gameObject.SetActive(true);
            }
        }
        else
        {
            foreach (GameObject dot in dots)
            {
                dot.transform.GetChild(0).gameObject.SetActive(true);
                dot.transform.GetChild(1).gameObject.SetActive(false);
            }
        }
    }

    void HandleOnClickEvent(GameObject _source)
    {
        Select();

        if (OnDifficultyClicked != null)
            OnDifficultyClicked(difficulty);

        // Scales to 0.8 and back over two 0.1-second yoyo loops. The IsTweening check stops rapid
        // clicks from stacking pulses.
        if (!DOTween.IsTweening(circleParent.transform))
            circleParent.transform.DOScale(Vector3.one * 0.8f, 0.1f).SetLoops(2, LoopType.Yoyo);
    }

    public void Select()
    {
        selectedBackground.gameObject.SetActive(true);
    }

    public void Unselect()
    {
        selectedBackground.gameObject.SetActive(false);
    }
}
