// Stand-in for DOTween (DG.Tweening): the chained settings of a tween (ease, delay, loops, id,
// relative/from, callbacks) and the building of sequences (Append, Join, Insert, intervals, callbacks).
namespace DG.Tweening
{
    /// <summary>
    /// Chained setters that write straight into a tween's fields and return the same tween.
    /// Sequence building places each tween or callback at a time on the sequence's timeline: the
    /// current duration for Append, the last insert time for Join, or a given position for Insert.
    /// </summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T _tween, Ease _ease) where T : Tween
        {
            _tween.ease = _ease;
            return _tween;
        }

        public static T SetDelay<T>(this T _tween, float _delay) where T : Tween
        {
            if (!_tween.started)
            {
                _tween.delay = _delay;
            }
            return _tween;
        }

        /// <summary>-1 loops for ever.</summary>
        public static T SetLoops<T>(this T _tween, int _loops, LoopType _loopType = LoopType.Restart) where T : Tween
        {
            if (!_tween.started)
            {
                _tween.loops = _loops == 0 ? 1 : _loops;
                _tween.loopType = _loopType;
            }
            return _tween;
        }

        public static T SetId<T>(this T _tween, object _id) where T : Tween
        {
            _tween.id = _id;
            return _tween;
        }

        public static T SetAutoKill<T>(this T _tween, bool _autoKill = true) where T : Tween
        {
            _tween.autoKill = _autoKill;
            return _tween;
        }

        /// <summary>The end value is taken as an offset from the start value.</summary>
        public static T SetRelative<T>(this T _tween, bool _isRelative = true) where T : Tween
        {
            if (!_tween.started)
            {
                _tween.isRelative = _isRelative;
            }
            return _tween;
        }

        /// <summary>Plays from the given value to the current one: the target jumps to the given value now.</summary>
        public static Tweener From(this Tweener _tween)
        {
            _tween.MakeFrom();
            return _tween;
        }

        public static T OnStart<T>(this T _tween, TweenCallback _action) where T : Tween
        {
            _tween.onStart = _action;
            return _tween;
        }

        public static T OnUpdate<T>(this T _tween, TweenCallback _action) where T : Tween
        {
            _tween.onUpdate = _action;
            return _tween;
        }

        public static T OnStepComplete<T>(this T _tween, TweenCallback _action) where T : Tween
        {
            _tween.onStepComplete = _action;
            return _tween;
        }

        public static T OnComplete<T>(this T _tween, TweenCallback _action) where T : Tween
        {
            _tween.onComplete = _action;
            return _tween;
        }

        public static Sequence Append(this Sequence _sequence, Tween _tween)
        {
            _sequence.AddTween(_sequence.duration, _tween);
            return _sequence;
        }

        /// <summary>Plays the tween together with the one added last.</summary>
        public static Sequence Join(this Sequence _sequence, Tween _tween)
        {
            _sequence.AddTween(_sequence.LastInsertTime, _tween);
            return _sequence;
        }

        public static Sequence Insert(this Sequence _sequence, float _atPosition, Tween _tween)
        {
            _sequence.AddTween(_atPosition, _tween);
            return _sequence;
        }

        public static Sequence AppendInterval(this Sequence _sequence, float _interval)
        {
            _sequence.AddInterval(_interval);
            return _sequence;
        }

        public static Sequence AppendCallback(this Sequence _sequence, TweenCallback _callback)
        {
            _sequence.AddCallback(_sequence.duration, _callback);
            return _sequence;
        }

        public static Sequence InsertCallback(this Sequence _sequence, float _atPosition, TweenCallback _callback)
        {
            _sequence.AddCallback(_atPosition, _callback);
            return _sequence;
        }
    }
}
