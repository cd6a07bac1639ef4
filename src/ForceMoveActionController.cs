/*
 * Walks a fighter in a straight line to TargetPosition at a fixed speed once the animator reaches
 * its movement state, and walks backwards when the target is close and behind.
 * StartExecutingAction chooses the direction and starts the move animation. Update moves and turns
 * the fighter and ends the action near the target. ToggleMove sets the animator parameters on
 * start and stop.
 */
using System;
using UnityEngine;

public class ForceMoveActionController : ActionController
{

    private static readonly float DEFAULT_TARGET_UMBRAL = 0.1f;
    private static readonly float UMBRAL_TO_WALK_BACKWARDS = 4.0f;

    public string animatorMoveBoolName = "move";
    public float movementSpeed = 5.5f;
    public string movementAnimatorTag = "MovementTag";

    private bool waitingMoving = true;
    /// <summary>
    /// Computed from movementAnimatorTag in InitializeAction, so changing the tag afterwards has no
    /// effect.
    /// </summary>
    private int movementTagHash = -1;

    private bool walkForwards = true;

     public override void InitializeAction(SerializableAction _serializable, AbstractFighter _executer, AbstractFighter _target, Vector3 _targetPosition = default(Vector3))
    {
        base.InitializeAction(_serializable, _executer, _target, _targetPosition);

        movementTagHash = Animator.StringToHash(movementAnimatorTag);
    }

    public override void StartExecutingAction(Action _callback)
    {
        base.StartExecutingAction(_callback);

        Vector3 diff = TargetPosition - Executer.MyTransform.position;
        float distanceValue = diff.magnitude;

        //I AM GOING TO WALK BACKWARDS?
        if (distanceValue < UMBRAL_TO_WALK_BACKWARDS)
        {
            float dotValue = Vector3.Dot(Executer.MyTransform.forward, diff.normalized);
            // Walking backwards requires a dot product below -0.7, meaning the target lies more
            // than about 134 degrees from the facing direction and within 4 units.
            if (dotValue < 0 && (1- Mathf.Abs(dotValue) ) < 0.3f)
            {
                walkForwards = false;
            }
        }

        ToggleMove(true);
    }

    protected override void Update()
    {
        base.Update();

        if (HasFinished()) { return; }

        var animationStateInfo = Executer.MyAnimator.GetCurrentAnimatorStateInfo(0);
        if (animationStateInfo.tagHash == movementTagHash)
        {
            waitingMoving = false;
        }

        if (hasFinished || waitingMoving)
        {
            return;
        }

        Vector3 fighterPosition = Executer.MyTransform.position;
        Vector3 direction = TargetPosition - fighterPosition;

        // Squared and taken before the step, so the 0.1 threshold below means about 0.32 units.
        float distance = direction.sqrMagnitude;

        float forwardVarAnimParam = walkForwards ? 1 : -1; 
        Executer.MyAnimator.SetFloat("movementForward", forwardVarAnimParam, 0.3f, Time.deltaTime);

        Executer.MyTransform.position = Vector3.MoveTowards(Executer.MyTransform.position, TargetPosition, movementSpeed * Time.deltaTime);
        // When walking backwards the look direction is flipped, so the fighter keeps its back to
        // the target as it moves.
        Quaternion toRotation = Quaternion.LookRotation(direction * forwardVarAnimParam);
        Executer.MyTransform.rotation = Quaternion.Lerp(Executer.MyTransform.rotation,toRotation,Time.deltaTime * 20);

        float umbral = DEFAULT_TARGET_UMBRAL;
        if (distance < umbral)
        {
            EndAction();
        }
    }

    protected override void Interrupt()
    {
        base.Interrupt();

        ToggleMove(false);
    }

    protected override void EndAction()
    {
        // Animator parameters are reset on every call, while the base ending runs only once.
        ToggleMove(false);

        if (!HasFinished())
        {
            base.EndAction();
        }
    }

    private void ToggleMove(bool _toggle)
    {
        Executer.MyAnimator.SetBool(animatorMoveBoolName, _toggle);

        if (_toggle) {
            Executer.MyAnimator.SetInteger(animationSelectorParameter, 0);
        }

        if (!_toggle)
        {
            Executer.MyAnimator.SetFloat("movementForward", 0, 0.3f, Time.deltaTime);
            Executer.MyAnimator.SetFloat("movementSide", 0, 0.3f, Time.deltaTime);
        }
    }

    /// <summary>
    /// Lets animation code end the wait for the movement state without the tag check.
    /// </summary>
    public void MovementStateReached()
    {
        waitingMoving = false;
    }


}
