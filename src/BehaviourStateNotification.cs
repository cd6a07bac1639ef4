using System;
using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// Raises static events for animator states so that any listener can react. Every instance shares
/// the same events.
/// </summary>
public class BehaviourStateNotification : StateMachineBehaviour
{
    public string stateName;
    public static event Action<string, Animator> onCustomTime;
    public static event Action<string, Animator> onStateEnter;
    public static event Action<string, Animator> onStateMachineExit;


    /// <summary>
    /// Per-asset flag. It is reset on exit so that a custom-time notice fires once per state visit.
    /// </summary>
    bool alreadyNotified;
    [Range(0, 1)]
    public float notifyInNormalizedTime = 0.9f;

    public bool notifyOnExitForSecurity = true;

    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        onStateEnter?.Invoke(stateName, animator);
    }

    // OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Fires once when normalized time passes the threshold. With no subscriber, the flag stays
        // unset and the notice is retried on later frames.
        if (!alreadyNotified && stateInfo.normalizedTime > notifyInNormalizedTime && onCustomTime != null)
        {
            alreadyNotified = true;
            onCustomTime(stateName, animator);
        }
    }

    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // If the threshold was never crossed, the notice is sent on exit so that listeners waiting
        // for it still receive it.
        if (!alreadyNotified && notifyOnExitForSecurity)
        {
            onCustomTime?.Invoke(stateName, animator);
        }
        alreadyNotified = false;
    }

    // OnStateMachineExit is called when exiting a state machine via its Exit Node
    override public void OnStateMachineExit(Animator animator, int stateMachinePathHash)
    {
        onStateMachineExit?.Invoke(stateName, animator);
    }
}
