/*
 * Places a consumable like the default config, but three units further along local Z.
 */
using UnityEngine;

[System.Serializable]
public class ConsumableThumbnailConfig : DefaultThumbnailConfig
{
    public bool is3D;
    public bool showMannequin = true;

    public override void ApplyConfig(GameObject _gameObject, Camera _camera)
    {
        Vector3 defaultPosition = position;
        Vector3 defaultRotation = rotation;

        // For example, a stored position of (0, 1, 0) ends up at (0, 1, 3).
        _gameObject.transform.localPosition = defaultPosition + Vector3.forward * 3;
        _gameObject.transform.localRotation = Quaternion.Euler(defaultRotation);
        _gameObject.transform.localScale = scale;
    }
}
