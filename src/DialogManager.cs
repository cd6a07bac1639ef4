using UnityEngine;

/// <summary>
/// Shows speech bubbles from Dialog prefabs, beside a world anchor or at a screen point.
/// </summary>
public class DialogManager
{
    public DialogManager()
    {
    }

    /// <summary>
    /// A bubble beside _anchor; _follow keeps it there while the anchor moves, otherwise it stays
    /// where the anchor was.
    /// </summary>
    public Dialog ShowDialog(Transform _anchor, Dialog _prefab, float _offset, bool _follow, Dialog.DialogPosition _position)
    {
        Dialog dialog = Object.Instantiate(_prefab);
        Vector3 screenPoint = Camera.main != null ? Camera.main.WorldToScreenPoint(_anchor.position) : Vector3.zero;
        dialog.Place(_follow ? _anchor : null, screenPoint, _offset, _position);
        return dialog;
    }

    /// <summary>
    /// A bubble at _point: screen pixels when _local, otherwise a viewport point (0..1).
    /// </summary>
    public Dialog ShowDialog(Vector3 _point, bool _local, Dialog _prefab, float _offset, Dialog.DialogPosition _position)
    {
        Dialog dialog = Object.Instantiate(_prefab);
        Vector3 screenPoint = _local ? _point : new Vector3(_point.x * Screen.width, _point.y * Screen.height, 0f);
        dialog.Place(null, screenPoint, _offset, _position);
        return dialog;
    }
}
