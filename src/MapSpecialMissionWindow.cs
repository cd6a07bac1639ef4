/*
 * A MonoBehaviour whose Start and Update are both empty.
 */
using UnityEngine;

public class MapSpecialMissionWindow : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
