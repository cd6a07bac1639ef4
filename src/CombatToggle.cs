using UnityEngine;

/// <summary>
/// An on/off HUD button (auto mode, double speed): shows the graphic of its state.
/// </summary>
public class CombatToggle : MonoBehaviour
{
    public GameObject onGraphic;
    public GameObject offGraphic;

    public bool IsOn { get; private set; }

    public void ToggleOn()
    {
        this.SetState(true);
    }

    public void ToggleOff()
    {
        this.SetState(false);
    }

    private void SetState(bool _on)
    {
        this.IsOn = _on;
        if (this.onGraphic != null)
        {
            this.onGraphic.SetActive(_on);
        }
        if (this.offGraphic != null)
        {
            this.offGraphic.SetActive(!_on);
        }
    }
}
