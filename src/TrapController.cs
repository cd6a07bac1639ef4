using System.Collections;
using UnityEngine;

/// <summary>
/// A trap standing on a grid cell (spikes, pits...). Fighters entering its cell take the trap
/// damage of the match level and may get its damage condition. At the end of the combat, or when
/// a body falls into it, the trap stops and hides.
/// </summary>
public class TrapController : MonoBehaviour
{
    public DamageCondition.DamageConditionSerializable damageCondition;

    [SerializeField]
    private float hideTime = 1f;

    public bool Stopped { get; private set; }

    public float GetDamage()
    {
        return CombatManager.Instance.GetTrapsDamage();
    }

    /// <summary>
    /// Stops the trap's animation and particles and hides it, at once or after the hide time.
    /// </summary>
    public void StopAndHideTrap(bool _immediate = false)
    {
        if (this.Stopped)
        {
            return;
        }
        this.Stopped = true;

        Animator animator = this.GetComponentInChildren<Animator>();
        if (animator != null)
        {
            animator.enabled = false;
        }
        foreach (ParticleSystem particles in this.GetComponentsInChildren<ParticleSystem>())
        {
            particles.Stop();
        }

        if (_immediate || !this.gameObject.activeInHierarchy)
        {
            this.gameObject.SetActive(false);
        }
        else
        {
            this.StartCoroutine(this.HideAfterDelay());
        }
    }

    private IEnumerator HideAfterDelay()
    {
        yield return new WaitForSeconds(this.hideTime);
        this.gameObject.SetActive(false);
    }
}
