using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A RawImage showing a render texture (a model rendered by the ObjectRenderer).
/// </summary>
public class RenderTextureImage : MonoBehaviour
{
    public RawImage rawImg;

    public void SetTexture(Texture _texture)
    {
        this.rawImg.texture = _texture;
        this.rawImg.enabled = _texture != null;
    }

    public void Remove()
    {
        this.rawImg.texture = null;
        this.rawImg.enabled = false;
    }
}
