/*
 * Pools instances per prefab and treats an inactive instance as free. Callers give an instance
 * back by deactivating it, and Get reactivates it at the new position and rotation. The static Get
 * needs the Instance set by Awake, and it registers unknown prefabs itself.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses instances of registered prefabs: Get hands back an inactive instance when there is one
/// and instantiates otherwise.
/// </summary>
public class PoolManager : MonoBehaviour
{
    public static PoolManager Instance { get; private set; }

    private readonly Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void Register(GameObject _prefab)
    {
        // Calling this again for a known prefab leaves its pool as it is.
        if (!this.pools.ContainsKey(_prefab))
        {
            this.pools.Add(_prefab, new List<GameObject>());
        }
    }

    public static T Get<T>(GameObject _prefab, Vector3 _position, Quaternion _rotation) where T : Component
    {
        Instance.Register(_prefab);
        List<GameObject> pool = Instance.pools[_prefab];
        pool.RemoveAll(x => x == null);

        GameObject instance = pool.Find(x => !x.activeSelf);
        if (instance == null)
        {
            // A fresh instance is created directly at the pose with no parent, and it stays in the
            // pool for reuse.
            instance = Instantiate(_prefab, _position, _rotation);
            pool.Add(instance);
        }
        else
        {
            instance.transform.position = _position;
            instance.transform.rotation = _rotation;
            instance.SetActive(true);
        }
        // The instance is pooled and active even if it has no T, in which case GetComponent
        // returns null.
        return instance.GetComponent<T>();
    }
}
