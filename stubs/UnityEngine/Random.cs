// Stand-in for Unity's Random: one seeded generator (InitState reseeds; default seed 0 for repeatable runs);
// Range(float) is inclusive, Range(int) excludes max, as in Unity.
using System;

namespace UnityEngine
{
    public static class Random
    {
        [Serializable]
        public struct State
        {
            [SerializeField] internal int s0;
            [SerializeField] internal int s1;
        }

        private static System.Random s_rng = new System.Random(0);
        private static int s_seed;
        private static int s_draws;

        public static void InitState(int _seed) { s_seed = _seed; s_draws = 0; s_rng = new System.Random(_seed); }
        [Obsolete] public static int seed { get { return s_seed; } set { InitState(value); } }

        /// <summary>The generator's state (its seed and how many numbers it has drawn); setting it replays to that point.</summary>
        public static State state
        {
            get { return new State { s0 = s_seed, s1 = s_draws }; }
            set
            {
                InitState(value.s0);
                for (int i = 0; i < value.s1; i++) { Next(); }
            }
        }

        private static double Next() { s_draws++; return s_rng.NextDouble(); }

        public static float value { get { return (float)Next(); } }
        /// <summary>
        /// Since NextDouble stays below 1, _max itself comes only from float rounding here, while
        /// Unity's float Range can return _max.
        /// </summary>
        public static float Range(float _min, float _max) { return _min + (float)Next() * (_max - _min); }
        public static int Range(int _min, int _max)
        {
            if (_max <= _min) { return _min; }
            return _min + (int)Math.Floor(Next() * (_max - _min));
        }
        public static Vector2 insideUnitCircle
        {
            get
            {
                double a = Next() * Math.PI * 2.0, r = Math.Sqrt(Next());
                return new Vector2((float)(Math.Cos(a) * r), (float)(Math.Sin(a) * r));
            }
        }
        public static Vector3 onUnitSphere
        {
            get
            {
                double z = Next() * 2.0 - 1.0, a = Next() * Math.PI * 2.0, r = Math.Sqrt(1.0 - z * z);
                return new Vector3((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)), (float)z);
            }
        }
        public static Vector3 insideUnitSphere { get { return onUnitSphere * (float)Math.Pow(Next(), 1.0 / 3.0); } }
        public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
        public static Color ColorHSV() { return Color.HSVToRGB(value, value, value); }
    }
}
