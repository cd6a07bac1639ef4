/// <summary>
/// Holds fighter configs found by id through SearchConfig, with a null result when none matches;
/// RefreshAll raises a refresh for every config.
/// </summary>
public class FighterThumbnailConfigsArray : ThumbnailConfigsArray
{
    public FighterThumbnailConfig[] configs;

    public override ThumbnailConfig GetConfig(string _id)
    {
        return SearchConfig<FighterThumbnailConfig>(_id, configs);
    }

    public override void RefreshAll()
    {
        foreach (var t in configs)
            t.Refresh();
    }
}
