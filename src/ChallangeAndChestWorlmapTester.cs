/*
 * Holds two inspector-assigned scene objects: a city reference and a chest reference.
 */
using Reborn;
using UnityEngine;

public class ChallangeAndChestWorlmapTester : MonoBehaviour
{
    public GameObject cityReference;
    public GameObject chestReference;
}
