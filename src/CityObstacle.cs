using DG.Tweening;
using UnityEngine;

/// <summary>
/// A scene obstacle (rock, tree...) that blocks grid cells until the player pays to remove it,
/// getting a resource reward. Needs the "CityObstacle" tag and a BoxCollider.
/// </summary>
public class CityObstacle : MonoBehaviour
{
    public int xSize = 1;
    public int ySize = 1;
    public FENLAREXResourcesCollection cost;
    public FENLAREXResourcesCollection resource;

    [Tooltip("Id kept in the save once removed; empty uses the name and position")]
    public string obstacleId;

    private Tween selectionTween;
    private Vector3 originalScale;

    void Awake()
    {
        this.originalScale = this.transform.localScale;
    }

    public string GetId()
    {
        if (!string.IsNullOrEmpty(this.obstacleId))
        {
            return this.obstacleId;
        }
        Vector3 p = this.transform.position;
        return string.Format("{0}_{1}_{2}", this.name, Mathf.RoundToInt(p.x), Mathf.RoundToInt(p.z));
    }

    /// <summary>
    /// A short bounce of the obstacle when it is selected.
    /// </summary>
    public void SelectionAnimation()
    {
        if (this.selectionTween != null)
        {
            this.selectionTween.Kill();
        }
        this.transform.localScale = this.originalScale;
        this.selectionTween = DOTween.Sequence()
            .Append(this.transform.DOScale(this.originalScale * 1.1f, 0.1f))
            .Append(this.transform.DOScale(this.originalScale, 0.15f));
    }
}
