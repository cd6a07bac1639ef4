// Stand-in for DOTween (DG.Tweening): the DOTween entry points and the tween manager. Tweens are
// advanced each frame by a hidden MonoBehaviour on a DontDestroyOnLoad GameObject made on first use,
// with Time.deltaTime (so Time.timeScale slows them as in the engine).
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenComponent component;

        static DOTween()
        {
            // A reset of the engine (between tests) drops every tween with the objects.
            EngineLoop.OnReset += () =>
            {
                tweens.Clear();
                component = null;
            };
        }

        internal static DOTweenComponent Component
        {
            get
            {
                if (component == null)
                {
                    GameObject go = new GameObject("[DOTween]");
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    component = go.AddComponent<DOTweenComponent>();
                }
                return component;
            }
        }

        internal static void Register(Tween _tween)
        {
            if (component == null)
            {
                DOTweenComponent c = Component;
            }
            if (!tweens.Contains(_tween))
            {
                tweens.Add(_tween);
            }
        }

        internal static void Unregister(Tween _tween)
        {
            tweens.Remove(_tween);
        }

        /// <summary>Advances every playing top-level tween by one frame. A tween whose setter fails or whose target is destroyed is killed.</summary>
        internal static void Step(float _deltaTime)
        {
            Tween[] snapshot = tweens.ToArray();
            for (int i = 0; i < snapshot.Length; i++)
            {
                Tween t = snapshot[i];
                if (!t.active)
                {
                    continue;
                }
                UnityEngine.Object unityTarget = t.target as UnityEngine.Object;
                if (t.target is UnityEngine.Object && unityTarget == null)
                {
                    t.Kill(false);
                    continue;
                }
                try
                {
                    t.Update(_deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("DOTween: a tween failed and was killed: " + e.Message);
                    t.Kill(false);
                }
            }
        }

        private static bool Matches(Tween _tween, object _targetOrId)
        {
            return _targetOrId != null && (Equals(_tween.id, _targetOrId) || Equals(_tween.target, _targetOrId));
        }

        public static void Init(bool _recycleAllByDefault = false, bool _useSafeMode = true, LogBehaviour _logBehaviour = LogBehaviour.ErrorsOnly)
        {
            // This stub only creates the component and ignores all three arguments, unlike
            // DOTween, where Init applies the recycling, safe-mode and log settings and returns an
            // init object.
            DOTweenComponent c = Component;
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        public static Tweener To(DOGetter<float> _getter, DOSetter<float> _setter, float _endValue, float _duration)
        {
            return new TweenerCore<float>(() => _getter(), x => _setter(x), _endValue, _duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        }

        public static Tweener To(DOGetter<int> _getter, DOSetter<int> _setter, int _endValue, float _duration)
        {
            return new TweenerCore<int>(() => _getter(), x => _setter(x), _endValue, _duration, (a, b, t) => (int)Math.Round(a + (b - a) * (double)t), (a, b) => a + b);
        }

        public static Tweener To(DOGetter<Vector2> _getter, DOSetter<Vector2> _setter, Vector2 _endValue, float _duration)
        {
            return new TweenerCore<Vector2>(() => _getter(), x => _setter(x), _endValue, _duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        }

        public static Tweener To(DOGetter<Vector3> _getter, DOSetter<Vector3> _setter, Vector3 _endValue, float _duration)
        {
            return new TweenerCore<Vector3>(() => _getter(), x => _setter(x), _endValue, _duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        }

        /// <summary>Tweens only the alpha of a colour; the other channels are read fresh each frame.</summary>
        public static Tweener ToAlpha(DOGetter<Color> _getter, DOSetter<Color> _setter, float _endValue, float _duration)
        {
            Color end = _getter();
            end.a = _endValue;
            TweenerCore<Color> t = new TweenerCore<Color>(() => _getter(), x => _setter(x), end, _duration, (a, b, f) => a + (b - a) * f, (a, b) => a + b);
            t.apply = (a, b, f) =>
            {
                Color c = _getter();
                c.a = a.a + (b.a - a.a) * f;
                _setter(c);
            };
            return t;
        }

        /// <summary>Kills the tweens with this id or target; returns how many.</summary>
        public static int Kill(object _targetOrId, bool _complete = false)
        {
            int count = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.active && Matches(t, _targetOrId))
                {
                    t.Kill(_complete);
                    count++;
                }
            }
            return count;
        }

        public static int Pause(object _targetOrId)
        {
            int count = 0;
            foreach (Tween t in tweens)
            {
                if (t.active && t.isPlaying && Matches(t, _targetOrId))
                {
                    t.isPlaying = false;
                    count++;
                }
            }
            return count;
        }

        public static int Play(object _targetOrId)
        {
            int count = 0;
            foreach (Tween t in tweens)
            {
                if (t.active && !t.isPlaying && !t.isComplete && Matches(t, _targetOrId))
                {
                    t.isPlaying = true;
                    count++;
                }
            }
            return count;
        }

        /// <summary>True when a tween with this id or target is alive and playing.</summary>
        public static bool IsTweening(object _targetOrId)
        {
            foreach (Tween t in tweens)
            {
                // Here a paused tween does not count. In DOTween, IsTweening by default counts any
                // active tween, paused or not, and only its optional second argument restricts it
                // to playing ones.
                if (t.active && t.isPlaying && !t.isComplete && Matches(t, _targetOrId))
                {
                    return true;
                }
            }
            return false;
        }

        internal static IEnumerator WaitFor(Tween _tween, bool _forStart)
        {
            while (_tween.active && !_tween.isComplete && !(_forStart && _tween.started))
            {
                yield return null;
            }
        }
    }

    /// <summary>The hidden per-frame hook of the tweens.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Step(Time.deltaTime);
        }
    }
}
