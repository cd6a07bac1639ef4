// Stand-in for Unity's Matrix4x4: column-major 4x4 matrix with TRS, multiplication, inverse and point/vector transforms.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Matrix4x4
    {
        public float m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33;

        public float this[int _row, int _column]
        {
            get { return this[_row + _column * 4]; }
            set { this[_row + _column * 4] = value; }
        }
        public float this[int _index]
        {
            get
            {
                // An index outside 0 to 15 reads or writes m33 in this stub, unlike Unity, which
                // throws IndexOutOfRangeException. This includes row and column pairs out of
                // range, such as (0, 4), which maps to index 16.
                switch (_index)
                {
                    case 0: return this.m00; case 1: return this.m10; case 2: return this.m20; case 3: return this.m30;
                    case 4: return this.m01; case 5: return this.m11; case 6: return this.m21; case 7: return this.m31;
                    case 8: return this.m02; case 9: return this.m12; case 10: return this.m22; case 11: return this.m32;
                    case 12: return this.m03; case 13: return this.m13; case 14: return this.m23; default: return this.m33;
                }
            }
            set
            {
                switch (_index)
                {
                    case 0: this.m00 = value; break; case 1: this.m10 = value; break; case 2: this.m20 = value; break; case 3: this.m30 = value; break;
                    case 4: this.m01 = value; break; case 5: this.m11 = value; break; case 6: this.m21 = value; break; case 7: this.m31 = value; break;
                    case 8: this.m02 = value; break; case 9: this.m12 = value; break; case 10: this.m22 = value; break; case 11: this.m32 = value; break;
                    case 12: this.m03 = value; break; case 13: this.m13 = value; break; case 14: this.m23 = value; break; default: this.m33 = value; break;
                }
            }
        }

        public static Matrix4x4 identity { get { Matrix4x4 m = new Matrix4x4(); m.m00 = m.m11 = m.m22 = m.m33 = 1f; return m; } }
        public static Matrix4x4 zero { get { return new Matrix4x4(); } }

        public static Matrix4x4 TRS(Vector3 _pos, Quaternion _q, Vector3 _s)
        {
            Matrix4x4 m = identity;
            Vector3 x = _q * new Vector3(_s.x, 0f, 0f), y = _q * new Vector3(0f, _s.y, 0f), z = _q * new Vector3(0f, 0f, _s.z);
            m.m00 = x.x; m.m10 = x.y; m.m20 = x.z;
            m.m01 = y.x; m.m11 = y.y; m.m21 = y.z;
            m.m02 = z.x; m.m12 = z.y; m.m22 = z.z;
            m.m03 = _pos.x; m.m13 = _pos.y; m.m23 = _pos.z;
            return m;
        }
        public static Matrix4x4 Scale(Vector3 _s) { return TRS(Vector3.zero, Quaternion.identity, _s); }
        public static Matrix4x4 Translate(Vector3 _p) { return TRS(_p, Quaternion.identity, Vector3.one); }
        public static Matrix4x4 Rotate(Quaternion _q) { return TRS(Vector3.zero, _q, Vector3.one); }

        public static Matrix4x4 operator *(Matrix4x4 _a, Matrix4x4 _b)
        {
            Matrix4x4 r = new Matrix4x4();
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    float s = 0f;
                    for (int k = 0; k < 4; k++) { s += _a[i, k] * _b[k, j]; }
                    r[i, j] = s;
                }
            }
            return r;
        }
        public static Vector4 operator *(Matrix4x4 _m, Vector4 _v)
        {
            return new Vector4(
                _m.m00 * _v.x + _m.m01 * _v.y + _m.m02 * _v.z + _m.m03 * _v.w,
                _m.m10 * _v.x + _m.m11 * _v.y + _m.m12 * _v.z + _m.m13 * _v.w,
                _m.m20 * _v.x + _m.m21 * _v.y + _m.m22 * _v.z + _m.m23 * _v.w,
                _m.m30 * _v.x + _m.m31 * _v.y + _m.m32 * _v.z + _m.m33 * _v.w);
        }

        public Vector3 MultiplyPoint3x4(Vector3 _p) { Vector4 v = this * new Vector4(_p.x, _p.y, _p.z, 1f); return new Vector3(v.x, v.y, v.z); }
        public Vector3 MultiplyPoint(Vector3 _p)
        {
            Vector4 v = this * new Vector4(_p.x, _p.y, _p.z, 1f);
            // When w is zero, this stub returns x, y and z unscaled, while Unity always multiplies
            // by 1/w, which gives infinities or NaN in that case.
            return v.w != 0f ? new Vector3(v.x / v.w, v.y / v.w, v.z / v.w) : new Vector3(v.x, v.y, v.z);
        }
        public Vector3 MultiplyVector(Vector3 _v) { Vector4 v = this * new Vector4(_v.x, _v.y, _v.z, 0f); return new Vector3(v.x, v.y, v.z); }
        public Vector4 GetColumn(int _i) { return new Vector4(this[0, _i], this[1, _i], this[2, _i], this[3, _i]); }
        public Vector4 GetRow(int _i) { return new Vector4(this[_i, 0], this[_i, 1], this[_i, 2], this[_i, 3]); }

        /// <summary>General inverse by Gauss-Jordan elimination (zero matrix when singular).</summary>
        public Matrix4x4 inverse
        {
            get
            {
                float[,] a = new float[4, 8];
                for (int i = 0; i < 4; i++) { for (int j = 0; j < 4; j++) { a[i, j] = this[i, j]; } a[i, i + 4] = 1f; }
                for (int c = 0; c < 4; c++)
                {
                    int p = c;
                    for (int r = c + 1; r < 4; r++) { if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) { p = r; } }
                    if (Math.Abs(a[p, c]) < 1E-12f) { return zero; }
                    for (int j = 0; j < 8; j++) { float t = a[c, j]; a[c, j] = a[p, j]; a[p, j] = t; }
                    float d = a[c, c];
                    for (int j = 0; j < 8; j++) { a[c, j] /= d; }
                    for (int r = 0; r < 4; r++)
                    {
                        if (r == c) { continue; }
                        float f = a[r, c];
                        for (int j = 0; j < 8; j++) { a[r, j] -= f * a[c, j]; }
                    }
                }
                Matrix4x4 m = new Matrix4x4();
                for (int i = 0; i < 4; i++) { for (int j = 0; j < 4; j++) { m[i, j] = a[i, j + 4]; } }
                return m;
            }
        }
    }
}
