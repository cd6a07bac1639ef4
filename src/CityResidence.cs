/// <summary>
/// Shortens every building's construction time by its level's modifier.
/// </summary>
public class CityResidence : Building
{
    public float[] buildTimeModLevels;

    /// <summary>
    /// The share of build time saved, e.g. 0.1 for ten percent; 0 before it is built.
    /// </summary>
    public float GetBuildTimeMod()
    {
        int level = this.GetLevel();
        if (level <= 0 || this.buildTimeModLevels.Length == 0)
        {
            return 0f;
        }
        return this.buildTimeModLevels[System.Math.Min(level, this.buildTimeModLevels.Length) - 1];
    }
}
