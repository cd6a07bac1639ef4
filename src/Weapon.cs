using UnityEngine;

/// <summary>
/// The weapon part of an equipped item: where its striking point is, and the swing trail that
/// follows the owner's attack animations.
/// </summary>
public class Weapon : MonoBehaviour
{
    public Transform handAnchor;
    public Transform hitPoint;
    public WeaponTrailEffect trailEffect;

    public void Initialize(AnimationNotifier _notifier)
    {
        if (this.trailEffect != null)
        {
            this.trailEffect.Initialize(_notifier, this.handAnchor != null ? this.handAnchor : this.transform, this.hitPoint);
        }
    }

    /// <summary>
    /// The striking point dropped onto the floor, where hit effects land.
    /// </summary>
    public Vector3 GetHitPointFloorProjection()
    {
        Vector3 point = this.hitPoint != null ? this.hitPoint.position : this.transform.position;
        point.y = 0f;
        return point;
    }
}
