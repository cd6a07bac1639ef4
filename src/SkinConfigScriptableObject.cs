using UnityEngine;

/// <summary>
/// A look preset (fixed, premium or event skins).
/// </summary>
public class SkinConfigScriptableObject : ScriptableObject
{
    public SkinManager.SkinConfig skinConfig;
}
