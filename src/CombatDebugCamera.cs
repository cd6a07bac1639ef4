using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The combat camera: flies between the poses of each moment of a combat (intro, combat view,
/// aiming a skill, results, chest) and frames memorable deaths. The Go* methods return how long
/// the move takes so that the combat can wait for it.
/// </summary>
public class CombatDebugCamera : MonoBehaviour
{
    /// <summary>
    /// A camera moment: flies to its pose on entry.
    /// </summary>
    [Serializable]
    public class CameraState : FSM.FSMState
    {
        public Transform anchor;
        public float transitionTime = 1f;

        protected CombatDebugCamera myOwner;

        public override void Init()
        {
            base.Init();
            this.myOwner = this.owner as CombatDebugCamera;
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);
            if (this.anchor != null)
            {
                this.myOwner.MoveTo(this.anchor.position, this.anchor.rotation, this.transitionTime);
            }
        }

        public float GetDuration()
        {
            return this.anchor != null ? this.transitionTime : 0f;
        }
    }

    /// <summary>
    /// The combat view; a memorable death is framed for a moment, then the view comes back.
    /// </summary>
    [Serializable]
    public class CombatCameraState : CameraState
    {
        public float memorableDeathTime = 2f;
        public float memorableDeathDistance = 4f;

        public void MemorableDeathCamera(AbstractFighter _attacker, AbstractFighter _target)
        {
            Vector3 middle = (_attacker.MyTransform.position + _target.MyTransform.position) / 2f + Vector3.up;
            Vector3 side = Vector3.Cross(_target.MyTransform.position - _attacker.MyTransform.position, Vector3.up).normalized;
            if (side.sqrMagnitude == 0f)
            {
                side = Vector3.right;
            }
            Vector3 position = middle + side * this.memorableDeathDistance + Vector3.up;
            this.myOwner.MoveTo(position, Quaternion.LookRotation(middle - position), this.transitionTime * 0.5f);
            this.myOwner.StartCoroutine(this.BackToCombatView());
        }

        private IEnumerator BackToCombatView()
        {
            yield return new WaitForSeconds(this.memorableDeathTime);
            if (this.fsm.GetCurrentState() == this)
            {
                this.Enter(null);
            }
        }
    }

    public CameraState introState;
    public CombatCameraState combatState;
    public CameraState applySkillState;
    public CameraState showingResultsState;
    public CameraState showingChestState;
    public CameraState showingChestWithRewardsState;

    /// <summary>
    /// Seconds of the default intro fly-over when the match has no intro of its own.
    /// </summary>
    public float defaultIntroTime = 2f;

    public FSM Fsm { get; private set; }

    private Coroutine moveCoroutine;
    private Vector3 initialPosition;
    private Quaternion initialRotation;

    private void Awake()
    {
        this.initialPosition = this.transform.position;
        this.initialRotation = this.transform.rotation;
        this.Fsm = FSM.CreateFSM(this);
        this.Fsm.AddFSMState(this.introState, this.combatState, this.applySkillState, this.showingResultsState, this.showingChestState, this.showingChestWithRewardsState);
    }

    /// <summary>
    /// Starts the intro: follows the match intro's camera anchor, or flies the default intro.
    /// Returns the default intro's length (0 with a match intro, which ends by itself).
    /// </summary>
    public float StartIntro(MatchIntro _intro)
    {
        this.Fsm.ChangeState(this.introState);
        if (_intro != null && _intro.cameraAnchor != null)
        {
            this.StopMove();
            this.transform.position = _intro.cameraAnchor.position;
            this.transform.rotation = _intro.cameraAnchor.rotation;
            return 0f;
        }
        return Mathf.Max(this.defaultIntroTime, this.introState.GetDuration());
    }

    public void GoToCombat()
    {
        this.Fsm.ChangeState(this.combatState);
    }

    public void GoToApplySkill()
    {
        this.Fsm.ChangeState(this.applySkillState);
    }

    public float GoToShowingResultsState()
    {
        this.Fsm.ChangeState(this.showingResultsState);
        return this.showingResultsState.GetDuration();
    }

    public float GoToShowingChestState(bool _withRewards)
    {
        CameraState state = _withRewards ? this.showingChestWithRewardsState : this.showingChestState;
        this.Fsm.ChangeState(state);
        return state.GetDuration();
    }

    /// <summary>
    /// Back to the starting pose for the next round.
    /// </summary>
    public float ResetForNewRound()
    {
        this.Fsm.ChangeState(this.introState);
        this.MoveTo(this.initialPosition, this.initialRotation, this.combatState.transitionTime);
        return this.combatState.transitionTime;
    }

    public void MoveTo(Vector3 _position, Quaternion _rotation, float _time)
    {
        this.StopMove();
        this.moveCoroutine = this.StartCoroutine(this.MoveCoroutine(_position, _rotation, _time));
    }

    private void StopMove()
    {
        if (this.moveCoroutine != null)
        {
            this.StopCoroutine(this.moveCoroutine);
            this.moveCoroutine = null;
        }
    }

    private IEnumerator MoveCoroutine(Vector3 _position, Quaternion _rotation, float _time)
    {
        Vector3 startPosition = this.transform.position;
        Quaternion startRotation = this.transform.rotation;
        float time = 0f;
        while (time < _time)
        {
            time += Time.unscaledDeltaTime;
            float t = Mathf.SmoothStep(0f, 1f, time / _time);
            this.transform.position = Vector3.Lerp(startPosition, _position, t);
            this.transform.rotation = Quaternion.Slerp(startRotation, _rotation, t);
            yield return null;
        }
        this.transform.position = _position;
        this.transform.rotation = _rotation;
        this.moveCoroutine = null;
    }
}
