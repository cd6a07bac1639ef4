/*
 * Plays a melee attack animation and ends the action on the animation's hit event. A
 * memorable-death animation takes precedence; otherwise GetAttackAnimation picks a variant from
 * the target's state, distance and facing. A static run flag makes the attacker lunge toward the
 * target; SetRunAttackFlag sets it, and the EndAction that consumes it clears it.
 */
using UnityEngine;

public class HitActionController : ActionController
{
    /// <summary>
    /// Static, so every instance shares it: one SetRunAttackFlag call applies to whichever attack
    /// reads the flag next.
    /// </summary>
    static bool runAttackFlag = false;
    Vector3 targetPositionWhenAttackWithRun = Vector3.zero;
    public string memorableDeathExecuterParamater = "memorableDeathExecutioner";
    public string randomAnimationSelectorParameter = "randomAnimation";
    public int forcedAnimationSelection = -1;

    static public readonly string seedID = "AnimatorRandomAnimSelector";
    static readonly int NUMBER_RANDOM_ANIMATIONS = 3;
    static readonly float ATTACK_WITH_JUMP_DISTANCE = 1.2f;

    public override void StartExecutingAction(System.Action _endCallback) {

        if (Executer.MemorableDeathExecuter != AbstractFighter.MEMORABLE_DEATHS.None) {
            // The memorable-death enum value itself becomes the animation selector.
            Executer.MyAnimator.SetInteger(animationSelectorParameter, (int)Executer.MemorableDeathExecuter);
            Executer.MyAnimator.SetTrigger(memorableDeathExecuterParamater);
        } else {
            animationSelectionIndex = GetAttackAnimation();
            PlayActionAnim();

            if (runAttackFlag) {
                Vector3 dir = Target.MyTransform.position - Executer.MyTransform.position;
                // The lunge point lies 1.2 units from the executer's cell center toward the
                // target; snapping is turned off so Update can ease toward it.
                targetPositionWhenAttackWithRun = Executer.GetPoint().Position3D() + dir.normalized * ATTACK_WITH_JUMP_DISTANCE;
                Executer.ToggleSnapToDesiredPosition(false);
            }
        }

        Executer.Fx.OnFighterAttack();
        Executer.AnimationNotifier.OnDummyHit += HandleOnDummyHit;
        // The hit event ends the action; Interrupt removes these callbacks so an interrupted
        // attack does not receive the event.
        Executer.GetComponent<AnimationNotifier>().RegistreHitCallback(() => {
            if (this == null) { 
                return;
            }
            EndAction();
        });

        base.StartExecutingAction(_endCallback);
    }

    protected override void PlayActionAnim(bool _playDefault = false)
    {
        // Index 0 also gets a random sub-variant, drawn from CombatRandom under seedID with
        // NUMBER_RANDOM_ANIMATIONS as the upper bound.
        if (animationSelectionIndex == 0)
        {
            Executer.MyAnimator.SetInteger(randomAnimationSelectorParameter, CombatRandom.Range(seedID, 0, NUMBER_RANDOM_ANIMATIONS, "[RandomAnimSelector]"));
        }

        base.PlayActionAnim(_playDefault);
    }

    private float Executer_OnAttackReceived(AbstractFighter _other, AttackTypes _attackType, float _totalDamage)
    {
        EndAction();
        return _totalDamage;
    }

    protected override void Update()
    {
        base.Update();

        if (HasFinished()) { return; }
        if (runAttackFlag)
        {
            // Eases toward the lunge point; at 60 fps the factor is about 0.17, so each frame
            // covers roughly a sixth of the remaining distance.
            Executer.MyTransform.position = Vector3.Lerp(Executer.MyTransform.position, targetPositionWhenAttackWithRun,Time.deltaTime * 10);
        }
    }

    private void HandleOnDummyHit()
    {
        if (this == null) { 
            return;
        }
        Executer.Fx.OnDummyHit();
    }

    protected override void EndAction()
    {
        if (!HasFinished())
        {
            if(Executer.MemorableDeathExecuter != AbstractFighter.MEMORABLE_DEATHS.None)
            {
                // Clearing the marker makes the memorable-death animation play for this attack
                // only.
                Executer.MemorableDeathExecuter = AbstractFighter.MEMORABLE_DEATHS.None;
            }

            if (runAttackFlag)
            {
                Executer.ToggleSnapToDesiredPosition(true, Executer.GetPoint().Position3D());
                // Clearing the static flag consumes it, so later attacks play normally and
                // snapping resumes at the current cell.
                runAttackFlag = false;
            }
            Executer.AnimationNotifier.OnDummyHit -= HandleOnDummyHit;
        }
        base.EndAction();
    }

    protected override void Interrupt()
    {
        Executer.GetComponent<AnimationNotifier>().RemoveHitCallbacks();
        base.Interrupt();
    }

    /// <summary>
    /// Priority: forcedAnimationSelection unless it is -1, then Ground when the target is grounded,
    /// then Run while the flag is set, then FrontRange2 at hex distance 2, then Back when
    /// Target.IsBack(Executer) holds, else FrontRange1. Distance 2 wins over a back attack.
    /// </summary>
    private int GetAttackAnimation()
    {
        if (forcedAnimationSelection != -1)
        {
            return forcedAnimationSelection;
        }

        AbstractFighter.ATTACK_ANIMATIONS animationSelection = AbstractFighter.ATTACK_ANIMATIONS.FrontRange1;

        if (Target.IsGrounded())
        {
            animationSelection = AbstractFighter.ATTACK_ANIMATIONS.Ground;
        }
        else if (runAttackFlag)
        {
            animationSelection = AbstractFighter.ATTACK_ANIMATIONS.Run;
        }
        else
        {
            bool backAttack = Target.IsBack(Executer);
            int hexDistance = Settworks.Hexagons.HexCoord.Distance(Executer.GetPoint(), Target.GetPoint());

            if (hexDistance == 2)
            {
                animationSelection = AbstractFighter.ATTACK_ANIMATIONS.FrontRange2;
            }
            else if (backAttack)
            {
                animationSelection = AbstractFighter.ATTACK_ANIMATIONS.Back;
            }
        }

        return (int)animationSelection;
    }

    /// <summary>
    /// Sets the shared flag read by the next GetAttackAnimation and StartExecutingAction.
    /// </summary>
    static public void SetRunAttackFlag()
    {
        runAttackFlag = true;
    }


}
