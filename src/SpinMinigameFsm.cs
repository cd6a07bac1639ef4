using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The season spin game. Each round a new wheel is generated and spun by itself; the slice under
/// the arrow gives its reward (kept until collected or lost) or, if dead, stops the game until a
/// retry spins the same wheel again. Past the last round the game is finished.
/// </summary>
public class SpinMinigameFsm : MonoBehaviour
{
    public static event Action OnSpinStartRunning;
    public static event Action<SpinPiece> OnRewardCollected;
    public static event Action OnDeadCollected;
    public static event Action<int> OnNewRoundGenerated;
    public static event Action OnGeneratingRound;
    public static event Action OnMiniGameFinished;

    /// <summary>
    /// Waiting for the player; once inactiveTime passes, OnInactiveTimeReached is raised (once).
    /// </summary>
    [Serializable]
    public class SpinMinigameFsmIdleState : FSM.FSMState
    {
        public static event Action OnInactiveTimeReached;

        public float inactiveTime = 5f;

        private bool reached;

        public override void Enter(Hashtable _parameters)
        {
            this.reached = false;
        }

        public override void Update()
        {
            if (!this.reached && this.fsm.GetTimeInCurrentState() >= this.inactiveTime)
            {
                this.reached = true;
                if (OnInactiveTimeReached != null)
                {
                    OnInactiveTimeReached();
                }
            }
        }
    }

    public SpinController spinController;
    public GameObject colourDecoration;
    /// <summary>
    /// What turns; by default the parent of the spin controller (pieces and separators).
    /// </summary>
    public Transform wheel;
    public float delayBeforeSpin = 0.5f;
    public float spinTime = 4f;
    public float slowDownTime = 1.5f;
    public int fullTurns = 5;

    public FSM fsm;
    public SpinMinigameFsmIdleState idleState = new SpinMinigameFsmIdleState();
    public FSM.FSMState spinning = new FSM.FSMState();
    public FSM.FSMState slowingDown = new FSM.FSMState();
    public FSM.FSMState stopped = new FSM.FSMState();

    public List<RewardCollection> rewardsCollected = new List<RewardCollection>();

    private Coroutine spinCoroutine;

    public void Init()
    {
        this.spinController.Init();
        if (this.wheel == null)
        {
            this.wheel = this.spinController.transform.parent != null ? this.spinController.transform.parent : this.spinController.transform;
        }
        if (this.fsm == null)
        {
            this.fsm = FSM.CreateFSM(this);
            this.fsm.AddFSMState(this.idleState, this.spinning, this.slowingDown, this.stopped);
        }
        this.rewardsCollected.Clear();
        this.colourDecoration.SetActive(true);
        this.fsm.ChangeState(this.idleState);
    }

    /// <summary>
    /// Generates the next round's wheel and spins it; past the last round the game finishes.
    /// </summary>
    public void GoToNextRound()
    {
        this.StopSpin();
        if (OnGeneratingRound != null)
        {
            OnGeneratingRound();
        }
        this.spinController.NextRound();
        if (this.spinController.IsFinalRound())
        {
            this.fsm.ChangeState(this.stopped);
            if (OnMiniGameFinished != null)
            {
                OnMiniGameFinished();
            }
            return;
        }
        if (OnNewRoundGenerated != null)
        {
            OnNewRoundGenerated(this.spinController.actualRound);
        }
        this.Spin();
    }

    /// <summary>
    /// Spins the current wheel again (a retry after a dead slice).
    /// </summary>
    public void StartMinigame()
    {
        this.StopSpin();
        this.Spin();
    }

    public void EndMinigame()
    {
        this.StopSpin();
        this.fsm.ChangeState(this.idleState);
    }

    public void LosePrizes()
    {
        this.rewardsCollected.Clear();
    }

    /// <summary>
    /// The collected rewards as one registry, stored pending until claimed.
    /// </summary>
    public RewardsRegistry GetRewardRegistryCollected()
    {
        RewardsRegistry registry = new RewardsRegistry();
        for (int i = 0; i < this.rewardsCollected.Count; i++)
        {
            registry.RegisterReward(this.rewardsCollected[i]);
        }
        registry.StoreInPendingRewards();
        return registry;
    }

    private void Spin()
    {
        this.colourDecoration.SetActive(false);
        this.fsm.ChangeState(this.spinning);
        this.spinCoroutine = this.StartCoroutine(this.SpinCoroutine());
    }

    private void StopSpin()
    {
        if (this.spinCoroutine != null)
        {
            this.StopCoroutine(this.spinCoroutine);
            this.spinCoroutine = null;
        }
    }

    /// <summary>
    /// After a short wait (a retry is counted by then) draws the landing angle, turns the wheel
    /// (easing out) until that angle faces the arrow, then collects the slice under it.
    /// </summary>
    private IEnumerator SpinCoroutine()
    {
        yield return new WaitForSeconds(this.delayBeforeSpin);
        int angle = this.spinController.GenerateAndGetRewardAngle();
        SpinPiece piece = this.spinController.GetSpinPieces().Find(x => angle >= x.finalRadialPos && angle <= x.initRadialPos);
        if (OnSpinStartRunning != null)
        {
            OnSpinStartRunning();
        }

        float from = this.wheel.localEulerAngles.y;
        float to = from - (Mathf.Repeat(from - (180f - angle), 360f) + 360f * this.fullTurns);
        float time = 0f;
        while (time < this.spinTime)
        {
            yield return null;
            time += Time.deltaTime;
            float k = Mathf.Clamp01(time / this.spinTime);
            float eased = 1f - (1f - k) * (1f - k) * (1f - k);
            this.wheel.localEulerAngles = new Vector3(0f, Mathf.Lerp(from, to, eased), 0f);
            if (this.fsm.GetCurrentState() != this.slowingDown && this.spinTime - time <= this.slowDownTime)
            {
                this.fsm.ChangeState(this.slowingDown);
            }
        }
        this.spinCoroutine = null;
        this.fsm.ChangeState(this.stopped);
        this.Collect(piece);
    }

    private void Collect(SpinPiece _piece)
    {
        if (_piece == null || _piece.prize.isDead)
        {
            if (OnDeadCollected != null)
            {
                OnDeadCollected();
            }
            return;
        }
        if (_piece.rewardCollection == null)
        {
            // A slice whose prize gave nothing moves straight on.
            this.GoToNextRound();
            return;
        }
        this.rewardsCollected.Add(_piece.rewardCollection);
        if (OnRewardCollected != null)
        {
            OnRewardCollected(_piece);
        }
    }
}
