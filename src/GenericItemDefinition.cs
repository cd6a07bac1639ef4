using System;

/// <summary>
/// What every item definition has: its localization key and name, the slot it goes in, and
/// whether its icon is a 2D sprite rather than a 3D model snapshot.
/// </summary>
[Serializable]
public class GenericItemDefinition
{
    public string itemKey;
    public string itemName;
    public SlotType slotType;
    public bool is2D;
}
