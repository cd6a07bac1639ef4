/*
 * A lookup table from colour and size to an orb's tint, sprite, name key and pack texture path.
 * Every accessor goes through GetDefinition, a linear scan where the first matching entry wins.
 * Each accessor falls back when no entry matches: a white tint, an empty name or no texture.
 */
using System;
using UnityEngine;

/// <summary>
/// How each orb colour and size looks and is named.
/// </summary>
public class OrbsDefinition : ScriptableObject
{
    [Serializable]
    public class OrbDefinition
    {
        public OrbManager.OrbColor color;
        public OrbManager.OrbSize size;
        public Color rgbColor = Color.white;
        public Sprite sprite;
        public string nameKey;
        public string pathToPackTexture;
    }

    public OrbDefinition[] orbs;

    public OrbDefinition GetDefinition(OrbManager.OrbColor _color, OrbManager.OrbSize _size)
    {
        // When a colour and size pair appears twice, the later entries are never reached.
        foreach (OrbDefinition orb in this.orbs)
        {
            if (orb.color == _color && orb.size == _size)
            {
                return orb;
            }
        }
        return null;
    }

    public Color GetRgbColor(OrbManager.OrbColor _color, OrbManager.OrbSize _size)
    {
        OrbDefinition orb = this.GetDefinition(_color, _size);
        return (orb != null) ? orb.rgbColor : Color.white;
    }

    public string GetLocalizedName(OrbManager.OrbColor _color, OrbManager.OrbSize _size)
    {
        OrbDefinition orb = this.GetDefinition(_color, _size);
        return (orb != null) ? RebornLocalization.Get(orb.nameKey) : string.Empty;
    }

    public Texture2D LoadPackTexture(OrbManager.OrbColor _color, OrbManager.OrbSize _size)
    {
        OrbDefinition orb = this.GetDefinition(_color, _size);
        if (orb == null || string.IsNullOrEmpty(orb.pathToPackTexture))
        {
            // An entry without a path gives no texture instead of a load call.
            return null;
        }
        // Resources.Load resolves the path inside a Resources folder and returns null when no
        // asset of that type is there.
        return Resources.Load<Texture2D>(orb.pathToPackTexture);
    }
}
