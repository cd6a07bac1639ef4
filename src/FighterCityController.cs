using UnityEngine;

/// <summary>
/// A fighter shown outside combat (city, windows): its city sounds and effects, its idle
/// animation, and looking at a camera or any other target.
/// </summary>
public class FighterCityController : MonoBehaviour
{
    public FXHitContainerCity fxContainer;

    private FighterIK fighterIK;

    public void Initialize()
    {
        Animator animator = this.GetComponent<Animator>();
        if (animator != null)
        {
            animator.enabled = true;
            animator.applyRootMotion = false;
        }
        this.fighterIK = this.GetComponent<FighterIK>();
        if (this.fighterIK != null)
        {
            this.fighterIK.ToggleIK(false);
        }
    }

    /// <summary>
    /// Turns the fighter's head to the target; a null target stops looking.
    /// </summary>
    public void ToogleLookAt(Transform _target)
    {
        if (this.fighterIK == null)
        {
            this.fighterIK = this.GetComponent<FighterIK>();
        }
        if (this.fighterIK == null)
        {
            return;
        }
        if (_target != null)
        {
            this.fighterIK.SetTarget(_target, true);
        }
        this.fighterIK.ToggleIK(_target != null);
    }
}
