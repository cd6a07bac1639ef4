using UnityEngine;

/// <summary>
/// A set of sounds and effects for a fighter; each sound or effect may have variants, one of
/// which is picked at random each time.
/// </summary>
public class FXHitContainerBase : ScriptableObject
{
    public AudioClip GetSoundClip(AudioClip[] _variants)
    {
        if (_variants == null || _variants.Length == 0)
        {
            return null;
        }
        return _variants[Random.Range(0, _variants.Length)];
    }

    public GameObject GetParticles(GameObject _particles)
    {
        return _particles;
    }

    public GameObject GetParticles(GameObject[] _variants)
    {
        if (_variants == null || _variants.Length == 0)
        {
            return null;
        }
        return _variants[Random.Range(0, _variants.Length)];
    }
}
