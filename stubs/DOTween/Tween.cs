// Stand-in for DOTween (DG.Tweening): the tween types. A tween advances with the engine's player loop
// (see DOTween.cs), sets its value through its setter over its duration and calls its callbacks;
// sequences drive their nested tweens and callbacks on one timeline; delays, loops, kill and complete.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    /// <summary>
    /// Delegate types, option struct and enums that DOTween-style calls compile against, plus a
    /// small tween engine in which Goto turns a time into a loop index and an in-loop position,
    /// applies it and fires the start, update, step and complete callbacks. A Sequence drives each
    /// nested tween through that tween's own Goto on a shared timeline.
    /// </summary>
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T _newValue);
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>Options of the plain value tweens (this stand-in has none to set).</summary>
    public struct NoOptions { }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        /// <summary>
        /// Only a subset of DOTween's eases is declared; the real enum has more, such as InSine and
        /// InOutQuad, and begins with Unset, so the numeric values of these members differ from
        /// DOTween's.
        /// </summary>
        Linear, InOutSine, InQuad, OutQuad, InCubic, OutCubic, InQuint, OutQuint, InExpo, OutExpo, InBack, OutBack, OutBounce
    }

    /// <summary>
    /// DOTween's LoopType also has Incremental, which this stub lacks.
    /// </summary>
    public enum LoopType { Restart, Yoyo }

    /// <summary>
    /// DOTween's RotateMode also has FastBeyond360 and WorldAxisAdd.
    /// </summary>
    public enum RotateMode { Fast, LocalAxisAdd }

    /// <summary>
    /// DOTween's LogBehaviour also has Default and Verbose.
    /// </summary>
    public enum LogBehaviour { ErrorsOnly }

    /// <summary>A tween: timing, loops, callbacks and state. Subclasses say what a position on the timeline means.</summary>
    public abstract class Tween
    {
        /// <summary>
        /// These settings are internal in this stub, while DOTween exposes id and target as public
        /// fields on Tween.
        /// </summary>
        internal object id;
        internal object target;
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal bool isRelative;
        internal bool autoKill = true;
        internal TweenCallback onStart, onUpdate, onComplete, onStepComplete;

        internal bool active = true;
        internal bool isPlaying = true;
        internal bool isComplete;
        internal bool started;
        internal bool isSequenced;
        internal bool suppressCallbacks;
        internal float elapsed;          // time since play or restart, delay included
        internal int completedLoops;

        /// <summary>Loops counted for timing: an infinite loop inside a sequence plays once.</summary>
        internal int EffectiveLoops { get { return this.loops < 0 && this.isSequenced ? 1 : this.loops; } }

        internal float TotalDuration
        {
            get { return this.EffectiveLoops < 0 ? float.PositiveInfinity : this.duration * this.EffectiveLoops; }
        }

        /// <summary>Delay plus all loops: the span this tween takes on a sequence's timeline.</summary>
        internal float FullDuration { get { return this.delay + this.TotalDuration; } }

        /// <summary>Called when the tween first starts (after its delay): takes the start values.</summary>
        internal abstract void Startup();

        /// <summary>Applies the state at a position inside one loop (0..duration).</summary>
        internal abstract void ApplyAt(float _position, int _loop, bool _backwards);

        internal void Fire(TweenCallback _callback)
        {
            if (_callback != null && !this.suppressCallbacks)
            {
                _callback();
            }
        }

        /// <summary>Advances a playing, top-level tween by a frame's time.</summary>
        internal void Update(float _deltaTime)
        {
            if (!this.active || !this.isPlaying || this.isComplete)
            {
                return;
            }
            this.elapsed += _deltaTime;
            this.Goto(this.elapsed);
        }

        /// <summary>Moves the tween to a time since its start (delay included), firing what it crosses.</summary>
        internal void Goto(float _time)
        {
            if (_time < this.delay)
            {
                if (!this.started)
                {
                    return;
                }
                _time = this.delay;
            }
            if (!this.started)
            {
                this.started = true;
                this.Startup();
                this.Fire(this.onStart);
                if (!this.active)
                {
                    return;
                }
            }
            float p = _time - this.delay;
            float total = this.TotalDuration;
            bool reachEnd = p >= total || this.duration <= 0f;
            int loopCount = this.EffectiveLoops;
            int loop;
            float pos;
            if (reachEnd)
            {
                loop = loopCount < 0 ? 0 : Math.Max(0, loopCount - 1);
                pos = this.duration;
            }
            else
            {
                loop = (int)(p / this.duration);
                pos = p - loop * this.duration;
            }
            bool backwards = this.loopType == LoopType.Yoyo && loop % 2 == 1;
            this.ApplyAt(backwards ? this.duration - pos : pos, loop, backwards);
            if (!this.active)
            {
                return; // killed by a callback on the way
            }
            this.Fire(this.onUpdate);
            if (!this.active)
            {
                return;
            }
            while (this.completedLoops < loop)
            {
                this.completedLoops++;
                this.Fire(this.onStepComplete);
            }
            if (reachEnd)
            {
                if (!this.isComplete)
                {
                    this.isComplete = true;
                    this.completedLoops = loop + 1;
                    this.Fire(this.onStepComplete);
                    this.Fire(this.onComplete);
                    if (this.autoKill && !this.isSequenced)
                    {
                        this.Kill(false);
                    }
                }
            }
            else
            {
                this.isComplete = false;
                if (loop < this.completedLoops)
                {
                    this.completedLoops = loop;
                }
            }
        }

        internal void CompleteNow(bool _withCallbacks)
        {
            if (!this.active || this.isComplete)
            {
                return;
            }
            this.suppressCallbacks = !_withCallbacks;
            try
            {
                if (this.EffectiveLoops < 0)
                {
                    // An endless tween completes at the end of its current loop.
                    if (!this.started)
                    {
                        this.started = true;
                        this.Startup();
                    }
                    this.ApplyAt(this.duration, 0, false);
                    this.isComplete = true;
                    this.Fire(this.onComplete);
                    if (this.autoKill && !this.isSequenced)
                    {
                        this.Kill(false);
                    }
                }
                else
                {
                    this.elapsed = this.FullDuration;
                    this.Goto(this.elapsed);
                }
            }
            finally
            {
                this.suppressCallbacks = false;
            }
        }

        internal void Kill(bool _complete)
        {
            if (!this.active)
            {
                return;
            }
            if (_complete)
            {
                this.CompleteNow(true);
            }
            this.active = false;
            this.isPlaying = false;
            Sequence sequence = this as Sequence;
            if (sequence != null)
            {
                sequence.KillNested();
            }
            DOTween.Unregister(this);
        }

        internal void Restart(bool _includeDelay, float _changeDelayTo)
        {
            if (!this.active)
            {
                return;
            }
            if (_changeDelayTo >= 0f)
            {
                this.delay = _changeDelayTo;
            }
            this.isComplete = false;
            this.completedLoops = 0;
            if (this.started)
            {
                this.Rewind();
            }
            this.elapsed = _includeDelay ? 0f : this.delay;
            this.isPlaying = true;
        }

        /// <summary>Puts the target back to its start state.</summary>
        internal virtual void Rewind()
        {
            this.ApplyAt(0f, 0, false);
        }
    }

    /// <summary>A tween of one value between a start and an end.</summary>
    public abstract class Tweener : Tween
    {
        internal bool isFrom;

        /// <summary>Makes the end value the start and the current value the end, jumping there at once.</summary>
        internal abstract void MakeFrom();
    }

    /// <summary>A Tweener over a value of type T read and written through a getter and a setter.</summary>
    internal sealed class TweenerCore<T> : Tweener
    {
        private readonly Func<T> getter;
        private readonly Action<T> setter;
        private readonly Func<T, T, float, T> lerp;
        private readonly Func<T, T, T> add;
        private T startValue;
        private T endValue;
        private bool valuesSet;

        /// <summary>Custom application of the eased fraction (punch, alpha-only...); null means setter(lerp(start, end, t)).</summary>
        internal Action<T, T, float> apply;

        internal TweenerCore(Func<T> _getter, Action<T> _setter, T _endValue, float _duration, Func<T, T, float, T> _lerp, Func<T, T, T> _add)
        {
            this.getter = _getter;
            this.setter = _setter;
            this.endValue = _endValue;
            this.duration = _duration;
            this.lerp = _lerp;
            this.add = _add;
            DOTween.Register(this);
        }

        internal override void Startup()
        {
            if (this.valuesSet)
            {
                return;
            }
            this.valuesSet = true;
            this.startValue = this.getter();
            if (this.isRelative && this.add != null)
            {
                this.endValue = this.add(this.startValue, this.endValue);
            }
        }

        internal override void MakeFrom()
        {
            if (this.isFrom || this.started)
            {
                return;
            }
            this.isFrom = true;
            T current = this.getter();
            T from = this.isRelative && this.add != null ? this.add(current, this.endValue) : this.endValue;
            this.startValue = from;
            this.endValue = current;
            this.valuesSet = true;
            this.setter(from);
        }

        internal override void ApplyAt(float _position, int _loop, bool _backwards)
        {
            float t = this.duration > 0f ? _position / this.duration : 1f;
            float eased = EaseCurves.Evaluate(this.ease, t);
            if (this.apply != null)
            {
                this.apply(this.startValue, this.endValue, eased);
            }
            else
            {
                this.setter(this.lerp(this.startValue, this.endValue, eased));
            }
        }
    }

    /// <summary>A timeline of nested tweens, intervals and callbacks played as one tween.</summary>
    public sealed class Sequence : Tween
    {
        private sealed class Entry
        {
            public float time;
            public Tween tween;
            public TweenCallback callback;
        }

        private readonly List<Entry> entries = new List<Entry>();
        private float lastInsertTime;
        private float lastPosition = -1f;
        private int lastLoop;

        internal Sequence()
        {
            this.ease = Ease.Linear;
            DOTween.Register(this);
        }

        internal void AddTween(float _time, Tween _tween)
        {
            if (_tween == null || _tween.isSequenced)
            {
                return;
            }
            _tween.isSequenced = true;
            _tween.isPlaying = true;
            DOTween.Unregister(_tween);
            this.entries.Add(new Entry { time = _time, tween = _tween });
            this.lastInsertTime = _time;
            this.duration = Math.Max(this.duration, _time + _tween.FullDuration);
        }

        internal void AddCallback(float _time, TweenCallback _callback)
        {
            this.entries.Add(new Entry { time = _time, callback = _callback });
            this.duration = Math.Max(this.duration, _time);
        }

        internal void AddInterval(float _interval)
        {
            this.duration += _interval;
        }

        internal float LastInsertTime { get { return this.lastInsertTime; } }

        internal override void Startup()
        {
        }

        internal override void ApplyAt(float _position, int _loop, bool _backwards)
        {
            float previous = _loop != this.lastLoop ? -1f : this.lastPosition;
            this.lastLoop = _loop;
            this.lastPosition = _position;
            for (int i = 0; i < this.entries.Count; i++)
            {
                Entry e = this.entries[i];
                if (e.tween != null)
                {
                    if (!e.tween.active)
                    {
                        continue;
                    }
                    if (_position >= e.time || e.tween.started)
                    {
                        e.tween.suppressCallbacks = this.suppressCallbacks;
                        e.tween.Goto(Math.Max(0f, _position - e.time));
                        e.tween.suppressCallbacks = false;
                    }
                }
                else if (!_backwards && e.time > previous && e.time <= _position)
                {
                    this.Fire(e.callback);
                }
            }
        }

        internal override void Rewind()
        {
            this.lastPosition = -1f;
            this.lastLoop = 0;
            for (int i = this.entries.Count - 1; i >= 0; i--)
            {
                Entry e = this.entries[i];
                if (e.tween != null && e.tween.started && e.tween.active)
                {
                    e.tween.isComplete = false;
                    e.tween.completedLoops = 0;
                    e.tween.Rewind();
                }
            }
        }

        internal void KillNested()
        {
            foreach (Entry e in this.entries)
            {
                if (e.tween != null)
                {
                    e.tween.active = false;
                    e.tween.isPlaying = false;
                }
            }
        }
    }

    /// <summary>The easing curves: the fraction of the way done at a fraction of the time.</summary>
    internal static class EaseCurves
    {
        private const float BackOvershoot = 1.70158f;

        internal static float Evaluate(Ease _ease, float _t)
        {
            if (_t <= 0f)
            {
                return 0f;
            }
            if (_t >= 1f)
            {
                return 1f;
            }
            float u = 1f - _t;
            switch (_ease)
            {
                case Ease.Linear: return _t;
                case Ease.InOutSine: return -((float)Math.Cos(Math.PI * _t) - 1f) / 2f;
                case Ease.InQuad: return _t * _t;
                case Ease.InCubic: return _t * _t * _t;
                case Ease.OutCubic: return 1f - u * u * u;
                case Ease.InQuint: return _t * _t * _t * _t * _t;
                case Ease.OutQuint: return 1f - u * u * u * u * u;
                case Ease.InExpo: return (float)Math.Pow(2.0, 10.0 * _t - 10.0);
                case Ease.OutExpo: return 1f - (float)Math.Pow(2.0, -10.0 * _t);
                case Ease.InBack: return (BackOvershoot + 1f) * _t * _t * _t - BackOvershoot * _t * _t;
                case Ease.OutBack: return 1f - ((BackOvershoot + 1f) * u * u * u - BackOvershoot * u * u);
                case Ease.OutBounce: return Bounce(_t);
                default: return 1f - u * u; // OutQuad, the default ease
            }
        }

        private static float Bounce(float _t)
        {
            const float n = 7.5625f;
            const float d = 2.75f;
            if (_t < 1f / d)
            {
                return n * _t * _t;
            }
            if (_t < 2f / d)
            {
                _t -= 1.5f / d;
                return n * _t * _t + 0.75f;
            }
            if (_t < 2.5f / d)
            {
                _t -= 2.25f / d;
                return n * _t * _t + 0.9375f;
            }
            _t -= 2.625f / d;
            return n * _t * _t + 0.984375f;
        }
    }
}
