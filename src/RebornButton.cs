using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's button: raises OnClickEvent (with its GameObject) when the UI Button on the same
/// object is clicked, or, for a 3D button without one, when its collider is tapped. Can be made
/// non-interactable and can swap its graphic to the inactive material.
/// </summary>
public class RebornButton : MonoBehaviour
{
    public Material inactiveMaterial;

    private Button button;
    private Material activeMaterial;
    private bool isInteractable = true;

    public event Action<GameObject> OnClickEvent;

    public Button Button
    {
        get
        {
            if (this.button == null)
            {
                this.button = this.GetComponent<Button>();
            }
            return this.button;
        }
    }

    public bool interactable
    {
        get { return this.Button != null ? this.Button.interactable : this.isInteractable; }
        set
        {
            this.isInteractable = value;
            if (this.Button != null)
            {
                this.Button.interactable = value;
            }
        }
    }

    private void Awake()
    {
        if (this.Button != null)
        {
            this.Button.onClick.AddListener(this.Click);
            if (this.Button.targetGraphic != null)
            {
                this.activeMaterial = this.Button.targetGraphic.material;
            }
        }
    }

    private void OnDestroy()
    {
        if (this.button != null)
        {
            this.button.onClick.RemoveListener(this.Click);
        }
    }

    /// <summary>
    /// 3D buttons: a tap on the collider clicks.
    /// </summary>
    private void OnMouseUpAsButton()
    {
        if (this.Button == null && this.isInteractable && this.enabled)
        {
            this.Click();
        }
    }

    /// <summary>
    /// true shows the normal material, false the inactive one.
    /// </summary>
    public void SwitchMaterial(bool _active)
    {
        if (this.Button == null || this.Button.targetGraphic == null)
        {
            return;
        }
        this.Button.targetGraphic.material = _active ? this.activeMaterial : this.inactiveMaterial;
    }

    private void Click()
    {
        if (this.OnClickEvent != null)
        {
            this.OnClickEvent(this.gameObject);
        }
    }
}
