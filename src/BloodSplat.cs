/*
 * Scatters bloodSplatQuantity random splat prefabs once at Start. Each lands within a unit sphere
 * of this object at height 0.05, is turned to face up with a random spin, and is scaled by a
 * random factor between sizeVariation.min and sizeVariation.max.
 */
using UnityEngine;

public class BloodSplat : MonoBehaviour {

    public GameObject[] bloodSplat;
    public MinMax sizeVariation;
    public int bloodSplatQuantity;

    void Start() {
        for (int i = 0; i < bloodSplatQuantity; i++) {
            Vector3 newPosition = transform.position + Random.insideUnitSphere;
            newPosition.y = 0.05f;
            Quaternion rot = Quaternion.LookRotation(Vector3.up) * Quaternion.AngleAxis(Random.Range(0, 360), Vector3.forward);
            GameObject go = Instantiate(bloodSplat[Random.Range(0, bloodSplat.Length)], newPosition, rot) as GameObject;
            go.transform.localScale = go.transform.localScale * Random.Range(sizeVariation.min, sizeVariation.max);
        }
    }

}
