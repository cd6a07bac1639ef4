/*
 * Keeps a pool of floating labels and hands them out for display. GetLabel first drops entries
 * whose objects were destroyed, then reuses the first inactive label or instantiates the prefab
 * under labelsParent (or this object). It then points the label at the 3D camera and at hudCamera
 * and sets autoDisable. Both ShowLabel overloads take a label this way before filling it. Instance
 * is set in Awake and is cleared on destroy only while it still points at this manager.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows floating labels over 3D objects, reusing the labels that have finished.
/// </summary>
public class FloatingLabelManager : MonoBehaviour
{
    public FloatingLabel labelPrefab;
    public Transform labelsParent;
    public Camera hudCamera;

    public static FloatingLabelManager Instance { get; private set; }

    private readonly List<FloatingLabel> labels = new List<FloatingLabel>();

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private FloatingLabel GetLabel()
    {
        // Purging destroyed labels first keeps the Find below from reading gameObject on a Unity
        // object that no longer exists.
        this.labels.RemoveAll(x => x == null);
        FloatingLabel label = this.labels.Find(x => !x.gameObject.activeSelf);
        if (label == null)
        {
            label = Instantiate(this.labelPrefab, (this.labelsParent != null) ? this.labelsParent : this.transform, false);
            this.labels.Add(label);
        }
        // The render-texture camera wins when ScreenResolutionChanger has one; otherwise the label
        // follows the main camera.
        Camera camera3D = (ScreenResolutionChanger.RtCamera != null) ? ScreenResolutionChanger.RtCamera : Camera.main;
        label.SetCameras(camera3D, this.hudCamera);
        label.autoDisable = true;
        return label;
    }

    public FloatingLabel ShowLabel(string _text, Color _color, Transform _target)
    {
        FloatingLabel label = this.GetLabel();
        label.EnableLabel(_text, _color, _target);
        return label;
    }

    /// <summary>
    /// _downwards makes the label fall instead of rise.
    /// </summary>
    public FloatingLabel ShowLabel(string _text, Transform _target, float _animTime, bool _downwards, Sprite _icon)
    {
        FloatingLabel label = this.GetLabel();
        label.EnableLabel(_text, _target, _animTime, _icon);
        if (_downwards)
        {
            // Only the downwards case writes direction here, so the label is told to fall instead
            // of rise.
            label.direction = -1;
        }
        return label;
    }
}
