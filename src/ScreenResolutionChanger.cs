using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Renders the scene's camera at a fraction of the screen resolution (quality setting) into a
/// render texture shown full screen by its RawImage. RtCamera is the camera that renders the world,
/// for screen/world conversions.
/// </summary>
public class ScreenResolutionChanger : MonoBehaviour
{
    public static Camera RtCamera { get; private set; }

    public RawImage output;

    private Camera renderCamera;
    private RenderTexture renderTexture;

    public void Initialize(Camera _camera, float _multiplier)
    {
        this.renderCamera = _camera;
        RtCamera = _camera;
        if (_camera == null)
        {
            return;
        }
        this.transform.SetParent(_camera.transform, false);

        if (_multiplier <= 0f || _multiplier >= 1f)
        {
            _camera.targetTexture = null;
            if (this.output != null)
            {
                this.output.gameObject.SetActive(false);
            }
            return;
        }

        int width = Mathf.Max(1, Mathf.RoundToInt(Screen.width * _multiplier));
        int height = Mathf.Max(1, Mathf.RoundToInt(Screen.height * _multiplier));
        this.renderTexture = new RenderTexture(width, height, 24);
        _camera.targetTexture = this.renderTexture;
        if (this.output != null)
        {
            this.output.gameObject.SetActive(true);
            this.output.texture = this.renderTexture;
        }
    }

    private void OnDestroy()
    {
        if (this.renderCamera != null && this.renderCamera.targetTexture == this.renderTexture)
        {
            this.renderCamera.targetTexture = null;
        }
        if (RtCamera == this.renderCamera)
        {
            RtCamera = null;
        }
        if (this.renderTexture != null)
        {
            this.renderTexture.Release();
        }
    }
}
