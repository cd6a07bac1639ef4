using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Keeps copies of the game's videos in the data folder: CacheVideo downloads one from the video
/// server if it is not there yet; GetVideo gives the local path, or "None" without a copy.
/// </summary>
public class VideoDownloader : MonoBehaviour
{
    public const string NO_VIDEO = "None";
    private const string VIDEO_FOLDER = "videos";

    public string videosBaseUrl;

    private bool downloading;

    public void CacheVideo(string _videoName)
    {
        if (this.downloading || string.IsNullOrEmpty(this.videosBaseUrl) || File.Exists(GetPath(_videoName)))
        {
            return;
        }
        this.StartCoroutine(this.Download(_videoName));
    }

    public string GetVideo(string _videoName)
    {
        string path = GetPath(_videoName);
        return File.Exists(path) ? path : NO_VIDEO;
    }

    private IEnumerator Download(string _videoName)
    {
        this.downloading = true;
        WWW www = new WWW(this.videosBaseUrl + _videoName);
        yield return www;
        this.downloading = false;

        if (!string.IsNullOrEmpty(www.error) || www.bytes == null || www.bytes.Length == 0)
        {
            Debug.LogWarning("[VideoDownloader] " + _videoName + ": " + www.error);
            yield break;
        }
        string path = GetPath(_videoName);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path + ".part", www.bytes);
        File.Copy(path + ".part", path, true);
        File.Delete(path + ".part");
    }

    private static string GetPath(string _videoName)
    {
        return Path.Combine(Application.persistentDataPath, VIDEO_FOLDER, _videoName);
    }
}
