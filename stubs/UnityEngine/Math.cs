// Stand-in for Unity's math value types (Vector2/3/4, Quaternion, Color, Color32, Mathf, Rect, Bounds, Ray, RaycastHit,
// LayerMask, Matrix4x4): real maths with Unity's conventions (left-handed, Euler order Z then X then Y, degrees).
using System;
using System.Globalization;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        public const float Epsilon = float.Epsilon;
        public const float Infinity = float.PositiveInfinity;
        public const float NegativeInfinity = float.NegativeInfinity;

        public static float Abs(float _f) { return Math.Abs(_f); }
        public static int Abs(int _i) { return Math.Abs(_i); }
        public static float Sin(float _f) { return (float)Math.Sin(_f); }
        public static float Cos(float _f) { return (float)Math.Cos(_f); }
        public static float Tan(float _f) { return (float)Math.Tan(_f); }
        public static float Asin(float _f) { return (float)Math.Asin(_f); }
        public static float Acos(float _f) { return (float)Math.Acos(_f); }
        public static float Atan(float _f) { return (float)Math.Atan(_f); }
        public static float Atan2(float _y, float _x) { return (float)Math.Atan2(_y, _x); }
        public static float Sqrt(float _f) { return (float)Math.Sqrt(_f); }
        public static float Pow(float _f, float _p) { return (float)Math.Pow(_f, _p); }
        public static float Exp(float _p) { return (float)Math.Exp(_p); }
        public static float Log(float _f) { return (float)Math.Log(_f); }
        public static float Log10(float _f) { return (float)Math.Log10(_f); }
        public static float Sign(float _f) { return _f >= 0f ? 1f : -1f; }
        public static float Ceil(float _f) { return (float)Math.Ceiling(_f); }
        public static float Floor(float _f) { return (float)Math.Floor(_f); }
        public static float Round(float _f) { return (float)Math.Round(_f, MidpointRounding.ToEven); }
        public static int CeilToInt(float _f) { return (int)Math.Ceiling(_f); }
        public static int FloorToInt(float _f) { return (int)Math.Floor(_f); }
        public static int RoundToInt(float _f) { return (int)Math.Round(_f, MidpointRounding.ToEven); }
        public static float Min(float _a, float _b) { return _a < _b ? _a : _b; }
        public static int Min(int _a, int _b) { return _a < _b ? _a : _b; }
        public static float Min(params float[] _values) { float m = _values.Length > 0 ? _values[0] : 0f; foreach (float v in _values) { if (v < m) m = v; } return m; }
        public static int Min(params int[] _values) { int m = _values.Length > 0 ? _values[0] : 0; foreach (int v in _values) { if (v < m) m = v; } return m; }
        public static float Max(float _a, float _b) { return _a > _b ? _a : _b; }
        public static int Max(int _a, int _b) { return _a > _b ? _a : _b; }
        public static float Max(params float[] _values) { float m = _values.Length > 0 ? _values[0] : 0f; foreach (float v in _values) { if (v > m) m = v; } return m; }
        public static int Max(params int[] _values) { int m = _values.Length > 0 ? _values[0] : 0; foreach (int v in _values) { if (v > m) m = v; } return m; }
        public static float Clamp(float _v, float _min, float _max) { return _v < _min ? _min : (_v > _max ? _max : _v); }
        public static int Clamp(int _v, int _min, int _max) { return _v < _min ? _min : (_v > _max ? _max : _v); }
        public static float Clamp01(float _v) { return Clamp(_v, 0f, 1f); }
        public static float Lerp(float _a, float _b, float _t) { return _a + (_b - _a) * Clamp01(_t); }
        public static float LerpUnclamped(float _a, float _b, float _t) { return _a + (_b - _a) * _t; }
        public static float InverseLerp(float _a, float _b, float _v) { return _a != _b ? Clamp01((_v - _a) / (_b - _a)) : 0f; }
        public static float Repeat(float _t, float _length) { return Clamp(_t - Floor(_t / _length) * _length, 0f, _length); }
        public static float PingPong(float _t, float _length) { _t = Repeat(_t, _length * 2f); return _length - Abs(_t - _length); }
        public static float MoveTowards(float _current, float _target, float _maxDelta) { return Abs(_target - _current) <= _maxDelta ? _target : _current + Sign(_target - _current) * _maxDelta; }
        public static float DeltaAngle(float _current, float _target) { float d = Repeat(_target - _current, 360f); return d > 180f ? d - 360f : d; }
        public static float LerpAngle(float _a, float _b, float _t) { return _a + DeltaAngle(_a, _b) * Clamp01(_t); }
        public static float SmoothStep(float _from, float _to, float _t) { _t = Clamp01(_t); _t = -2f * _t * _t * _t + 3f * _t * _t; return _to * _t + _from * (1f - _t); }
        /// <summary>
        /// Near zero the absolute tolerance here is 1.1920929E-07f * 8, not Mathf.Epsilon * 8 as in
        /// Unity. So two tiny values such as 0 and 5E-07 count as approximately equal in this stub
        /// but not in Unity.
        /// </summary>
        public static bool Approximately(float _a, float _b) { return Abs(_b - _a) < Max(1E-06f * Max(Abs(_a), Abs(_b)), 1.1920929E-07f * 8f); }
    }

    [Serializable]
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.Fields)]
    public struct Vector2 : IEquatable<Vector2>
    {
        public float x;
        public float y;
        public Vector2(float _x, float _y) { this.x = _x; this.y = _y; }
        public static Vector2 zero { get { return new Vector2(0f, 0f); } }
        public static Vector2 one { get { return new Vector2(1f, 1f); } }
        public static Vector2 up { get { return new Vector2(0f, 1f); } }
        public static Vector2 down { get { return new Vector2(0f, -1f); } }
        public static Vector2 left { get { return new Vector2(-1f, 0f); } }
        public static Vector2 right { get { return new Vector2(1f, 0f); } }
        /// <summary>
        /// Unity throws IndexOutOfRangeException for an index other than 0 or 1. This stub throws
        /// nothing: every index except 0 reads or writes y.
        /// </summary>
        public float this[int _i] { get { return _i == 0 ? this.x : this.y; } set { if (_i == 0) this.x = value; else this.y = value; } }
        public float sqrMagnitude { get { return this.x * this.x + this.y * this.y; } }
        public float magnitude { get { return Mathf.Sqrt(this.sqrMagnitude); } }
        public Vector2 normalized { get { float m = this.magnitude; return m > 1E-05f ? this / m : zero; } }
        public void Normalize() { this = this.normalized; }
        public void Set(float _x, float _y) { this.x = _x; this.y = _y; }
        public static float Dot(Vector2 _a, Vector2 _b) { return _a.x * _b.x + _a.y * _b.y; }
        public static float Distance(Vector2 _a, Vector2 _b) { return (_a - _b).magnitude; }
        public static float Angle(Vector2 _from, Vector2 _to)
        {
            float d = Mathf.Sqrt(_from.sqrMagnitude * _to.sqrMagnitude);
            return d < 1E-15f ? 0f : (float)Math.Acos(Mathf.Clamp(Dot(_from, _to) / d, -1f, 1f)) * Mathf.Rad2Deg;
        }
        public static Vector2 Lerp(Vector2 _a, Vector2 _b, float _t) { _t = Mathf.Clamp01(_t); return _a + (_b - _a) * _t; }
        public static Vector2 MoveTowards(Vector2 _c, Vector2 _t, float _d) { Vector2 v = _t - _c; float m = v.magnitude; return m <= _d || m == 0f ? _t : _c + v / m * _d; }
        public static Vector2 Scale(Vector2 _a, Vector2 _b) { return new Vector2(_a.x * _b.x, _a.y * _b.y); }
        public static Vector2 Min(Vector2 _a, Vector2 _b) { return new Vector2(Mathf.Min(_a.x, _b.x), Mathf.Min(_a.y, _b.y)); }
        public static Vector2 Max(Vector2 _a, Vector2 _b) { return new Vector2(Mathf.Max(_a.x, _b.x), Mathf.Max(_a.y, _b.y)); }
        public static Vector2 operator +(Vector2 _a, Vector2 _b) { return new Vector2(_a.x + _b.x, _a.y + _b.y); }
        public static Vector2 operator -(Vector2 _a, Vector2 _b) { return new Vector2(_a.x - _b.x, _a.y - _b.y); }
        public static Vector2 operator -(Vector2 _a) { return new Vector2(-_a.x, -_a.y); }
        public static Vector2 operator *(Vector2 _a, float _d) { return new Vector2(_a.x * _d, _a.y * _d); }
        public static Vector2 operator *(float _d, Vector2 _a) { return new Vector2(_a.x * _d, _a.y * _d); }
        public static Vector2 operator *(Vector2 _a, Vector2 _b) { return new Vector2(_a.x * _b.x, _a.y * _b.y); }
        public static Vector2 operator /(Vector2 _a, float _d) { return new Vector2(_a.x / _d, _a.y / _d); }
        public static bool operator ==(Vector2 _a, Vector2 _b) { return (_a - _b).sqrMagnitude < 9.99999944E-11f; }
        public static bool operator !=(Vector2 _a, Vector2 _b) { return !(_a == _b); }
        public static implicit operator Vector2(Vector3 _v) { return new Vector2(_v.x, _v.y); }
        public static implicit operator Vector3(Vector2 _v) { return new Vector3(_v.x, _v.y, 0f); }
        public bool Equals(Vector2 _o) { return this.x.Equals(_o.x) && this.y.Equals(_o.y); }
        public override bool Equals(object _o) { return _o is Vector2 && this.Equals((Vector2)_o); }
        public override int GetHashCode() { return this.x.GetHashCode() ^ (this.y.GetHashCode() << 2); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", this.x, this.y); }
    }

    [Serializable]
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.Fields)]
    public struct Vector3 : IEquatable<Vector3>
    {
        public float x;
        public float y;
        public float z;
        public Vector3(float _x, float _y, float _z) { this.x = _x; this.y = _y; this.z = _z; }
        public Vector3(float _x, float _y) { this.x = _x; this.y = _y; this.z = 0f; }
        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
        public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
        public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
        public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
        public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }
        /// <summary>
        /// Unity throws IndexOutOfRangeException for an index outside 0 to 2. Here any index other
        /// than 0 or 1 silently reads or writes z.
        /// </summary>
        public float this[int _i]
        {
            get { return _i == 0 ? this.x : (_i == 1 ? this.y : this.z); }
            set { if (_i == 0) this.x = value; else if (_i == 1) this.y = value; else this.z = value; }
        }
        public float sqrMagnitude { get { return this.x * this.x + this.y * this.y + this.z * this.z; } }
        public float magnitude { get { return Mathf.Sqrt(this.sqrMagnitude); } }
        public Vector3 normalized { get { return Normalize(this); } }
        public void Normalize() { this = Normalize(this); }
        public void Set(float _x, float _y, float _z) { this.x = _x; this.y = _y; this.z = _z; }
        public static Vector3 Normalize(Vector3 _v) { float m = _v.magnitude; return m > 1E-05f ? _v / m : zero; }
        public static float Magnitude(Vector3 _v) { return _v.magnitude; }
        public static float SqrMagnitude(Vector3 _v) { return _v.sqrMagnitude; }
        public static float Dot(Vector3 _a, Vector3 _b) { return _a.x * _b.x + _a.y * _b.y + _a.z * _b.z; }
        public static Vector3 Cross(Vector3 _a, Vector3 _b) { return new Vector3(_a.y * _b.z - _a.z * _b.y, _a.z * _b.x - _a.x * _b.z, _a.x * _b.y - _a.y * _b.x); }
        public static float Distance(Vector3 _a, Vector3 _b) { return (_a - _b).magnitude; }
        public static float Angle(Vector3 _from, Vector3 _to)
        {
            float d = Mathf.Sqrt(_from.sqrMagnitude * _to.sqrMagnitude);
            return d < 1E-15f ? 0f : (float)Math.Acos(Mathf.Clamp(Dot(_from, _to) / d, -1f, 1f)) * Mathf.Rad2Deg;
        }
        public static float SignedAngle(Vector3 _from, Vector3 _to, Vector3 _axis) { float a = Angle(_from, _to); return Dot(_axis, Cross(_from, _to)) < 0f ? -a : a; }
        public static Vector3 Lerp(Vector3 _a, Vector3 _b, float _t) { _t = Mathf.Clamp01(_t); return LerpUnclamped(_a, _b, _t); }
        public static Vector3 LerpUnclamped(Vector3 _a, Vector3 _b, float _t) { return new Vector3(_a.x + (_b.x - _a.x) * _t, _a.y + (_b.y - _a.y) * _t, _a.z + (_b.z - _a.z) * _t); }
        public static Vector3 MoveTowards(Vector3 _current, Vector3 _target, float _maxDelta)
        {
            Vector3 v = _target - _current;
            float m = v.magnitude;
            return m <= _maxDelta || m == 0f ? _target : _current + v / m * _maxDelta;
        }
        public static Vector3 Scale(Vector3 _a, Vector3 _b) { return new Vector3(_a.x * _b.x, _a.y * _b.y, _a.z * _b.z); }
        public static Vector3 Min(Vector3 _a, Vector3 _b) { return new Vector3(Mathf.Min(_a.x, _b.x), Mathf.Min(_a.y, _b.y), Mathf.Min(_a.z, _b.z)); }
        public static Vector3 Max(Vector3 _a, Vector3 _b) { return new Vector3(Mathf.Max(_a.x, _b.x), Mathf.Max(_a.y, _b.y), Mathf.Max(_a.z, _b.z)); }
        public static Vector3 Project(Vector3 _v, Vector3 _n) { float s = Dot(_n, _n); return s < Mathf.Epsilon ? zero : _n * (Dot(_v, _n) / s); }
        public static Vector3 ProjectOnPlane(Vector3 _v, Vector3 _n) { return _v - Project(_v, _n); }
        public static Vector3 ClampMagnitude(Vector3 _v, float _max) { return _v.sqrMagnitude > _max * _max ? _v.normalized * _max : _v; }
        public static Vector3 Slerp(Vector3 _a, Vector3 _b, float _t)
        {
            _t = Mathf.Clamp01(_t);
            float ma = _a.magnitude, mb = _b.magnitude;
            if (ma < 1E-06f || mb < 1E-06f) { return Lerp(_a, _b, _t); }
            Vector3 axis = Cross(_a, _b);
            float angle = Angle(_a, _b);
            if (axis.sqrMagnitude < 1E-12f) { return Lerp(_a, _b, _t); }
            return Quaternion.AngleAxis(angle * _t, axis) * (_a / ma) * Mathf.LerpUnclamped(ma, mb, _t);
        }
        public static Vector3 operator +(Vector3 _a, Vector3 _b) { return new Vector3(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z); }
        public static Vector3 operator -(Vector3 _a, Vector3 _b) { return new Vector3(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z); }
        public static Vector3 operator -(Vector3 _a) { return new Vector3(-_a.x, -_a.y, -_a.z); }
        public static Vector3 operator *(Vector3 _a, float _d) { return new Vector3(_a.x * _d, _a.y * _d, _a.z * _d); }
        public static Vector3 operator *(float _d, Vector3 _a) { return new Vector3(_a.x * _d, _a.y * _d, _a.z * _d); }
        public static Vector3 operator /(Vector3 _a, float _d) { return new Vector3(_a.x / _d, _a.y / _d, _a.z / _d); }
        public static bool operator ==(Vector3 _a, Vector3 _b) { return (_a - _b).sqrMagnitude < 9.99999944E-11f; }
        public static bool operator !=(Vector3 _a, Vector3 _b) { return !(_a == _b); }
        public bool Equals(Vector3 _o) { return this.x.Equals(_o.x) && this.y.Equals(_o.y) && this.z.Equals(_o.z); }
        public override bool Equals(object _o) { return _o is Vector3 && this.Equals((Vector3)_o); }
        public override int GetHashCode() { return this.x.GetHashCode() ^ (this.y.GetHashCode() << 2) ^ (this.z.GetHashCode() >> 2); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", this.x, this.y, this.z); }
        public string ToString(string _format) { return "(" + this.x.ToString(_format, CultureInfo.InvariantCulture) + ", " + this.y.ToString(_format, CultureInfo.InvariantCulture) + ", " + this.z.ToString(_format, CultureInfo.InvariantCulture) + ")"; }
    }

    [Serializable]
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.Fields)]
    public struct Vector4 : IEquatable<Vector4>
    {
        public float x;
        public float y;
        public float z;
        public float w;
        public Vector4(float _x, float _y, float _z, float _w) { this.x = _x; this.y = _y; this.z = _z; this.w = _w; }
        public static Vector4 zero { get { return new Vector4(0f, 0f, 0f, 0f); } }
        public static Vector4 one { get { return new Vector4(1f, 1f, 1f, 1f); } }
        public static Vector4 operator +(Vector4 _a, Vector4 _b) { return new Vector4(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z, _a.w + _b.w); }
        public static Vector4 operator -(Vector4 _a, Vector4 _b) { return new Vector4(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z, _a.w - _b.w); }
        public static Vector4 operator *(Vector4 _a, float _d) { return new Vector4(_a.x * _d, _a.y * _d, _a.z * _d, _a.w * _d); }
        /// <summary>
        /// This stub compares all four components exactly. Unity's Vector4 == instead treats
        /// vectors as equal when the squared length of their difference is below a small tolerance,
        /// so nearly equal vectors that match in Unity differ here.
        /// </summary>
        public static bool operator ==(Vector4 _a, Vector4 _b) { return _a.Equals(_b); }
        public static bool operator !=(Vector4 _a, Vector4 _b) { return !_a.Equals(_b); }
        public static implicit operator Vector4(Vector3 _v) { return new Vector4(_v.x, _v.y, _v.z, 0f); }
        public static implicit operator Vector3(Vector4 _v) { return new Vector3(_v.x, _v.y, _v.z); }
        public static implicit operator Vector4(Color _c) { return new Vector4(_c.r, _c.g, _c.b, _c.a); }
        public bool Equals(Vector4 _o) { return this.x == _o.x && this.y == _o.y && this.z == _o.z && this.w == _o.w; }
        public override bool Equals(object _o) { return _o is Vector4 && this.Equals((Vector4)_o); }
        public override int GetHashCode() { return this.x.GetHashCode() ^ (this.y.GetHashCode() << 2) ^ (this.z.GetHashCode() >> 2) ^ (this.w.GetHashCode() >> 1); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", this.x, this.y, this.z, this.w); }
    }

    [Serializable]
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.Fields)]
    public struct Quaternion : IEquatable<Quaternion>
    {
        public float x;
        public float y;
        public float z;
        public float w;
        public Quaternion(float _x, float _y, float _z, float _w) { this.x = _x; this.y = _y; this.z = _z; this.w = _w; }
        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        public static Quaternion operator *(Quaternion _a, Quaternion _b)
        {
            return new Quaternion(
                _a.w * _b.x + _a.x * _b.w + _a.y * _b.z - _a.z * _b.y,
                _a.w * _b.y + _a.y * _b.w + _a.z * _b.x - _a.x * _b.z,
                _a.w * _b.z + _a.z * _b.w + _a.x * _b.y - _a.y * _b.x,
                _a.w * _b.w - _a.x * _b.x - _a.y * _b.y - _a.z * _b.z);
        }

        public static Vector3 operator *(Quaternion _q, Vector3 _v)
        {
            float x2 = _q.x * 2f, y2 = _q.y * 2f, z2 = _q.z * 2f;
            float xx = _q.x * x2, yy = _q.y * y2, zz = _q.z * z2, xy = _q.x * y2, xz = _q.x * z2, yz = _q.y * z2;
            float wx = _q.w * x2, wy = _q.w * y2, wz = _q.w * z2;
            return new Vector3(
                (1f - (yy + zz)) * _v.x + (xy - wz) * _v.y + (xz + wy) * _v.z,
                (xy + wz) * _v.x + (1f - (xx + zz)) * _v.y + (yz - wx) * _v.z,
                (xz - wy) * _v.x + (yz + wx) * _v.y + (1f - (xx + yy)) * _v.z);
        }

        public static bool operator ==(Quaternion _a, Quaternion _b) { return Dot(_a, _b) > 0.999999f; }
        public static bool operator !=(Quaternion _a, Quaternion _b) { return !(_a == _b); }
        public static float Dot(Quaternion _a, Quaternion _b) { return _a.x * _b.x + _a.y * _b.y + _a.z * _b.z + _a.w * _b.w; }
        public static Quaternion Inverse(Quaternion _q) { float n = Dot(_q, _q); return n > 0f ? new Quaternion(-_q.x / n, -_q.y / n, -_q.z / n, _q.w / n) : identity; }
        public static Quaternion Normalize(Quaternion _q)
        {
            float m = Mathf.Sqrt(Dot(_q, _q));
            return m < Mathf.Epsilon ? identity : new Quaternion(_q.x / m, _q.y / m, _q.z / m, _q.w / m);
        }
        public Quaternion normalized { get { return Normalize(this); } }

        public static Quaternion AngleAxis(float _angle, Vector3 _axis)
        {
            Vector3 n = _axis.normalized;
            float h = _angle * Mathf.Deg2Rad * 0.5f;
            float s = Mathf.Sin(h);
            return new Quaternion(n.x * s, n.y * s, n.z * s, Mathf.Cos(h));
        }

        public static Quaternion Euler(float _x, float _y, float _z)
        {
            // Unity applies Z, then X, then Y: q = qy * qx * qz.
            return AngleAxis(_y, Vector3.up) * AngleAxis(_x, Vector3.right) * AngleAxis(_z, Vector3.forward);
        }
        public static Quaternion Euler(Vector3 _e) { return Euler(_e.x, _e.y, _e.z); }

        public Vector3 eulerAngles
        {
            get
            {
                Quaternion q = Normalize(this);
                float m12 = 2f * (q.y * q.z - q.w * q.x);
                float ex, ey, ez;
                if (Mathf.Abs(m12) < 0.9999995f)
                {
                    ex = Mathf.Asin(-m12);
                    ey = Mathf.Atan2(2f * (q.x * q.z + q.w * q.y), 1f - 2f * (q.x * q.x + q.y * q.y));
                    ez = Mathf.Atan2(2f * (q.x * q.y + q.w * q.z), 1f - 2f * (q.x * q.x + q.z * q.z));
                }
                else
                {
                    ex = m12 < 0f ? PI2 : -PI2;
                    ey = Mathf.Atan2(-2f * (q.x * q.z - q.w * q.y), 1f - 2f * (q.y * q.y + q.z * q.z));
                    ez = 0f;
                }
                return new Vector3(Wrap(ex * Mathf.Rad2Deg), Wrap(ey * Mathf.Rad2Deg), Wrap(ez * Mathf.Rad2Deg));
            }
            set { this = Euler(value); }
        }
        private const float PI2 = Mathf.PI * 0.5f;
        private static float Wrap(float _a) { _a %= 360f; if (_a < 0f) { _a += 360f; } return _a >= 359.9999f ? 0f : _a + 0f; }

        public static Quaternion LookRotation(Vector3 _forward) { return LookRotation(_forward, Vector3.up); }
        public static Quaternion LookRotation(Vector3 _forward, Vector3 _up)
        {
            Vector3 f = _forward.normalized;
            if (f.sqrMagnitude < 1E-10f) { return identity; }
            Vector3 r = Vector3.Cross(_up, f);
            if (r.sqrMagnitude < 1E-10f) { r = Vector3.Cross(Mathf.Abs(f.y) < 0.9f ? Vector3.up : Vector3.forward, f); }
            r = r.normalized;
            Vector3 u = Vector3.Cross(f, r);
            // Rotation matrix columns: r, u, f.
            float m00 = r.x, m01 = u.x, m02 = f.x, m10 = r.y, m11 = u.y, m12 = f.y, m20 = r.z, m21 = u.z, m22 = f.z;
            float trace = m00 + m11 + m22;
            Quaternion q;
            if (trace > 0f)
            {
                float s = Mathf.Sqrt(trace + 1f) * 2f;
                q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
            }
            else if (m00 > m11 && m00 > m22)
            {
                float s = Mathf.Sqrt(1f + m00 - m11 - m22) * 2f;
                q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
            }
            else if (m11 > m22)
            {
                float s = Mathf.Sqrt(1f + m11 - m00 - m22) * 2f;
                q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
            }
            else
            {
                float s = Mathf.Sqrt(1f + m22 - m00 - m11) * 2f;
                q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
            }
            return Normalize(q);
        }

        public static Quaternion FromToRotation(Vector3 _from, Vector3 _to)
        {
            Vector3 axis = Vector3.Cross(_from, _to);
            float angle = Vector3.Angle(_from, _to);
            if (axis.sqrMagnitude < 1E-12f)
            {
                if (angle < 90f) { return identity; }
                axis = Vector3.Cross(_from, Mathf.Abs(_from.x) < 0.9f ? Vector3.right : Vector3.up);
            }
            return AngleAxis(angle, axis);
        }

        public static float Angle(Quaternion _a, Quaternion _b)
        {
            float d = Mathf.Min(Mathf.Abs(Dot(_a, _b)), 1f);
            return d > 0.999999f ? 0f : Mathf.Acos(d) * 2f * Mathf.Rad2Deg;
        }

        public static Quaternion Lerp(Quaternion _a, Quaternion _b, float _t) { return LerpUnclamped(_a, _b, Mathf.Clamp01(_t)); }
        public static Quaternion LerpUnclamped(Quaternion _a, Quaternion _b, float _t)
        {
            float sign = Dot(_a, _b) < 0f ? -1f : 1f;
            return Normalize(new Quaternion(
                _a.x + (sign * _b.x - _a.x) * _t, _a.y + (sign * _b.y - _a.y) * _t,
                _a.z + (sign * _b.z - _a.z) * _t, _a.w + (sign * _b.w - _a.w) * _t));
        }
        public static Quaternion Slerp(Quaternion _a, Quaternion _b, float _t) { return SlerpUnclamped(_a, _b, Mathf.Clamp01(_t)); }
        public static Quaternion SlerpUnclamped(Quaternion _a, Quaternion _b, float _t)
        {
            float cos = Dot(_a, _b);
            if (cos < 0f) { cos = -cos; _b = new Quaternion(-_b.x, -_b.y, -_b.z, -_b.w); }
            if (cos > 0.9995f) { return LerpUnclamped(_a, _b, _t); }
            float theta = (float)Math.Acos(cos);
            float sin = (float)Math.Sin(theta);
            float wa = (float)Math.Sin((1f - _t) * theta) / sin, wb = (float)Math.Sin(_t * theta) / sin;
            return Normalize(new Quaternion(_a.x * wa + _b.x * wb, _a.y * wa + _b.y * wb, _a.z * wa + _b.z * wb, _a.w * wa + _b.w * wb));
        }
        public static Quaternion RotateTowards(Quaternion _from, Quaternion _to, float _maxDegrees)
        {
            float angle = Angle(_from, _to);
            return angle == 0f ? _to : SlerpUnclamped(_from, _to, Mathf.Min(1f, _maxDegrees / angle));
        }

        public void ToAngleAxis(out float _angle, out Vector3 _axis)
        {
            Quaternion q = Normalize(this);
            _angle = 2f * Mathf.Acos(Mathf.Clamp(q.w, -1f, 1f)) * Mathf.Rad2Deg;
            float s = Mathf.Sqrt(1f - q.w * q.w);
            _axis = s < 1E-06f ? Vector3.right : new Vector3(q.x / s, q.y / s, q.z / s);
        }

        public bool Equals(Quaternion _o) { return this.x == _o.x && this.y == _o.y && this.z == _o.z && this.w == _o.w; }
        public override bool Equals(object _o) { return _o is Quaternion && this.Equals((Quaternion)_o); }
        public override int GetHashCode() { return this.x.GetHashCode() ^ (this.y.GetHashCode() << 2) ^ (this.z.GetHashCode() >> 2) ^ (this.w.GetHashCode() >> 1); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", this.x, this.y, this.z, this.w); }
    }

    [Serializable]
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.Fields)]
    public struct Color : IEquatable<Color>
    {
        public float r;
        public float g;
        public float b;
        public float a;
        public Color(float _r, float _g, float _b, float _a) { this.r = _r; this.g = _g; this.b = _b; this.a = _a; }
        public Color(float _r, float _g, float _b) { this.r = _r; this.g = _g; this.b = _b; this.a = 1f; }
        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
        public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
        public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }
        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
        public static Color yellow { get { return new Color(1f, 0.921568632f, 0.0156862754f, 1f); } }
        public static Color cyan { get { return new Color(0f, 1f, 1f, 1f); } }
        public static Color magenta { get { return new Color(1f, 0f, 1f, 1f); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
        public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
        public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }
        /// <summary>
        /// Unity throws IndexOutOfRangeException for an index outside 0 to 3. Here any index other
        /// than 0, 1 or 2 silently reads or writes a.
        /// </summary>
        public float this[int _i]
        {
            get { return _i == 0 ? this.r : (_i == 1 ? this.g : (_i == 2 ? this.b : this.a)); }
            set { if (_i == 0) this.r = value; else if (_i == 1) this.g = value; else if (_i == 2) this.b = value; else this.a = value; }
        }
        public static Color Lerp(Color _a, Color _b, float _t) { _t = Mathf.Clamp01(_t); return LerpUnclamped(_a, _b, _t); }
        public static Color LerpUnclamped(Color _a, Color _b, float _t) { return new Color(_a.r + (_b.r - _a.r) * _t, _a.g + (_b.g - _a.g) * _t, _a.b + (_b.b - _a.b) * _t, _a.a + (_b.a - _a.a) * _t); }
        public static Color operator +(Color _a, Color _b) { return new Color(_a.r + _b.r, _a.g + _b.g, _a.b + _b.b, _a.a + _b.a); }
        public static Color operator -(Color _a, Color _b) { return new Color(_a.r - _b.r, _a.g - _b.g, _a.b - _b.b, _a.a - _b.a); }
        public static Color operator *(Color _a, Color _b) { return new Color(_a.r * _b.r, _a.g * _b.g, _a.b * _b.b, _a.a * _b.a); }
        public static Color operator *(Color _a, float _f) { return new Color(_a.r * _f, _a.g * _f, _a.b * _f, _a.a * _f); }
        public static Color operator *(float _f, Color _a) { return _a * _f; }
        public static Color operator /(Color _a, float _f) { return new Color(_a.r / _f, _a.g / _f, _a.b / _f, _a.a / _f); }
        /// <summary>
        /// Unity's Color == also goes through Vector4 ==. There that comparison uses a tolerance,
        /// so nearly equal colours match in Unity but not in this stub.
        /// </summary>
        public static bool operator ==(Color _a, Color _b) { return (Vector4)_a == (Vector4)_b; }
        public static bool operator !=(Color _a, Color _b) { return !(_a == _b); }
        public static implicit operator Color(Vector4 _v) { return new Color(_v.x, _v.y, _v.z, _v.w); }
        public static void RGBToHSV(Color _c, out float _h, out float _s, out float _v)
        {
            float max = Mathf.Max(_c.r, Mathf.Max(_c.g, _c.b)), min = Mathf.Min(_c.r, Mathf.Min(_c.g, _c.b)), d = max - min;
            _v = max; _s = max > 0f ? d / max : 0f;
            if (d <= 0f) { _h = 0f; return; }
            if (max == _c.r) { _h = (_c.g - _c.b) / d; } else if (max == _c.g) { _h = 2f + (_c.b - _c.r) / d; } else { _h = 4f + (_c.r - _c.g) / d; }
            _h /= 6f; if (_h < 0f) { _h += 1f; }
        }
        public static Color HSVToRGB(float _h, float _s, float _v)
        {
            if (_s <= 0f) { return new Color(_v, _v, _v); }
            float h = Mathf.Repeat(_h, 1f) * 6f; int i = (int)Math.Floor(h); float f = h - i;
            float p = _v * (1f - _s), q = _v * (1f - _s * f), t = _v * (1f - _s * (1f - f));
            switch (i % 6)
            {
                case 0: return new Color(_v, t, p);
                case 1: return new Color(q, _v, p);
                case 2: return new Color(p, _v, t);
                case 3: return new Color(p, q, _v);
                case 4: return new Color(t, p, _v);
                default: return new Color(_v, p, q);
            }
        }
        public bool Equals(Color _o) { return this.r == _o.r && this.g == _o.g && this.b == _o.b && this.a == _o.a; }
        public override bool Equals(object _o) { return _o is Color && this.Equals((Color)_o); }
        public override int GetHashCode() { return ((Vector4)this).GetHashCode(); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", this.r, this.g, this.b, this.a); }
    }

    [Serializable]
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.Fields)]
    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;
        public Color32(byte _r, byte _g, byte _b, byte _a) { this.r = _r; this.g = _g; this.b = _b; this.a = _a; }
        public static implicit operator Color(Color32 _c) { return new Color(_c.r / 255f, _c.g / 255f, _c.b / 255f, _c.a / 255f); }
        public static implicit operator Color32(Color _c)
        {
            return new Color32((byte)Mathf.Round(Mathf.Clamp01(_c.r) * 255f), (byte)Mathf.Round(Mathf.Clamp01(_c.g) * 255f),
                (byte)Mathf.Round(Mathf.Clamp01(_c.b) * 255f), (byte)Mathf.Round(Mathf.Clamp01(_c.a) * 255f));
        }
    }

    [Serializable]
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.Fields)]
    public struct Rect : IEquatable<Rect>
    {
        [SerializeField] private float m_XMin;
        [SerializeField] private float m_YMin;
        [SerializeField] private float m_Width;
        [SerializeField] private float m_Height;
        public Rect(float _x, float _y, float _width, float _height) { this.m_XMin = _x; this.m_YMin = _y; this.m_Width = _width; this.m_Height = _height; }
        public Rect(Vector2 _position, Vector2 _size) : this(_position.x, _position.y, _size.x, _size.y) { }
        public static Rect zero { get { return new Rect(0f, 0f, 0f, 0f); } }
        public float x { get { return this.m_XMin; } set { this.m_XMin = value; } }
        public float y { get { return this.m_YMin; } set { this.m_YMin = value; } }
        public float width { get { return this.m_Width; } set { this.m_Width = value; } }
        public float height { get { return this.m_Height; } set { this.m_Height = value; } }
        public float xMin { get { return this.m_XMin; } set { float xm = this.xMax; this.m_XMin = value; this.m_Width = xm - value; } }
        public float yMin { get { return this.m_YMin; } set { float ym = this.yMax; this.m_YMin = value; this.m_Height = ym - value; } }
        public float xMax { get { return this.m_XMin + this.m_Width; } set { this.m_Width = value - this.m_XMin; } }
        public float yMax { get { return this.m_YMin + this.m_Height; } set { this.m_Height = value - this.m_YMin; } }
        public Vector2 position { get { return new Vector2(this.m_XMin, this.m_YMin); } set { this.m_XMin = value.x; this.m_YMin = value.y; } }
        public Vector2 size { get { return new Vector2(this.m_Width, this.m_Height); } set { this.m_Width = value.x; this.m_Height = value.y; } }
        public Vector2 center { get { return new Vector2(this.m_XMin + this.m_Width / 2f, this.m_YMin + this.m_Height / 2f); } set { this.m_XMin = value.x - this.m_Width / 2f; this.m_YMin = value.y - this.m_Height / 2f; } }
        public Vector2 min { get { return new Vector2(this.xMin, this.yMin); } }
        public Vector2 max { get { return new Vector2(this.xMax, this.yMax); } }
        public bool Contains(Vector2 _p) { return _p.x >= this.xMin && _p.x < this.xMax && _p.y >= this.yMin && _p.y < this.yMax; }
        public bool Contains(Vector3 _p) { return this.Contains((Vector2)_p); }
        public bool Overlaps(Rect _o) { return _o.xMax > this.xMin && _o.xMin < this.xMax && _o.yMax > this.yMin && _o.yMin < this.yMax; }
        public static bool operator ==(Rect _a, Rect _b) { return _a.Equals(_b); }
        public static bool operator !=(Rect _a, Rect _b) { return !_a.Equals(_b); }
        public bool Equals(Rect _o) { return this.x == _o.x && this.y == _o.y && this.width == _o.width && this.height == _o.height; }
        public override bool Equals(object _o) { return _o is Rect && this.Equals((Rect)_o); }
        public override int GetHashCode() { return this.x.GetHashCode() ^ (this.width.GetHashCode() << 2) ^ (this.y.GetHashCode() >> 2) ^ (this.height.GetHashCode() >> 1); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", this.x, this.y, this.width, this.height); }
    }

    [Serializable]
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.Fields)]
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;
        public Bounds(Vector3 _center, Vector3 _size) { this.center = _center; this.extents = _size * 0.5f; }
        public Vector3 size { get { return this.extents * 2f; } set { this.extents = value * 0.5f; } }
        public Vector3 min { get { return this.center - this.extents; } }
        public Vector3 max { get { return this.center + this.extents; } }
        public void SetMinMax(Vector3 _min, Vector3 _max) { this.extents = (_max - _min) * 0.5f; this.center = _min + this.extents; }
        public void Encapsulate(Vector3 _p) { this.SetMinMax(Vector3.Min(this.min, _p), Vector3.Max(this.max, _p)); }
        public void Encapsulate(Bounds _b) { this.Encapsulate(_b.min); this.Encapsulate(_b.max); }
        public bool Contains(Vector3 _p)
        {
            Vector3 a = this.min, b = this.max;
            return _p.x >= a.x && _p.x <= b.x && _p.y >= a.y && _p.y <= b.y && _p.z >= a.z && _p.z <= b.z;
        }
        public bool Intersects(Bounds _o)
        {
            return this.min.x <= _o.max.x && this.max.x >= _o.min.x && this.min.y <= _o.max.y && this.max.y >= _o.min.y && this.min.z <= _o.max.z && this.max.z >= _o.min.z;
        }
        public Vector3 ClosestPoint(Vector3 _p) { return Vector3.Min(Vector3.Max(_p, this.min), this.max); }
        public float SqrDistance(Vector3 _p) { return (this.ClosestPoint(_p) - _p).sqrMagnitude; }
        /// <summary>Slab test; distance along the ray to the first hit (0 when the origin is inside).</summary>
        public bool IntersectRay(Ray _ray, out float _distance)
        {
            float tmin = 0f, tmax = float.MaxValue;
            Vector3 a = this.min, b = this.max;
            for (int i = 0; i < 3; i++)
            {
                float o = _ray.origin[i], d = _ray.direction[i];
                if (Mathf.Abs(d) < 1E-9f)
                {
                    if (o < a[i] || o > b[i]) { _distance = 0f; return false; }
                    continue;
                }
                float t1 = (a[i] - o) / d, t2 = (b[i] - o) / d;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                tmin = Mathf.Max(tmin, t1);
                tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax) { _distance = 0f; return false; }
            }
            _distance = tmin;
            return true;
        }
        public bool IntersectRay(Ray _ray) { float d; return this.IntersectRay(_ray, out d); }
        public override string ToString() { return "Center: " + this.center + ", Extents: " + this.extents; }
    }

    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;
        public Ray(Vector3 _origin, Vector3 _direction) { this.m_Origin = _origin; this.m_Direction = _direction.normalized; }
        public Vector3 origin { get { return this.m_Origin; } set { this.m_Origin = value; } }
        public Vector3 direction { get { return this.m_Direction; } set { this.m_Direction = value.normalized; } }
        public Vector3 GetPoint(float _distance) { return this.m_Origin + this.m_Direction * _distance; }
        public override string ToString() { return "Origin: " + this.m_Origin + ", Dir: " + this.m_Direction; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        /// <summary>
        /// Unity's RaycastHit.collider is read-only. This stub adds a public setter so callers can
        /// build hits by hand.
        /// </summary>
        public Collider collider { get; set; }
        /// <summary>
        /// Unity returns the hit rigidbody's transform when the collider has an attached rigidbody,
        /// and falls back to the collider's transform otherwise. This stub always returns the
        /// collider's transform.
        /// </summary>
        public Transform transform { get { return this.collider != null ? this.collider.transform : null; } }
        public Rigidbody rigidbody { get { return this.collider != null ? this.collider.attachedRigidbody : null; } }
    }

    [Serializable]
    public struct LayerMask
    {
        [SerializeField] private int m_Mask;
        /// <summary>Layer names by index: Unity's built-in ones; the game's own layers (a project setting, not in the code) are
        /// given the free indices from 8 up in the order their names are first asked for (the host may also name them).</summary>
        public static readonly string[] layerNames = new string[32];
        static LayerMask()
        {
            layerNames[0] = "Default"; layerNames[1] = "TransparentFX"; layerNames[2] = "Ignore Raycast"; layerNames[4] = "Water"; layerNames[5] = "UI";
        }
        public int value { get { return this.m_Mask; } set { this.m_Mask = value; } }
        public static implicit operator int(LayerMask _m) { return _m.m_Mask; }
        public static implicit operator LayerMask(int _i) { LayerMask m = default(LayerMask); m.m_Mask = _i; return m; }
        /// <summary>
        /// Unity returns -1 for a name that is not defined in the project's layer settings. This
        /// stub instead assigns such a name the first free index from 8 up. It returns -1 only for
        /// a null or empty name, or once indices 8 to 31 are all taken.
        /// </summary>
        public static int NameToLayer(string _name)
        {
            if (string.IsNullOrEmpty(_name)) { return -1; }
            int i = Array.IndexOf(layerNames, _name);
            if (i >= 0) { return i; }
            for (i = 8; i < 32; i++)
            {
                if (layerNames[i] == null) { layerNames[i] = _name; return i; }
            }
            return -1;
        }
        public static string LayerToName(int _layer) { return _layer >= 0 && _layer < 32 ? (layerNames[_layer] ?? "") : ""; }
        public static int GetMask(params string[] _names)
        {
            int m = 0;
            foreach (string n in _names) { int l = NameToLayer(n); if (l >= 0) { m |= 1 << l; } }
            return m;
        }
    }
}
