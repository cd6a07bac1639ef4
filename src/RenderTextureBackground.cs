using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The backdrop of a full-screen window: one frame of the scene rendered into a texture shown by
/// imageRT (whose material blurs it), so the scene camera can be switched off meanwhile.
/// </summary>
public class RenderTextureBackground : MonoBehaviour
{
    public RawImage imageRT;

    private RenderTexture renderTexture;

    /// <summary>
    /// Captures the scene as _camera sees it (the main camera when null).
    /// </summary>
    public void WindowOpened(Camera _camera)
    {
        this.DisableRenderTexture();
        Camera source = _camera != null ? _camera : Camera.main;
        if (source == null)
        {
            return;
        }
        this.renderTexture = RenderTexture.GetTemporary(Screen.width, Screen.height, 24);
        RenderTexture previousTarget = source.targetTexture;
        source.targetTexture = this.renderTexture;
        source.Render();
        source.targetTexture = previousTarget;
        this.imageRT.texture = this.renderTexture;
    }

    public void DisableRenderTexture()
    {
        if (this.renderTexture != null)
        {
            this.imageRT.texture = null;
            RenderTexture.ReleaseTemporary(this.renderTexture);
            this.renderTexture = null;
        }
    }
}
