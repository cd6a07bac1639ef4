/*
 * Measures the average frame rate once Initialize is called and turns it into a quality level and
 * a resolution multiplier. Update accumulates unscaled frame time and ignores frames until
 * warmUpSeconds have elapsed. It then counts frames until measureSeconds of time have passed,
 * stores AverageFps and sets HasFinished. Callers should read GetQuality and
 * GetResolutionMulitplier only after HasFinished. Before the first run AverageFps is zero, which
 * maps to the lowest settings, and Initialize leaves the previous result in place until a new one
 * is stored.
 */
using UnityEngine;

/// <summary>
/// In the performance test scene: after Initialize, measures the frame rate over a few seconds
/// (skipping a warm-up) and picks the graphics quality and resolution multiplier the device runs
/// smoothly at.
/// </summary>
public class FPSQualityAutoSetting : MonoBehaviour
{
    public float warmUpSeconds = 1f;
    public float measureSeconds = 3f;
    public float highQualityFps = 50f;
    public float mediumQualityFps = 35f;
    public float lowQualityFps = 25f;

    private bool measuring;
    private float elapsed;
    private float measuredTime;
    private int measuredFrames;

    public bool HasFinished { get; private set; }
    public float AverageFps { get; private set; }

    public void Initialize()
    {
        this.measuring = true;
        this.HasFinished = false;
        this.elapsed = 0f;
        this.measuredTime = 0f;
        this.measuredFrames = 0;
    }

    private void Update()
    {
        if (!this.measuring)
        {
            return;
        }
        // Unscaled time keeps the measurement running and accurate when Time.timeScale is changed,
        // for example set to 0.
        float delta = Time.unscaledDeltaTime;
        this.elapsed += delta;
        // The frame that crosses the warm-up boundary is dropped entirely, not split.
        if (this.elapsed <= this.warmUpSeconds)
        {
            return;
        }
        this.measuredTime += delta;
        this.measuredFrames++;
        if (this.measuredTime >= this.measureSeconds)
        {
            // For example, 150 frames over 3.0 seconds give 50 fps.
            this.AverageFps = this.measuredFrames / this.measuredTime;
            this.measuring = false;
            this.HasFinished = true;
        }
    }

    public QualitySettingsConfigurator.QualitySelector GetQuality()
    {
        // Thresholds are checked from highest to lowest. With the defaults, 50 fps gives Quality3,
        // 40 gives Quality2, 30 gives Quality1 and 20 gives QualityAndroidBase.
        if (this.AverageFps >= this.highQualityFps)
        {
            return QualitySettingsConfigurator.QualitySelector.Quality3;
        }
        if (this.AverageFps >= this.mediumQualityFps)
        {
            return QualitySettingsConfigurator.QualitySelector.Quality2;
        }
        if (this.AverageFps >= this.lowQualityFps)
        {
            return QualitySettingsConfigurator.QualitySelector.Quality1;
        }
        return QualitySettingsConfigurator.QualitySelector.QualityAndroidBase;
    }

    public float GetResolutionMulitplier()
    {
        // With the defaults, 40 fps gives 1, 30 gives 0.75 and 20 gives 0.5.
        if (this.AverageFps >= this.mediumQualityFps)
        {
            return 1f;
        }
        return this.AverageFps >= this.lowQualityFps ? 0.75f : 0.5f;
    }
}
