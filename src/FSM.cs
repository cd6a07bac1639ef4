using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Generic state machine living as a component on its owner's GameObject. States get Init once when
/// added, Enter/Exit on every change (with an optional Hashtable of parameters) and Update/LateUpdate
/// every frame while current. A change requested while another change is running (e.g. from inside
/// Enter) is queued and applied right after it.
/// </summary>
public class FSM : MonoBehaviour
{
    public delegate void ChangeStateHandler(FSM.FSMState _oldState, FSM.FSMState _newState);

    [Serializable]
    public class FSMState
    {
        [NonSerialized]
        public MonoBehaviour owner;
        [NonSerialized]
        public FSM fsm;

        public virtual void Init()
        {
        }

        public virtual void Enter(Hashtable _parameters)
        {
        }

        public virtual void Exit(FSMState _nextState)
        {
        }

        public virtual void Update()
        {
        }

        public virtual void LateUpdate()
        {
        }

        public void ChangeState(FSMState _newState, Hashtable _parameters = null)
        {
            this.fsm.ChangeState(_newState, _parameters);
        }
    }

    private MonoBehaviour owner;
    private List<FSMState> states = new List<FSMState>();
    private FSMState currentState;
    private FSMState previousState;
    private float timeEnteredCurrentState;
    private bool changingState;
    private Queue<KeyValuePair<FSMState, Hashtable>> pendingChanges = new Queue<KeyValuePair<FSMState, Hashtable>>();

    public event ChangeStateHandler OnStateChange;

    /// <summary>
    /// Adds a state machine component to the owner's GameObject.
    /// </summary>
    public static FSM CreateFSM(MonoBehaviour _owner)
    {
        FSM fsm = _owner.gameObject.AddComponent<FSM>();
        fsm.owner = _owner;
        return fsm;
    }

    public void AddFSMState(params FSMState[] _states)
    {
        for (int i = 0; i < _states.Length; i++)
        {
            FSMState state = _states[i];
            if (state == null || this.states.Contains(state))
            {
                continue;
            }
            state.owner = this.owner;
            state.fsm = this;
            this.states.Add(state);
            state.Init();
        }
    }

    public FSMState GetCurrentState()
    {
        return this.currentState;
    }

    public FSMState GetPreviousState()
    {
        return this.previousState;
    }

    public float GetTimeInCurrentState()
    {
        return Time.time - this.timeEnteredCurrentState;
    }

    public void ChangeState(FSMState _newState, Hashtable _parameters = null)
    {
        this.pendingChanges.Enqueue(new KeyValuePair<FSMState, Hashtable>(_newState, _parameters));
        if (this.changingState)
        {
            return;
        }

        this.changingState = true;
        try
        {
            while (this.pendingChanges.Count > 0)
            {
                KeyValuePair<FSMState, Hashtable> change = this.pendingChanges.Dequeue();
                this.DoChangeState(change.Key, change.Value);
            }
        }
        catch
        {
            // A failing state change drops the changes queued behind it.
            this.pendingChanges.Clear();
            throw;
        }
        finally
        {
            this.changingState = false;
        }
    }

    private void DoChangeState(FSMState _newState, Hashtable _parameters)
    {
        // A state not added yet is adopted, so it always has its owner and machine.
        if (_newState != null && _newState.fsm != this)
        {
            this.AddFSMState(_newState);
        }

        FSMState oldState = this.currentState;
        if (oldState != null)
        {
            oldState.Exit(_newState);
        }

        this.previousState = oldState;
        this.currentState = _newState;
        this.timeEnteredCurrentState = Time.time;

        if (_newState != null)
        {
            _newState.Enter(_parameters ?? new Hashtable());
        }

        if (this.OnStateChange != null)
        {
            this.OnStateChange(oldState, _newState);
        }
    }

    private void Update()
    {
        if (this.currentState != null)
        {
            this.currentState.Update();
        }
    }

    private void LateUpdate()
    {
        if (this.currentState != null)
        {
            this.currentState.LateUpdate();
        }
    }
}
