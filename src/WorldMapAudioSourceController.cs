/*
 * Widens or narrows this AudioSource's maximum hearing distance as the main camera moves up or
 * down on the world map.
 */
using UnityEngine;

public class WorldMapAudioSourceController : MonoBehaviour
{
    public float minCameraY = 23.95f;
    public float maxCameraY = 36.7f;
    public float minMaxDistane = 48.6f;
    public float maxMaxDistane = 76f;

    private Transform cameraTransform;
    private AudioSource myAudioSource;
    void Start()
    {
        cameraTransform = Camera.main.transform;
        myAudioSource = GetComponent<AudioSource>();
    }


    void Update()
    {
        // InverseLerp clamps to 0..1. For example, a camera height of 30.325 gives 0.5, which sets
        // the maximum distance to 62.3.
        float cameraPercent = Mathf.InverseLerp(minCameraY, maxCameraY, cameraTransform.position.y);

        float audioSourceMaxDistance = Mathf.Lerp(minMaxDistane, maxMaxDistane, cameraPercent);

        myAudioSource.maxDistance = audioSourceMaxDistance;
    }
}
