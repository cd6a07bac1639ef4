/*
 * Turns the fighter toward a point, instantly or at 400 degrees per second in Update, which runs
 * only while a turn is pending. Finish ends every turn: it disables the component, clears the move
 * flag, snaps yaw and calls the stored callback, which Interrupt drops without stopping the turn.
 */
using UnityEngine;

public class FighterRotationMovement : MonoBehaviour
{
	private Animator myAnimator;
	private Vector3 lookAtPoint;
	private const float ROTATION_SPEED = 400.0f;

	public System.Action onFinishLookAt;

	void Awake()
	{
		myAnimator = GetComponent<Animator>();
		enabled = false;
	}
	
	void Update()
	{
		Vector3 directionToPoint = (lookAtPoint - transform.position).normalized;
		Quaternion newRotation = Quaternion.LookRotation(directionToPoint);
		transform.rotation = Quaternion.RotateTowards(transform.rotation, newRotation, Time.deltaTime * ROTATION_SPEED);

		float angle = Vector3.Angle(transform.forward, directionToPoint);
		
		// Within 5 degrees the turn counts as done, and Finish corrects the remaining angle.
		if(angle < 5.0f)
			Finish();
	}

	#region External Functions
	public void LookAtPoint(Vector3 _point)
	{
		LookAtPoint(_point, false, null);
	}

	/// <summary>
	/// With rotate the fighter faces the point at once; otherwise it turns towards it.
	/// </summary>
	public void LookAtPoint(Vector3 _point, bool rotate)
	{
		LookAtPoint(_point, rotate, null);
	}

	public void LookAtPoint(Vector3 _point, bool _inmediate, System.Action _turnFinished)
	{
		onFinishLookAt = _turnFinished;
		lookAtPoint = _point;
		enabled = true;

		if(_inmediate)
			RotateInmediately();
		else
		{
			//Set animation
			Vector3 directionToPoint = (lookAtPoint - transform.position).normalized;
			float angle = Vector3.Angle(transform.forward, directionToPoint);

			// Only turns wider than 35 degrees start the move animation; smaller ones rotate in
			// place.
			if(angle > 35)
				GetAnimator().SetBool("move", true);
		}
	}

	public void Interrupt()
	{
		onFinishLookAt = null;
	}

	public void RotateInmediately()
	{
		// Acts only during a pending turn, since Awake and Finish leave the component disabled.
		if(enabled)
		{
			transform.LookAt(lookAtPoint);
			Finish();
		}
	}
	#endregion

	private void Finish()
	{
		enabled = false;

		GetAnimator().SetBool("move", false);

		Vector3 directionToPoint = (lookAtPoint - transform.position).normalized;

		FixRotation(directionToPoint);

		if(onFinishLookAt != null)
			onFinishLookAt();
	}

	public void FixRotation(Vector3 _direction)
	{
		if(_direction != Vector3.zero)
			transform.rotation = Quaternion.LookRotation(_direction);
		
		float newAngle;
		newAngle = transform.eulerAngles.y;
		
		// Snaps yaw to the nearest multiple of 30 degrees, so 44 becomes 30 and 50 becomes 60,
		// before the increment.
		newAngle = Mathf.Round(newAngle / 30) * 30;
		newAngle++;

		transform.eulerAngles = new Vector3( transform.eulerAngles.x, newAngle, transform.eulerAngles.z);
	}

	Animator GetAnimator()
	{
		if(myAnimator == null)
			myAnimator = GetComponent<Animator>();
		
		return myAnimator;
	}
}
