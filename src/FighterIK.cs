/*
 * Aims the Animator's look-at IK at a selected transform, or five units ahead when none is set;
 * SetTarget enables the component, which Start disables. Each IK pass picks a weight target from
 * the base layer state, eases point and weight, fades the weight when the point is behind, and
 * lifts the point by a distance curve.
 */
using UnityEngine;

public class FighterIK : MonoBehaviour
{
	[AdvancedInspector.Inspect]
	public AnimationCurve ikVerticalOffset;

	public Vector4 weights = new Vector4(0.5f, 1.0f, 1.0f, 0.55f);

	private float currentWeight = 0.0f;
	private float weightTarget = 1.0f;

	private Transform selectedTarget;

	private Vector3 lookAtPosition;
	private Vector3 currentLookAtPosition;

	private const float LOOKAT_SPEED = 40.0f;

	private Animator myAnimator;

	int movementHash = Animator.StringToHash("Movement");
	int idleNormalHash = Animator.StringToHash("IdleNormal");
	int dodgeHash = Animator.StringToHash("Dodge");
	
	void Start()
	{
		myAnimator = GetComponent<Animator>();
		enabled = false;
	}

	void OnEnable()
	{
		currentLookAtPosition = transform.position + (transform.forward * 5);
	}

	#region IK
	void OnAnimatorIK(int layerIndex)
	{
		if(CombatManager.Instance == null || myAnimator == null)
			return;

		if(myAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash == movementHash || myAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash == idleNormalHash || myAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash == dodgeHash)
			weightTarget = 1.0f;
		else
			weightTarget = 0.0f;
		
		// Moves at most 40 units per second; the lookAtPosition set further down is only reached
		// on later passes.
		currentLookAtPosition = Vector3.MoveTowards(currentLookAtPosition, lookAtPosition, Time.deltaTime * LOOKAT_SPEED);
		// A t of deltaTime times 8 closes about 13% of the remaining gap per frame at 60 fps.
		currentWeight = Mathf.Lerp(currentWeight, weightTarget, Time.deltaTime * 8);

		if(currentWeight >= 0.01f)
		{
			//Calculate percent weight applied to the back of the object (cheap method)
			var dot = Vector3.Dot(transform.forward,(currentLookAtPosition - transform.position));
			// The dot product is not normalised, so distance counts: a dot of -0.7 gives 0.5,
			// which the next step squares to 0.25, and a dot of -1.5 or less gives 0.
			float percent = Mathf.InverseLerp(-1.5f, 0.1f, dot);
			//flatten
			percent *= Mathf.Lerp (0f, 1f, percent);

			if(selectedTarget != null)
				lookAtPosition = selectedTarget.position;
			else
				lookAtPosition = transform.position + (transform.forward * 5);

			myAnimator.SetLookAtWeight(currentWeight * percent, weights.x, weights.y, weights.z, weights.w);

			float distance = (currentLookAtPosition - transform.position).sqrMagnitude;
			// The distance here is squared: a point 6 units away gives 36/180 = 0.2 as the curve
			// input, and the curve output is scaled by 10.
			float verticalOffset = (ikVerticalOffset.Evaluate(distance / 180.0f)) * 10.0f;

			myAnimator.SetLookAtPosition(currentLookAtPosition + new Vector3(0.0f, verticalOffset, 0.0f));
		}
	}
	#endregion

	#region External Functions
	public void ToggleIK(bool _option)
	{
		if(_option)
			weightTarget = 1.0f;
		else
			weightTarget = 0.0f;
	}

	public void SetTarget(Transform _target)
	{
		SetTarget(_target, false);
	}

	public void SetTarget(Transform _target, bool _overrideCurrentLookAtPosition)
	{
		enabled = true;

		if(selectedTarget == null)
			ToggleIK(false);
		else
		{
			currentLookAtPosition = selectedTarget.transform.position;
			ToggleIK(true);
		}

		selectedTarget = _target;
	}
	#endregion
}
