using System;

/// <summary>
/// An amount of orbs of one colour and size (a statue's price, or what claiming it gives back).
/// </summary>
[Serializable]
public class OrbCollection
{
    public OrbManager.OrbColor orbColor;
    public OrbManager.OrbSize orbSize;
    public int quantity = 1;

    public OrbCollection()
    {
    }

    public OrbCollection(OrbManager.OrbColor _orbColor, OrbManager.OrbSize _orbSize, int _quantity)
    {
        this.orbColor = _orbColor;
        this.orbSize = _orbSize;
        this.quantity = _quantity;
    }
}
