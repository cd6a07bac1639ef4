/*
 * Component holding an inspector-set array of missions and a maximum difficulty; its Awake does
 * nothing.
 */
using UnityEngine;

public class NorrizaMissionsGenerator : MonoBehaviour
{
    public NorrizaMission[]   _achievements;

    public int maxDifficulty;

    void Awake()
    {
    }
}
