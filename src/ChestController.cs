using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A 3D chest: it drops in (OnChestHitGround), is clicked (OnChestCkicled), opens
/// (OnChestOpened) and can shake out the next reward (OnChestShake). A click opens it by itself
/// unless openAutomatically is off (the multi-chest game opens it when a key is spent).
/// </summary>
public class ChestController : MonoBehaviour
{
    public event Action<ChestController> OnChestCkicled;
    public event Action<ChestController> OnChestOpened;
    public event Action<ChestController> OnChestShake;
    public event Action<ChestController> OnChestHitGround;

    public bool openAutomatically = true;
    public AudioClip idleSound;
    public AudioClip openSound;
    public AnimationNotifier animationNotifier;
    public GameObject chestRenderer;
    public GameObject plane;

    [SerializeField] private float openAnimationTime = 1f;
    [SerializeField] private float shakeAnimationTime = 0.6f;

    private bool canBeOpened = true;

    public bool IsAlreadyOpen { get; private set; }
    public bool IsOpening { get; private set; }

    public Animator Animator
    {
        get { return this.animationNotifier.GetComponent<Animator>(); }
    }

    private void Start()
    {
        this.animationNotifier.OnHitGround += this.HandleOnHitGround;
        if (this.idleSound != null)
        {
            SoundManager.Instance.Play2DSound(this.idleSound);
        }
    }

    private void OnDestroy()
    {
        if (this.animationNotifier != null)
        {
            this.animationNotifier.OnHitGround -= this.HandleOnHitGround;
        }
    }

    public void ToggleCanBeOpened(bool _toggle)
    {
        this.canBeOpened = _toggle;
    }

    /// <summary>
    /// Plays the opening; OnChestOpened follows when it ends. An open or opening chest ignores it.
    /// </summary>
    public void Open()
    {
        if (this.IsAlreadyOpen || this.IsOpening)
        {
            return;
        }
        this.IsOpening = true;
        this.Animator.SetTrigger("Open");
        if (this.openSound != null)
        {
            SoundManager.Instance.Play2DSound(this.openSound);
        }
        this.StartCoroutine(this.WaitAnimation(this.openAnimationTime, null, () =>
        {
            this.IsOpening = false;
            this.IsAlreadyOpen = true;
            if (this.OnChestOpened != null)
            {
                this.OnChestOpened(this);
            }
        }));
    }

    /// <summary>
    /// Plays a shake of the open chest; OnChestShake follows when it ends. The animator's
    /// "ShakeSpeed" speeds it up.
    /// </summary>
    public void Shake()
    {
        this.Animator.SetFloat("ShakeSpeed", 1);
        this.Animator.SetTrigger("Shake");
        this.StartCoroutine(this.WaitAnimation(this.shakeAnimationTime, "ShakeSpeed", () =>
        {
            if (this.OnChestShake != null)
            {
                this.OnChestShake(this);
            }
        }));
    }

    private void OnMouseUpAsButton()
    {
        if (!this.canBeOpened || this.IsAlreadyOpen || this.IsOpening)
        {
            return;
        }
        if (this.OnChestCkicled != null)
        {
            this.OnChestCkicled(this);
        }
        if (this.openAutomatically)
        {
            this.Open();
        }
    }

    private void HandleOnHitGround()
    {
        if (this.OnChestHitGround != null)
        {
            this.OnChestHitGround(this);
        }
    }

    /// <summary>
    /// Waits _time seconds of animation, at the speed of the _speedParameter float when given.
    /// </summary>
    private IEnumerator WaitAnimation(float _time, string _speedParameter, Action _onEnd)
    {
        float played = 0f;
        while (played < _time)
        {
            yield return null;
            float speed = string.IsNullOrEmpty(_speedParameter) ? 1f : Mathf.Max(0.01f, this.Animator.GetFloat(_speedParameter));
            played += Time.deltaTime * speed;
        }
        _onEnd();
    }
}
