using UnityEngine;

/// <summary>
/// A tooltip panel on screen; the shown instance is what FENLAREXTooltip.Show returns.
/// </summary>
public class Tooltip : MonoBehaviour
{
    public bool IsShown
    {
        get { return this.gameObject.activeSelf; }
    }

    public virtual void Hide()
    {
        this.gameObject.SetActive(false);
    }
}
