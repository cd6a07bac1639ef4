using System;
using UnityEngine;

/// <summary>
/// A difficulty button of a multiplayer event entry: shows whether it is the chosen difficulty and
/// announces a click with its difficulty.
/// </summary>
public class OnlineDifficulty : MonoBehaviour
{
    public MatchDifficulties difficulty;
    public RebornButton button;
    public GameObject selectedMark;

    public event Action<MatchDifficulties> OnDifficultyClicked;

    private void Awake()
    {
        this.button.OnClickEvent += this.OnButtonTouch;
    }

    public void Toggle(bool _toggle)
    {
        this.gameObject.SetActive(_toggle);
    }

    public void Unselect()
    {
        if (this.selectedMark != null)
        {
            this.selectedMark.SetActive(false);
        }
    }

    private void OnButtonTouch(GameObject _source)
    {
        if (this.selectedMark != null)
        {
            this.selectedMark.SetActive(true);
        }
        if (this.OnDifficultyClicked != null)
        {
            this.OnDifficultyClicked(this.difficulty);
        }
    }
}
