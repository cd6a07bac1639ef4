/// <summary>
/// Holds consumable configs: GetConfig returns the first config with the given id, or null, and
/// RefreshAll refreshes each one.
/// </summary>
public class ConsumableThumbnailConfigsArray : ThumbnailConfigsArray
{
    public ConsumableThumbnailConfig[] configs;

    public override ThumbnailConfig GetConfig(string _id)
    {
        return SearchConfig<ConsumableThumbnailConfig>(_id, configs);
    }

    public override void RefreshAll()
    {
        foreach (var t in configs)
            t.Refresh();
    }
}
