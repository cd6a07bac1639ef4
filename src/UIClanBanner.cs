/*
 * RefreshContent always updates the level label first. It then decodes the base64 string and loads
 * the PNG bytes into one reused texture. The texture is assigned only when LoadImage succeeds, so
 * bad image data leaves the previous banner in place.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A clan's banner in the UI: the banner picture (stored as base64 PNG) and the clan level.
/// </summary>
public class UIClanBanner : MonoBehaviour
{
    public RawImage bannerImage;
    public Text levelLabel;

    private Texture2D texture;

    public void RefreshContent(string _bannerBase64, int _clanLevel)
    {
        if (this.levelLabel != null)
        {
            this.levelLabel.text = _clanLevel.ToString();
        }
        if (this.bannerImage == null || string.IsNullOrEmpty(_bannerBase64))
        {
            return;
        }
        try
        {
            byte[] bytes = Convert.FromBase64String(_bannerBase64);
            if (this.texture == null)
            {
                // The 2x2 size is only initial; LoadImage resizes the texture to fit the image.
                this.texture = new Texture2D(2, 2);
            }
            if (this.texture.LoadImage(bytes))
            {
                this.bannerImage.texture = this.texture;
            }
        }
        catch (FormatException)
        {
            Debug.LogWarning("[UIClanBanner] the banner is not valid base64");
        }
    }
}
