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

    public bool AlreadyInitialized { get; private set; }

    public virtual void InitializeIntro()
    {
        // A plain intro is ready at once; a scripted one calls Initialized when its setup is done.
        if (this.GetType() == typeof(MatchIntro))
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
