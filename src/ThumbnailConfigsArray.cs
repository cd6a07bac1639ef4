/*
 * Component base that maps an id to one of an object's thumbnail configs; Thumbnail finds it on
 * the object by this base type.
 */
using UnityEngine;
using System;

public abstract class ThumbnailConfigsArray : MonoBehaviour
{
    public abstract ThumbnailConfig GetConfig(string _id);
    public abstract void RefreshAll();
    protected T SearchConfig<T>(string _id, T[] _configs) where T:ThumbnailConfig
    {
        T config = null;
        // The first config with an equal id wins; no match, or an empty array, gives null.
        config = Array.Find(_configs, x => x.id == _id);
        return config;
    }
}
