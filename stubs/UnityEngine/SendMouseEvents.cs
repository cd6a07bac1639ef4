// Stand-in for the engine's mouse messages to colliders (Unity's internal SendMouseEvents, run each frame before Update):
// a press of mouse button 0 (a finger's touch sets it too) on a collider, as the main camera sees it, and its release on
// the same collider send OnMouseUpAsButton to that collider's object (its rigidbody's, if it has one): the one such
// message the scripts take.
namespace UnityEngine
{
    internal static class SendMouseEvents
    {
        private static GameObject s_pressed;

        internal static void DoSendMouseEvents()
        {
            if (Input.GetMouseButtonDown(0))
            {
                s_pressed = HitUnderMouse();
            }
            else if (Input.GetMouseButtonUp(0))
            {
                GameObject pressed = s_pressed;
                s_pressed = null;
                if (pressed != null && pressed == HitUnderMouse())
                {
                    pressed.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        private static GameObject HitUnderMouse()
        {
            Camera camera = Camera.main;
            RaycastHit hit;
            if (camera == null || !Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out hit, camera.farClipPlane, camera.cullingMask & Physics.DefaultRaycastLayers))
            {
                return null;
            }
            return hit.rigidbody != null ? hit.rigidbody.gameObject : hit.collider.gameObject;
        }
    }
}
