/*
 * Shows a short sprite trail on a weapon after each attack start. Initialize creates one hidden
 * trail sized to the hand-to-hit-point distance and subscribes to the notifier. Each attack start
 * restarts a delayed coroutine that attaches the trail to the hand and shows it. Update then
 * moves, grows and fades the trail until timeOn seconds pass.
 */
using UnityEngine;
using System.Collections;

public class WeaponTrailEffect : MonoBehaviour {

    public GameObject trailObjectReference;
    GameObject trailObject; // instance of trail
    SpriteRenderer trailRenderer; // cache of renderer

    float startTime;

    public Transform handAnchor;

    public float timeOn = 0.15f;
    public float attackDelay = 0.1f;

    public Vector3 initialScale = Vector3.one;
    public Vector3 finalScale = Vector3.one;
    public AnimationCurve alphaCurve;
    public float forwardSpeed = 2;

    public Color initialColor = new Color(1f, 1f, 1f, 0.68f);

    Vector3 targetPosition;
    float speed;

    public void Initialize(AnimationNotifier _notifier,Transform _handAnchor, Transform _hitPoint) {

		// Any null argument leaves no trail and no subscription, so Update then does nothing.
		if(_notifier==null||_handAnchor==null||_hitPoint==null) {
			return;
		}

        handAnchor = _handAnchor;
        _notifier.OnAttackStart += HandleOnAttackStart;

        // Instantiate the trail asset
        trailObject = Instantiate(trailObjectReference) as GameObject;
        trailRenderer = trailObject.GetComponent<SpriteRenderer>();
        trailObject.SetActive(false);

        // calculate scale relative to de lenght of the weapon, or weapon hit point

        float fAux = 1;

       	// Both scales are multiplied by this length. A hit point 1.2 units from the hand turns
       	// (1,1,1) into (1.2,1.2,1.2).
       	fAux = (_hitPoint.position - handAnchor.position).magnitude;

        initialScale *= fAux;
        finalScale *= fAux;
        trailRenderer.color = initialColor;
    }


    void HandleOnAttackStart(float _value) {
        // A value of -1 shows no trail. Any other value cancels a pending start, so rapid attacks
        // restart the delay.
        if (_value != -1) {
            StopAllCoroutines();
            StartCoroutine(DelayedStart());
        }
    }

    void Update() {
        if (trailObject != null && trailObject.activeSelf) {
            // check if finalization required
            if (Time.timeSinceLevelLoad > startTime + timeOn) {
                trailObject.SetActive(false);
            }
            trailObject.transform.Translate(Vector3.right * forwardSpeed * Time.deltaTime, Space.Self);
            // interpolate towards final values
            trailObject.transform.localScale = Vector3.Lerp(trailObject.transform.localScale, finalScale, Time.deltaTime * speed);
            //fade
            float normalizedFade = Mathf.InverseLerp(startTime, startTime + timeOn, Time.timeSinceLevelLoad);
            // InverseLerp clamps to the range 0 to 1 over the timeOn window, so alphaCurve is read
            // from its start at launch to its end at expiry.
            float alpha = alphaCurve.Evaluate(normalizedFade);
            Color tempColor = trailRenderer.color;
            tempColor.a = alpha;
            trailRenderer.color = tempColor;
        }
    }

    IEnumerator DelayedStart() {
        yield return new WaitForSeconds(attackDelay);
        startTime = Time.timeSinceLevelLoad;
        trailObject.SetActive(true);
        trailObject.transform.localScale = initialScale;


        trailObject.transform.parent = handAnchor;
        trailObject.transform.localRotation = Quaternion.identity * Quaternion.AngleAxis(270, Vector3.forward);
        trailObject.transform.localPosition = Vector3.zero;

        speed = 1/ timeOn;
        startTime = Time.timeSinceLevelLoad;

        // Recover alpha
        Color tempColor = trailRenderer.color;
        // Alpha is forced to 1 here, and Update replaces it from alphaCurve on the next frame.
        tempColor.a = 1;
        trailRenderer.color = tempColor;
    }
}
