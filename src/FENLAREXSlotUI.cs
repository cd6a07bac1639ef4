using UnityEngine;

/// <summary>
/// Base of the slots listed in the game's windows (items, consumables, gladiator actions).
/// </summary>
public abstract class FENLAREXSlotUI : MonoBehaviour
{
}
