using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Joins the skinned parts added to a fighter (hair, beard, armor) into its body renderer (the
/// one named "Skin"): the parts' materials go after the body's, in one renderer. Equipped items
/// are left apart.
/// </summary>
public class SkinnedMeshCombiner : MonoBehaviour
{
    /// <summary>
    /// Merges every other active skinned renderer into the body; _destroyParts destroys the
    /// merged parts' objects, otherwise their renderers are only turned off.
    /// </summary>
    public void Combine(bool _destroyParts)
    {
        SkinnedMeshRenderer[] renderers = this.GetComponentsInChildren<SkinnedMeshRenderer>();
        SkinnedMeshRenderer body = null;
        foreach (SkinnedMeshRenderer renderer in renderers)
        {
            if (renderer.name.Contains("Skin"))
            {
                body = renderer;
                break;
            }
        }
        if (body == null)
        {
            return;
        }

        List<Material> materials = new List<Material>(body.sharedMaterials);
        foreach (SkinnedMeshRenderer renderer in renderers)
        {
            // Equipped items keep their own renderers.
            if (renderer == body || !renderer.enabled || renderer.GetComponentInParent<EquipableItem>() != null)
            {
                continue;
            }
            materials.AddRange(renderer.sharedMaterials);
            if (_destroyParts && renderer.gameObject != this.gameObject)
            {
                Destroy(renderer.gameObject);
            }
            else
            {
                renderer.enabled = false;
            }
        }
        body.sharedMaterials = materials.ToArray();
    }
}
