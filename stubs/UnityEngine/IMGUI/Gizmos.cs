// Stand-in for Unity's Gizmos (editor scene-view drawing): holds the colour and matrix; draws nothing.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        /// <summary>
        /// Draws nothing here, unlike Unity, which draws these shapes in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 _from, Vector3 _to) { }
        public static void DrawRay(Vector3 _from, Vector3 _direction) { }
        public static void DrawSphere(Vector3 _center, float _radius) { }
        public static void DrawWireSphere(Vector3 _center, float _radius) { }
        public static void DrawCube(Vector3 _center, Vector3 _size) { }
        public static void DrawWireCube(Vector3 _center, Vector3 _size) { }
        public static void DrawIcon(Vector3 _center, string _name) { }
    }
}
