// Stand-in for Unity's RectTransformUtility: conversions between screen points and a RectTransform's plane, through the
// camera's projection (with no camera, as for an overlay canvas, screen and world coordinates coincide).
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera _cam, Vector3 _worldPoint)
        {
            return _cam == null ? new Vector2(_worldPoint.x, _worldPoint.y) : (Vector2)_cam.WorldToScreenPoint(_worldPoint);
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform _rect, Vector2 _screenPoint, Camera _cam, out Vector3 _worldPoint)
        {
            _worldPoint = Vector2.zero;
            if (_rect == null) { return false; }
            Ray ray = _cam == null ? new Ray(new Vector3(_screenPoint.x, _screenPoint.y, -100f), Vector3.forward) : _cam.ScreenPointToRay(_screenPoint);
            Vector3 normal = _rect.rotation * Vector3.back;
            float denom = Vector3.Dot(normal, ray.direction);
            if (Mathf.Abs(denom) < 1E-06f) { return false; }
            // The point is taken for any t, so a plane behind the ray's origin still gives a point
            // and true, whereas Unity returns false in that case.
            float t = Vector3.Dot(normal, _rect.position - ray.origin) / denom;
            _worldPoint = ray.GetPoint(t);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform _rect, Vector2 _screenPoint, Camera _cam, out Vector2 _localPoint)
        {
            _localPoint = Vector2.zero;
            Vector3 world;
            if (!ScreenPointToWorldPointInRectangle(_rect, _screenPoint, _cam, out world)) { return false; }
            _localPoint = _rect.InverseTransformPoint(world);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform _rect, Vector2 _screenPoint) { return RectangleContainsScreenPoint(_rect, _screenPoint, null); }
        public static bool RectangleContainsScreenPoint(RectTransform _rect, Vector2 _screenPoint, Camera _cam)
        {
            Vector2 local;
            return ScreenPointToLocalPointInRectangle(_rect, _screenPoint, _cam, out local) && _rect.rect.Contains(local);
        }
    }
}
