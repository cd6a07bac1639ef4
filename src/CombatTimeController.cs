using System.Collections;
using UnityEngine;

/// <summary>
/// The combat's time scale: normal speed, double speed, or the slow motion of the tactic view
/// while the player aims a skill; plus pause and short slow-downs on heavy hits. Sits on the
/// CombatManager object.
/// </summary>
public class CombatTimeController : MonoBehaviour
{
    public enum CombatTimeControllerStates
    {
        NORMAL,
        X2,
        TACTIC_VIEW
    }

    [SerializeField]
    private float normalTimeScale = 1f;
    [SerializeField]
    private float x2TimeScale = 2f;
    [SerializeField]
    private float tacticViewTimeScale = 0.1f;

    private CombatTimeControllerStates currentState = CombatTimeControllerStates.NORMAL;
    private CombatTimeControllerStates previousState = CombatTimeControllerStates.NORMAL;
    private bool paused;
    private bool blocked;
    private Coroutine slowmoCoroutine;

    public CombatTimeControllerStates GetCurrentState()
    {
        return this.currentState;
    }

    public void ChangeToState(CombatTimeControllerStates _state)
    {
        this.ChangeToState(_state, false);
    }

    /// <summary>
    /// Changes the speed; while time is blocked only a forced change goes through (and unblocks).
    /// </summary>
    public void ChangeToState(CombatTimeControllerStates _state, bool _force)
    {
        if (this.blocked && !_force)
        {
            return;
        }
        if (_force)
        {
            this.blocked = false;
        }
        this.previousState = this.currentState;
        this.currentState = _state;
        this.StopSlowmo();
        this.ApplyTimeScale();
    }

    /// <summary>
    /// Goes back to the speed before the last change (leaving the tactic view).
    /// </summary>
    public void Restore()
    {
        this.ChangeToState(this.previousState);
    }

    public void Pause(bool _pause)
    {
        this.paused = _pause;
        this.StopSlowmo();
        this.ApplyTimeScale();
    }

    /// <summary>
    /// Sets normal speed and keeps it until a forced change (results screen).
    /// </summary>
    public void GuaranteeNormalTimeAndBlock()
    {
        this.ChangeToState(CombatTimeControllerStates.NORMAL, true);
        this.blocked = true;
    }

    /// <summary>
    /// Slows time for a moment on a heavy hit: an intensity of 1 freezes it, 0.5 halves it.
    /// </summary>
    public void SlowmoHit(float _duration, float _intensity)
    {
        if (this.paused || this.blocked || this.currentState == CombatTimeControllerStates.TACTIC_VIEW)
        {
            return;
        }
        this.StopSlowmo();
        this.slowmoCoroutine = this.StartCoroutine(this.SlowmoCoroutine(_duration, _intensity));
    }

    private IEnumerator SlowmoCoroutine(float _duration, float _intensity)
    {
        Time.timeScale = this.GetStateTimeScale() * Mathf.Clamp01(1f - _intensity);
        yield return new WaitForSecondsRealtime(_duration);
        this.slowmoCoroutine = null;
        this.ApplyTimeScale();
    }

    private void StopSlowmo()
    {
        if (this.slowmoCoroutine != null)
        {
            this.StopCoroutine(this.slowmoCoroutine);
            this.slowmoCoroutine = null;
        }
    }

    private void ApplyTimeScale()
    {
        Time.timeScale = this.paused ? 0f : this.GetStateTimeScale();
    }

    private float GetStateTimeScale()
    {
        switch (this.currentState)
        {
            case CombatTimeControllerStates.X2:
                return this.x2TimeScale;
            case CombatTimeControllerStates.TACTIC_VIEW:
                return this.tacticViewTimeScale;
            default:
                return this.normalTimeScale;
        }
    }

    private void OnDestroy()
    {
        Time.timeScale = 1f;
    }
}
