/*
 * Base for per-object thumbnail placement. Subclasses must set the transform in ApplyConfig and
 * may prepare the object in PreApplyConfig, which does nothing by default.
 */
using System;
using UnityEngine;

[System.Serializable]
public abstract class ThumbnailConfig
{
    public string id;

    public delegate void RefreshHandler(ThumbnailConfig _config);
    public static event RefreshHandler OnRefresh;

    public abstract void ApplyConfig(GameObject _gameObject, Camera _camera);

    public virtual void PreApplyConfig(GameObject _gameObject, Camera _camera)
    {
    }

    public void Refresh()
    {
        // Listeners hear of a refresh only in play mode.
        if (Application.isPlaying)
            if (OnRefresh != null)
                OnRefresh(this);
    }

    public static void CleanListeners()
    {
        OnRefresh = null;
    }
}
