/*
 * Turns the animation events of the fighter's clips into calls on gameplay code. There are two
 * kinds of listeners. One-shot callbacks are added with the Registre/Register methods and run
 * once, on the next matching event, through CallAndClear. Steady listeners subscribe to the public
 * events and hear every occurrence. HitGroundEvent feeds both kinds.
 * MeasureTimeBetweenTwoEventsInCurrentState reads the event times from the clip playing on layer
 * 0, so callers can time actions without playing them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Receives the animation events of the fighter's clips (the methods below are named after the
/// events' functions) and relays them: to one-shot callbacks registered for the next occurrence,
/// and to the events for steady listeners (sounds, particles, trails).
/// </summary>
public class AnimationNotifier : MonoBehaviour
{
    /// <summary>
    /// Steady listeners: each event is raised on every occurrence of its animation event and is
    /// never cleared by RemoveAllCallbacks.
    /// </summary>
    public event Action OnSkillTickIncrease;
    public event Action OnDummyHit;
    public event Action OnDummyBlock;
    public event Action OnHitGround;
    public event Action<float> OnAttackStart;
    public event Action<float> OnHeavyHitFloor;
    public event Action<Object> OnShout;
    public event Action<Object> OnSkillFx;
    public event Action OnDodge;
    public event Action OnTaunt;
    public event Action OnJump;
    public event Action OnSkillScream;

    /// <summary>
    /// One list per animation event, holding the callbacks for its next occurrence only;
    /// CallAndClear empties the list every time the event fires.
    /// </summary>
    private List<Action> hitCallbacks = new List<Action>();
    private List<Action> skillHitCallbacks = new List<Action>();
    private List<Action> blockCallbacks = new List<Action>();
    private List<Action> hitGroundCallbacks = new List<Action>();
    private List<Action> movementStartCallbacks = new List<Action>();
    private List<Action> standUpCallbacks = new List<Action>();
    private List<Action> presentationFinishesCallbacks = new List<Action>();

    private Animator myAnimator;

    /// <summary>
    /// Looks up the Animator lazily on first use and caches it, so the first call costs a
    /// GetComponent.
    /// </summary>
    private Animator MyAnimator
    {
        get
        {
            if (this.myAnimator == null)
            {
                this.myAnimator = this.GetComponent<Animator>();
            }
            return this.myAnimator;
        }
    }

    #region Registration

    /// <summary>
    /// Callbacks are kept in the order they are added and run in that order; adding the same
    /// delegate twice makes it run twice.
    /// </summary>
    public void RegistreHitCallback(Action _callback)
    {
        this.hitCallbacks.Add(_callback);
    }

    public void RegistreSkillHitCallback(Action _callback)
    {
        this.skillHitCallbacks.Add(_callback);
    }

    public void RegistreBlockCallback(Action _callback)
    {
        this.blockCallbacks.Add(_callback);
    }

    public void RegistreHitGroundCallback(Action _callback)
    {
        this.hitGroundCallbacks.Add(_callback);
    }

    public void RegisterMovementStartCallback(Action _callback)
    {
        this.movementStartCallbacks.Add(_callback);
    }

    public void RegisterStandUpCallback(Action _callback)
    {
        this.standUpCallbacks.Add(_callback);
    }

    public void RegisterPresentationFinishesCallback(Action _callback)
    {
        this.presentationFinishesCallbacks.Add(_callback);
    }

    /// <summary>
    /// Cancels pending hit callbacks, for example when the attack that registered them is
    /// interrupted before its hit event.
    /// </summary>
    public void RemoveHitCallbacks()
    {
        this.hitCallbacks.Clear();
    }

    public void RemoveSkillHitCallbacks()
    {
        this.skillHitCallbacks.Clear();
    }

    public void RemoveHitGroundCallbacks()
    {
        this.hitGroundCallbacks.Clear();
    }

    /// <summary>
    /// Clears every one-shot list, but not the subscribers of the public events.
    /// </summary>
    public void RemoveAllCallbacks()
    {
        this.hitCallbacks.Clear();
        this.skillHitCallbacks.Clear();
        this.blockCallbacks.Clear();
        this.hitGroundCallbacks.Clear();
        this.movementStartCallbacks.Clear();
        this.standUpCallbacks.Clear();
        this.presentationFinishesCallbacks.Clear();
    }

    #endregion

    /// <summary>
    /// Seconds between two animation events of the clip playing now, at the animator's speed;
    /// 0 when the clip lacks one of them.
    /// </summary>
    public float MeasureTimeBetweenTwoEventsInCurrentState(string _firstEvent, string _secondEvent)
    {
        // Layer 0 only. When blending, several clips are returned and the first one holding both
        // events decides the result.
        AnimatorClipInfo[] clips = this.MyAnimator.GetCurrentAnimatorClipInfo(0);
        foreach (AnimatorClipInfo clipInfo in clips)
        {
            if (clipInfo.clip == null)
            {
                continue;
            }

            // A value of -1 marks "not found yet", because event times are never negative.
            float first = -1f;
            float second = -1f;
            foreach (AnimationEvent animationEvent in clipInfo.clip.events)
            {
                // Only the first occurrence of each name counts. Because of the else, an event
                // matching both names sets first, so with equal names the result is the gap to the
                // next occurrence.
                if (first < 0f && animationEvent.functionName == _firstEvent)
                {
                    first = animationEvent.time;
                }
                else if (second < 0f && animationEvent.functionName == _secondEvent)
                {
                    second = animationEvent.time;
                }
            }

            if (first >= 0f && second >= 0f)
            {
                // Clip time is divided by the playback speed. For example, events at 0.2 and 0.5
                // with speed 2 give 0.15 seconds. Abs makes reversed playback measure the same,
                // and speed 0 returns the raw clip time.
                float speed = Mathf.Abs(this.MyAnimator.speed);
                return speed > 0f ? (second - first) / speed : second - first;
            }
        }
        return 0f;
    }

    #region Animation events

    public void HitEvent()
    {
        this.CallAndClear(this.hitCallbacks);
    }

    public void SkillHitEvent()
    {
        this.CallAndClear(this.skillHitCallbacks);
    }

    public void BlockEvent()
    {
        this.CallAndClear(this.blockCallbacks);
    }

    /// <summary>
    /// Runs the one-shot callbacks first and then the steady listeners.
    /// </summary>
    public void HitGroundEvent()
    {
        this.CallAndClear(this.hitGroundCallbacks);
        if (this.OnHitGround != null)
        {
            this.OnHitGround();
        }
    }

    public void MovementStartEvent()
    {
        this.CallAndClear(this.movementStartCallbacks);
    }

    /// <summary>
    /// Marks the end of a skill's movement in the clip; only measured, nothing listens to it.
    /// </summary>
    public void MovementEndEvent()
    {
    }

    public void StandUpEvent()
    {
        this.CallAndClear(this.standUpCallbacks);
    }

    public void PresentationFinishesEvent()
    {
        this.CallAndClear(this.presentationFinishesCallbacks);
    }

    /// <summary>
    /// Each relay checks for null because raising an event with no subscribers would throw.
    /// </summary>
    public void SkillTickIncreaseEvent()
    {
        if (this.OnSkillTickIncrease != null)
        {
            this.OnSkillTickIncrease();
        }
    }

    public void DummyHitEvent()
    {
        if (this.OnDummyHit != null)
        {
            this.OnDummyHit();
        }
    }

    public void DummyBlockEvent()
    {
        if (this.OnDummyBlock != null)
        {
            this.OnDummyBlock();
        }
    }

    /// <summary>
    /// The float and Object parameters come from the animation event's parameter fields, so the
    /// clip decides the intensity or the asset passed on.
    /// </summary>
    public void AttackStartEvent(float _intensity)
    {
        if (this.OnAttackStart != null)
        {
            this.OnAttackStart(_intensity);
        }
    }

    public void HeavyHitFloorEvent(float _intensity)
    {
        if (this.OnHeavyHitFloor != null)
        {
            this.OnHeavyHitFloor(_intensity);
        }
    }

    public void ShoutEvent(Object _clip)
    {
        if (this.OnShout != null)
        {
            this.OnShout(_clip);
        }
    }

    public void SkillFxEvent(Object _clip)
    {
        if (this.OnSkillFx != null)
        {
            this.OnSkillFx(_clip);
        }
    }

    public void DodgeEvent()
    {
        if (this.OnDodge != null)
        {
            this.OnDodge();
        }
    }

    public void TauntEvent()
    {
        if (this.OnTaunt != null)
        {
            this.OnTaunt();
        }
    }

    public void JumpEvent()
    {
        if (this.OnJump != null)
        {
            this.OnJump();
        }
    }

    public void SkillScreamEvent()
    {
        if (this.OnSkillScream != null)
        {
            this.OnSkillScream();
        }
    }

    #endregion

    /// <summary>
    /// Runs the one-shot callbacks; a callback may register new ones for the next event.
    /// </summary>
    private void CallAndClear(List<Action> _callbacks)
    {
        // Returns early to avoid allocating an array when nothing is registered.
        if (_callbacks.Count == 0)
        {
            return;
        }
        // The list is copied and cleared before any call. A callback that registers again lands in
        // the emptied list and waits for the next event, instead of running now or being wiped.
        Action[] toCall = _callbacks.ToArray();
        _callbacks.Clear();
        foreach (Action callback in toCall)
        {
            callback();
        }
    }
}
