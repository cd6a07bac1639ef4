// Stand-in for DOTween (DG.Tweening): the shortcut tweens on engine objects the game calls (DOMove,
// DOScale, DOFade, DOColor...). Each is a getter/setter tween whose target is the object, so
// DOKill/DOTween.Kill/IsTweening on that object find it.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        private static Tweener Vector3Tween(object _target, Func<Vector3> _getter, Action<Vector3> _setter, Vector3 _end, float _duration)
        {
            TweenerCore<Vector3> t = new TweenerCore<Vector3>(_getter, _setter, _end, _duration, (a, b, f) => a + (b - a) * f, (a, b) => a + b);
            t.target = _target;
            return t;
        }

        private static Tweener Vector2Tween(object _target, Func<Vector2> _getter, Action<Vector2> _setter, Vector2 _end, float _duration, bool _snapping)
        {
            TweenerCore<Vector2> t = new TweenerCore<Vector2>(_getter, _setter, _end, _duration, (a, b, f) =>
            {
                Vector2 v = a + (b - a) * f;
                return _snapping ? new Vector2((float)Math.Round(v.x), (float)Math.Round(v.y)) : v;
            }, (a, b) => a + b);
            t.target = _target;
            return t;
        }

        private static Tweener FloatTween(object _target, Func<float> _getter, Action<float> _setter, float _end, float _duration, bool _snapping = false)
        {
            TweenerCore<float> t = new TweenerCore<float>(_getter, _setter, _end, _duration, (a, b, f) =>
            {
                float v = a + (b - a) * f;
                return _snapping ? (float)Math.Round(v) : v;
            }, (a, b) => a + b);
            t.target = _target;
            return t;
        }

        private static Tweener ColorTween(object _target, Func<Color> _getter, Action<Color> _setter, Color _end, float _duration)
        {
            TweenerCore<Color> t = new TweenerCore<Color>(_getter, _setter, _end, _duration, (a, b, f) => a + (b - a) * f, (a, b) => a + b);
            t.target = _target;
            return t;
        }

        private static Tweener AlphaTween(object _target, Func<Color> _getter, Action<Color> _setter, float _endAlpha, float _duration)
        {
            Tweener t = DOTween.ToAlpha(() => _getter(), x => _setter(x), _endAlpha, _duration);
            t.target = _target;
            return t;
        }

        private static Tweener RotationTween(Transform _target, bool _local, Vector3 _endEuler, float _duration, RotateMode _mode)
        {
            Func<Quaternion> getter = _local ? (Func<Quaternion>)(() => _target.localRotation) : () => _target.rotation;
            Action<Quaternion> setter = _local ? (Action<Quaternion>)(q => _target.localRotation = q) : q => _target.rotation = q;
            TweenerCore<Quaternion> t = new TweenerCore<Quaternion>(getter, setter, Quaternion.Euler(_endEuler), _duration, (a, b, f) => Quaternion.SlerpUnclamped(a, b, f), (a, b) => a * b);
            // Only LocalAxisAdd is handled separately here, unlike DOTween. In this stub,
            // FastBeyond360 and WorldAxisAdd slerp the shortest way to the end angles like Fast.
            // In DOTween, FastBeyond360 can turn past a full circle and WorldAxisAdd adds the
            // rotation around world axes.
            if (_mode == RotateMode.LocalAxisAdd)
            {
                // The end value is an added rotation: turn by the eased part of it around the local axes.
                t.apply = (start, end, f) => setter(start * Quaternion.Euler(_endEuler * f));
            }
            t.target = _target;
            return t;
        }

        #region Transform

        public static Tweener DOMove(this Transform _target, Vector3 _endValue, float _duration, bool _snapping = false)
        {
            // _snapping is ignored here, unlike DOTween, which then rounds each position component
            // to whole numbers.
            return Vector3Tween(_target, () => _target.position, v => _target.position = v, _endValue, _duration);
        }

        public static Tweener DOLocalMove(this Transform _target, Vector3 _endValue, float _duration, bool _snapping = false)
        {
            // _snapping is ignored here too, unlike DOTween, which rounds the local position to
            // whole numbers.
            return Vector3Tween(_target, () => _target.localPosition, v => _target.localPosition = v, _endValue, _duration);
        }

        public static Tweener DOLocalMoveX(this Transform _target, float _endValue, float _duration, bool _snapping = false)
        {
            return FloatTween(_target, () => _target.localPosition.x, x =>
            {
                Vector3 p = _target.localPosition;
                p.x = x;
                _target.localPosition = p;
            }, _endValue, _duration, _snapping);
        }

        public static Tweener DOLocalMoveY(this Transform _target, float _endValue, float _duration, bool _snapping = false)
        {
            return FloatTween(_target, () => _target.localPosition.y, y =>
            {
                Vector3 p = _target.localPosition;
                p.y = y;
                _target.localPosition = p;
            }, _endValue, _duration, _snapping);
        }

        public static Tweener DORotate(this Transform _target, Vector3 _endValue, float _duration, RotateMode _mode = RotateMode.Fast)
        {
            return RotationTween(_target, false, _endValue, _duration, _mode);
        }

        public static Tweener DOLocalRotate(this Transform _target, Vector3 _endValue, float _duration, RotateMode _mode = RotateMode.Fast)
        {
            return RotationTween(_target, true, _endValue, _duration, _mode);
        }

        public static Tweener DOScale(this Transform _target, Vector3 _endValue, float _duration)
        {
            return Vector3Tween(_target, () => _target.localScale, v => _target.localScale = v, _endValue, _duration);
        }

        public static Tweener DOScale(this Transform _target, float _endValue, float _duration)
        {
            return _target.DOScale(new Vector3(_endValue, _endValue, _endValue), _duration);
        }

        /// <summary>Shakes the scale by the punch, `_vibrato` swings a second-ish that die out and end on the start scale;
        /// `_elasticity` (0..1) scales the swings back past the start.</summary>
        public static Tweener DOPunchScale(this Transform _target, Vector3 _punch, float _duration, int _vibrato = 10, float _elasticity = 1f)
        {
            TweenerCore<Vector3> t = new TweenerCore<Vector3>(() => _target.localScale, v => _target.localScale = v, _punch, _duration, (a, b, f) => a, (a, b) => a);
            int swings = Math.Max(1, _vibrato);
            float elasticity = Math.Max(0f, Math.Min(1f, _elasticity));
            t.apply = (start, punch, f) =>
            {
                float wave = (float)Math.Sin(f * Math.PI * swings);
                if (wave < 0f)
                {
                    wave *= elasticity;
                }
                _target.localScale = start + punch * (wave * (1f - f));
            };
            t.ease = Ease.Linear;
            t.target = _target;
            return t;
        }

        #endregion

        #region RectTransform

        public static Tweener DOAnchorPos(this RectTransform _target, Vector2 _endValue, float _duration, bool _snapping = false)
        {
            return Vector2Tween(_target, () => _target.anchoredPosition, v => _target.anchoredPosition = v, _endValue, _duration, _snapping);
        }

        public static Tweener DOSizeDelta(this RectTransform _target, Vector2 _endValue, float _duration, bool _snapping = false)
        {
            return Vector2Tween(_target, () => _target.sizeDelta, v => _target.sizeDelta = v, _endValue, _duration, _snapping);
        }

        #endregion

        #region Colours and fades

        public static Tweener DOColor(this Graphic _target, Color _endValue, float _duration)
        {
            return ColorTween(_target, () => _target.color, c => _target.color = c, _endValue, _duration);
        }

        public static Tweener DOFade(this Graphic _target, float _endValue, float _duration)
        {
            return AlphaTween(_target, () => _target.color, c => _target.color = c, _endValue, _duration);
        }

        public static Tweener DOFade(this SpriteRenderer _target, float _endValue, float _duration)
        {
            return AlphaTween(_target, () => _target.color, c => _target.color = c, _endValue, _duration);
        }

        public static Tweener DOFade(this CanvasGroup _target, float _endValue, float _duration)
        {
            return FloatTween(_target, () => _target.alpha, a => _target.alpha = a, _endValue, _duration);
        }

        public static Tweener DOColor(this Material _target, Color _endValue, float _duration)
        {
            return ColorTween(_target, () => _target.color, c => _target.color = c, _endValue, _duration);
        }

        public static Tweener DOFade(this Material _target, float _endValue, float _duration)
        {
            return AlphaTween(_target, () => _target.color, c => _target.color = c, _endValue, _duration);
        }

        public static Tweener DOFloat(this Material _target, float _endValue, string _property, float _duration)
        {
            return FloatTween(_target, () => _target.GetFloat(_property), v => _target.SetFloat(_property, v), _endValue, _duration);
        }

        #endregion

        #region Other components

        public static Tweener DOFieldOfView(this Camera _target, float _endValue, float _duration)
        {
            return FloatTween(_target, () => _target.fieldOfView, v => _target.fieldOfView = v, _endValue, _duration);
        }

        public static Tweener DOValue(this Slider _target, float _endValue, float _duration, bool _snapping = false)
        {
            return FloatTween(_target, () => _target.value, v => _target.value = v, _endValue, _duration, _snapping);
        }

        #endregion

        #region Kill

        /// <summary>Kills the tweens targeting this component (completing them first if asked); returns how many.</summary>
        public static int DOKill(this Component _target, bool _complete = false)
        {
            return DOTween.Kill(_target, _complete);
        }

        public static int DOKill(this Material _target, bool _complete = false)
        {
            return DOTween.Kill(_target, _complete);
        }

        #endregion
    }
}
