using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An orb icon with the amount the player holds.
/// </summary>
public class FENLAREXOrbIconPair : MonoBehaviour
{
    public Image icon;
    public Text quantity;

    public void Set(OrbManager.OrbColor _color, OrbManager.OrbSize _size, int _quantity)
    {
        this.icon.sprite = OrbManager.Instance.GetSprite(_color, _size);
        this.quantity.text = _quantity.ToString();
    }
}
