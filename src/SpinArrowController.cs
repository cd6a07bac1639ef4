/*
 * Drives the spin wheel's arrow. Every trigger entry plays the optional click sound, while the
 * arrow animation plays only while a spin runs, from OnSpinStartRunning until a reward or dead
 * slice is collected. Speed and clip are set from outside after Start has fetched the Animation
 * component.
 */
using UnityEngine;

public class SpinArrowController : MonoBehaviour
{
    private Animation arrowAnimation;
    private bool detectCollision = false;

    public AudioClip arrowSound;

    // Use this for initialization
    void Start()
    {
        arrowAnimation = GetComponent<Animation>();
    }

    private void OnEnable()
    {
        SpinMinigameFsm.OnSpinStartRunning += SpinMinigameFsm_OnSpinStartRunning;
        SpinMinigameFsm.OnRewardCollected += SpinMinigameFsm_OnRewardCollected;
        SpinMinigameFsm.OnDeadCollected += SpinMinigameFsm_OnDeadCollected;
    }

    private void OnDisable()
    {
        SpinMinigameFsm.OnSpinStartRunning -= SpinMinigameFsm_OnSpinStartRunning;
        SpinMinigameFsm.OnRewardCollected -= SpinMinigameFsm_OnRewardCollected;
        SpinMinigameFsm.OnDeadCollected -= SpinMinigameFsm_OnDeadCollected;
    }

    private void SpinMinigameFsm_OnDeadCollected()
    {
        detectCollision = false;
    }

    private void SpinMinigameFsm_OnRewardCollected(SpinPiece obj)
    {
        detectCollision = false;
    }

    private void SpinMinigameFsm_OnSpinStartRunning()
    {
        detectCollision = true;
    }

    void OnTriggerEnter()
    {
        if (this.arrowSound != null)
        {
            SoundManager.Instance.Play2DSound(this.arrowSound);
        }

        if (detectCollision && arrowAnimation != null)
        {
            arrowAnimation.Play();
        }
    }


    public void ChangeAnimationSpeed(float _speed)
    {
        // Both clips get the same speed, so switching direction keeps it; the names must match
        // clips on the Animation component.
        arrowAnimation["Spin_Arrow_Move"].speed = _speed;
        arrowAnimation["Spin_Arrow_Move_Left"].speed = _speed;
    }

    public void ChangeAnimationDirection(float direction)
    {
        arrowAnimation.clip = arrowAnimation.GetClip("Spin_Arrow_Move");
        // Only exactly -1 selects the left clip; any other value keeps the default one.
        if (direction == -1)
        {
            arrowAnimation.clip = arrowAnimation.GetClip("Spin_Arrow_Move_Left");
        }
    }

}
