using UnityEngine;

/// <summary>
/// The info prefab of an item (loaded from Resources at infoPrefabPath), holding its definition.
/// </summary>
public abstract class GenericItemPrefab : MonoBehaviour
{
    public string infoPrefabPath;

    public abstract void CopyInfo(GenericItemDefinition _info);
    public abstract GenericItemDefinition GetItemDefinition();
    public abstract Rarity GetRarity();
}
