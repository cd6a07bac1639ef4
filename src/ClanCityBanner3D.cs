using UnityEngine;

/// <summary>
/// The clan banner standing in the city: shown with the captured banner picture when the city has
/// one (the player is in a clan, or the visited city sent its banner).
/// </summary>
public class ClanCityBanner3D : MonoBehaviour
{
    public GameObject bannerObject;
    public Renderer bannerRenderer;

    public void CheckIfActivationIsNeeded()
    {
        ClanBannerCapture capture = CityManager.Instance.BannerCapture;
        bool hasBanner = capture != null && capture.CapturedTexture != null;
        bool show = hasBanner && (GameFSM.Instance.isSpectator || Clan.HasClan);
        if (this.bannerObject.activeSelf != show)
        {
            this.bannerObject.SetActive(show);
        }
        if (show && this.bannerRenderer != null && this.bannerRenderer.material.mainTexture != capture.CapturedTexture)
        {
            this.bannerRenderer.material.mainTexture = capture.CapturedTexture;
        }
    }
}
