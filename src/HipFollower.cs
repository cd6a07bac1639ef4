/*
 * Each frame, copies the local position of a sibling named "Hip" onto this object, after Init
 * finds it.
 */
using UnityEngine;

public class HipFollower : MonoBehaviour {
    private Transform hip;

    public void Init () {
        // Finds a direct child of the parent named "Hip"; if none exists, Update does nothing.
        hip = transform.parent.Find("Hip");
    }

	void Update () {
        if (hip != null) {
            transform.localPosition = hip.localPosition;
        }
	}
}
