/*
 * Fetches images by URL and delivers them to a callback as textures. With caching on, a lookup
 * goes from the in-memory dictionary, to a file under the persistent data folder named by the
 * URL's SHA-1 hash, to a network download. The download coroutine fills both caches. A static
 * Instance points at the component for callers elsewhere.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Downloads images (event posters, offer backgrounds) and hands them over as textures; with
/// _cache the image is kept in memory and in the data folder, so it is fetched once.
/// </summary>
public class ImageDownloader : MonoBehaviour
{
    private const string CACHE_FOLDER = "images";

    public static ImageDownloader Instance { get; private set; }

    private Dictionary<string, Texture2D> memoryCache = new Dictionary<string, Texture2D>();

    private void Awake()
    {
        // When several instances wake, the last one becomes Instance.
        Instance = this;
    }

    private void OnDestroy()
    {
        // Only clears Instance if it still points at this component, so destroying an older copy
        // leaves a newer one registered.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void GetImage(string _url, Action<Texture2D> _onLoaded, bool _cache)
    {
        // For a null or empty URL the callback is never invoked.
        if (string.IsNullOrEmpty(_url))
        {
            return;
        }

        Texture2D texture;
        // Both caches are bypassed when _cache is false, so every such call downloads again.
        if (_cache && this.memoryCache.TryGetValue(_url, out texture))
        {
            _onLoaded(texture);
            return;
        }

        string path = GetCachePath(_url);
        if (_cache && File.Exists(path))
        {
            // The 2x2 size is only a starting size; LoadImage resizes the texture to the file's
            // image.
            texture = new Texture2D(2, 2);
            // If the cached file cannot be decoded, control falls through to a fresh download,
            // which overwrites it.
            if (texture.LoadImage(File.ReadAllBytes(path)))
            {
                this.memoryCache[_url] = texture;
                _onLoaded(texture);
                return;
            }
        }

        this.StartCoroutine(this.Download(_url, _onLoaded, _cache));
    }

    private IEnumerator Download(string _url, Action<Texture2D> _onLoaded, bool _cache)
    {
        WWW www = new WWW(_url);
        yield return www;

        // On an error or an empty body the callback is never called, and nothing is cached.
        if (!string.IsNullOrEmpty(www.error) || www.bytes == null || www.bytes.Length == 0)
        {
            Debug.LogWarning("[ImageDownloader] " + _url + ": " + www.error);
            yield break;
        }

        Texture2D texture = www.texture;
        if (_cache)
        {
            this.memoryCache[_url] = texture;
            string path = GetCachePath(_url);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The raw downloaded bytes are stored so a later LoadImage can decode them.
            File.WriteAllBytes(path, www.bytes);
        }
        _onLoaded(texture);
    }

    private static string GetCachePath(string _url)
    {
        byte[] hash;
        using (SHA1 sha = SHA1.Create())
        {
            hash = sha.ComputeHash(Encoding.UTF8.GetBytes(_url));
        }
        // SHA-1 gives 20 bytes, which BitConverter writes as "0A-1B-…"; dropping the dashes leaves
        // a 40-character hex file name.
        return Path.Combine(Application.persistentDataPath, CACHE_FOLDER, BitConverter.ToString(hash).Replace("-", string.Empty));
    }
}
