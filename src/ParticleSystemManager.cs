/*
 * Keeps, per effect prefab, a list of its instances parented under the manager. Play and Emit both
 * go through Place, which picks an instance with GetInstance, moves it, turns it and activates it.
 * Play then clears and restarts every particle system in that instance, while Emit adds a fixed
 * burst on top of the particles still alive. The singleton is found in the scene or created on
 * first use, and only a created one is marked to survive scene loads.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays particle effects from prefabs through pooled instances kept across scenes: Play starts the
/// effect's systems at a point (optionally facing a direction), Emit fires one burst of them.
/// With _newInstance false an effect reuses its first instance even while it plays.
/// </summary>
public class ParticleSystemManager : MonoBehaviour
{
    /// <summary>
    /// The number of particles added to each system by every Emit call.
    /// </summary>
    private const int BURST_PARTICLES = 10;

    private static ParticleSystemManager instance;

    /// <summary>
    /// Maps each prefab to its instances; destroyed entries are pruned on each lookup.
    /// </summary>
    private Dictionary<GameObject, List<GameObject>> pool = new Dictionary<GameObject, List<GameObject>>();

    public static ParticleSystemManager Instance
    {
        get
        {
            if (instance == null)
            {
                // A manager already in the scene is preferred. Destroying it clears instance
                // through OnDestroy, so the next access finds or makes another.
                instance = FindObjectOfType<ParticleSystemManager>();
                if (instance == null)
                {
                    GameObject go = new GameObject("ParticleSystemManager");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<ParticleSystemManager>();
                }
            }
            return instance;
        }
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Makes an instance of the effect ahead of its first use.
    /// </summary>
    public void CacheParticleSystem(GameObject _prefab, bool _newInstance)
    {
        if (_prefab != null)
        {
            // With _newInstance false, a new instance is made only when the prefab has none yet;
            // with true, one is made unless an existing instance is idle.
            this.GetInstance(_prefab, _newInstance || !this.pool.ContainsKey(_prefab));
        }
    }

    public void Play(GameObject _prefab, Vector3 _position, bool _newInstance = false)
    {
        this.Play(_prefab, _position, Vector3.zero, _newInstance);
    }

    public void Play(GameObject _prefab, Vector3 _position, Vector3 _forward, bool _newInstance)
    {
        GameObject effect = this.Place(_prefab, _position, _forward, _newInstance);
        if (effect == null)
        {
            return;
        }
        // Passing true includes inactive children. Clear and Play are then called without
        // children, since every system is already visited here.
        foreach (ParticleSystem system in effect.GetComponentsInChildren<ParticleSystem>(true))
        {
            // Clearing first drops particles left over from the instance's last use before the
            // restart.
            system.Clear(false);
            system.Play(false);
        }
    }

    public void Emit(GameObject _prefab, Vector3 _position, bool _newInstance = false)
    {
        this.Emit(_prefab, _position, Vector3.zero, _newInstance);
    }

    public void Emit(GameObject _prefab, Vector3 _position, Vector3 _forward, bool _newInstance)
    {
        GameObject effect = this.Place(_prefab, _position, _forward, _newInstance);
        if (effect == null)
        {
            return;
        }
        foreach (ParticleSystem system in effect.GetComponentsInChildren<ParticleSystem>(true))
        {
            system.Emit(BURST_PARTICLES);
        }
    }

    private GameObject Place(GameObject _prefab, Vector3 _position, Vector3 _forward, bool _newInstance)
    {
        if (_prefab == null)
        {
            return null;
        }
        GameObject effect = this.GetInstance(_prefab, _newInstance);
        effect.transform.position = _position;
        // A zero forward leaves the rotation as it was, so a reused instance keeps the facing of
        // its previous use.
        if (_forward != Vector3.zero)
        {
            effect.transform.rotation = Quaternion.LookRotation(_forward);
        }
        effect.SetActive(true);
        return effect;
    }

    /// <summary>
    /// A pooled instance: the first one, or (with _newInstance) one not playing, made if needed.
    /// </summary>
    private GameObject GetInstance(GameObject _prefab, bool _newInstance)
    {
        List<GameObject> instances;
        if (!this.pool.TryGetValue(_prefab, out instances))
        {
            instances = new List<GameObject>();
            this.pool[_prefab] = instances;
        }
        // Unity's null check also matches instances destroyed along with their scene.
        instances.RemoveAll(x => x == null);

        if (!_newInstance && instances.Count > 0)
        {
            return instances[0];
        }
        foreach (GameObject existing in instances)
        {
            if (!IsPlaying(existing))
            {
                return existing;
            }
        }

        // An instance is made only when the list is empty or every instance is still playing; for
        // example, two playing instances and _newInstance true give a third.
        GameObject created = Instantiate(_prefab, this.transform);
        instances.Add(created);
        return created;
    }

    private static bool IsPlaying(GameObject _effect)
    {
        foreach (ParticleSystem system in _effect.GetComponentsInChildren<ParticleSystem>(true))
        {
            if (system.isPlaying)
            {
                return true;
            }
        }
        return false;
    }
}
