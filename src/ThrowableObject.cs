/*
 * Throw arms the object, and Update then steers it every frame toward a target point that is read
 * fresh each time, so it follows a moving target. The hit flag stops all further movement once
 * OnCollision has fired, and only a single time.
 */
using System;
using UnityEngine;

/// <summary>
/// An object a fighter throws with a skill (axe, spear, net...): once thrown it flies to the
/// target's body, spinning, raises OnCollision with the target when it gets there, and then
/// disappears.
/// </summary>
public class ThrowableObject : MonoBehaviour
{
    public event Action<AbstractFighter> OnCollision;

    [SerializeField]
    private float speed = 12f;
    [SerializeField]
    private float spinSpeed = 720f;
    [SerializeField]
    private float timeToDestroyAfterHit = 0.5f;

    public bool IsThrowed { get; private set; }

    private AbstractFighter target;
    private bool hit;

    public void Throw(AbstractFighter _executer, AbstractFighter _target)
    {
        this.target = _target;
        this.IsThrowed = true;
        this.hit = false;
        // Passing true keeps the world pose, so the flight starts from where the object was held.
        this.transform.SetParent(null, true);
        Vector3 direction = this.GetTargetPoint() - this.transform.position;
        // LookRotation of a zero vector is skipped when the object already sits on the target
        // point.
        if (direction.sqrMagnitude > 0f)
        {
            this.transform.rotation = Quaternion.LookRotation(direction);
        }
    }

    private void Update()
    {
        if (!this.IsThrowed || this.hit)
        {
            return;
        }
        // If the target is destroyed, the projectile is removed without raising OnCollision.
        if (this.target == null)
        {
            Destroy(this.gameObject);
            return;
        }

        Vector3 targetPoint = this.GetTargetPoint();
        this.transform.position = Vector3.MoveTowards(this.transform.position, targetPoint, this.speed * Time.deltaTime);
        this.transform.Rotate(Vector3.right, this.spinSpeed * Time.deltaTime, Space.Self);

        // A squared distance under 0.01 means within 0.1 units of the point.
        if ((this.transform.position - targetPoint).sqrMagnitude < 0.01f)
        {
            this.hit = true;
            if (this.OnCollision != null)
            {
                this.OnCollision(this.target);
            }
            Destroy(this.gameObject, this.timeToDestroyAfterHit);
        }
    }

    private Vector3 GetTargetPoint()
    {
        Transform hips = this.target.GetHips();
        // Without hips, it aims one unit above the fighter's root.
        return hips != null ? hips.position : this.target.MyTransform.position + Vector3.up;
    }
}
