/*
 * Sets an object's local position, its rotation from Euler angles in degrees, and its scale,
 * straight from the stored values.
 */
using UnityEngine;

[System.Serializable]
public class DefaultThumbnailConfig : ThumbnailConfig
{
    public Vector3 position;
    public Vector3 rotation;
    /// <summary>
    /// Scale starts at one so an untouched config does not shrink the object to nothing.
    /// </summary>
    public Vector3 scale = Vector3.one;

    public override void ApplyConfig(GameObject _gameObject, Camera _camera)
    {         
        _gameObject.transform.localPosition = position;
        _gameObject.transform.localRotation = Quaternion.Euler(rotation);
        _gameObject.transform.localScale = scale;
    }
}
