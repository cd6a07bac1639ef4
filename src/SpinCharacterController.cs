/*
 * Controls the spin minigame's host character, reacting to SpinMinigameFsm events with animator
 * triggers and timed speech bubbles, and forwarding its button press as the static OnButtonPressed
 * action. Init must run before those events fire, because it creates the DialogManager, fetches
 * the Animator that the handlers use and enables advice. GenerateAdvice replaces any open bubble,
 * and a bubble closes on any mouse press or after autoCloseTime seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Timers;

public class SpinCharacterController : MonoBehaviour
{
    public static System.Action OnButtonPressed;

    public Dialog dialogPrefab;
    public Transform dialogPivot;

    public AudioClip buttonClip;

    /// <summary>
    /// Seconds before ClearDialog is invoked on a shown bubble.
    /// </summary>
    private float autoCloseTime = 10.0f;
    /// <summary>
    /// While false, GenerateAdvice only clears the current bubble.
    /// </summary>
    private bool isEnable = false;

    private Animator CharacterAnimator;
    private DialogManager dialogManager;
    private Dialog currentDialog;

    private void OnEnable()
    {
        SpinMinigameFsm.OnDeadCollected += SpinMinigameFsm_OnDeadCollected;
        SpinMinigameFsm.OnSpinStartRunning += SpinMinigameFsm_OnSpinStartRunning;
        SpinMinigameFsm.OnRewardCollected += SpinMinigameFsm_OnRewardCollected;
        SpinMinigameFsm.OnNewRoundGenerated += SpinMinigameFsm_OnNewRoundGenerated;
        SpinMinigameFsm.OnGeneratingRound += SpinMinigameFsm_OnGeneratingRound;
        SpinMinigameFsm.OnMiniGameFinished += SpinMinigameFsm_OnMiniGameFinished;
    }

    private void OnDisable()
    {
        SpinMinigameFsm.OnDeadCollected -= SpinMinigameFsm_OnDeadCollected;
        SpinMinigameFsm.OnSpinStartRunning -= SpinMinigameFsm_OnSpinStartRunning;
        SpinMinigameFsm.OnRewardCollected -= SpinMinigameFsm_OnRewardCollected;
        SpinMinigameFsm.OnNewRoundGenerated -= SpinMinigameFsm_OnNewRoundGenerated;
        SpinMinigameFsm.OnGeneratingRound -= SpinMinigameFsm_OnGeneratingRound;
        SpinMinigameFsm.OnMiniGameFinished -= SpinMinigameFsm_OnMiniGameFinished;
    }


    private void Update()
    {
        // Any left mouse press closes the bubble, wherever it lands.
        if(Input.GetMouseButtonDown(0))
        {
            ClearDialog();
        }
    }

    private void SpinMinigameFsm_OnMiniGameFinished()
    {
        GenerateAdvice(SpinCharaceterAdvice.END_MINIGAME);
    }

    private void SpinMinigameFsm_OnGeneratingRound()
    {
        CharacterAnimator.SetTrigger("PressButton");
    }

    private void SpinMinigameFsm_OnNewRoundGenerated(int round)
    {
        // Round 0 gets no advice here; later rounds prompt another spin.
        if (round > 0)
        {
            GenerateAdvice(SpinCharaceterAdvice.SPIN_AGAIN);
        }
    }

    private void SpinMinigameFsm_OnRewardCollected(SpinPiece obj)
    {
        CharacterAnimator.SetTrigger("Win");
    }

    private void SpinMinigameFsm_OnSpinStartRunning()
    {
        ClearDialog();
        CharacterAnimator.SetTrigger("SpinRunning");

    }

    private void SpinMinigameFsm_OnDeadCollected()
    {
        GenerateAdvice(SpinCharaceterAdvice.TRY_AGAIN);
        CharacterAnimator.SetTrigger("Lose");
    }

    public void Init()
    {
        ActiveCharacter(true);
        dialogManager = new DialogManager();
        CharacterAnimator = GetComponent<Animator>();
        CharacterAnimator.SetTrigger("Idle");

        GenerateAdvice(SpinCharaceterAdvice.START_PLAY);
    }
    public void GenerateAdvice(SpinCharaceterAdvice _id)
    {
        ClearDialog();
        if (isEnable)
        {
            // The text goes to the CombatDialogContainer on the bubble's background; only
            // START_PLAY, SWIPE_TUTO and END_MINIGAME also fire the Talk trigger.
            currentDialog = dialogManager.ShowDialog(dialogPivot, dialogPrefab, 0, true, Dialog.DialogPosition.UPPER_LEFT);
            Text text = currentDialog.backgroundParent.GetComponent<CombatDialogContainer>().text;
            switch (_id)
            {
                case SpinCharaceterAdvice.START_PLAY:
                    CharacterAnimator.SetTrigger("Talk");
                    text.text = RebornLocalization.Get("SPIN_TUTORIAL_INTRO");
                    text.ArabicFix();
                    break;

                case SpinCharaceterAdvice.TRY_AGAIN:
                    text.text = RebornLocalization.Get("SPIN_TUTORIAL_TRY_AGAIN");
                    text.ArabicFix();
                    break;

                case SpinCharaceterAdvice.SPIN_AGAIN:
                    text.text = RebornLocalization.Get("SPIN_TUTORIAL_NEXT_SPIN");
                    text.ArabicFix();
                    break;

                case SpinCharaceterAdvice.SWIPE_TUTO:
                    CharacterAnimator.SetTrigger("Talk");
                    text.text = RebornLocalization.Get("SPIN_TUTORIAL_SWIPE");
                    text.ArabicFix();
                    break;

                case SpinCharaceterAdvice.END_MINIGAME:
                    CharacterAnimator.SetTrigger("Talk");
                    text.text = RebornLocalization.Get("SPIN_END_COLLECT_PRIZES");
                    text.ArabicFix();
                    break;
            }

            // Each shown bubble schedules its own close, and an earlier pending Invoke still fires
            // and closes whatever bubble is current at that moment.
            Invoke("ClearDialog", autoCloseTime);
        }
    }

    public void ClearDialog()
    {
        // currentDialog is not reset, but a destroyed Unity object compares equal to null, so
        // later calls pass over it.
        if (currentDialog != null)
        {
            Destroy(currentDialog.gameObject);
        }

    }

    public void ActiveCharacter(bool _active)
    {
        isEnable = _active;   
    }

    public void ClickAwningButton()
    {
        if(buttonClip != null)
        {
            SoundManager.Instance.Play2DSound(buttonClip);
        }

        // The sound plays even when nothing is subscribed.
        if(OnButtonPressed != null)
        {
            OnButtonPressed();
        }
    }
}
