using Settworks.Hexagons;
using UnityEngine;

/// <summary>
/// Extensions used across the game: the world position of a hex cell on the arena floor, and
/// moving a whole hierarchy to one layer.
/// </summary>
public static class FENLAREXExtensionMethods
{
    /// <summary>
    /// Centre of the cell on the floor plane (the hex plane's x and y become world x and z).
    /// </summary>
    public static Vector3 Position3D(this HexCoord _hex)
    {
        Vector2 position = _hex.Position();
        return new Vector3(position.x, 0f, position.y);
    }

    /// <summary>
    /// Sets the layer of the transform and all its children.
    /// </summary>
    public static void MoveToLayer(this Transform _root, int _layer)
    {
        _root.gameObject.layer = _layer;
        foreach (Transform child in _root)
        {
            child.MoveToLayer(_layer);
        }
    }
}
