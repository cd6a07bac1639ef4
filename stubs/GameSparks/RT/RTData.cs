// Stand-in for the GameSparks real-time SDK's RTData and RTVector: a packet's indexed vector fields
// (each component optional), held in memory; no real-time session exists here.
using System.Collections.Generic;

namespace GameSparks.RT
{
    public struct RTVector
    {
        public float? x;
        public float? y;
        public float? z;
        public float? w;

        public RTVector(float _x, float _y)
        {
            this.x = _x;
            this.y = _y;
            this.z = null;
            this.w = null;
        }

        public RTVector(float _x, float _y, float _z)
        {
            this.x = _x;
            this.y = _y;
            this.z = _z;
            this.w = null;
        }

        public RTVector(float _x, float _y, float _z, float _w)
        {
            this.x = _x;
            this.y = _y;
            this.z = _z;
            this.w = _w;
        }
    }

    /// <summary>
    /// Holds only vector fields; the SDK's RTData also carries int, long, float, double, string and
    /// nested RTData fields at its indices.
    /// </summary>
    public class RTData
    {
        private readonly Dictionary<uint, RTVector> vectors = new Dictionary<uint, RTVector>();

        public RTData SetRTVector(uint _index, RTVector _value)
        {
            this.vectors[_index] = _value;
            return this;
        }

        public RTVector? GetRTVector(uint _index)
        {
            RTVector value;
            if (this.vectors.TryGetValue(_index, out value))
            {
                return value;
            }
            return null;
        }
    }
}
