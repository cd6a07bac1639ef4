using UnityEngine;

/// <summary>
/// A skin tone: hue, saturation and lightness applied to a fighter's skin.
/// </summary>
public class SkinHSLScriptableObject : ScriptableObject
{
    public float hue;
    public float saturation;
    public float lightness;
}
