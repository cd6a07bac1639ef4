/*
 * ConfigureEvent validates the event, then builds one StageMatch per stage through
 * CreateStageMatch, which in turn builds one CombatLevelPreset per combat through CreatePreset.
 * Any failure on the way returns null up the chain, and the event is rejected as a whole. Only
 * when every stage builds are the matches handed to SetConfiguredMatches. Presets are copies or
 * new instances, so overrides never touch the assets loaded from Resources.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns an event definition into something playable for a given HQ level: checks its dates and
/// stages and builds the match of every stage (enemies from the stage's presets with their
/// overrides, the combats as rounds, the stage cost). Also holds a template event, used as the
/// development event.
/// </summary>
public class SinglePlayerEventConfigurator : ScriptableObject
{
    public SerializableSinglePlayerEvent serializableEventTemplate = new SerializableSinglePlayerEvent();

    /// <summary>
    /// What playing one stage costs.
    /// </summary>
    public FENLAREXResourcesCollection[] stageCost = new FENLAREXResourcesCollection[0];

    /// <summary>
    /// False when the event cannot be played: bad dates, no stages, or a preset that does not
    /// load.
    /// </summary>
    public bool ConfigureEvent(SerializableSinglePlayerEvent _event, int _hqLevel)
    {
        if (_event == null || !_event.ConfigureDates() || _event.chainedMatches == null || _event.chainedMatches.stages == null || _event.chainedMatches.stages.Length == 0)
        {
            return false;
        }

        SerializableChainedMatch.Stage[] stages = _event.chainedMatches.stages;
        BaseMatch[] matches = new BaseMatch[stages.Length];
        for (int i = 0; i < stages.Length; i++)
        {
            matches[i] = this.CreateStageMatch(_event, stages[i]);
            // One failing stage rejects the event, and the matches built so far are never handed
            // to SetConfiguredMatches.
            if (matches[i] == null)
            {
                return false;
            }
        }
        // The matches keep the stage order, with index i holding stage i.
        _event.chainedMatches.SetConfiguredMatches(matches, _event.GetId());
        return true;
    }

    /// <summary>
    /// Sets the enemies' power of a configured stage match at that difficulty.
    /// </summary>
    public static void SetStagePower(BaseMatch _match, MatchDifficulties _difficulty, int _power)
    {
        // Every entry with that difficulty is set; a match from CreateStageMatch has exactly one
        // entry.
        foreach (BaseMatch.DifficultySettings settings in _match.difficulties)
        {
            if (settings.difficulty == _difficulty)
            {
                settings.totalPower = _power;
            }
        }
    }

    private BaseMatch CreateStageMatch(SerializableSinglePlayerEvent _event, SerializableChainedMatch.Stage _stage)
    {
        SerializableChainedMatch.StageMatch match = ScriptableObject.CreateInstance<SerializableChainedMatch.StageMatch>();
        // Named by event id and stage index; for example, event id "spring" and the third stage
        // give "spring_2".
        match.name = string.Format("{0}_{1}", _event.GetId(), System.Array.IndexOf(_event.chainedMatches.stages, _stage));
        match.type = MatchTypes.SINGLE_PLAYER_EVENT;
        match.mode = _stage.matchMode;
        match.scene = _stage.scene;
        match.missionNameKey = _event.titleKey;
        match.fighterClassRestrictions = _stage.fighterClassRestrictions ?? new FighterClassRestrictionsSV[0];

        // A stage match has one difficulty, the stage's own; totalPower is not set here, since
        // SetStagePower sets it.
        BaseMatch.DifficultySettings settings = new BaseMatch.DifficultySettings();
        settings.difficulty = _stage.difficulty;
        settings.costs = this.stageCost;
        match.difficulties = new BaseMatch.DifficultySettings[] { settings };

        // One skin override per stage, applied to every fighter of all of that stage's combats.
        SkinConfigScriptableObject skin = string.IsNullOrEmpty(_stage.stageSkinConfigColorOverride) ? null : Resources.Load<SkinConfigScriptableObject>(_stage.stageSkinConfigColorOverride);

        List<CombatLevelPreset> presets = new List<CombatLevelPreset>();
        foreach (SerializableChainedMatch.StageCombat combat in _stage.combats)
        {
            CombatLevelPreset preset = CreatePreset(combat, skin);
            if (preset == null)
            {
                return null;
            }
            presets.Add(preset);
        }
        // A stage without combats yields no match and so rejects the event.
        if (presets.Count == 0)
        {
            return null;
        }

        // The first combat is always the match's enemiesPreset. More than one combat adds a
        // RoundsCombatMode whose round i uses combat i's preset; for example, three combats give
        // three rounds, and round 0 repeats enemiesPreset.
        match.enemiesPreset = presets[0];
        if (presets.Count > 1)
        {
            RoundsCombatMode rounds = ScriptableObject.CreateInstance<RoundsCombatMode>();
            rounds.rounds = new RoundParameters[presets.Count];
            for (int i = 0; i < presets.Count; i++)
            {
                rounds.rounds[i] = new RoundParameters();
                rounds.rounds[i].enemiesPreset = presets[i];
            }
            match.combatMode = rounds;
        }
        return match;
    }

    /// <summary>
    /// A copy of the combat's preset (or an empty one) with the stage fighters' overrides applied.
    /// </summary>
    private static CombatLevelPreset CreatePreset(SerializableChainedMatch.StageCombat _combat, SkinConfigScriptableObject _skin)
    {
        CombatLevelPreset preset;
        if (!string.IsNullOrEmpty(_combat.combatPreset))
        {
            CombatLevelPreset source = Resources.Load<CombatLevelPreset>(_combat.combatPreset);
            if (source == null)
            {
                return null;
            }
            // The preset is copied so the overrides below change this match only, not the asset
            // shared through Resources.
            preset = Object.Instantiate(source);
        }
        else
        {
            preset = ScriptableObject.CreateInstance<CombatLevelPreset>();
        }

        // Stage fighters map to preset positions by index.
        SerializableChainedMatch.StageFighter[] fighters = _combat.stageFighters ?? new SerializableChainedMatch.StageFighter[0];
        for (int i = 0; i < fighters.Length; i++)
        {
            SerializableChainedMatch.StageFighter fighter = fighters[i];
            // For example, with a preset of 2 positions and 3 stage fighters, the third fighter is
            // dropped unless useThisAndNotFromPreset is set, which appends a blank position for
            // it.
            if (i >= preset.fighterPositions.Count)
            {
                if (!fighter.useThisAndNotFromPreset)
                {
                    continue;
                }
                preset.fighterPositions.Add(new CombatLevelPreset.FighterPosition());
            }
            CombatLevelPreset.FighterPosition position = preset.fighterPositions[i];
            // Each field changes only where its override flag is set; every other value comes from
            // the preset.
            if (fighter.overrideFighterPreset)
            {
                position.fighterPreset = Resources.Load<FighterPresetSO>(fighter.fighterPreset);
                if (position.fighterPreset == null)
                {
                    // A fighter preset that does not load rejects the combat, and with it the
                    // stage.
                    return null;
                }
            }
            if (fighter.overrideName)
            {
                position.nameOverride = fighter.nameOverride;
            }
            if (fighter.overrideFighterType)
            {
                position.type = fighter.fighterTypeOverride;
            }
            if (fighter.overrideIsABoss)
            {
                position.isBoss = fighter.isBoss;
            }
            if (fighter.overrideScale)
            {
                position.fighterScale = fighter.scaleOverride;
            }
        }

        if (_skin != null)
        {
            foreach (CombatLevelPreset.FighterPosition position in preset.fighterPositions)
            {
                position.skinColorConfigOverride = _skin;
            }
        }
        return preset;
    }
}
