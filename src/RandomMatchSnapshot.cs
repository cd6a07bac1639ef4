using System;

/// <summary>
/// The snapshot of a random challenge placed on the map, kept in the campaign progress: its id and
/// the map point (path and spawn point names) it stands on.
/// </summary>
[Serializable]
public class RandomMatchSnapshot : MatchSnapshot
{
    public string id;
    public string pathTransformId;
    public string cityTransformId;
}
