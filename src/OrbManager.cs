using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's orbs (paid for sculptor statues), counted per colour and size in GameData.orbs
/// under "COLOR_SIZE" keys.
/// </summary>
public class OrbManager : MonoBehaviour
{
    public enum OrbColor
    {
        NONE,
        BLUE,
        PINK,
        GREEN,
        ORANGE
    }

    public enum OrbSize
    {
        NONE,
        SMALL,
        MEDIUM,
        BIG
    }

    public OrbsDefinition orbsDefinition;

    public static OrbManager Instance { get; private set; }

    private Dictionary<string, int> orbs = new Dictionary<string, int>();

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

    public void Initialize(GameData _gameData)
    {
        this.OverwriteResources(_gameData);
    }

    /// <summary>
    /// Works on the save's own dictionary from now on, so every change is saved with it.
    /// </summary>
    public void OverwriteResources(GameData _gameData)
    {
        if (_gameData.orbs == null)
        {
            _gameData.orbs = new Dictionary<string, int>();
        }
        this.orbs = _gameData.orbs;
    }

    private static string GetKey(OrbColor _color, OrbSize _size)
    {
        return _color + "_" + _size;
    }

    public int GetOrbQuantity(OrbColor _color, OrbSize _size)
    {
        int quantity;
        return this.orbs.TryGetValue(GetKey(_color, _size), out quantity) ? quantity : 0;
    }

    public bool HasEnoughOrbs(OrbCollection _orbs)
    {
        return this.GetOrbQuantity(_orbs.orbColor, _orbs.orbSize) >= _orbs.quantity;
    }

    public void Add(OrbCollection _orbs)
    {
        this.orbs[GetKey(_orbs.orbColor, _orbs.orbSize)] = this.GetOrbQuantity(_orbs.orbColor, _orbs.orbSize) + _orbs.quantity;
    }

    /// <summary>
    /// Takes the orbs away; false (and nothing taken) when there are not enough.
    /// </summary>
    public bool Substract(OrbCollection _orbs)
    {
        if (!this.HasEnoughOrbs(_orbs))
        {
            return false;
        }
        this.orbs[GetKey(_orbs.orbColor, _orbs.orbSize)] = this.GetOrbQuantity(_orbs.orbColor, _orbs.orbSize) - _orbs.quantity;
        return true;
    }

    public Sprite GetSprite(OrbColor _color, OrbSize _size)
    {
        OrbsDefinition.OrbDefinition orb = this.orbsDefinition.GetDefinition(_color, _size);
        return (orb != null) ? orb.sprite : null;
    }

    public static string GetLocalizedColor(OrbColor _color)
    {
        return RebornLocalization.Get("ORB_COLOR_" + _color);
    }

    public static string GetLoclaizedDescription(OrbColor _color)
    {
        return RebornLocalization.Get("ORB_DESCRIPTION_" + _color);
    }
}
