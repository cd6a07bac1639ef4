// Stand-in for DOTween (DG.Tweening): controlling a tween (play, pause, restart, complete, kill),
// asking its state and waiting for it in a coroutine.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenExtensions
    {
        public static T Play<T>(this T _tween) where T : Tween
        {
            if (_tween.active && !_tween.isComplete)
            {
                _tween.isPlaying = true;
            }
            return _tween;
        }

        public static T Pause<T>(this T _tween) where T : Tween
        {
            _tween.isPlaying = false;
            return _tween;
        }

        public static void Restart(this Tween _tween, bool _includeDelay = true, float _changeDelayTo = -1f)
        {
            _tween.Restart(_includeDelay, _changeDelayTo);
        }

        /// <summary>Jumps to the end, firing the callbacks on the way unless told not to.</summary>
        public static void Complete(this Tween _tween)
        {
            _tween.CompleteNow(true);
        }

        public static void Complete(this Tween _tween, bool withCallbacks)
        {
            _tween.CompleteNow(withCallbacks);
        }

        public static void Kill(this Tween _tween, bool complete = false)
        {
            _tween.Kill(complete);
        }

        public static bool IsActive(this Tween _tween)
        {
            return _tween.active;
        }

        public static bool IsPlaying(this Tween _tween)
        {
            return _tween.active && _tween.isPlaying && !_tween.isComplete;
        }

        public static bool IsComplete(this Tween _tween)
        {
            return _tween.active && _tween.isComplete;
        }

        /// <summary>The duration, with all loops when asked (endless loops: infinity); delays are not counted.</summary>
        public static float Duration(this Tween _tween, bool _includeLoops = true)
        {
            return _includeLoops ? _tween.TotalDuration : _tween.duration;
        }

        /// <summary>For coroutines: ends when the tween completes or is killed.</summary>
        public static YieldInstruction WaitForCompletion(this Tween _tween)
        {
            return DOTween.Component.StartCoroutine(DOTween.WaitFor(_tween, false));
        }

        /// <summary>For coroutines: ends when the tween starts (after its delay), completes or is killed.</summary>
        public static YieldInstruction WaitForStart(this Tween _tween)
        {
            return DOTween.Component.StartCoroutine(DOTween.WaitFor(_tween, true));
        }
    }
}
