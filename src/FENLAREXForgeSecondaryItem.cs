/*
 * Forge grid entry that adds a selection marker object to the base item.
 */
using UnityEngine;
using UnityEngine.UI;

public class FENLAREXForgeSecondaryItem : FENLAREXForgeItemBase
{
    public GameObject selected;
}
