using UnityEngine;

/// <summary>
/// A HUD with the player's resource bars: makes its windows and floating widgets under its layer
/// children (child index = CanvasLayer), can show only some resources for a while, and opens the
/// hard-coin shop from its "+" button.
/// </summary>
public class ResourceHud : AbstractHud
{
    public enum CanvasLayer
    {
        FLOATING_BACK,
        FLOATING_FRONT,
        WINDOWS,
        CHAT
    }

    public FENLAREXResourcesBar[] resourcesBars = new FENLAREXResourcesBar[0];
    public FENLAREXResourcesBar goldBar;
    public RebornButton addHardCoinsButton;
    public ResourcesParticlesFeedback particlesFeedback;

    protected override void Awake()
    {
        base.Awake();
        if (this.addHardCoinsButton != null)
        {
            this.addHardCoinsButton.OnClickEvent += this.HandleAddHardCoins;
        }
    }

    /// <summary>
    /// A hidden HUD drops any temporary resource filter.
    /// </summary>
    protected virtual void OnDisable()
    {
        this.RestoreResources();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (this.addHardCoinsButton != null)
        {
            this.addHardCoinsButton.OnClickEvent -= this.HandleAddHardCoins;
        }
    }

    /// <summary>
    /// An instance of _prefab under the given layer (null prefab: null).
    /// </summary>
    public T CreateChild<T>(T _prefab, CanvasLayer _layer) where T : Component
    {
        int index = (int)_layer;
        Transform parent = index < this.transform.childCount ? this.transform.GetChild(index) : this.transform;
        return this.CreateChild(_prefab, parent);
    }

    public T CreateChild<T>(T _prefab, Transform _parent) where T : Component
    {
        if (_prefab == null)
        {
            return null;
        }
        T child = Instantiate(_prefab, _parent != null ? _parent : this.transform);
        child.name = _prefab.name;
        return child;
    }

    /// <summary>
    /// Shows only the bars of these resources.
    /// </summary>
    public void EnableSpecificResources(params ResourceTypes[] _resources)
    {
        foreach (FENLAREXResourcesBar bar in this.resourcesBars)
        {
            if (bar != null)
            {
                bar.gameObject.SetActive(System.Array.IndexOf(_resources, bar.type) >= 0);
            }
        }
    }

    /// <summary>
    /// Shows every resource bar again.
    /// </summary>
    public void RestoreResources()
    {
        foreach (FENLAREXResourcesBar bar in this.resourcesBars)
        {
            if (bar != null)
            {
                bar.gameObject.SetActive(true);
            }
        }
    }

    private void HandleAddHardCoins(GameObject _source)
    {
        if (GladiatorShopWindows.Instance != null)
        {
            GladiatorShopWindows.Instance.Open(this.name, true);
        }
    }
}
