using System;
using UnityEngine;

/// <summary>
/// A scripted introduction played before a combat (a campaign mission's cut-scene). The camera
/// follows cameraAnchor while it plays. Subclasses script their own intro and call Initialized
/// when it is ready and IntroEnds when it is over; a plain intro ends after its length.
/// </summary>
public class MatchIntro : MonoBehaviour
{
    public event Action OnInitialized;
    public event Action OnIntroEnds;

    public Transform cameraAnchor;

    /// <summary>
    /// When the intro ends the combat starts at once, skipping the player's placement.
    /// </summary>
    public bool startCombatWhenEnds;

    /// <summary>
    /// Length of a plain intro; 0 leaves the end to the script.
    /// </summary>
    [SerializeField]
    private float introDuration;

    [SerializeField]
    private bool initializedOnStart = true;

    public bool AlreadyInitialized { get; private set; }

    public virtual void InitializeIntro()
    {
        if (this.initializedOnStart)
        {
            this.Initialized();
        }
        if (this.introDuration > 0f)
        {
            this.Invoke("IntroEnds", this.introDuration);
        }
    }

    protected void Initialized()
    {
        this.AlreadyInitialized = true;
        if (this.OnInitialized != null)
        {
            this.OnInitialized();
        }
    }

    protected virtual void IntroEnds()
    {
        if (this.OnIntroEnds != null)
        {
            this.OnIntroEnds();
        }
    }
}
