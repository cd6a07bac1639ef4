/*
 * Component holding default configs: GetConfig returns the first config with a matching id, or
 * null, and RefreshAll refreshes each one.
 */
using UnityEngine;

public class DefaultThumbnailConfigsArray : ThumbnailConfigsArray
{
    public DefaultThumbnailConfig[] configs;

    public override ThumbnailConfig GetConfig(string _id)
    {
        return SearchConfig<DefaultThumbnailConfig>(_id, configs);
    }

    public override void RefreshAll()
    {
        foreach (var t in configs)
            t.Refresh();
    }
}
