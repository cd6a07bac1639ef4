/*
 * Holds inspector-assigned sound and effect container references on a component.
 */
using UnityEngine;

public class SoundContainerCache : MonoBehaviour
{
    public FXHitContainerBase[] soundContainers;
}
