/*
 * Plays a set of particle prefabs and sound clips at a named child of a target transform. Effects
 * take that child's position, and particles also take its forward direction. If no child matches
 * the name, nothing plays.
 */
using UnityEngine;

public class AnimationEventFXContainer : MonoBehaviour
{
    public GameObject[] particles;
    public AudioClip[] sounds;
    public string anchorName;

    public void Play(Transform _target)
    {
        Transform anchor = Find(_target, anchorName);
        if (anchor == null)
        {
            return;
        }

        foreach (GameObject particle in particles)
        {
            ParticleSystemManager.Instance.Emit(particle, anchor.position, anchor.forward, true);
        }
        foreach (AudioClip sound in sounds)
        {
            SoundManager.Instance.Play3DSound(sound, anchor.position, SoundManager.SoundMangerAudiomixers.FX);
        }
    }

    /// <summary>
    /// Takes the first match in GetComponentsInChildren order, which includes the target itself but
    /// skips inactive children.
    /// </summary>
    private Transform Find(Transform _target, string _name)
    {
        foreach (Transform tr in _target.GetComponentsInChildren<Transform>())
        {
            if (tr.name == _name)
            {
                return tr;
            }
        }
        return null;
    }
}
