using UnityEngine;

/// <summary>
/// Admin tool switch between the preview (off) and the live (on) server.
/// </summary>
public class OffersConfiguratorGamesparksToggle : MonoBehaviour
{
    public RebornButton btn;
    [SerializeField]
    private GameObject liveMark;
    [SerializeField]
    private GameObject previewMark;

    public bool isOn { get; private set; }

    public void Initialize(bool _isOn)
    {
        this.ToggleOption(_isOn);
    }

    public void ToggleOption(bool _isOn)
    {
        this.isOn = _isOn;
        if (this.liveMark != null)
        {
            this.liveMark.SetActive(_isOn);
        }
        if (this.previewMark != null)
        {
            this.previewMark.SetActive(!_isOn);
        }
    }
}
