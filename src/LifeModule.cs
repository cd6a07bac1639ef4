using System;
using UnityEngine;

/// <summary>
/// A fighter's life: maximum, current value and the share of the maximum it can still reach
/// (the clamp left by old wounds). Raises OnLifeChange on every change and OnKill, with the dead
/// object, when life first drops to zero or below.
/// </summary>
public class LifeModule : MonoBehaviour
{
    public delegate void KilledHandler(GameObject _who);

    public event KilledHandler OnKill;
    public event Action<LifeModule, float, float, float> OnLifeChange;

    public bool invulnerable;
    public float maxLife;
    public float currentLife;

    [SerializeField]
    private float maxLifeClamp = 1f;

    public void SetMaxLife(float _maxLife)
    {
        this.maxLife = _maxLife;
        this.currentLife = _maxLife;
    }

    /// <summary>
    /// Limits the reachable life to a share (0..1) of the maximum.
    /// </summary>
    public void ClampMaxLife(float _normalizedMaxLife)
    {
        this.maxLifeClamp = Mathf.Clamp01(_normalizedMaxLife);
        if (this.currentLife > this.GetReachableLife())
        {
            this.SetLife(this.GetReachableLife());
        }
    }

    public float GetMaxLifeClamp()
    {
        return this.maxLifeClamp;
    }

    /// <summary>
    /// Sets the life to a share (0..1) of the maximum, never above the clamp.
    /// </summary>
    public void SetLifeProgress(float _progress)
    {
        this.SetLife(Mathf.Min(this.maxLife * _progress, this.GetReachableLife()));
    }

    public void SetLife(float _life)
    {
        this.ChangeLife(_life);
    }

    public float GetCurrentLife()
    {
        return this.currentLife;
    }

    public float GetPercentage()
    {
        if (this.maxLife <= 0f)
        {
            return 0f;
        }
        return this.currentLife / this.maxLife;
    }

    public bool IsDead()
    {
        return this.currentLife <= 0f;
    }

    public bool LifeIsMax()
    {
        return this.currentLife >= this.GetReachableLife();
    }

    public void AddLife(float _life)
    {
        if (this.IsDead())
        {
            return;
        }
        this.ChangeLife(Mathf.Min(this.currentLife + _life, this.GetReachableLife()));
    }

    /// <summary>
    /// Lowers the life by the amount (a negative amount heals, up to the reachable life).
    /// </summary>
    public void DoDamage(float _damage)
    {
        // An invulnerable fighter absorbs damage; healing still reaches it.
        if (this.IsDead() || (this.invulnerable && _damage > 0f))
        {
            return;
        }
        float newLife = this.currentLife - _damage;
        if (_damage < 0f)
        {
            newLife = Mathf.Min(newLife, this.GetReachableLife());
        }
        this.ChangeLife(newLife);
    }

    private float GetReachableLife()
    {
        return this.maxLife * this.maxLifeClamp;
    }

    private void ChangeLife(float _newLife)
    {
        bool wasAlive = this.currentLife > 0f;
        float previous = this.currentLife;
        this.currentLife = _newLife;

        if (this.OnLifeChange != null)
        {
            this.OnLifeChange(this, this.currentLife, previous, this.GetPercentage());
        }

        if (wasAlive && this.currentLife <= 0f && this.OnKill != null)
        {
            this.OnKill(this.gameObject);
        }
    }
}
