/*
 * Turns an animation event's GameObject argument into effects played on this object's hierarchy.
 */
using UnityEngine;

public class AnimationFXListener : MonoBehaviour
{
    public void FXEvent(GameObject _fxContainer)
    {
        AnimationEventFXContainer cont = _fxContainer.GetComponent<AnimationEventFXContainer>();
        if (cont != null)
        {
            cont.Play(transform);
        }
    }
}
