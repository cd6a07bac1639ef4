/*
 * Draws a ground mark that stretches from where a pushed target started to where it currently is.
 * Initialize places the sprite just above the target, orients it, tints it and sets its length to
 * zero. Update then sets the x scale to the distance travelled. Growth stops when the fighter's
 * state machine leaves its pushed or end-step state.
 */
using UnityEngine;

public class PushMarks : MonoBehaviour {

	private Transform target;
	private AbstractFighter fighter;
	private bool moving = false;
	private Vector3 originalPosition;

	void Update ()
	{
		if (moving)
		{
			float distance = (target.position - originalPosition).magnitude;
			transform.localScale = new Vector3(distance, transform.localScale.y, transform.localScale.z);
		}
	}

	public void Initialize(Transform _target, AbstractFighter _fighter, Color _color)
	{
		target = _target;
		fighter = _fighter;
		moving = true;

		transform.position = _target.position + Vector3.up * 0.01f;
        // Right points opposite the target's facing, then a 90-degree turn about x tilts the
        // sprite.
        transform.right = -_target.forward;
        transform.rotation *= Quaternion.AngleAxis(90, Vector3.right);

        transform.localScale = new Vector3(0, transform.localScale.y, transform.localScale.z);
		originalPosition = target.position;

		GetComponent<SpriteRenderer>().color = _color;

		_fighter.Fsm.OnStateChange += new FSM.ChangeStateHandler(HandleOnStateChange);
	}

	void OnDisable()
	{
		if (fighter != null)
			fighter.Fsm.OnStateChange -= HandleOnStateChange;
	}
	void HandleOnStateChange (FSM.FSMState _oldState, FSM.FSMState _newState)
	{
		// Leaving either state freezes the length; the handler stays subscribed until OnDisable.
		if (_oldState == fighter.pushedState || _oldState == fighter.endStepState)
			moving = false;
	}
}
