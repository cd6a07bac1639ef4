using System.Collections;
using UnityEngine;

/// <summary>
/// A second camera (on the object tagged "RenderToTextureCamera") that renders a live model into
/// a render texture for the UI, with an optional background plane.
/// </summary>
public class ObjectRenderer : MonoBehaviour
{
    [SerializeField]
    private Camera cam;
    [SerializeField]
    private GameObject plane;
    // Where the rendered model is placed.
    [SerializeField]
    private Transform objectAnchor;
    // Seconds the camera keeps rendering after a Close with animation (while the UI fades out).
    [SerializeField]
    private float closeAnimationTime = 0.3f;

    private RenderTexture renderTexture;
    private Coroutine closeCoroutine;

    public Camera Cam
    {
        get { return this.cam; }
    }

    public bool ShowPlane
    {
        get { return this.plane != null && this.plane.activeSelf; }
        set
        {
            if (this.plane != null)
            {
                this.plane.SetActive(value);
            }
        }
    }

    /// <summary>
    /// The on-screen size, in pixels, of a UI rect seen by the camera.
    /// </summary>
    public static Vector2 GetRectTransformSizeInPixels(Camera _camera, RectTransform _rectTransform)
    {
        Vector3[] corners = new Vector3[4];
        _rectTransform.GetWorldCorners(corners);
        Vector2 min = RectTransformUtility.WorldToScreenPoint(_camera, corners[0]);
        Vector2 max = RectTransformUtility.WorldToScreenPoint(_camera, corners[2]);
        return new Vector2(Mathf.Abs(max.x - min.x), Mathf.Abs(max.y - min.y));
    }

    public void SetCameraAttributes(float _fieldOfView, float _nearClipPlane, float _farClipPlane)
    {
        this.cam.fieldOfView = _fieldOfView;
        this.cam.nearClipPlane = _nearClipPlane;
        this.cam.farClipPlane = _farClipPlane;
    }

    /// <summary>
    /// A new target texture of the size for the camera, which starts rendering into it.
    /// </summary>
    public void CreateRenderTexture(int _width, int _height)
    {
        this.StopClosing();
        this.ReleaseRenderTexture();
        this.renderTexture = new RenderTexture(Mathf.Max(1, _width), Mathf.Max(1, _height), 16, Blackboard.androidAlphaRTFormat);
        this.cam.targetTexture = this.renderTexture;
        this.cam.enabled = true;
    }

    public Texture GetRenderTexture()
    {
        return this.renderTexture;
    }

    /// <summary>
    /// Places the model in front of the camera (with its thumbnail config for _configId, if it
    /// has one) and renders it into a new texture, returned.
    /// </summary>
    public Texture OpenInstantiated(GameObject _go, string _configId, int _width, int _height, float _fieldOfView, float _nearClipPlane, float _farClipPlane, bool _preApplyConfig = false)
    {
        this.SetCameraAttributes(_fieldOfView, _nearClipPlane, _farClipPlane);
        this.CreateRenderTexture(_width, _height);

        Transform anchor = this.objectAnchor != null ? this.objectAnchor : this.transform;
        _go.transform.SetParent(anchor, false);
        _go.transform.MoveToLayer(this.gameObject.layer);
        _go.SetActive(true);

        ThumbnailConfigsArray configs = _go.GetComponent<ThumbnailConfigsArray>();
        ThumbnailConfig config = configs != null ? configs.GetConfig(_configId) : null;
        if (config != null)
        {
            if (_preApplyConfig)
            {
                config.PreApplyConfig(_go, this.cam);
            }
            config.ApplyConfig(_go, this.cam);
        }
        return this.renderTexture;
    }

    /// <summary>
    /// Stops rendering; with animation it goes on for closeAnimationTime first.
    /// </summary>
    public void Close(bool _withAnimation = false)
    {
        this.StopClosing();
        if (_withAnimation && this.gameObject.activeInHierarchy && this.closeAnimationTime > 0f)
        {
            this.closeCoroutine = this.StartCoroutine(this.CloseAfterAnimation());
        }
        else
        {
            this.StopRendering();
        }
    }

    private IEnumerator CloseAfterAnimation()
    {
        yield return new WaitForSeconds(this.closeAnimationTime);
        this.closeCoroutine = null;
        this.StopRendering();
    }

    private void StopClosing()
    {
        if (this.closeCoroutine != null)
        {
            this.StopCoroutine(this.closeCoroutine);
            this.closeCoroutine = null;
        }
    }

    private void StopRendering()
    {
        this.cam.targetTexture = null;
        this.cam.enabled = false;
        this.ReleaseRenderTexture();
    }

    private void ReleaseRenderTexture()
    {
        if (this.renderTexture != null)
        {
            this.renderTexture.Release();
            Destroy(this.renderTexture);
            this.renderTexture = null;
        }
    }
}
