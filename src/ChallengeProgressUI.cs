using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HUD counter of the challenges won towards the next harder challenge ("2/3" and a bar). A new
/// win flies an icon from the challenge on the map to the counter.
/// </summary>
public class ChallengeProgressUI : MonoBehaviour
{
    public Text progressTxt;
    public Image fillImg;
    public RectTransform flyingIcon;
    public float flyTime = 0.5f;

    private int target;
    private int current;

    public void Initialize(int _target, int _current)
    {
        this.target = _target;
        this.current = _current;
        if (this.flyingIcon != null)
        {
            this.flyingIcon.gameObject.SetActive(false);
        }
        this.Refresh();
    }

    /// <summary>
    /// Adds one win, after the icon has flown from the world position; then calls _onFinished.
    /// </summary>
    public void IncreaseProgress(Action _onFinished, Vector3 _fromWorldPosition)
    {
        if (this.flyingIcon == null || Camera.main == null)
        {
            this.AddOne(_onFinished);
            return;
        }

        this.flyingIcon.gameObject.SetActive(true);
        this.flyingIcon.position = Camera.main.WorldToScreenPoint(_fromWorldPosition);
        this.flyingIcon.DOMove(this.transform.position, this.flyTime).SetEase(Ease.InQuad).OnComplete(() =>
        {
            this.flyingIcon.gameObject.SetActive(false);
            this.AddOne(_onFinished);
        });
    }

    private void AddOne(Action _onFinished)
    {
        this.current = Mathf.Min(this.current + 1, this.target);
        this.Refresh();
        this.transform.DOPunchScale(Vector3.one * 0.2f, 0.3f, 1, 1f).OnComplete(() =>
        {
            if (_onFinished != null)
            {
                _onFinished();
            }
        });
    }

    private void Refresh()
    {
        if (this.progressTxt != null)
        {
            this.progressTxt.text = string.Format("{0}/{1}", this.current, this.target);
        }
        if (this.fillImg != null)
        {
            this.fillImg.fillAmount = this.target > 0 ? (float)this.current / this.target : 0f;
        }
    }
}
