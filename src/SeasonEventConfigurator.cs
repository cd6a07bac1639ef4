/*
 * Turns a season event template into a playable single player event for the current day.
 * ConfigureEvent first checks dates and assets. Once the event can be previewed or has started, it
 * seeds the random generators from the event's fixed seed and day index, draws the day's combats
 * against an effort budget, builds one chained-match stage per drawn combat with fighters from
 * each combat's enemy presets, and hands the result to the single player configurator. Because the
 * seed depends only on the event and the day, calls on the same day draw the same combats. The
 * last generated event is left in generatedSinglePlayerEvent for callers to register.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DRAVOLIN;
using Object = UnityEngine.Object;

public class SeasonEventConfigurator : ScriptableObject {
    /// <summary>
    /// Effort weights used by GetCombatEffort: each round of a rounds combat costs 0.5 and a random
    /// match costs 1.0, so a three-round combat weighs 1.5.
    /// </summary>
    private const float ROUND_EFFORT_MULTIPLIER = 0.5f;
    private const float RANDOM_MATCH_EFFORT_MULTIPLIER = 1.0f;

    public SeasonEventConfigurator() { }

    public SinglePlayerEventConfigurator singlePlayerEventConfigurator;
    /// <summary>
    /// Output of the last ConfigureEvent call that reached generation; it is assigned even when the
    /// single player configurator reports failure, and the events manager reads it right after
    /// configuring in order to register the event.
    /// </summary>
    public SerializableSinglePlayerEvent generatedSinglePlayerEvent;
    /// <summary>
    /// When assigned, each successfully generated event gets a tutorial-completed prerequisite
    /// naming this stage's runtime type.
    /// </summary>
    public TutorialConsumableStage tutorialToBeCompletedBeforeSeasonEvents;

    /// <summary>
    /// Template that the events manager configures as a development event in debug builds or when
    /// the developer menu is enabled.
    /// </summary>
    public SerializableSeasonEvent seasonEventTemplate = new SerializableSeasonEvent();

    // its supposed to configure the season event before being used and converted into a single player event
    // returns true if everything went okay, we should mark event as ready so it can be played
    // returns false if something went wrong, event wont be played
    public bool ConfigureEvent(ref SerializableSeasonEvent _seasonEvent) {
        // Date and asset configuration both run even if the first fails, because &= does not
        // short-circuit; the result stays true only if both succeed.
        bool result = true;
        bool datesOk = _seasonEvent.ConfigureDates();
        result &= datesOk;

        bool assetsOk = _seasonEvent.ConfigureAssets();
        result &= assetsOk;

        if(result) {
            // Events that are neither previewable nor started are only validated; nothing is
            // generated and the result reflects dates and assets alone.
            if(_seasonEvent.CanBePreviewed() || _seasonEvent.HasStarted()) {
                // Seeding has to come before the raffle and stage building so that the draws, and
                // the seed copied into the event, are identical for every call on the same day.
                ConfigureSeed(_seasonEvent);
                List<CombatModeSO> dailyCombats = GetDailyCombatsRaffle(_seasonEvent);
                SerializableSinglePlayerEvent singlePlayerEvent = GenerateSinglePlayerEvent(_seasonEvent);
                FillSinglePlayerEventStages(dailyCombats, singlePlayerEvent, _seasonEvent);
                string singlePlayerEventId = singlePlayerEvent.GetId();

                // HQ level handed to the single player configurator: 19 when there is no game
                // data, otherwise the player's current level, or the level recorded when the
                // player joined if this event id is already in the player's data.
                int playerHqLevelForEvent = 19;
                if (GameFSM.gameData != null) {
                    playerHqLevelForEvent = GameFSM.gameData.GetHqLevel();
                    if (GameFSM.gameData.IsEventAlreadyAdded(singlePlayerEventId)) {
                        SinglePlayerEventData existingEventData = GameFSM.gameData.GetSinglePlayerEventData(singlePlayerEventId);
                        playerHqLevelForEvent = existingEventData.playerHqLevelWhenJoined;
                    }
                } 

                result &= singlePlayerEventConfigurator.ConfigureEvent(singlePlayerEvent, playerHqLevelForEvent);

                if (result) {
                    // Prerequisites and fighter scales are added only after the single player
                    // configurator succeeds.
                    CustomizeGeneratedSinglePlayerEvent(dailyCombats, singlePlayerEvent, _seasonEvent);
                }
                generatedSinglePlayerEvent = singlePlayerEvent;

                // Reseeds Unity's generator from the clock so random use after configuration no
                // longer follows the event seed.
                ResetSeed();
            }
        }

        return result;
    }

    /// <summary>
    /// Draws combats by weight until their summed effort reaches the event's dailyCombats budget. A
    /// draw that would push the total past the budget plus one is discarded and another is tried,
    /// and the loop stops after 300 draws, kept or not. With a budget of 3 and 2.5 already
    /// accumulated, a four-round combat (2.0) gives 4.5 &gt; 4 and is skipped, while a random match
    /// (1.0) gives 3.5, is kept and ends the loop. A budget of 0 or less yields an empty list.
    /// </summary>
    private List<CombatModeSO> GetDailyCombatsRaffle(SerializableSeasonEvent _seasonEvent) {
        List<CombatModeSO> result = new List<CombatModeSO>();

        // Weights are parallel to availableCombats, so the index returned by the weighted draw
        // addresses both arrays.
        float[] weights = new float [_seasonEvent.SeasonCombats.availableCombats.Length];
        string availableCombats = string.Empty;
        for (int i = 0; i < weights.Length; i++) {
            weights[i] = _seasonEvent.SeasonCombats.availableCombats[i].weight;
            availableCombats = availableCombats + string.Format("[{0} {1}]",_seasonEvent.SeasonCombats.availableCombats[i].combatMode.name,weights[i]);
        }

        int dailyMaxEffort = _seasonEvent.dailyCombats;
        float accumulatedEffort = 0.0f;

        int stopInfiniteLoop = 300; 
        while (accumulatedEffort < dailyMaxEffort && stopInfiniteLoop > 0) {
            stopInfiniteLoop--;
            // The draw is keyed by the same seed id that ConfigureSeed installed, which ties it to
            // the event and the day.
            string seedId = GetSeedId(_seasonEvent);
            int randomSeasonCombatIndex = DependentRandom.instance.WhatProcked(seedId, weights, false);
            CombatModeSO randomizedCombat = _seasonEvent.SeasonCombats.availableCombats[randomSeasonCombatIndex].combatMode;
            float combatModeEffort = GetCombatEffort(randomizedCombat);
            if (accumulatedEffort + combatModeEffort > dailyMaxEffort+1) {
                continue;
            }
            result.Add(randomizedCombat);
            accumulatedEffort = accumulatedEffort + combatModeEffort;
        }

        return result;
    }
    /// <summary>
    /// Copies identity, dates, text keys and art paths from the season event; stages are filled in
    /// separately by FillSinglePlayerEventStages.
    /// </summary>
    private SerializableSinglePlayerEvent GenerateSinglePlayerEvent(SerializableSeasonEvent _seasonEvent) {
        SerializableSinglePlayerEvent singlePlayerEvent = new SerializableSinglePlayerEvent();
        singlePlayerEvent.id = _seasonEvent.GetId();
        singlePlayerEvent.developerNotes = _seasonEvent.developerNotes;
        singlePlayerEvent.previewDateString = _seasonEvent.previewDateString;
        singlePlayerEvent.startDateString = _seasonEvent.startDateString;
        singlePlayerEvent.endDateString = _seasonEvent.endDateString;
        singlePlayerEvent.previewDate = _seasonEvent.previewDate;
        singlePlayerEvent.expiredDate = _seasonEvent.expiredDate;
        singlePlayerEvent.titleKey = _seasonEvent.titleKey;
        singlePlayerEvent.descriptionKey = _seasonEvent.descriptionKey;
        // Stores the day-specific seed from GetSeed, not the season event's base fixedSeed.
        singlePlayerEvent.fixedSeed = GetSeed(_seasonEvent);
        singlePlayerEvent.imgUrl = _seasonEvent.imgUrl;
        singlePlayerEvent.cityButtonPrefabPath = _seasonEvent.themeCityButtonPrefabPath;
        singlePlayerEvent.worldMapPrefabPath = _seasonEvent.themeWorldMapPrefabPath;

        return singlePlayerEvent;
    }
    /// <summary>
    /// Builds one SEASON chained-match stage per drawn combat, in draw order. Only the exact types
    /// RandomCombatMode and RoundsCombatMode are recognised; any other type leaves the stage with
    /// null combats, DEFAULT mode and no trap preset. Each stage uses NORMAL difficulty, the event
    /// scenario, the event's start loot table and its extra fixed rewards for season matches.
    /// </summary>
    private void FillSinglePlayerEventStages(List<CombatModeSO> _dailyCombats, SerializableSinglePlayerEvent _singlePlayerEvent, SerializableSeasonEvent _seasonEvent) {
        SerializableChainedMatch generatedChainedMatch = new SerializableChainedMatch();
        generatedChainedMatch.chainedType = ChainedType.SEASON;
        generatedChainedMatch.stages = new SerializableChainedMatch.Stage [_dailyCombats.Count];
        for (int i = 0; i < _dailyCombats.Count; i++) {
            SerializableChainedMatch.Stage stage = new SerializableChainedMatch.Stage();

            CombatModeSO combat = _dailyCombats[i];

            Type combatModeType = combat.GetType();
            SerializableChainedMatch.StageCombat[] generatedCombats = null;
            MatchMode matchMode = MatchMode.DEFAULT;

            string trapPreset = null;

            int trapQuantity = 0;

            if (combatModeType == typeof(RandomCombatMode)) {
                RandomCombatMode randomCombatMode = combat as RandomCombatMode;
                generatedCombats = GenerateRandomStageCombat(randomCombatMode, _seasonEvent);
                matchMode = MatchMode.RANDOM;

                // Trap preset and quantity are picked by the combat mode itself; only the preset's
                // name is kept, and a null preset leaves the stage without one.
                ScenarioTrapPreset reasonTrapPreset = randomCombatMode.GetRandomTrapPreset(out trapQuantity);

                if (reasonTrapPreset != null) {
                    trapPreset = reasonTrapPreset.name;
                }
            }
            else if (combatModeType == typeof(RoundsCombatMode)) {
                RoundsCombatMode roundsCombatMode = combat as RoundsCombatMode;
                generatedCombats = GenerateRoundsStageCombat(roundsCombatMode, _seasonEvent);
                matchMode = MatchMode.ROUNDS;

                ScenarioTrapPreset roundTrapPreset = roundsCombatMode.GetRandomTrapPreset(out trapQuantity);

                if (roundTrapPreset != null)
                {
                    trapPreset = roundTrapPreset.name;
                }
            }

            stage.matchMode = matchMode;
            stage.difficulty = MatchDifficulties.NORMAL;
            stage.useDifficultyBalance = false;
            stage.scene = _seasonEvent.scenario;
            stage.trapPreset = trapPreset;
            stage.isCheckpoint = false;
            stage.combats = generatedCombats;
            stage.hasSpecialReward = false;
            stage.isCheckpoint = true;
            stage.customLootTables = new string [] { _seasonEvent.startTablePath};
            stage.extraFixedRewards = _seasonEvent.extraFixedRewardsSeasonEventMatches;

            stage.fighterClassRestrictions = new FighterClassRestrictionsSV[0];

            // A skin config is drawn per stage; when none comes back the colour override stays
            // unset, otherwise it is the fighter skins path followed by the config name.
            SkinConfigScriptableObject skinConfig = _seasonEvent.GetRandomSkinConfig();
            if (skinConfig != null) {
                stage.stageSkinConfigColorOverride = string.Format("{0}{1}", _seasonEvent.fighterSkinsPath, skinConfig.name);
            }

            generatedChainedMatch.stages[i] = stage;
        }
        _singlePlayerEvent.chainedMatches = generatedChainedMatch;
    }
    /// <summary>
    /// A random-match stage holds a single combat with no combat preset, its fighters taken from
    /// the mode's enemies preset.
    /// </summary>
    private SerializableChainedMatch.StageCombat[] GenerateRandomStageCombat(RandomCombatMode _combatModeRandomMatch, SerializableSeasonEvent _seasonEvent) {
        SerializableChainedMatch.StageCombat[] result = new SerializableChainedMatch.StageCombat [1];
        SerializableChainedMatch.StageCombat stageCombat = new SerializableChainedMatch.StageCombat();
        stageCombat.combatPreset = null;
        stageCombat.stageFighters = GenerateCombatFighters(_combatModeRandomMatch.enemiesPreset, _seasonEvent);
        result[0] = stageCombat;
        return result;
    }
    /// <summary>
    /// One stage combat per round, in round order, each with fighters from that round's enemies
    /// preset; a mode with zero rounds gives an empty array.
    /// </summary>
    private SerializableChainedMatch.StageCombat[] GenerateRoundsStageCombat(RoundsCombatMode _combatModeRoundsMatch, SerializableSeasonEvent _seasonEvent) {
        SerializableChainedMatch.StageCombat[] result = new SerializableChainedMatch.StageCombat[_combatModeRoundsMatch.rounds.Length];
        for (int i = 0; i < _combatModeRoundsMatch.rounds.Length; i++) {
            SerializableChainedMatch.StageCombat combat = new SerializableChainedMatch.StageCombat();

            RoundParameters round = _combatModeRoundsMatch.rounds[i];

            combat.stageFighters = GenerateCombatFighters(round.enemiesPreset, _seasonEvent);

            result[i] = combat;
        }
        return result;
    }
    /// <summary>
    /// Creates one stage fighter per position in the preset. Each fighter forces its own values
    /// over the preset: a preset path made of fighterPresetsPath plus the position's preset name,
    /// and the type, boss flag and scale of the position.
    /// </summary>
    private SerializableChainedMatch.StageFighter[] GenerateCombatFighters(CombatLevelPreset _combatPreset, SerializableSeasonEvent _seasonEvent) {
        SerializableChainedMatch.StageFighter [] result = new   SerializableChainedMatch.StageFighter [_combatPreset.fighterPositions.Count];
        for (int i = 0; i < result.Length; i++) {
            SerializableChainedMatch.StageFighter fighterPreset = new SerializableChainedMatch.StageFighter();
            CombatLevelPreset.FighterPosition fighterPosition = _combatPreset.fighterPositions[i];

            fighterPreset.useThisAndNotFromPreset = true;

            fighterPreset.overrideFighterPreset = true;
            fighterPreset.fighterPreset = string.Format("{0}{1}", _seasonEvent.fighterPresetsPath, fighterPosition.fighterPreset.name);

            // The name override flag is set even when no random name comes back, in which case
            // nameOverride keeps its default value.
            fighterPreset.overrideName = true;
            string overrideName = _seasonEvent.GetRandomFighterName();
            if (!string.IsNullOrEmpty(overrideName)) {
                fighterPreset.nameOverride = overrideName;
            }

            fighterPreset.overrideFighterType = true;
            fighterPreset.fighterTypeOverride = fighterPosition.type;

            fighterPreset.overrideIsABoss = true;
            fighterPreset.isBoss = fighterPosition.isBoss;

            fighterPreset.overrideScale = true;
            fighterPreset.scaleOverride = fighterPosition.fighterScale;

            result[i] = fighterPreset;
        }
        return result;
    }
    /// <summary>
    /// Appends the tutorial prerequisite after any existing private prerequisites, growing the
    /// array by one, then turns on combat fighter scales for each stage; index i matches the stage
    /// built from the i-th drawn combat.
    /// </summary>
    private void CustomizeGeneratedSinglePlayerEvent(List<CombatModeSO> _dailyCombats, SerializableSinglePlayerEvent _singlePlayerEvent, SerializableSeasonEvent _seasonEvent) {
        if(tutorialToBeCompletedBeforeSeasonEvents != null) {
            SerializableSinglePlayerEvent.PreRequiremenets tutorialRequiremenet = new SerializableSinglePlayerEvent.PreRequiremenets();
            tutorialRequiremenet.preRequirementType = SerializableSinglePlayerEvent.PreRequirementsTypes.TUTORIAL_COMPLETED;
            // The requirement text is the full runtime type name of the tutorial stage object.
            tutorialRequiremenet.preRequirementText = tutorialToBeCompletedBeforeSeasonEvents.GetType().ToString();
            if (_singlePlayerEvent.privatePreRequeriemtns == null) {
                _singlePlayerEvent.privatePreRequeriemtns = new SerializableSinglePlayerEvent.PreRequiremenets[] { tutorialRequiremenet };
            } else {
                Array.Resize(ref _singlePlayerEvent.privatePreRequeriemtns, _singlePlayerEvent.privatePreRequeriemtns.Length + 1);
                _singlePlayerEvent.privatePreRequeriemtns[_singlePlayerEvent.privatePreRequeriemtns.Length - 1] = tutorialRequiremenet;
            }
        }

        for (int i = 0; i < _dailyCombats.Count; i++) {
            BaseMatch stageBaseMatch = _singlePlayerEvent.GetStageBaseMatch(i);
            stageBaseMatch.useCombatFighterScales = true;
        }
    }

    /// <summary>
    /// Shared seed key for DependentRandom and CombatRandom; it depends only on the event id, so
    /// the day enters through the seed value instead.
    /// </summary>
    private string GetSeedId(SerializableSeasonEvent _seasonEvent) {
        string seedId = string.Format("SeasonEvent_{0}",_seasonEvent.GetId());
        return seedId;
    }
    /// <summary>
    /// Day seed: the event's fixed seed plus 999999 per day index. For fixedSeed 42 on day index 2
    /// this gives 42 + 1999998 = 2000040.
    /// </summary>
    public int GetSeed(SerializableSeasonEvent _seasonEvent) {
        int dayIndex = _seasonEvent.GetCurrentDayIndex();
        int seed = _seasonEvent.fixedSeed + (dayIndex * 999999);
        return seed;
    }
    /// <summary>
    /// Points Unity's random generator, DependentRandom and CombatRandom at the same day seed so
    /// all three repeat their draws for the same event and day.
    /// </summary>
    private void ConfigureSeed(SerializableSeasonEvent _seasonEvent) {
        int seed = GetSeed(_seasonEvent);
        UnityEngine.Random.InitState(seed);
        string seedID = GetSeedId(_seasonEvent);
        DependentRandom.seedID = seedID;
        CombatRandom.SetSeed(seedID, (uint) seed, "SeasonEventConfigurator");
    }
    private void ResetSeed() {
        UnityEngine.Random.InitState((int) DateTime.UtcNow.Ticks);
    }

    /// <summary>
    /// Effort is 1.0 for random matches and for any unrecognised type, and half a point per round
    /// for rounds combats, so a three-round combat costs 1.5.
    /// </summary>
    private float GetCombatEffort(CombatModeSO _comabatModeSo) {
        float effort = RANDOM_MATCH_EFFORT_MULTIPLIER;
        Type type = _comabatModeSo.GetType();
        if (type == typeof(RandomCombatMode)) effort = RANDOM_MATCH_EFFORT_MULTIPLIER;
        else if(type == typeof(RoundsCombatMode)) {
            RoundsCombatMode roundCombatMode = _comabatModeSo as RoundsCombatMode;
            effort = roundCombatMode.rounds.Length * ROUND_EFFORT_MULTIPLIER;
        }
        return effort;
    }
}
