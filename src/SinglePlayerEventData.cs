using System;
using System.Collections.Generic;

/// <summary>
/// The player's progress in one single-player event, saved with the game data: whether it is new
/// or joined, the last stage won (-1: none yet), completion and reward state, the HQ level and
/// snapshot generation data fixed when joining, the map point of its building and free extra
/// values (the day of a season event).
/// </summary>
[Serializable]
public class SinglePlayerEventData
{
    public bool isNew;
    public bool joined;
    public int stageIndex = -1;
    public bool isCompleted;
    public bool hasRewardToBeClaimed;
    public bool isClaimed;
    public int playerHqLevelWhenJoined;
    public MatchsFactory.GenerationDataForSnapshots generationDataForSnapshots;
    public string pathTransformId;
    public string cityTransformId;
    public Dictionary<string, string> extraData = new Dictionary<string, string>();

    public void SetHqLevelForThisEvent(int _hqLevel)
    {
        this.playerHqLevelWhenJoined = _hqLevel;
    }

    /// <summary>
    /// The map point (path and spawn point names) where the event's building stands.
    /// </summary>
    public void SetPathAndCityTrasnformId(string _pathId, string _cityId)
    {
        this.pathTransformId = _pathId;
        this.cityTransformId = _cityId;
    }

    public string GetPathId()
    {
        return this.pathTransformId;
    }

    public string GetCityId()
    {
        return this.cityTransformId;
    }

    public bool HasExtraData(string _key)
    {
        return this.extraData.ContainsKey(_key);
    }

    /// <summary>
    /// Null when the key was never registered.
    /// </summary>
    public string GetExtraData(string _key)
    {
        string value;
        this.extraData.TryGetValue(_key, out value);
        return value;
    }

    public void RegisterExtraData(string _key, string _value)
    {
        if (!this.extraData.ContainsKey(_key))
        {
            this.extraData.Add(_key, _value);
        }
    }

    public void UpdateExtraData(string _key, string _value)
    {
        this.extraData[_key] = _value;
    }
}
