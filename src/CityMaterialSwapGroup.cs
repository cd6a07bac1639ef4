using System;
using UnityEngine;

/// <summary>
/// Renderers whose three material slots swap between the default and the skin (snow) materials.
/// </summary>
[Serializable]
public class CityMaterialSwapGroup
{
    public Renderer[] renderers;
    public Material defaultMaterial;
    public Material defaultMaterial2;
    public Material defaultMaterial3;
    public Material swapMaterial;
    public Material swapMaterial2;
    public Material swapMaterial3;

    /// <summary>
    /// True puts the swap materials on, false the default ones.
    /// </summary>
    public void SetState(bool _swapped)
    {
        Material[] materials = _swapped
            ? new Material[] { this.swapMaterial, this.swapMaterial2, this.swapMaterial3 }
            : new Material[] { this.defaultMaterial, this.defaultMaterial2, this.defaultMaterial3 };
        foreach (Renderer r in this.renderers)
        {
            if (r == null)
            {
                continue;
            }
            Material[] current = r.sharedMaterials;
            for (int i = 0; i < current.Length && i < materials.Length; i++)
            {
                if (materials[i] != null)
                {
                    current[i] = materials[i];
                }
            }
            r.sharedMaterials = current;
        }
    }
}
