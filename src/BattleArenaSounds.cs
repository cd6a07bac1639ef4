using UnityEngine;

/// <summary>
/// The arena's ambience: the crowd loop and the jingle played when a match is presented.
/// </summary>
public class BattleArenaSounds : MonoBehaviour
{
    public static BattleArenaSounds Instance { get; private set; }

    [SerializeField]
    private AudioSource crowdSource;
    [SerializeField]
    private AudioClip arenaJingle;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void StopCrowd()
    {
        if (this.crowdSource != null)
        {
            this.crowdSource.Stop();
        }
    }

    public void PlayArenaJingle()
    {
        if (this.arenaJingle != null)
        {
            SoundManager.Instance.Play2DSound(this.arenaJingle, SoundManager.SoundMangerAudiomixers.Combat);
        }
    }
}
