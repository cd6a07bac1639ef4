using UnityEngine;

/// <summary>
/// Makes a fighter blink: the body material's "_Blink" goes to 1 (eyes shut) for a moment at
/// random intervals. When not blinking it holds the eyes open.
/// </summary>
public class BlinkController : MonoBehaviour
{
    public float minInterval = 2f;
    public float maxInterval = 5f;
    public float blinkDuration = 0.12f;
    // Whether thumbnails that do not blink keep this controller on to hold the eyes open.
    public bool setStartPositionInThumbnails = true;

    private Material eyesMaterial;
    private bool blinking;
    private float nextBlinkTime;
    private float openTime;

    /// <summary>
    /// Finds the body material (on the renderer named "Skin").
    /// </summary>
    public void Initialize()
    {
        this.eyesMaterial = null;
        foreach (SkinnedMeshRenderer renderer in this.GetComponentsInChildren<SkinnedMeshRenderer>())
        {
            if (renderer.name.Contains("Skin"))
            {
                this.eyesMaterial = renderer.material;
                break;
            }
        }
        this.SetEyesClosed(false);
    }

    public void StartBlinking()
    {
        this.enabled = true;
        this.blinking = true;
        this.nextBlinkTime = Time.time + Random.Range(this.minInterval, this.maxInterval);
    }

    private void Update()
    {
        if (!this.blinking)
        {
            this.SetEyesClosed(false);
            return;
        }

        if (this.openTime > 0f && Time.time >= this.openTime)
        {
            this.openTime = 0f;
            this.SetEyesClosed(false);
            this.nextBlinkTime = Time.time + Random.Range(this.minInterval, this.maxInterval);
        }
        else if (this.openTime <= 0f && Time.time >= this.nextBlinkTime)
        {
            this.SetEyesClosed(true);
            this.openTime = Time.time + this.blinkDuration;
        }
    }

    private void SetEyesClosed(bool _closed)
    {
        if (this.eyesMaterial != null)
        {
            this.eyesMaterial.SetFloat("_Blink", _closed ? 1f : 0f);
        }
    }
}
