using System;
using UnityEngine;

/// <summary>
/// Turns the clan banner picture (a base64 PNG) into the texture the city's 3D banner shows.
/// </summary>
public class ClanBannerCapture : MonoBehaviour
{
    public Texture2D CapturedTexture { get; private set; }

    public event Action<Texture2D> OnCaptured;

    public void SetDataAndCapture(string _bannerBase64)
    {
        if (string.IsNullOrEmpty(_bannerBase64))
        {
            this.CapturedTexture = null;
        }
        else
        {
            Texture2D texture = new Texture2D(2, 2);
            texture.LoadImage(Convert.FromBase64String(_bannerBase64));
            this.CapturedTexture = texture;
        }
        if (this.OnCaptured != null)
        {
            this.OnCaptured(this.CapturedTexture);
        }
    }
}
