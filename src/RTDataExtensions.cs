/*
 * Extension methods that store Unity Vector2, Vector3 and Vector4 values in an RTData slot as an
 * RTVector and read them back by index. Each setter returns the same RTData so calls chain. Each
 * getter returns null when the slot holds no vector. GetVector3 also returns null when z is
 * missing, and GetVector4 when w is missing.
 */
using GameSparks.RT;
using UnityEngine;
public static class RTDataExtensions {
    public static RTData SetVector2(this RTData data, uint index, Vector2 vector2) {
        data.SetRTVector(index, new RTVector(vector2.x, vector2.y));
        return data;
    }
    public static Vector2? GetVector2(this RTData data, uint index) {
        RTVector? v = data.GetRTVector(index);
        if (v != null) {
            RTVector v1 = (RTVector)data.GetRTVector(index);
            // x.Value and y.Value throw if either component is null, so this assumes the stored
            // vector has both.
            return new Vector2(v1.x.Value, v1.y.Value);
        }
        return null;
    }

    public static RTData SetVector3(this RTData data, uint index, Vector3 vector3) {
        data.SetRTVector(index, new RTVector(vector3.x, vector3.y, vector3.z));
        return data;
    }
    public static Vector3? GetVector3(this RTData data, uint index) {
        RTVector? v = data.GetRTVector(index);
        if (v != null) {
            RTVector v1 = (RTVector)data.GetRTVector(index);
            if (v1.z == null) return null;
            return new Vector3(v1.x.Value, v1.y.Value, (float)v1.z);
        }
        return null;
    }

    public static RTData SetVector4(this RTData data, uint index, Vector4 vector4) {
        data.SetRTVector(index, new RTVector(vector4.x, vector4.y, vector4.z, vector4.w));
        return data;
    }
    public static Vector4? GetVector4(this RTData data, uint index) {
        RTVector? v = data.GetRTVector(index);
        if (v != null) {
            RTVector v1 = (RTVector)data.GetRTVector(index);
            if (v1.w == null) return null;
            return new Vector4(v1.x.Value, v1.y.Value, (float)v1.z, (float)v1.w);
        }
        return null;
    }
}
