// Stand-in for Unity's AnimationCurve/Keyframe/WrapMode (Evaluate by cubic Hermite interpolation between keys, clamped
// outside them; infinite tangents step) and Gradient/GradientColorKey/GradientAlphaKey (Evaluate: linear blend, colour and
// alpha keyed separately).
using System;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    [Serializable]
    public struct Keyframe
    {
        [SerializeField] private float m_Time;
        [SerializeField] private float m_Value;
        [SerializeField] private float m_InTangent;
        [SerializeField] private float m_OutTangent;
        public Keyframe(float _time, float _value) { this.m_Time = _time; this.m_Value = _value; this.m_InTangent = 0f; this.m_OutTangent = 0f; }
        public Keyframe(float _time, float _value, float _inTangent, float _outTangent) { this.m_Time = _time; this.m_Value = _value; this.m_InTangent = _inTangent; this.m_OutTangent = _outTangent; }
        public float time { get { return this.m_Time; } set { this.m_Time = value; } }
        public float value { get { return this.m_Value; } set { this.m_Value = value; } }
        public float inTangent { get { return this.m_InTangent; } set { this.m_InTangent = value; } }
        public float outTangent { get { return this.m_OutTangent; } set { this.m_OutTangent = value; } }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private Keyframe[] m_Curve;
        /// <summary>
        /// Evaluate never reads this or postWrapMode, so Loop and PingPong act as clamping in this
        /// stub, whereas Unity repeats or mirrors the curve outside its keys.
        /// </summary>
        public WrapMode preWrapMode { get; set; }
        public WrapMode postWrapMode { get; set; }

        public AnimationCurve() { this.m_Curve = new Keyframe[0]; }
        public AnimationCurve(params Keyframe[] _keys) { this.m_Curve = (_keys ?? new Keyframe[0]).OrderBy(k => k.time).ToArray(); }

        public Keyframe[] keys { get { return (Keyframe[])this.m_Curve.Clone(); } set { this.m_Curve = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToArray(); } }
        public int length { get { return this.m_Curve.Length; } }
        public Keyframe this[int _index] { get { return this.m_Curve[_index]; } }

        public int AddKey(float _time, float _value) { return this.AddKey(new Keyframe(_time, _value)); }
        public int AddKey(Keyframe _key)
        {
            if (this.m_Curve.Any(k => k.time == _key.time)) { return -1; }
            this.keys = this.m_Curve.Concat(new[] { _key }).ToArray();
            return Array.FindIndex(this.m_Curve, k => k.time == _key.time);
        }
        public void RemoveKey(int _index) { this.m_Curve = this.m_Curve.Where((k, i) => i != _index).ToArray(); }
        public int MoveKey(int _index, Keyframe _key) { this.RemoveKey(_index); return this.AddKey(_key); }

        public float Evaluate(float _time)
        {
            Keyframe[] k = this.m_Curve;
            if (k.Length == 0) { return 0f; }
            if (k.Length == 1 || _time <= k[0].time) { return k[0].value; }
            if (_time >= k[k.Length - 1].time) { return k[k.Length - 1].value; }
            int i = 0;
            while (_time > k[i + 1].time) { i++; }
            Keyframe a = k[i], b = k[i + 1];
            float dt = b.time - a.time;
            if (dt <= 0f) { return b.value; }
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) { return a.value; }
            float t = (_time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            float h00 = 2f * t3 - 3f * t2 + 1f, h10 = t3 - 2f * t2 + t, h01 = -2f * t3 + 3f * t2, h11 = t3 - t2;
            return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
        }

        public static AnimationCurve Linear(float _timeStart, float _valueStart, float _timeEnd, float _valueEnd)
        {
            float s = _timeEnd != _timeStart ? (_valueEnd - _valueStart) / (_timeEnd - _timeStart) : 0f;
            return new AnimationCurve(new Keyframe(_timeStart, _valueStart, 0f, s), new Keyframe(_timeEnd, _valueEnd, s, 0f));
        }
        public static AnimationCurve EaseInOut(float _timeStart, float _valueStart, float _timeEnd, float _valueEnd)
        {
            return new AnimationCurve(new Keyframe(_timeStart, _valueStart, 0f, 0f), new Keyframe(_timeEnd, _valueEnd, 0f, 0f));
        }
        public static AnimationCurve Constant(float _timeStart, float _timeEnd, float _value)
        {
            return new AnimationCurve(new Keyframe(_timeStart, _value), new Keyframe(_timeEnd, _value));
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color _color, float _time) { this.color = _color; this.time = _time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float _alpha, float _time) { this.alpha = _alpha; this.time = _time; }
    }

    public enum GradientMode { Blend = 0, Fixed = 1 }

    [Serializable]
    public class Gradient
    {
        [SerializeField] private GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] private GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        public GradientMode mode { get; set; }

        /// <summary>
        /// The getter hands out the stored array, so changing an element changes this gradient,
        /// whereas Unity returns a copy that must be assigned back.
        /// </summary>
        public GradientColorKey[] colorKeys { get { return this.m_ColorKeys; } set { this.m_ColorKeys = value.OrderBy(k => k.time).ToArray(); } }
        public GradientAlphaKey[] alphaKeys { get { return this.m_AlphaKeys; } set { this.m_AlphaKeys = value.OrderBy(k => k.time).ToArray(); } }
        public void SetKeys(GradientColorKey[] _colorKeys, GradientAlphaKey[] _alphaKeys) { this.colorKeys = _colorKeys; this.alphaKeys = _alphaKeys; }

        public Color Evaluate(float _time)
        {
            Color c = Blend(this.m_ColorKeys.Select(k => new Vector4(k.time, k.color.r, k.color.g, k.color.b)).ToArray(), _time);
            float a = Blend(this.m_AlphaKeys.Select(k => new Vector4(k.time, k.alpha, 0f, 0f)).ToArray(), _time).r;
            return new Color(c.r, c.g, c.b, a);
        }

        private Color Blend(Vector4[] _keys, float _t)
        {
            if (_keys.Length == 0) { return Color.white; }
            if (_t <= _keys[0].x) { return new Color(_keys[0].y, _keys[0].z, _keys[0].w); }
            for (int i = 0; i < _keys.Length - 1; i++)
            {
                Vector4 a = _keys[i], b = _keys[i + 1];
                if (_t > b.x) { continue; }
                float f = this.mode == GradientMode.Fixed ? 1f : (b.x > a.x ? (_t - a.x) / (b.x - a.x) : 1f);
                return new Color(Mathf.Lerp(a.y, b.y, f), Mathf.Lerp(a.z, b.z, f), Mathf.Lerp(a.w, b.w, f));
            }
            Vector4 l = _keys[_keys.Length - 1];
            return new Color(l.y, l.z, l.w);
        }
    }
}
