// Stand-in for the Settworks.Hexagons library: HexCoord, a hex cell in axial coordinates (q, r) on a
// pointy-top grid of unit corner radius, with distance, neighbours, scaling, offset rectangles and
// the conversion to and from plane positions. Written from the game's callers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Settworks.Hexagons
{
    [Serializable]
    public struct HexCoord : IEquatable<HexCoord>
    {
        private static readonly float Sqrt3 = (float)Math.Sqrt(3.0);

        /// <summary>The six neighbour steps, counter-clockwise from +q (plane angle 0 degrees, then every 60).</summary>
        private static readonly HexCoord[] NeighborSteps =
        {
            new HexCoord(1, 0), new HexCoord(0, 1), new HexCoord(-1, 1),
            new HexCoord(-1, 0), new HexCoord(0, -1), new HexCoord(1, -1)
        };

        public int q;
        public int r;

        public HexCoord(int _q, int _r)
        {
            this.q = _q;
            this.r = _r;
        }

        public static HexCoord origin { get { return new HexCoord(0, 0); } }

        public static HexCoord zero { get { return new HexCoord(0, 0); } }

        /// <summary>The neighbour step with the given index (0..5, wrapping).</summary>
        internal static HexCoord NeighborStep(int _index)
        {
            return NeighborSteps[((_index % 6) + 6) % 6];
        }

        #region Operators

        public static HexCoord operator +(HexCoord _a, HexCoord _b)
        {
            return new HexCoord(_a.q + _b.q, _a.r + _b.r);
        }

        public static HexCoord operator -(HexCoord _a, HexCoord _b)
        {
            return new HexCoord(_a.q - _b.q, _a.r - _b.r);
        }

        public static bool operator ==(HexCoord _a, HexCoord _b)
        {
            return _a.q == _b.q && _a.r == _b.r;
        }

        public static bool operator !=(HexCoord _a, HexCoord _b)
        {
            return !(_a == _b);
        }

        public bool Equals(HexCoord _other)
        {
            return this == _other;
        }

        public override bool Equals(object _obj)
        {
            return _obj is HexCoord && this == (HexCoord)_obj;
        }

        public override int GetHashCode()
        {
            return (this.q * 397) ^ this.r;
        }

        public override string ToString()
        {
            return "(" + this.q + "," + this.r + ")";
        }

        #endregion

        #region Measures

        /// <summary>Steps between two cells.</summary>
        public static int Distance(HexCoord _a, HexCoord _b)
        {
            return (_a - _b).AxialLength();
        }

        /// <summary>Steps from the origin.</summary>
        public int AxialLength()
        {
            return (Math.Abs(this.q) + Math.Abs(this.r) + Math.Abs(this.q + this.r)) / 2;
        }

        /// <summary>How far this vector is off the nearest of the six straight axes (0 when it lies on one).</summary>
        public int AxialSkew()
        {
            return Math.Min(Math.Abs(this.q), Math.Min(Math.Abs(this.r), Math.Abs(this.q + this.r)));
        }

        /// <summary>The vector multiplied by a factor, rounded to the nearest cell.</summary>
        public HexCoord Scale(float _factor)
        {
            return Round(this.q * _factor, this.r * _factor);
        }

        #endregion

        #region Neighbourhood

        /// <summary>The six neighbours, counter-clockwise, starting with the one of index `_first`.</summary>
        public IEnumerable<HexCoord> Neighbors(int _first = 0)
        {
            for (int i = 0; i < 6; i++)
            {
                yield return this + NeighborStep(_first + i);
            }
        }

        /// <summary>Every cell within `_range` steps, nearest rings first; the cell itself only when asked.</summary>
        public IEnumerable<HexCoord> WithinRange(int _range, bool _includeSelf = true)
        {
            if (_includeSelf)
            {
                yield return this;
            }
            for (int radius = 1; radius <= _range; radius++)
            {
                foreach (HexCoord cell in HexKit.Ring(this, radius))
                {
                    yield return cell;
                }
            }
        }

        #endregion

        #region Offset rectangles

        /// <summary>The cell at an offset position (column, row); odd rows are shifted half a cell to +x.</summary>
        public static HexCoord AtOffset(int _x, int _y)
        {
            return new HexCoord(_x - (_y - (_y & 1)) / 2, _y);
        }

        /// <summary>This cell's offset position (column, row).</summary>
        internal Vector2 Offset()
        {
            return new Vector2(this.q + (this.r - (this.r & 1)) / 2, this.r);
        }

        /// <summary>True when this cell's offset position lies within the offset rectangle of the two corner cells.</summary>
        public bool IsWithinRectangle(HexCoord _cornerA, HexCoord _cornerB)
        {
            Vector2 a = _cornerA.Offset();
            Vector2 b = _cornerB.Offset();
            Vector2 p = this.Offset();
            return p.x >= Math.Min(a.x, b.x) && p.x <= Math.Max(a.x, b.x) && p.y >= Math.Min(a.y, b.y) && p.y <= Math.Max(a.y, b.y);
        }

        #endregion

        #region Positions

        /// <summary>The centre of the cell on the hex plane (pointy-top cells of corner radius 1: +q along x).</summary>
        public Vector2 Position()
        {
            return VectorQRtoXY(new Vector2(this.q, this.r));
        }

        /// <summary>An axial vector (q, r) as a vector on the hex plane.</summary>
        public static Vector2 VectorQRtoXY(Vector2 _qr)
        {
            return new Vector2(Sqrt3 * (_qr.x + _qr.y / 2f), 1.5f * _qr.y);
        }

        /// <summary>The cell under a world position lying on the floor: world x and z are the hex plane's x and y.</summary>
        public static HexCoord AtPosition(Vector3 _position)
        {
            float r = _position.z / 1.5f;
            float q = _position.x / Sqrt3 - r / 2f;
            return Round(q, r);
        }

        /// <summary>The cell nearest to fractional axial coordinates.</summary>
        internal static HexCoord Round(float _q, float _r)
        {
            float s = -_q - _r;
            double rq = Math.Round(_q);
            double rr = Math.Round(_r);
            double rs = Math.Round(s);
            double dq = Math.Abs(rq - _q);
            double dr = Math.Abs(rr - _r);
            double ds = Math.Abs(rs - s);
            if (dq > dr && dq > ds)
            {
                rq = -rr - rs;
            }
            else if (dr > ds)
            {
                rr = -rq - rs;
            }
            return new HexCoord((int)rq, (int)rr);
        }

        #endregion
    }
}
