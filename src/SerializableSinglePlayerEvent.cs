using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// A single-player event as the server (or a configurator asset) defines it: texts, image and
/// prefabs, its dates (preview, start, end, as strings), the seed of its stages, the chained
/// match to play and the prerequisites a player must meet to see it (private) and to play it
/// (public).
/// </summary>
[Serializable]
public class SerializableSinglePlayerEvent : CollectionEntry
{
    public enum PreRequirementsTypes
    {
        TUTORIAL_COMPLETED
    }

    [Serializable]
    public class PreRequiremenets
    {
        public PreRequirementsTypes preRequirementType;
        /// <summary>
        /// The requirement's value: for TUTORIAL_COMPLETED the tutorial's type name.
        /// </summary>
        public string preRequirementText;

        public bool IsMet()
        {
            switch (this.preRequirementType)
            {
                case PreRequirementsTypes.TUTORIAL_COMPLETED:
                    foreach (var stage in GameFSM.gameData.tutorialStages)
                    {
                        if (stage.Key.ToString() == this.preRequirementText)
                        {
                            return stage.Value.consumed;
                        }
                    }
                    return false;
            }
            return true;
        }
    }

    private const string REQUIREMENT_KEY_PREFIX = "SP_EVENT_REQUIREMENT_";

    public string titleKey;
    public string descriptionKey;
    public string imgUrl;
    public string worldMapPrefabPath;
    public string cityButtonPrefabPath;
    public string developerNotes;
    public string previewDateString;
    public string startDateString;
    public string endDateString;
    public DateTime previewDate;
    public DateTime expiredDate;
    public int fixedSeed;
    public SerializableChainedMatch chainedMatches;
    public PreRequiremenets[] privatePreRequeriemtns;
    public PreRequiremenets[] publicPreRequeriemtns;

    public DateTime StartDateTime
    {
        get { return ParseDate(this.startDateString); }
    }

    public DateTime EndDateTime
    {
        get { return ParseDate(this.endDateString); }
    }

    public string GetId()
    {
        return this.id;
    }

    /// <summary>
    /// Reads the date strings; false when one of them is not a date.
    /// </summary>
    public bool ConfigureDates()
    {
        DateTime start;
        DateTime end;
        bool ok = TryParseDate(this.previewDateString, out this.previewDate);
        ok &= TryParseDate(this.startDateString, out start);
        ok &= TryParseDate(this.endDateString, out end);
        this.expiredDate = end;
        return ok && start <= end;
    }

    public bool CanBePreviewed()
    {
        DateTime now = TimeManager.Instance.GetServerTime();
        return now >= this.previewDate && now < this.StartDateTime;
    }

    /// <summary>
    /// Started and not finished yet.
    /// </summary>
    public bool HasStarted()
    {
        DateTime now = TimeManager.Instance.GetServerTime();
        return now >= this.StartDateTime && now < this.EndDateTime;
    }

    public bool HasFinished()
    {
        return TimeManager.Instance.GetServerTime() >= this.EndDateTime;
    }

    /// <summary>
    /// Whether the player may see the event at all; _reason is the key of the first unmet one.
    /// </summary>
    public bool MeetPrivatePreRequiremenets(out string _reason)
    {
        return MeetPreRequiremenets(this.privatePreRequeriemtns, out _reason);
    }

    /// <summary>
    /// Whether the player may play the event; _reason is the localised text of the first unmet
    /// one.
    /// </summary>
    public bool MeetPublicPreRequiremenets(out string _reason)
    {
        bool met = MeetPreRequiremenets(this.publicPreRequeriemtns, out _reason);
        if (!met)
        {
            _reason = RebornLocalization.Get(_reason);
        }
        return met;
    }

    public SerializableChainedMatch.Stage GetStage(int _stageIndex)
    {
        return this.chainedMatches.stages[_stageIndex];
    }

    public BaseMatch GetStageBaseMatch(int _stageIndex)
    {
        return this.chainedMatches.GetConfiguredMatch(_stageIndex);
    }

    /// <summary>
    /// The snapshot of a stage for this player: power and loot level drawn, with the event's seed,
    /// inside the ranges fixed when the player joined.
    /// </summary>
    public MatchSnapshot GenerateStageMatchSnapshot(int _stageIndex, MatchsFactory.GenerationDataForSnapshots _generationData)
    {
        int hqLevel = _generationData != null ? _generationData.hqLevel : GameFSM.gameData.GetHqLevel();
        SerializableChainedMatch.Stage stage = this.GetStage(_stageIndex);
        BaseMatch match = this.GetStageBaseMatch(_stageIndex);
        if (stage == null || match == null)
        {
            return null;
        }

        System.Random random = null;
        if (_generationData != null)
        {
            random = new System.Random(_generationData.fixedSeed + _stageIndex);
            float power = random.Next(_generationData.minPower, _generationData.maxPower + 1);
            if (stage.useDifficultyBalance)
            {
                float[] multipliers = MatchsFactory.Instance.powerMultiplierByDifficulty;
                power *= multipliers[Mathf.Clamp((int)stage.difficulty, 0, multipliers.Length - 1)];
            }
            SinglePlayerEventConfigurator.SetStagePower(match, stage.difficulty, Mathf.RoundToInt(power));
        }

        MatchSnapshot snapshot = this.chainedMatches.GenerateMatchSnapshot(_stageIndex, hqLevel);
        snapshot.singlePlayerEventId = this.id;
        if (random != null)
        {
            snapshot.lootMetaLevel = random.Next(_generationData.minLootMetaLevel, _generationData.maxLootMetaLevel + 1);
            snapshot.randomSeed = _generationData.fixedSeed + _stageIndex;
        }
        return snapshot;
    }

    private static bool MeetPreRequiremenets(PreRequiremenets[] _requirements, out string _reason)
    {
        _reason = null;
        if (_requirements == null)
        {
            return true;
        }
        foreach (PreRequiremenets requirement in _requirements)
        {
            if (requirement != null && !requirement.IsMet())
            {
                _reason = REQUIREMENT_KEY_PREFIX + requirement.preRequirementType;
                return false;
            }
        }
        return true;
    }

    private static DateTime ParseDate(string _date)
    {
        DateTime date;
        TryParseDate(_date, out date);
        return date;
    }

    private static bool TryParseDate(string _date, out DateTime _result)
    {
        bool ok = DateTime.TryParse(_date, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out _result);
        if (!ok)
        {
            _result = DateTime.MinValue;
        }
        return ok;
    }
}
