/*
 * Unity singleton that creates, levels and builds fighters. GetRandomStatueFighter makes player
 * fighters from statues and GenerateAIFighterData makes AI fighters from presets; both finish in
 * RandomCustomizationForFighterData, which picks prefabs, name, unlocks and loot items. Experience
 * flows AddExp → SetTotalExp → ForceLevelUp, and promotion uses ForcePromoteFighter; both re-apply
 * unlock tables through AddUnocksAndUpgradeSkills. InstantiateFighter and InstantiateAsyncFighter
 * build GameObjects by merging visual, city, combat and stats prefabs into one object, then run
 * InitializeMergedFighter; pending async builds are tracked in coroutineDict by id. Awake must run
 * before any use, since it sets Instance and the experience modules that later calls read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class FighterManager : MonoBehaviour
{
    public const float FIGHTER_SELL_PRICE_MODIFIER = 0.5f;
    public static readonly int FIGHTER_NAME_MAX_LENGH = 30;
    public static float fighterPowerDifferenceBetweenLevels = 15.5f;
    /// <summary>
    /// Meta level is rank * LEVELS_PER_RANK + level, so with 10, rank 2 level 3 is meta level 23.
    /// GetLevelData, GetLevelDataFromMetaLevel, CanPromote and the readable-rank helpers all depend
    /// on this split.
    /// </summary>
    public static int LEVELS_PER_RANK = 10;
    /// <summary>
    /// Player ranks run 0 to MAX_RANKS_PLAYER - 1. With 5 ranks of 10 levels, the last player level
    /// is rank 4 level 9, which is meta level 49 (see IsLastLevel).
    /// </summary>
    public static int MAX_RANKS_PLAYER = 5;
    /// <summary>
    /// Only GetMaxMetalevel reads this, as the default cap passed into stats initialization: 6 * 10
    /// = 60. That is one rank beyond what players can reach.
    /// </summary>
    public static int MAX_RANKS_WITH_OFFSET = 6;
    public static int MAX_TRAINING_LEVEL = 5;
    public static int MAX_ACTIVE_SKILLS = 2;
    public static int MAX_PASSIVE_SKILLS = 3;
    public static readonly int MAX_RARITY_LEVEL = 5;
    /// <summary>
    /// Names compared by IsMethodInIgnoreList with exact string equality.
    /// </summary>
    private static readonly string[] MERGE_IGNORE_METHODS = { "minVolume", "maxVolume", "rolloffFactor", "playbackTime", "applyRootMotion", "spatialBlend", "outputAudioMixerGroup", };
    private static readonly string ACTIVE_SKILLS_FOLDER = "Skills/Active/";
    private static readonly string PASSIVE_SKILLS_FOLDER = "Skills/Passive/";
    /// <summary>
    /// Thresholds on how far the fighters' average meta level sits into its rank, used by
    /// GetFighterRankForNewFighters. At 7 or more the rank goes up by one, at 3 or less it does
    /// not, and between them the chance of a bump grows linearly.
    /// </summary>
    private static readonly float MIN_UNIT_FOR_INCREASE_RANK = 7f;
    private static readonly float MAX_UNIT_FOR_NOT_INCREASE_RANK = 3f;
    /// <summary>
    /// Lower bump threshold that applies only to special (equipped) statues, with no random band.
    /// </summary>
    private static readonly float MIN_UNIT_FOR_INCREASE_RANK_SPECIAL = 4f;


    /// <summary>
    /// Divisor that turns the integer training value into a 0–1 progress for stats: training 5 with
    /// maxTraining 10 gives 0.5.
    /// </summary>
    public int maxTraining = 10;
	/// <summary>
	/// Number of random skills offered in GenerateRandomSetOfSkillsToSelect when no pending set
	/// exists.
	/// </summary>
	public int skillsToChoose = 2;

    public StatueSO[] statueTypesAvailables;
    /// <summary>
    /// Returned unchanged by GetRandomSkills while the level-up tutorial is running. The type of
    /// element 0 decides whether it answers passive or active requests.
    /// </summary>
    public SkillScriptableObject[] firstTwoSkills;

    /// <summary>
    /// Async builds in flight, keyed by the caller's id. An entry is added before the coroutine
    /// starts and is removed when the build ends without being killed, or by
    /// RemoveAsyncRequest/RemoveAllAsyncRequest. A second request with a pending id is ignored.
    /// </summary>
    private Dictionary<string, FighterCoroutine> coroutineDict = new Dictionary<string, FighterCoroutine>();

    #region Events

    /// <summary>
    /// Each event below stores its subscribers in a private delegate field through custom
    /// add/remove accessors. The field is null-checked before raising, because it stays null while
    /// nobody is subscribed.
    /// </summary>
    private OnAddExp OnAddExpEvent; public delegate void OnAddExp(FighterData _gladiator, int _addedExp);
    private HealthModified HealthModifiedEvent; public delegate void HealthModified(FighterData _gladiator, float _newHealth);
    /// <summary>
    /// _rankUp is passed true only by ForcePromoteFighter; ForceLevelUp passes false.
    /// </summary>
    private OnLevelUp OnLevelUpEvent; public delegate void OnLevelUp(FighterData.LevelData _newLevel, int _totalExp, bool _rankUp);

    public event OnAddExp OnAddExpHandler
    {
        add { OnAddExpEvent += value; }
        remove { OnAddExpEvent -= value; }
    }

    public event HealthModified OnHealthModified
    {
        add { HealthModifiedEvent += value; }
        remove { HealthModifiedEvent -= value; }
    }

    public event OnLevelUp onLevelUp
    {
        add { OnLevelUpEvent += value; }
        remove { OnLevelUpEvent -= value; }
    }
    #endregion

    #region singleton
    /// <summary>
    /// Set by Awake with no duplicate check, so the most recently awakened FighterManager is the
    /// one Instance returns.
    /// </summary>
    private static FighterManager instance;
    public static FighterManager Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Maps a meta level to the total experience that level starts at. GetRandomStatueFighter and
    /// ForceLevelUp use it to place totalExperience at a level's floor.
    /// </summary>
    public static ExperienceModuleGeneric ExpModule { get; private set; }
    public static ExperienceModuleGeneric ExpModuleOld { get; private set; }

    /// <summary>
    /// Reads GameFSM.Instance.prefabs directly, so GameFSM must already be initialized when this
    /// component awakes or Awake throws.
    /// </summary>
    void Awake()
    {
        instance = this;
        ExpModule = GameFSM.Instance.prefabs.fighterExperienceModule;
        ExpModuleOld = GameFSM.Instance.prefabs.fighterExperienceModuleOld;
    }
    #endregion

    public bool resetLevelOnPromote;
    /// <summary>
    /// When true, SetTotalExp keeps calling ForceLevelUp while the fighter reports it can level up,
    /// so one large experience gain can cross several levels.
    /// </summary>
    public bool autoLevelUp;

    public Sprite allFightersSprite;

    public GladiatorClass[] gladiatorTypesArray;
    public TrainingLossTimes trainingLossTimes;

    public string[] maleNames;
    public string[] femaleNames;
    public string[] randomSurnames;

    public AnimationCurve powerMetalevelBase;
    public AnimationCurve powerMetalevelForEnemySpear;
    public AnimationCurve powerMetalevelForEnemyOneHand;
    public AnimationCurve powerMetalevelForEnemyTwoHands;
    public AnimationCurve powerMetalevelForEnemyDual;
    public AnimationCurve saveRollChancesByPowerDifference;
    /// <summary>
    /// Stat definitions that replace each matching base stat of an AI fighter before its stats are
    /// initialized.
    /// </summary>
    public FighterStatSO[] statsForAI;

    [Header("Unlocks MtLvl")]
    public UnlocksTableSO commonUnlocksTable;
    /// <summary>
    /// Indexed by a fighter's initial rank. GetUnlocksTable returns null for ranks past the end.
    /// </summary>
    public UnlocksTableSO[] unlocksTables;
    public UnlockTypeIcon[] unlockIcons;
    public FighterStatus[] fightersStatus;
    /// <summary>
    /// Indexed by (int)Rarity; rarities at or beyond the array length get no rarity multiplier.
    /// </summary>
    public StatsModifiersByRarity[] modifiersByRarity;
    /// <summary>
    /// When true, AddExp caps non-consumable experience at the amount needed for the next level.
    /// </summary>
    public bool clampExp = false;

    /// <summary>
    /// Loot tables used by RandomCustomizationForFighterData to fill empty item slots.
    /// </summary>
    public AutoWeaponLootTable weaponsLootTable;
    public AutoHelmetLootTable helmetsLootTable;
    public AutoUtilLootTable utils1LootTable;
    public AutoUtilLootTable utils2LootTable;
    public FighterTypeUnlockSO fighterTypeUnlockTable;

    [SerializeField]
    private FighterCostRarity[] fighterCostsByRarity;

    /// <summary>
    /// Rarity given to a statue fighter while the StatueTutorial stage is active, bypassing the
    /// rarity loot table.
    /// </summary>
    private const Rarity FIRST_FIGHTER_FIXED_RAIRITY = Rarity.R2;
    private static readonly string FIGHTER_TYPES_TABLE_PATH = "LootTables/InitialTable/FighterClassTable";
    private static readonly string FIGHTER_RARITY_TABLE_PATH = "LootTables/Rarity/GladiatorRarityLootTable";
    private static readonly string FIGHTER_VISUALS_TABLE_PATH = "LootTables/AutoLootTableGladiators";
    /// <summary>
    /// Rolls a new player fighter from a statue in four steps: class, rarity, visual, then level
    /// and items. If an unlock group is newly available at this HQ level, it forces that group's
    /// class and restricts visuals to it. Otherwise it rolls a class from the allowed types. It
    /// returns null when the rolled visual id has no CharacterInfo in the class.
    /// </summary>
    public FighterData GetRandomStatueFighter(StatueSO _statue, int _hqLevel, List<FighterTypes> _fighterTypes = null)
    {
        FighterTypeUnlockSO.UnlockGroupSerializableContent[] unlockedGroups = fighterTypeUnlockTable.GetUnlocksGroups(_hqLevel);

        FighterTypeUnlockSO.UnlockGroupSerializableContent newFighterUnlock = null;
        // With an in-app unlock pending, the first group bought that way is taken, consumed from
        // game data, and the loop stops. Without one, every group not yet unlocked is registered.
        // Because there is no break, the last such group in array order becomes the forced unlock.
        for (int i = 0; i < unlockedGroups.Length; i++)
        {
            FighterTypeUnlockSO.UnlockGroupSerializableContent group = unlockedGroups[i];
            if (GameFSM.gameData.ThereIsNewFighterTypeUnlockByInApp())
            {
                if (GameFSM.gameData.IsThisFigtherUnlockByInApp(group.unlockGroup))
                {
                    newFighterUnlock = group;
                    GameFSM.gameData.RemoveFigtherUnlockedByInApp(group.unlockGroup);
                    break;
                }
            }
            else
            {
                if (!GameFSM.gameData.IsFighterUnlocked(group.unlockGroup))
                {
                    newFighterUnlock = group;
                    GameFSM.gameData.RegisterNewFighterUnlocked(group.unlockGroup);
                }
            }
        }

        FighterTypes fighterClass = FighterTypes.ALL;
        FighterTypeUnlockSO.UnlockGroup unlockGroup = FighterTypeUnlockSO.UnlockGroup.NONE;

        if (newFighterUnlock == null)
        {
            // Allowed classes come from the caller's list when given, otherwise from the classes
            // available at this HQ level. Enum.Parse throws if a loot entry ID is not a
            // FighterTypes name.
            List<FighterTypes> fighterTypes = _fighterTypes == null ? fighterTypeUnlockTable.GetFighterTypesAtHqLevel(_hqLevel) : _fighterTypes;

            Predicate<GenericLootInfo> filter = delegate (GenericLootInfo _lootInfo) {
                FighterTypes fighterType = (FighterTypes)Enum.Parse(typeof(FighterTypes), _lootInfo.ID);
                bool allowed = fighterTypes.Contains(fighterType);
                return allowed;
            };

            StaticLootTable lootTable = Resources.Load<StaticLootTable>(FIGHTER_TYPES_TABLE_PATH);
            RandomItemOptions itemOptions = new RandomItemOptions(Rarity.NONE, string.Empty, false);
            StaticLootItem randomFighterType = lootTable.RandomItem(itemOptions, -1, filter);
            fighterClass = (FighterTypes)Enum.Parse(typeof(FighterTypes), randomFighterType.ID);
        }
        else
        {
            fighterClass = newFighterUnlock.fighterType;
            unlockGroup = newFighterUnlock.unlockGroup;
        }

        Rarity fighterRarity = Rarity.NONE;

        // All three checks are needed because Tutorial.Instance and its ActiveStage may both be
        // null outside the tutorial.
        if (Tutorial.Instance != null && 
            Tutorial.Instance.ActiveStage != null && 
            Tutorial.Instance.ActiveStage.GetType() == typeof(StatueTutorial))
        {
            fighterRarity = FIRST_FIGHTER_FIXED_RAIRITY;
        }
        else
        {
            Predicate<GenericLootInfo> filter = delegate (GenericLootInfo _lootInfo) {
                // Rarity loot IDs are 1-based: ID "3" becomes rarity value 2, which is then
                // checked against the statue's inclusive min/max range.
                Rarity rarity = (Rarity)(int.Parse(_lootInfo.ID) - 1);
                bool allowed = true;
                if ((int)rarity < (int)_statue.minRarity ||
                    (int)_statue.maxRarity < (int)rarity)
                {
                    allowed = false;
                }
                return allowed;
            };

            StaticLootTable lootTable = Resources.Load<StaticLootTable>(FIGHTER_RARITY_TABLE_PATH);
            RandomItemOptions itemOptions = new RandomItemOptions(Rarity.NONE, string.Empty, false);
            int rarityId = int.Parse(lootTable.RandomItem(itemOptions, -1, filter).ID) - 1;
            fighterRarity = (Rarity)rarityId;
        }

        // Raises the rarity until some fighter matches, stopping once the rarity value reaches 4.
        // Starting at 2, it queries 2 and then 3; a starting value of 4 or more is queried exactly
        // once.
        bool fighterFound = false;
        List<FighterTypeUnlockSO.SerializableContent> unlockedFighters = new List<FighterTypeUnlockSO.SerializableContent>();
        do
        {
            unlockedFighters = fighterTypeUnlockTable.GetUnlockedFighters(_hqLevel, fighterClass, fighterRarity, unlockGroup, out fighterFound);
            if (fighterFound == false)
            {
                fighterRarity += 1;
            }
        } while (fighterFound == false && (int)fighterRarity < 4);

        // No match at any tried rarity: the query is repeated with Rarity.NONE, and the fighter
        // keeps NONE as its rarity.
        if (fighterFound == false)
        {
            fighterRarity = Rarity.NONE;
            unlockedFighters = fighterTypeUnlockTable.GetUnlockedFighters(_hqLevel, fighterClass, fighterRarity, unlockGroup, out fighterFound);
        }

        if (newFighterUnlock != null)
        {
            // A forced unlock limits the candidates to fighters from that same unlock group.
            unlockedFighters.RemoveAll(delegate (FighterTypeUnlockSO.SerializableContent unlockFighterInfo) { return unlockFighterInfo.unlockGroup != newFighterUnlock.unlockGroup; });
        }

        // Keeps visual loot entries whose ID equals the visualPrefab of at least one remaining
        // candidate, so the visual roll respects class, rarity and unlock state together.
        Predicate<GenericLootInfo> visualFilter = _lootInfo =>
        {
            bool allowed = false;
            
            if (unlockedFighters.Exists(fighterUnlockInfo => { return fighterUnlockInfo.visualPrefab == _lootInfo.ID; }))
                allowed = true;

            return allowed;
        };

        RandomItemOptions itemOptions2 = new RandomItemOptions(Rarity.NONE, string.Empty, false);
        AutoStaticLootTable visualLootTable = Resources.Load<AutoStaticLootTable>(FIGHTER_VISUALS_TABLE_PATH);
        string visualId = visualLootTable.RandomItem(itemOptions2, -1, visualFilter).ID;
        GladiatorClass gladiatorClass = GetFighterClass(fighterClass);
        CharacterInfo fighterInfo = gladiatorClass.GetCharacterInfo(visualId);

        FighterData data = null;
        if (fighterInfo != null)
        {
            data = new FighterData();
            data.InitializeInventory();
            data.rarity = fighterRarity;
            data.type = fighterClass;
            // Rank comes from the average meta level of fighters already in the city. Equipped
            // statues use the lower special threshold.
            int rankNumber = GetFighterRankForNewFighters(_statue.equipedStatue);
            // The fighter starts at level 0 of that rank, and its experience is set to the total
            // at which that meta level begins.
            data.lvlData = GetLevelData(rankNumber, 0);
            data.initialRank = rankNumber;
            data.totalExperience = Mathf.FloorToInt(ExpModule.GetLevelTotalExp(data.lvlData.metaLvl));
            data.visualPrefab = fighterInfo.visualPrefab;
            data.combatPrefab = fighterInfo.combatPrefab;
            data.cityPrefab = fighterInfo.cityPrefab;
            // Non-equipped statues pass forceDefaultWeapons, so no loot items are generated.
            // Visual prefabs are filtered by rarity, skills are not auto-assigned, and item rarity
            // comes from the statue.
            RandomCustomizationForFighterData(ref data, !_statue.equipedStatue, true, false, _statue.equipedItemsRarity);
        }

        return data;
	}

    /// <summary>
    /// Builds _quantity independent AI fighters from the same power value. Each passes a null
    /// preset, so the default preset is loaded, with multiplier 1 and _isAI true.
    /// </summary>
    public List<FighterData> GenerateBunchOfAIFighterData(FighterTypes _type, int _power, int _quantity, int _combatMetalevel)
    {
        List<FighterData> fighters = new List<FighterData>();
        for (int i = 0; i < _quantity; i++)
        {
            fighters.Add(GenerateAIFighterData(_type, _combatMetalevel, _power, false, 1f, null, true));
        }
        return fighters;
    }

    /// <summary>
    /// Builds an AI fighter. For each property the preset's set* flags decide first, then the
    /// caller's arguments. Optional override fields take priority over the preset for name, skin
    /// colour and skills. After the base data and items are set, RandomCustomizationForFighterData
    /// fills whatever is still empty.
    /// </summary>
    public FighterData GenerateAIFighterData(FighterTypes _type, int _metalevelReference, int _powerOrMetaLevel, bool _isMetaLevel, float _powerMultiplier, FighterPresetSO _preset, bool _isAI, FighterGenerationOverrideFields _overrideInfo = null)
    {
        if (_preset == null)
        {
            // The preset is dereferenced immediately afterwards, so the DefaultFighterPreset
            // resource must exist and be a FighterPresetSO.
            _preset = Resources.Load("DefaultFighterPreset") as FighterPresetSO;
        }

        FighterTypes type = FighterTypes.ALL;
        if (_preset.setType)
        {
            type = _preset.type;
        }
        else if (_type == FighterTypes.ALL)
        {
            Array types = Enum.GetValues(typeof(FighterTypes));
            // Random class drawn by index into the enum values; the int Random.Range upper bound
            // is exclusive.
            FighterTypes randomType = (FighterTypes)types.GetValue(UnityEngine.Random.Range(0, types.Length - 1));
            type = randomType;
        }
        else
        {
            type = _type;
        }

        int metaLevel = 0;
        float metalevelTweak = 0f;
        // Meta level precedence: preset rank/level (rank 2 level 5 gives 25), then preset power
        // times the multiplier, then an explicit meta level, then the argument read as power
        // through the class-specific curves.
        if (_preset.setMtlvl)
        {
            metaLevel = _preset.rank * LEVELS_PER_RANK + _preset.level;
        }
        else if (_preset.setPower)
        {
            int power = Mathf.RoundToInt(_preset.power * _powerMultiplier);
            metaLevel = GetMetaLevelBasedOnPower(type, power, _preset.setRealPowerForDevelopment);
            metalevelTweak = GetMetalevelTweakForAI(type, power, _preset.setRealPowerForDevelopment);
        }
        else if (_isMetaLevel)
        {
            metaLevel = _powerOrMetaLevel;
        }
        else
        {
            metaLevel = GetMetaLevelBasedOnPower(type, _powerOrMetaLevel, true);
            metalevelTweak = GetMetalevelTweakForAI(type, _powerOrMetaLevel, true);
        }

        FighterData.LevelData levelData = GetLevelDataFromMetaLevel(metaLevel);
        FighterData fighterData = new FighterData(levelData);
        fighterData.InitializeInventory();
        fighterData.type = type;

        fighterData.normalizedHealth = 1f;
        fighterData.isAI = _isAI;
        // Only the power-based branches set a tweak: the fractional part of the curve result,
        // which stats initialization uses to place an AI between two meta levels.
        fighterData.AImetalevelTweak = metalevelTweak;
        // A nonzero reference replaces the fighter's own meta level when unlocks, loot items and
        // random skills are generated later.
        fighterData.metalevelReference = _metalevelReference;

        if (_preset.setTraining)
        {
            // Integer Random.Range excludes its upper bound, hence the +1 so maxTraining itself
            // can be rolled.
            fighterData.training = UnityEngine.Random.Range(_preset.minTraining, _preset.maxTraining + 1);
        }
        else
        {
            fighterData.training = 0;
        }

        // The override name wins over the preset name. If neither is set, the name stays empty and
        // RandomCustomizationForFighterData assigns a random one.
        if (_overrideInfo != null && _overrideInfo.OverrideName())
        {
            fighterData.name = _overrideInfo.fighterName;
        }
        else if (_preset.setName)
        {
            fighterData.name = _preset.fighterName;
        }

        if (_preset.setPrefabs)
        {
            fighterData.visualPrefab = _preset.visualPrefab;
            fighterData.cityPrefab = _preset.cityPrefab;
            fighterData.combatPrefab = _preset.combatPrefab;
        }

        if (_preset.setRarity)
        {
            // Inclusive random rarity between the preset's min and max; without setRarity every AI
            // fighter is R1.
            int randomRarity = UnityEngine.Random.Range((int)_preset.minRarity, (int)_preset.maxRarity + 1);
            fighterData.rarity = (Rarity)randomRarity;
        }
        else
        {
            fighterData.rarity = Rarity.R1;
        }

        if (_preset.setRightSlot)
        {
            // A fixed item in the preset wins. Otherwise one entry of the random list is picked,
            // and with no fixed item and an empty or null list no right-hand item is added.
            string path = !_preset.rightSlotItem ? null : _preset.rightSlotItem.infoPrefabPath;
            if (string.IsNullOrEmpty(path)  && _preset.rightSlotRandomItems != null)
            {
                int count = _preset.rightSlotRandomItems.Length;
                if (count > 0)
                {
                    int index = UnityEngine.Random.Range(0, count);
                    path = _preset.rightSlotRandomItems[index].infoPrefabPath;
                }
            }
            
            if (!string.IsNullOrEmpty(path))
            {
                fighterData.AddItem(new EquipableItemData(path));
            }
        }

        if (_preset.setLeftSlot)
        {
            // Same choice between fixed item and random list as the right slot.
            string path = !_preset.leftSlotItem ? null : _preset.leftSlotItem.infoPrefabPath;
            if (string.IsNullOrEmpty(path) && _preset.leftSlotRandomItems != null)
            {
                int count = _preset.leftSlotRandomItems.Length;
                if (count > 0)
                {
                    int index = UnityEngine.Random.Range(0, count);
                    path = _preset.leftSlotRandomItems[index].infoPrefabPath;
                }
            }
            fighterData.AddItem(new EquipableItemData(path));
        }

        if (_preset.setHelmetSlot)
        {
            string path = !_preset.helmetSlot ? null : _preset.helmetSlot.infoPrefabPath;
            if (string.IsNullOrEmpty(path) && _preset.helmetSlotRandomItems != null)
            {
                int count = _preset.helmetSlotRandomItems.Length;
                if (count > 0)
                {
                    int index = UnityEngine.Random.Range(0, count);
                    path = _preset.helmetSlotRandomItems[index].infoPrefabPath;
                }
            }
            fighterData.AddItem(new EquipableItemData(path));
        }

        // Utility slots accept only the fixed preset item; there is no random list for them.
        if (_preset.setUtility1Slot)
        {
            fighterData.AddItem(new EquipableItemData(_preset.utility1Slot.infoPrefabPath));
        }

        if (_preset.setUtility2Slot)
        {
            fighterData.AddItem(new EquipableItemData(_preset.utility2Slot.infoPrefabPath));
        }

        if (_preset.setUnlocks)
        {
            // unlockTypes and unlockLevels are parallel arrays read by the same index, so
            // unlockTypes needs at least as many entries as unlockLevels.
            for (int i = 0; i < _preset.unlockLevels.Length; i++)
            {
                UnlockTypes unlockType = _preset.unlockTypes[i];
                int unlockValue = _preset.unlockLevels[i];
                // A level of -1 asks for a random value: 0–2 for skill slots, 0–4 for ArmorPart,
                // 0–1 for UtilSlot, and 0 for Aura and Helmet. Types not in the switch also get 0.
                if (unlockValue == -1)
                {
                    // Calculate random unlock value
                    int min = 0;
                    int max = 0;
                    switch (unlockType)
                    {
                        case UnlockTypes.ActiveSkill1:
                            max = 2;
                            break;
                        case UnlockTypes.ActiveSkill2:
                            max = 2;
                            break;
                        case UnlockTypes.PassiveSkill1:
                            max = 2;
                            break;
                        case UnlockTypes.PassiveSkill2:
                            max = 2;
                            break;
                        case UnlockTypes.PassiveSkill3:
                            max = 2;
                            break;
                        case UnlockTypes.ArmorPart:
                            max = 4;
                            break;
                        case UnlockTypes.UtilSlot:
                            max = 1;
                            break;
                        case UnlockTypes.Aura:
                            max = 0;
                            break;
                        case UnlockTypes.Helmet:
                            max = 0;
                            break;
                    }
                    // max + 1 because the int overload of Random.Range excludes the upper bound.
                    unlockValue = UnityEngine.Random.Range(min, max + 1);
                }
                fighterData.AddOrUpgradeUnlock(unlockType, unlockValue);
            }
        }

        fighterData.enemyCustomModifiers = _preset.customEnemyModifiers;

        // forceDefaultWeapons is false, so empty slots get loot items. The item rarity is left at
        // NONE, so per-slot averages of the player's best fighters are used.
        RandomCustomizationForFighterData(ref fighterData, false, false, _preset.setSkillsAutomatically);

        // A premium pack takes precedence over a single skin config. In both branches the HSL
        // asset is saved into the skin config before it is converted to the savable form stored on
        // the fighter.
        if (_preset.setPremiumSkinConfig && _preset.premiumSkinConfigsPack != null)
        {
            SkinConfigScriptableObject skinConfig = _preset.premiumSkinConfigsPack.PickRandomSkinConfigForFighter(fighterData.visualPrefab);
            if (skinConfig != null)
            {
                SkinHSLScriptableObject skinHslConfig = skinConfig.skinConfig.skinHSLScriptableObject;
                if (skinHslConfig != null)
                {
                    skinConfig.skinConfig.SaveHSLConfig(skinHslConfig);
                }
                fighterData.savableSkinConfig = new SkinManager.SavableSkinConfig().GetSavableSkinConfig(skinConfig.skinConfig);
            }
        }
        else if (_preset.setSkinConfig && _preset.skinConfig != null)
        {
            SkinHSLScriptableObject skinHslConfig = _preset.skinConfig.skinConfig.skinHSLScriptableObject;
            if (skinHslConfig != null)
            {
                _preset.skinConfig.skinConfig.SaveHSLConfig(skinHslConfig);
            }
            fighterData.savableSkinConfig = new SkinManager.SavableSkinConfig().GetSavableSkinConfig(_preset.skinConfig.skinConfig);
        }

        if (_overrideInfo != null && _overrideInfo.OverrideSkinColorConfig())
        {
            // With no skin yet, an empty savable config is marked as needing configuration.
            // InitializeMergedFighter later completes it from the rarity rules, keeping this
            // partial colour override.
            if (fighterData.savableSkinConfig == null)
            {
                fighterData.savableSkinConfig = new SkinManager.SavableSkinConfig();
                fighterData.savableSkinConfig.ToggleConfigurationNeeded();
            }

            fighterData.savableSkinConfig.PartialConfiguration(_overrideInfo.skinConfigColorOverride.skinConfig);
        }

        int activeSkillsOverrideCount = !(_overrideInfo != null && _overrideInfo.OverrideActiveSkills()) ? 0 : _overrideInfo.activeSkills.Length;
        int passiveSkillsOverrideCount = !(_overrideInfo != null && _overrideInfo.OverridePassvieSkills()) ? 0 : _overrideInfo.passiveSkills.Length;
        int activeSkillsPresetCount = !_preset.setActiveSkills ? 0 : _preset.activeSkills.Length;
        int passiveSkillsPresetCount = !_preset.setPassiveSkills ? 0 : _preset.passiveSkills.Length;

        // Slot arrays are sized to the larger of the override and preset skill counts. Levels
        // start at -1, meaning "not specified".
        int maxActiveCount = Mathf.Max(activeSkillsOverrideCount, activeSkillsPresetCount);
        int maxPassiveCount = Mathf.Max(passiveSkillsOverrideCount, passiveSkillsPresetCount);

        ActiveSkillSO[] activeSkills = new ActiveSkillSO[maxActiveCount];
        int[] activeSkillsLevels = new int[maxActiveCount];

        PassiveSkillSO[] passiveSkills = new PassiveSkillSO[maxPassiveCount];
        int[] passiveSkillsLevels = new int[maxPassiveCount];

        for (int i = 0; i < activeSkillsLevels.Length; i++)
        {
            activeSkillsLevels[i] = -1;
        }

        for (int i = 0; i < passiveSkillsLevels.Length; i++)
        {
            passiveSkillsLevels[i] = -1;
        }

        // Override skills fill slots first, and preset skills only fill slots still null. With one
        // override active skill and two preset ones, slot 0 is the override and slot 1 is the
        // preset's second.
        if (_overrideInfo != null && _overrideInfo.OverrideActiveSkills())
        {
            for (int i = 0; i < _overrideInfo.activeSkills.Length; i++)
            {
                ActiveSkillSO.ActiveSkillSOSerializable cont = _overrideInfo.activeSkills[i];
                activeSkills[i] = cont.skill;
                activeSkillsLevels[i] = cont.skillLevel;
            }
        }

        if (_overrideInfo != null && _overrideInfo.OverridePassvieSkills())
        {
            for (int i = 0; i < _overrideInfo.passiveSkills.Length; i++)
            {
                PassiveSkillSO.PassiveSkillSOSerializable cont = _overrideInfo.passiveSkills[i];
                passiveSkills[i] = cont.skill;
                passiveSkillsLevels[i] = cont.skillLevel;
            }
        }

        if (_preset.setActiveSkills)
        {
            for (int i = 0; i < _preset.activeSkills.Length; i++)
            {
                ActiveSkillSO.ActiveSkillSOSerializable cont = _preset.activeSkills[i];
                if (activeSkills[i] == null)
                {
                    activeSkills[i] = cont.skill;
                    activeSkillsLevels[i] = cont.skillLevel;
                }
            }
        }

        if (_preset.setPassiveSkills)
        {
            for (int i = 0; i < _preset.passiveSkills.Length; i++)
            {
                PassiveSkillSO.PassiveSkillSOSerializable cont = _preset.passiveSkills[i];
                if (passiveSkills[i] == null)
                {
                    passiveSkills[i] = cont.skill;
                    passiveSkillsLevels[i] = cont.skillLevel;
                }
            }
        }

        for (int i = 0; i < activeSkills.Length; i++)
        {
            ActiveSkillSO cont = activeSkills[i];
            if(cont == null)
            {
                continue;
            }
            int skillLevel = activeSkillsLevels[i];
            // -1 and out-of-range levels are clamped into 0–3 before the skill is added.
            int skillLevelLimited = Mathf.Clamp(skillLevel, 0, 3);
            fighterData.AddNewSkill(cont.ID(), false, skillLevelLimited);
        }

        for (int i = 0; i < passiveSkills.Length; i++)
        {
            PassiveSkillSO cont = passiveSkills[i];
            if (cont == null)
            {
                continue;
            }
            int skillLevel = passiveSkillsLevels[i];
            int skillLevelLimited = Mathf.Clamp(skillLevel, 0, 3);
            fighterData.AddNewSkill(cont.ID(), true, skillLevelLimited);
        }

        // With no explicit active skills and automatic skills on, both active slots get random
        // skills. Otherwise given skills go into their slots, and an unspecified level (-1) means
        // the level is taken from the unlock level.
        if (activeSkills.Length == 0 && _preset.setSkillsAutomatically)
        {
            FillSkillUsingUnlocksHelper(null, true, UnlockTypes.ActiveSkill1, 0, false, true, fighterData);
            FillSkillUsingUnlocksHelper(null, true, UnlockTypes.ActiveSkill2, 1, false, true, fighterData);
        }
        else
        {
            if (activeSkills.Length > 0)
            {
                bool setRandom = activeSkillsLevels[0] == -1;
                FillSkillUsingUnlocksHelper(activeSkills[0], setRandom, UnlockTypes.ActiveSkill1, 0, false, _preset.setSkillsAutomatically, fighterData);
            }
            
            if(activeSkills.Length > 1)
            {
                bool setRandom = activeSkillsLevels[1] == -1;
                FillSkillUsingUnlocksHelper(activeSkills[1], setRandom, UnlockTypes.ActiveSkill2, 1, false, _preset.setSkillsAutomatically, fighterData);
            }
            else if (_preset.setSkillsAutomatically)
            {
                FillSkillUsingUnlocksHelper(null, true, UnlockTypes.ActiveSkill2, 1, false, true, fighterData);
            }
        }

        // Same handling for the three passive slots, each tied to its own PassiveSkill unlock
        // type.
        if (passiveSkills.Length == 0 && _preset.setSkillsAutomatically)
        {
            FillSkillUsingUnlocksHelper(null, true, UnlockTypes.PassiveSkill1, 0, true, true, fighterData);
            FillSkillUsingUnlocksHelper(null, true, UnlockTypes.PassiveSkill2, 1, true, true, fighterData);
            FillSkillUsingUnlocksHelper(null, true, UnlockTypes.PassiveSkill3, 2, true, true, fighterData);
        }
        else
        {
            if (passiveSkills.Length > 0)
            {
                bool setRandom = passiveSkillsLevels[0] == -1;
                FillSkillUsingUnlocksHelper(passiveSkills[0], setRandom, UnlockTypes.PassiveSkill1, 0, true, _preset.setSkillsAutomatically, fighterData);
            }
            
            if(passiveSkills.Length > 1)
            {
                bool setRandom = passiveSkillsLevels[1] == -1;
                FillSkillUsingUnlocksHelper(passiveSkills[1], setRandom, UnlockTypes.PassiveSkill2, 1, true, _preset.setSkillsAutomatically, fighterData);
            }
            else if (_preset.setSkillsAutomatically)
            {
                FillSkillUsingUnlocksHelper(null, true, UnlockTypes.PassiveSkill2, 1, true, true, fighterData);
            }

            if (passiveSkills.Length > 2)
            {
                bool setRandom = passiveSkillsLevels[2] == -1;
                FillSkillUsingUnlocksHelper(passiveSkills[2], setRandom, UnlockTypes.PassiveSkill3, 2, true, _preset.setSkillsAutomatically, fighterData);
            }
            else if (_preset.setSkillsAutomatically)
            {
                FillSkillUsingUnlocksHelper(null, true, UnlockTypes.PassiveSkill3, 2, true, true, fighterData);
            }
        }

        return fighterData;
    }

    /// <summary>
    /// Whole meta level for a power: a curve result of 12.7 gives 12.
    /// </summary>
    public int GetMetaLevelBasedOnPower(FighterTypes _type, int _power, bool _realPower)
    {
        float metalevelTweak = GetTweakedMetalevel(_type, _power, _realPower);
        int metalevel = Mathf.FloorToInt(metalevelTweak);
        return metalevel;
    }

    /// <summary>
    /// Position between the surrounding meta levels: 12.7 gives 0.7. For an exact integer such as
    /// 12.0, floor and ceil are equal and InverseLerp returns 0.
    /// </summary>
    public float GetMetalevelTweakForAI(FighterTypes _type, int _power, bool _realPower)
    {
        float metalevelTweak = GetTweakedMetalevel(_type, _power, _realPower);
        int prevMetalevel = Mathf.FloorToInt(metalevelTweak);
        int nextMetalevel = Mathf.CeilToInt(metalevelTweak);
        float normalizedTweak = Mathf.InverseLerp(prevMetalevel, nextMetalevel, metalevelTweak);
        return normalizedTweak;
    }

    /// <summary>
    /// Real power uses the enemy curve for the fighter's class, and any other case uses the base
    /// curve. The curve output is shifted down by one, so an output of 13.7 becomes 12.7.
    /// </summary>
    private float GetTweakedMetalevel(FighterTypes _type, int _power, bool _realPower)
    {
        AnimationCurve assignPowerCurve = powerMetalevelBase;
        if (_realPower)
        {
            switch (_type)
            {
                case FighterTypes.SPEAR:
                    assignPowerCurve = powerMetalevelForEnemySpear;
                    break;
                case FighterTypes.SWORD_SHIELD:
                    assignPowerCurve = powerMetalevelForEnemyOneHand;
                    break;
                case FighterTypes.TWO_HANDED:
                    assignPowerCurve = powerMetalevelForEnemyTwoHands;
                    break;
                case FighterTypes.DUAL_WEAPON:
                    assignPowerCurve = powerMetalevelForEnemyDual;
                    break;
                default:
                    assignPowerCurve = powerMetalevelBase;
                    break;
            }
        }
        float metalevelTweak = assignPowerCurve.Evaluate(_power) - 1f;
        return metalevelTweak;
    }

    /// <summary>
    /// Random first name of the requested gender, a space, then a random surname; all the name
    /// arrays used must be non-empty.
    /// </summary>
    public string GetRandomName(bool _isFemale)
    {
        string name = string.Empty;

        if (_isFemale)
        {
            name = femaleNames[UnityEngine.Random.Range(0, femaleNames.Length)] + " " + randomSurnames[UnityEngine.Random.Range(0, randomSurnames.Length)];
        }
        else
        {
            name = maleNames[UnityEngine.Random.Range(0, maleNames.Length)] + " " + randomSurnames[UnityEngine.Random.Range(0, randomSurnames.Length)];
        }

        return name;
    }

    /// <summary>
    /// Fills the parts of a fighter that are still empty: prefabs, name, unlocks and, unless
    /// default weapons are forced, one loot item per empty slot the fighter is allowed to use.
    /// Fighters without level data are left unchanged.
    /// </summary>
    public void RandomCustomizationForFighterData(ref FighterData _fighterData, bool _forceDefaultWeapons, bool _removeVisualPrefabsBecauseOfRarity, bool _setSkillsAutomatically, Rarity _itemsRarity = Rarity.NONE)
    {
        if (_fighterData.lvlData == null)
        {
            return;
        }

        CharacterInfo fighterInfo = null;
        // If any of the three prefab names is missing, a CharacterInfo is chosen from the class.
        // An existing visual prefab is kept, but the city and combat prefabs are always taken from
        // the chosen entry.
        if (string.IsNullOrEmpty(_fighterData.visualPrefab) ||
            string.IsNullOrEmpty(_fighterData.cityPrefab) ||
            string.IsNullOrEmpty(_fighterData.combatPrefab))
        {
            GladiatorClass gladiatorClass = GetFighterClass(_fighterData.type);
            CharacterInfo[] collection = gladiatorClass.prefabsCollection;
            List<CharacterInfo> validCollection = new List<CharacterInfo>();
            validCollection.AddRange(collection);
            if (_removeVisualPrefabsBecauseOfRarity)
            {
                // Drops entries that have no skin config for the fighter's rarity; i-- re-reads
                // the index after RemoveAt shifts the list.
                for (int i = 0; i < validCollection.Count; i++)
                {
                    CharacterInfo info = validCollection[i];

                    bool isValid = false;
                    foreach (var configWithRarity in info.raritySkinConfigs)
                    {
                        if (configWithRarity.rarity == _fighterData.rarity)
                        {
                            isValid = true;
                            break;
                        }
                    }

                    if (!isValid)
                    {
                        validCollection.Remove(info);
                        i--;
                    }
                }
            }

            // If the rarity filter removed everything, the first entry of the class is used so a
            // prefab set is still chosen.
            if (validCollection.Count == 0)
            {
                validCollection.Add(collection[0]);
            }

            fighterInfo = validCollection[UnityEngine.Random.Range(0, validCollection.Count)];

            if(string.IsNullOrEmpty(_fighterData.visualPrefab))
            {
                _fighterData.visualPrefab = fighterInfo.visualPrefab;
            }
            _fighterData.cityPrefab = fighterInfo.cityPrefab;
            _fighterData.combatPrefab = fighterInfo.combatPrefab;
        }
        else
        {
            // With all prefab names set, the exact CharacterInfo is looked up. It may be null, in
            // which case the random name defaults to male.
            fighterInfo = GetFighterInfo(_fighterData.type, _fighterData.visualPrefab, _fighterData.cityPrefab, _fighterData.combatPrefab);
        }

        if (string.IsNullOrEmpty(_fighterData.name))
        {
            if(fighterInfo != null)
            { 
                _fighterData.name = GetRandomName(fighterInfo.isFemale);
            }
            else
            {
                _fighterData.name = GetRandomName(false);
            }
        }

        // A fighter without unlocks replays every unlock entry for meta levels 0 up to, but not
        // including, its current one; at meta level 12 that covers 0–11. A fighter that already
        // has unlocks replays only skill unlocks, and only when automatic skills are requested.
        bool firstTime = _fighterData.unlocks.Count == 0;
        bool forceObtainSkills = firstTime ? false: _setSkillsAutomatically;
        if (firstTime || forceObtainSkills)
        {
            int currentMetalevel = _fighterData.metalevelReference == 0 ? _fighterData.GetMetaLevel(true) : _fighterData.metalevelReference;
            for (int i = 0; i < currentMetalevel; i++)
            {
                UnlockInfo.UnlockEntry[] unlocks = GetUnlocks(_fighterData.initialRank, i);
                if (unlocks != null && unlocks.Length > 0)
                {
                    for (int j = 0; j < unlocks.Length; j++)
                    {
                        UnlockInfo.UnlockEntry entry = unlocks[j];
						bool isSkillUnlock = entry.unlockType == UnlockTypes.ActiveSkill1 ||
											 entry.unlockType == UnlockTypes.ActiveSkill2 ||
											 entry.unlockType == UnlockTypes.PassiveSkill1 ||
											 entry.unlockType == UnlockTypes.PassiveSkill2 ||
											 entry.unlockType == UnlockTypes.PassiveSkill3;

                        if (firstTime || (forceObtainSkills && isSkillUnlock == true))
                        {
                            _fighterData.AddOrUpgradeUnlock(entry.unlockType, entry.value);
                        }
                    }
                }
            }
        }
        // End unlocks

        if (!_forceDefaultWeapons)
        {
            RandomItemOptions itemOptions = new RandomItemOptions(_itemsRarity, null);
            RandomItemOptions itemOptions0 = new RandomItemOptions(_itemsRarity, null);
            RandomItemOptions itemOptions1 = new RandomItemOptions(_itemsRarity, null);
            RandomItemOptions itemOptions2 = new RandomItemOptions(_itemsRarity, null);
            RandomItemOptions itemOptions3 = new RandomItemOptions(_itemsRarity, null);
            // With no rarity given, each slot uses the player's average rarity at a fixed index: 0
            // right weapon, 1 left weapon, 2 utility 1, 3 helmet, 4 utility 2. The array must
            // therefore hold at least five entries.
            if (_itemsRarity == Rarity.NONE)
            {
                Rarity[] rarities = GetPlayerItemRarities();
                itemOptions.rarity = rarities[0];
                itemOptions0.rarity = rarities[1];
                itemOptions1.rarity = rarities[2];
                itemOptions2.rarity = rarities[3];
                itemOptions3.rarity = rarities[4];
            }

            // Right-hand weapons are limited to the weapon type of the fighter's class; other
            // classes leave the filter null.
            System.Predicate<GenericLootInfo> weaponFilter = null;
            switch (_fighterData.type)
            {
                case FighterTypes.DUAL_WEAPON:
                    weaponFilter = x => x.GetComponent<EquipableItemPrefab>().equipmentInfo.type == EquipableType.DUAL;
                    break;
                case FighterTypes.SPEAR:
                    weaponFilter = x => x.GetComponent<EquipableItemPrefab>().equipmentInfo.type == EquipableType.SPEAR;
                    break;
                case FighterTypes.SWORD_SHIELD:
                    weaponFilter = x => x.GetComponent<EquipableItemPrefab>().equipmentInfo.type == EquipableType.ONEHAND;
                    break;
                case FighterTypes.TWO_HANDED:
                    weaponFilter = x => x.GetComponent<EquipableItemPrefab>().equipmentInfo.type == EquipableType.TWOHANDS;
                    break;
                default:
                    break;
            }

            // Loot is rolled at the reference meta level when one is set, otherwise at the
            // fighter's own.
            int metalevelForLoot = _fighterData.metalevelReference == 0 ? _fighterData.GetMetaLevel(true) : _fighterData.metalevelReference;
            if (_fighterData.GetItem(SlotType.RightWeapon) == null)
            {
                EquipableItemPrefab rightWeapon = GetGuaranteeItem(weaponsLootTable, weaponFilter, metalevelForLoot, itemOptions);

                if (rightWeapon != null)
                {
                    _fighterData.AddItem(new EquipableItemData(rightWeapon.infoPrefabPath), SlotType.RightWeapon);
                }
            }

            // Only SWORD_SHIELD gets a generated left-hand item (a shield); every other class
            // skips the left slot.
            System.Predicate<GenericLootInfo> leftWeaponFilter = null;
            switch (_fighterData.type)
            {
                case FighterTypes.DUAL_WEAPON:
                    break;
                case FighterTypes.SPEAR:
                    break;
                case FighterTypes.SWORD_SHIELD:
                    leftWeaponFilter = x => x.GetComponent<EquipableItemPrefab>().equipmentInfo.type == EquipableType.SHIELD;
                    break;
                case FighterTypes.TWO_HANDED:
                    break;
                default:
                    break;
            }

            if (_fighterData.GetItem(SlotType.LeftWeapon) == null && leftWeaponFilter != null)
            {
                EquipableItemPrefab leftWeapon = GetGuaranteeItem(weaponsLootTable, leftWeaponFilter, metalevelForLoot, itemOptions0);

                if (leftWeapon != null)
                {
                    _fighterData.AddItem(new EquipableItemData(leftWeapon.infoPrefabPath), SlotType.LeftWeapon);
                }
            }

            // A helmet is rolled only for an empty head slot when the fighter has the Helmet
            // unlock, and only among helmets usable by this class.
            if (_fighterData.GetItem(SlotType.Head) == null && _fighterData.HasUnlock(UnlockTypes.Helmet))
            {
                // Copied to a local because lambdas cannot capture a ref parameter.
                FighterData fighterDataForLambda = _fighterData;
                System.Predicate<GenericLootInfo> filter = _lootInfo =>
                {
                    bool isHelmet = _lootInfo.GetComponent<EquipableItemPrefab>().equipmentInfo.type == EquipableType.HELMET;
                    bool isForFighter = _lootInfo.GetComponent<EquipableItemPrefab>().equipmentInfo.canBeUsedBy == fighterDataForLambda.type;
                    return isHelmet && isForFighter;
                };

                EquipableItemPrefab head = GetGuaranteeHelmet(helmetsLootTable, filter, metalevelForLoot, itemOptions2);

                if (head != null)
                {
                    _fighterData.AddItem(new EquipableItemData(head.infoPrefabPath), SlotType.Head);
                }
            }

            // UtilSlot unlock level 0 opens the first utility slot and level 1 opens the second;
            // each only accepts utilities of its own kind made for this class.
            if (_fighterData.GetItem(SlotType.Utility1) == null && _fighterData.GetUnlockLevel(UnlockTypes.UtilSlot) >= 0)
            {
                FighterData fighterDataForLambda = _fighterData;
                System.Predicate<GenericLootInfo> filter = x =>
                {
                    EquipableItemPrefab item = x.GetComponent<EquipableItemPrefab>();
                    if (item)
                    {
                        bool isUtility = item.equipmentInfo.type == EquipableType.UTIL1;
                        bool isForFighter = item.equipmentInfo.canBeUsedBy == fighterDataForLambda.type;
                        return isUtility && isForFighter;
                    }
                    return false;
                };

                EquipableItemPrefab utility = GetGuaranteeItem(utils1LootTable, filter, metalevelForLoot, itemOptions1);

                if (utility != null)
                {
                    _fighterData.AddItem(new EquipableItemData(utility.infoPrefabPath), SlotType.Utility1);
                }
            }

            if (_fighterData.GetItem(SlotType.Utility2) == null && _fighterData.GetUnlockLevel(UnlockTypes.UtilSlot) >= 1)
            {
                FighterData fighterDataForLambda = _fighterData;
                System.Predicate<GenericLootInfo> filter = x =>
                {
                    EquipableItemPrefab item = x.GetComponent<EquipableItemPrefab>();
                    if (item)
                    {
                        bool isUtility = item.equipmentInfo.type == EquipableType.UTIL2;
                        bool isForFighter = item.equipmentInfo.canBeUsedBy == fighterDataForLambda.type;
                        return isUtility && isForFighter;
                    }
                    return false;
                };

                EquipableItemPrefab utility = GetGuaranteeItem(utils2LootTable, filter, metalevelForLoot, itemOptions3);

                if (utility != null)
                {
                    _fighterData.AddItem(new EquipableItemData(utility.infoPrefabPath), SlotType.Utility2);
                }
            }
        }
    }

    /// <summary>
    /// Makes up to 10 draws, raising the loot meta level by one after each failed draw, so a start
    /// of 12 tries 12 through 21. Returns null if every draw fails or the item lacks
    /// EquipableItemPrefab.
    /// </summary>
    private EquipableItemPrefab GetGuaranteeItem(AutoEquipableLootTable _itemsTable, System.Predicate<GenericLootInfo> _itemFilter, int _lootMetaLevel, RandomItemOptions _options)
    {
        AutoDynamicLootItem item = null;
        for (int count = 0; item == null && count < 10; count++)
        {
            item = _itemsTable.RandomItem(_options, _lootMetaLevel, _itemFilter, false);
            _lootMetaLevel++;
        }

        EquipableItemPrefab res = null;
        if (item != null)
        {
            res = item.GetComponent<EquipableItemPrefab>();
        }

        return res;
    }

    /// <summary>
    /// Same escalating 10-try search as GetGuaranteeItem, but typed for the helmet table.
    /// </summary>
    private EquipableItemPrefab GetGuaranteeHelmet(AutoHelmetLootTable _helmetTable, System.Predicate<GenericLootInfo> _itemFilter, int _lootMetaLevel, RandomItemOptions _options)
    {
        AutoDynamicLootItem item = null;
        for(int count = 0; item == null && count < 10; count++)
        {
            item = _helmetTable.RandomItem(_options, _lootMetaLevel, _itemFilter, false);
            _lootMetaLevel++;
        }

        EquipableItemPrefab res = null;
        if (item != null)
        {
            res = item.GetComponent<EquipableItemPrefab>();
        }

        return res;
    }

    /// <summary>
    /// Puts a skill into an empty slot when the fighter has the unlock. A newly assigned skill, or
    /// the given skill already in the slot, is levelled to the unlock level. A slot that holds a
    /// different skill leaves skill null and nothing changes.
    /// </summary>
    private void FillSkillUsingUnlocksHelper(SkillScriptableObject _skill, bool _setSkilLevelBasedOnUnlockLevel, UnlockTypes _unlock, int _skillIndex, bool _passive, bool _assignRandomSkillIfEmpty, FighterData _fighter)
    {
        if (_fighter.HasUnlock(_unlock))
        {
            string skillId = _fighter.GetSkillAtIndex(_skillIndex, _passive);
            SkillScriptableObject skill = null;
            if (string.IsNullOrEmpty(skillId))
            {
                if (_skill != null)
                {
                    skill = _skill;
                }
                else if (_assignRandomSkillIfEmpty)
                {
                    // The random pick uses the reference meta level when set, so AI fighters get
                    // skills matching the combat's level rather than their own.
                    int mtlvl = _fighter.metalevelReference == 0 ? _fighter.GetMetaLevel() : _fighter.metalevelReference;
                    skill = GetRandomSkills(mtlvl, _passive, _fighter, 1, false)[0];
                }

                if (skill != null)
                {
                    // Added at level 0; when requested, LevelUpSkill below raises it to the
                    // unlock's level.
                    _fighter.AddNewSkill(skill.ID(), _passive, 0);
                }
            }
            else if (_skill != null && skillId == _skill.ID())
            {
                skill = _skill;
            }
            if (skill != null)
            {
                if (_setSkilLevelBasedOnUnlockLevel)
                {
                    int level = _fighter.GetUnlockLevel(_unlock);
                    _fighter.LevelUpSkill(skill.ID(), _passive, level);
                }
            }
        }
    }

    /// <summary>
    /// The first call computes and caches the player's average item rarities. Later calls return
    /// the cache until UpdatePlayerItemsRaritiesForBotsGeneration refreshes it.
    /// </summary>
    public Rarity[] GetPlayerItemRarities()
    {
        if (playerAverageRarities == null)
        {
            // Let's initialize the player averge rarity
            UpdatePlayerItemsRaritiesForBotsGeneration();
        }

        return playerAverageRarities;
    }

    private Rarity[] playerAverageRarities;
    public void UpdatePlayerItemsRaritiesForBotsGeneration()
    {
        // Asks the equipment manager for average rarities of the player's best fighters.
        playerAverageRarities = FENLAREXEquipableItemManager.Instance.GetAverageItemRarityOfBestPlayerFighters();
    }

    /// <summary>
    /// Adds experience unless the fighter is at the last level. Negative amounts add nothing,
    /// though listeners still receive the raw _exp. With clampExp and a non-consumable source, 900
    /// + 300 against a 1000 threshold stores 1000.
    /// </summary>
    public void AddExp(FighterData _data, int _exp, bool consumable = false)
    {
        if (IsLastLevel(_data))
        {
            return;
        }
        
        int totalExp = _data.GetTotalExpToNextLevel();

        int addedXp = Mathf.Max(0, _exp);
        int potentialTotalExp = _data.totalExperience + addedXp;

        if (clampExp && !consumable)
        {
            potentialTotalExp = Mathf.Clamp(potentialTotalExp, 0, totalExp);
        }

        SetTotalExp(_data, potentialTotalExp);

        if (OnAddExpEvent != null)
        {
            OnAddExpEvent(_data, _exp);
        }
    }

    /// <summary>
    /// Does nothing at the last level. Otherwise it stores the new total and, with autoLevelUp,
    /// levels up one step at a time while the fighter can level up.
    /// </summary>
    public void SetTotalExp(FighterData _data, int _totalExp)
    {
        if (IsLastLevel(_data))
        {
            return;
        }

        _data.ModifyXp(_totalExp);
        if (autoLevelUp)
        {
            while (_data.CanLevelUp())
            {
                ForceLevelUp(_data);
            }
        }
    }

    /// <summary>
    /// Raises the level by one inside the current rank, clamped at level 9, so moving to a new rank
    /// needs ForcePromoteFighter. It also restores full health, restarts the training-loss timer
    /// and applies the new meta level's unlocks.
    /// </summary>
    public void ForceLevelUp(FighterData _data)
    {
        _data.lvlData = GetLevelData(_data.lvlData.rank, _data.lvlData.lvl + 1);
        ModifyHealth(_data, 1);
        instance.ResetTrainingLost(_data);
        AddUnocksAndUpgradeSkills(_data);

        // At the last level experience is pinned to the threshold. Otherwise it is raised, never
        // lowered, to at least where the new level begins.
        if (IsLastLevel(_data))
        {
            _data.totalExperience = _data.GetTotalExpToNextLevel();
        }
        else
        {
            float expToLevelUp = ExpModule.GetLevelTotalExp(_data.lvlData.metaLvl);
            _data.totalExperience = (int)Mathf.Max(_data.totalExperience, expToLevelUp);
        }

        if (OnLevelUpEvent != null)
        {
            OnLevelUpEvent(_data.lvlData, _data.totalExperience, false);
        }
    }

    /// <summary>
    /// Recomputes the level from meta level + 1, so rank 1 level 9 (meta 19) becomes rank 2 level 0
    /// (meta 20). Experience and the training timer are left untouched.
    /// </summary>
    public void ForcePromoteFighter(FighterData _data)
    {
        _data.lvlData = GetPromotedLevel(_data.lvlData);
        ModifyHealth(_data, 1);
        AddUnocksAndUpgradeSkills(_data);

        if (OnLevelUpEvent != null)
        {
            OnLevelUpEvent(_data.lvlData, _data.totalExperience, true);
        }
    }

    /// <summary>
    /// Applies the unlock entries for the fighter's exact current meta level, from the common table
    /// and the initial-rank table. The new-unlock list is cleared first so it ends up describing
    /// only this level.
    /// </summary>
    public void AddUnocksAndUpgradeSkills(FighterData _data)
    {
        UnlockInfo.UnlockEntry[] unlocks = GetUnlocks(_data.initialRank, _data.lvlData.metaLvl);
        _data.ClearNewUnlocksList();
        for (int j = 0; j < unlocks.Length; j++)
        {
            UnlockInfo.UnlockEntry entry = unlocks[j];
            _data.AddOrUpgradeUnlock(entry.unlockType, entry.value);

            // Every applied unlock is reported to EventTracker, whether new or an upgrade.
            EventTracker.Instance.FeatureUnlocked(entry.unlockType.ToString(), "Gladiator Unlock");

            bool isNew = _data.IsNewUnlock(entry.unlockType);
            // A skill unlock that the fighter already had levels up the skill in the matching
            // slot: active 0–1 or passive 0–2.
            if (isNew == false)
            {
                switch (entry.unlockType)
                {
                    case UnlockTypes.ActiveSkill1:
                        {
                            _data.LevelUpSkillByIndex(0, false);
                            break;
                        }
                    case UnlockTypes.ActiveSkill2:
                        {
                            _data.LevelUpSkillByIndex(1, false);
                            break;
                        }
                    case UnlockTypes.PassiveSkill1:
                        {
                            _data.LevelUpSkillByIndex(0, true);
                            break;
                        }
                    case UnlockTypes.PassiveSkill2:
                        {
                            _data.LevelUpSkillByIndex(1, true);
                            break;
                        }
                    case UnlockTypes.PassiveSkill3:
                        {
                            _data.LevelUpSkillByIndex(2, true);
                            break;
                        }
                }
            }
        }
    }

    /// <summary>
    /// True only at rank 4 level 9 with the current constants.
    /// </summary>
    public bool IsLastLevel(FighterData _data)
    {
        return _data.lvlData.rank == MAX_RANKS_PLAYER - 1 && _data.lvlData.lvl == LEVELS_PER_RANK - 1;
    }

    /// <summary>
    /// ALL maps to the shared sprite; a class missing from gladiatorTypesArray gives null.
    /// </summary>
    public Sprite GetClassSprite(FighterTypes _fighterType)
    {
        Sprite sp = null;
        if (_fighterType != FighterTypes.ALL)
        {
            GladiatorClass gladiatorClass = GetFighterClass(_fighterType);
            if (gladiatorClass != null)
            {
                sp = gladiatorClass.classSp;
            }
        }
        else
        {
            sp = allFightersSprite;
        }

        return sp;
    }

    public void ModifyHealth(FighterData _data, float _normalizedHealth)
    {
        // Clamp01 lets NaN through unchanged, so the separate check turns NaN health into 0 before
        // listeners see it.
        _data.normalizedHealth = Mathf.Clamp01(_normalizedHealth);
        if (float.IsNaN(_data.normalizedHealth))
        {
            _data.normalizedHealth = 0;
        }
        if (HealthModifiedEvent != null)
        {
            HealthModifiedEvent(_data, _data.normalizedHealth);
        }
    }

    /// <summary>
    /// True when the fighter has at least the experience needed for the next level and sits on the
    /// last level of a rank that is not the final one.
    /// </summary>
    public bool CanPromote(FighterData _data)
    {
        int expToNextLvl = _data.GetNeededExpToNextLevel();
        int rExpToNextLvl = _data.GetRelativeExpToNextLevel();
        int rDiff = rExpToNextLvl - expToNextLvl;

        return rDiff <= 0 && CanPromote(_data.GetCurrentRank(), _data.GetMetaLevel());
    }

    /// <summary>
    /// Rank 1 at meta 19: 19 - 10 = 9 and 9 + 1 = 10, so true. Any other level of the rank gives
    /// false, and the final player rank is refused outright.
    /// </summary>
    public bool CanPromote(int _rank, int _metaLvl)
    {
        if (_rank == FighterManager.MAX_RANKS_PLAYER - 1)
        {
            return false;
        }

        int funnyLevel = FighterManager.LEVELS_PER_RANK * _rank;
        int level = _metaLvl - funnyLevel;

        return level + 1 == FighterManager.LEVELS_PER_RANK;
    }

    /// <summary>
    /// Returns a single hard-coin cost: the first costPerMetalevel entry of the fighter's rarity.
    /// </summary>
    public FENLAREXResourcesCollection[] GetFighterPrice(FighterData _data, bool _selling = false)
    {
        List<FENLAREXResourcesCollection> list = new List<FENLAREXResourcesCollection>();

        int hardCoinCost = fighterCostsByRarity[(int)_data.rarity].costPerMetalevel[0];
        FENLAREXResourcesCollection hardCoin = new FENLAREXResourcesCollection(ResourceTypes.HARD_COIN, hardCoinCost);
        list.Add(hardCoin);

        return list.ToArray();
    }

    public FighterData.LevelData GetLevelDataFromMetaLevel(int _metaLevel)
    {
        FighterData.LevelData lvlData = new FighterData.LevelData();
        lvlData.metaLvl = _metaLevel;
        // Integer division happens before the float cast. Meta 23 gives rank 2 level 3, and there
        // is no clamping, so meta 55 gives rank 5.
        lvlData.rank = Mathf.FloorToInt((float)(_metaLevel / LEVELS_PER_RANK));
        lvlData.lvl = _metaLevel % LEVELS_PER_RANK;
        return lvlData;
    }

    /// <summary>
    /// Meta 23 reads as "Rk.3 Lv.4"; both parts are shown 1-based.
    /// </summary>
    public string GetReadableRankAndMetaLevel(int _metaLvl)
    {
        string rank = GetReadableRank(_metaLvl);
        string lvl = GetReadableMetaLevel(_metaLvl);
        return string.Format("{0} {1}", rank, lvl);
    }

    public string GetReadableRank(int _metaLvl)
    {
        int rank = Mathf.FloorToInt((float)(_metaLvl / LEVELS_PER_RANK));
        return "Rk." + (rank + 1);
    }

    public string GetReadableMetaLevel(int _metaLvl)
    {
        int rank = Mathf.FloorToInt((float)(_metaLvl / LEVELS_PER_RANK));
        int lvl = _metaLvl - (rank * LEVELS_PER_RANK);
        return "Lv." + (lvl + 1);
    }

    /// <summary>
    /// Clamps rank to 0–4 and level to 0–9 before computing the meta level, so out-of-range input
    /// yields a valid player level.
    /// </summary>
    public FighterData.LevelData GetLevelData(int _rank, int _lvl)
    {
        FighterData.LevelData lvlData = new FighterData.LevelData();
        lvlData.rank = Mathf.Clamp(_rank, 0, FighterManager.MAX_RANKS_PLAYER - 1);
        lvlData.lvl = Mathf.Clamp(_lvl, 0, FighterManager.LEVELS_PER_RANK - 1);
        lvlData.metaLvl = lvlData.rank * LEVELS_PER_RANK + lvlData.lvl;

        return lvlData;
    }

    public TaskTypes GetFighterCurrentTask(FighterData _fighter)
    {
        return GameFSM.gameData.GetFighterCurrentTask(_fighter);
    }

    /// <summary>
    /// The loss delay comes from trainingLossTimes for the fighter's meta level and current
    /// training.
    /// </summary>
    public void ResetTrainingLost(FighterData _fighter)
    {
        float seconds = trainingLossTimes.GetLossTime(_fighter.GetMetaLevel(), _fighter.training);
        SetTrainingLost(_fighter, seconds);
    }

    public void SetTrainingLost(FighterData _fighter, float _seconds)
    {
        // Measured from server time, not device time.
        DateTime datetime = TimeManager.Instance.GetServerTime();
        datetime = datetime.AddSeconds(_seconds);

        SetTrainingLost(_fighter, datetime);
    }

    public void SetTrainingLost(FighterData _fighter, DateTime _dateTime)
    {
        bool boosterCondition = false;
        if (BoosterManager.Instance != null && BoosterManager.Instance.CheckIfBoostersAreActive(BoosterType.TRAINING))
        {
            boosterCondition = true;
        }

        // The date is set only while no training booster is active and the fighter has training to
        // lose.
        if (!boosterCondition && _fighter.training > 0)
        {
            _fighter.SetTrainingLostDate(_dateTime);
        }
    }

    private FighterData.LevelData GetPromotedLevel(FighterData.LevelData _current)
    {
        FighterData.LevelData newlvl = GetLevelDataFromMetaLevel(_current.metaLvl + 1);
        return newlvl;
    }

    /// <summary>
    /// Linear search by class; null for ALL or for a class missing from the array.
    /// </summary>
    public GladiatorClass GetFighterClass(FighterTypes _type)
    {
        if (_type == FighterTypes.ALL)
        {
            return null;
        }

        for (int i = 0; i < gladiatorTypesArray.Length; i++)
        {
            GladiatorClass gladiator = gladiatorTypesArray[i];
            if (gladiator.gladiatorType == _type)
                return gladiator;
        }

        return null;
    }

    /// <summary>
    /// With no break, the last matching entry wins. _ignoreVisualPrefab matches on the city and
    /// combat prefabs only, which GetRandomSkills uses as a second attempt.
    /// </summary>
    public CharacterInfo GetFighterInfo(FighterTypes _type, string _visualPrefab, string _cityPrefab, string _combatPrefab, bool _ignoreVisualPrefab = false)
    {
        CharacterInfo gladiator = null;
        CharacterInfo[] collection = GetFighterClass(_type).prefabsCollection;
        for (int i = 0; i < collection.Length; i++)
        {
            CharacterInfo ci = collection[i];

            bool sameVisual = (ci.visualPrefab == _visualPrefab || _ignoreVisualPrefab);
            bool sameCity = (ci.cityPrefab == _cityPrefab);
            bool sameCombat = (ci.combatPrefab == _combatPrefab);

            if (sameVisual && sameCity && sameCombat)
            {
                gladiator = ci;
            }
        }

        return gladiator;
    }

    /// <summary>
    /// 50 for player-reachable ranks, otherwise 60 (one extra rank).
    /// </summary>
    public static int GetMaxMetalevel(bool _playerAchievable = false)
    {
        int maxMetalvel = 0;
        if (_playerAchievable)
        {
            maxMetalvel = MAX_RANKS_PLAYER * LEVELS_PER_RANK;
        }
        else
        {
            maxMetalvel = MAX_RANKS_WITH_OFFSET * LEVELS_PER_RANK;
        }

        return maxMetalvel;
    }

    public int GetFighterHqUnlockLevel(FighterTypes _fighterType)
    {
        int hqUnlockLevel = fighterTypeUnlockTable.GetFirstHqLevelForFighterType(_fighterType);

        return hqUnlockLevel;
    }

    /// <summary>
    /// Averages the meta levels of city fighters and splits the average into rank and position
    /// within it. For metas 12, 16 and 20 the average is 16: rank 1, fraction 6. A normal statue
    /// then bumps with chance InverseLerp(3, 7, 6) = 0.75, and a special statue bumps outright
    /// since 6 ≥ 4.
    /// </summary>
    public int GetFighterRankForNewFighters(bool _isSpecialStatue = false)
    {
        int baseRank = 0;
        List<CityFighter> activeFighters = CityManager.Instance.GetAllFighters();
        int sumOfMtlvl = 0;
        foreach (CityFighter fighter in activeFighters)
        {
            sumOfMtlvl += fighter.Data.GetMetaLevel();
        }

        if (activeFighters.Count > 0)
        {
            float averageMtlvl = ((float)sumOfMtlvl / (float)activeFighters.Count);
            int averageRank = Mathf.FloorToInt(averageMtlvl / 10);
            float averageMtlvlFraction = (averageMtlvl - (10 * averageRank));

            baseRank = averageRank;
            if (_isSpecialStatue)
            {
                if (averageMtlvlFraction >= MIN_UNIT_FOR_INCREASE_RANK_SPECIAL)
                {
                    baseRank++;
                }
            }
            else
            {
                if (averageMtlvlFraction >= MIN_UNIT_FOR_INCREASE_RANK)
                {
                    baseRank++;
                }
                else if (averageMtlvlFraction > MAX_UNIT_FOR_NOT_INCREASE_RANK && averageMtlvlFraction < MIN_UNIT_FOR_INCREASE_RANK)
                {
                    float normalizedChance = Mathf.InverseLerp(MAX_UNIT_FOR_NOT_INCREASE_RANK, MIN_UNIT_FOR_INCREASE_RANK, averageMtlvlFraction);
                    float randomRoll = UnityEngine.Random.Range(0f, 1f);
                    if (randomRoll < normalizedChance)
                    {
                        baseRank++;
                    }
                }
            }
        }

        // No city fighters gives rank 0; the result is clamped to player ranks 0–4.
        return Mathf.Clamp(baseRank, 0, MAX_RANKS_PLAYER - 1);
    }

    public int GetNumberOfAvailableFighters()
    {
        int count = 0;
        for (int i = 0; i < GameFSM.gameData.fighters.Count; i++)
        {
            FighterData fighter = GameFSM.gameData.fighters[i];
            TaskTypes task = GetFighterCurrentTask(fighter);
            // Counted when the fighter has no task and has any health left.
            if (task == TaskTypes.NONE && fighter.normalizedHealth > 0f)
            {
                count++;
            }
        }

        return count;
    }

    public int GetNumberOfHurtGladiators(float _healthUmbral)
    {
        int count = 0;
        for (int i = 0; i < GameFSM.gameData.fighters.Count; i++)
        {
            FighterData fighter = GameFSM.gameData.fighters[i];
            TaskTypes task = GetFighterCurrentTask(fighter);
            // Counted when the fighter has no task and health below the given threshold.
            if (task == TaskTypes.NONE && fighter.normalizedHealth < _healthUmbral)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Starts an async item load and returns its coroutine so callers can chain on it. With no item
    /// data and no default item it returns a default SmartCoroutine and loads nothing.
    /// </summary>
    public SmartCoroutine InstantiateAsyncFighterItem(string _defaultItem, Action<EquipableItem> _callback, EquipableItemData _data = null, string _fighterVisual = "")
    {
        if (_data == null)
        {
            if (string.IsNullOrEmpty(_defaultItem))
            {
                return new SmartCoroutine(SmartCoroutine.GetDefaultCoroutine());
            }
            _data = new EquipableItemData(_defaultItem);
        }

        EquipableItemPrefab itemPrefab = FENLAREXEquipableItemManager.Instance.GetItemPrefabObjectData(_data.objPath);
        string modelData = string.Empty;
        // Helmets pick a model variant matching the fighter's visual prefab through
        // VisualModelsExtension; other items use the empty model data.
        if (itemPrefab.equipmentInfo.type == EquipableType.HELMET)
        {
            if (!string.IsNullOrEmpty(_fighterVisual))
            {
                modelData = itemPrefab.GetComponent<VisualModelsExtension>().GetModel(_fighterVisual);
            }
        }
        SmartCoroutine coroutine = FENLAREXEquipableItemManager.Instance.CreateItemAsync(_data, _callback, false, modelData);
        return coroutine;
    }

    /// <summary>
    /// Synchronous counterpart of InstantiateAsyncFighterItem; returns null when there is no data
    /// and no default item.
    /// </summary>
    private EquipableItem InstantiateFighterItem(string _defaultItem, EquipableItemData _data, string _fighterVisual = "")
    {
        if (_data == null)
        {
            if (string.IsNullOrEmpty(_defaultItem))
            {
                return null;
            }

            _data = new EquipableItemData(_defaultItem);
        }

        EquipableItemPrefab itemPrefab = FENLAREXEquipableItemManager.Instance.GetItemPrefabObjectData(_data.objPath);
        string modelData = string.Empty;
        if (itemPrefab.equipmentInfo.type == EquipableType.HELMET)
        {
            if (!string.IsNullOrEmpty(_fighterVisual))
            {
                modelData = itemPrefab.GetComponent<VisualModelsExtension>().GetModel(_fighterVisual);
            }
        }

        EquipableItem item = FENLAREXEquipableItemManager.Instance.CreateItem(_data, modelData);

        return item;
    }

    /// <summary>
    /// Builds a fighter in one frame. It starts from the equipped visual model when VISUAL is
    /// requested, or an empty GameObject otherwise. Each requested STATS, CITY or COMBAT prefab is
    /// merged in, in array order, before InitializeMergedFighter runs.
    /// </summary>
    public GameObject InstantiateFighter(FighterData _fighterData, bool _showDefaultItems, Dictionary<StatType, float> _statBonus, params FIGHTER_PREFABS[] _prefabTypes)
    {
        GameObject fighterObj = null;

        if (IsPrefabRequested(FIGHTER_PREFABS.VISUAL, _prefabTypes))
        {
            fighterObj = InstantiateVisualFighter(_fighterData, _showDefaultItems, IsPrefabRequested(FIGHTER_PREFABS.COMBAT, _prefabTypes));
        }
        else
        {
            fighterObj = new GameObject();
        }

        fighterObj.name = _fighterData.visualPrefab + " " + _fighterData.name;

        for (int i = 0; i < _prefabTypes.Length; i++)
        {
            GameObject prefab = null;

            switch (_prefabTypes[i])
            {
                case FIGHTER_PREFABS.STATS:
                    prefab = GetFighterStats(_fighterData.type);
                    break;
                case FIGHTER_PREFABS.CITY:
                    prefab = Resources.Load(GetCityPrefabPath(_fighterData.cityPrefab)) as GameObject;
                    break;
                case FIGHTER_PREFABS.COMBAT:
                    prefab = Resources.Load(GetCombatPrefabPath(_fighterData.combatPrefab)) as GameObject;
                    break;
                default:
                    // VISUAL is already handled above, so it is not merged again.
                    continue;
            }

            MergePrefabs(fighterObj, prefab, false);
        }

        InitializeMergedFighter(fighterObj, _fighterData, _statBonus, _prefabTypes);

        return fighterObj;
    }

    /// <summary>
    /// Loads the visual prefab and creates the head, left and right items from the fighter's data,
    /// or from class defaults when _showDefaultItems is set.
    /// </summary>
    private GameObject InstantiateVisualFighter(FighterData _data, bool _showDefaultItems, bool _combineMesh)
    {
        GameObject fighterModel = Instantiate(Resources.Load(GetVisualPrefabPath(_data.visualPrefab))) as GameObject;

        string defaultItem = !_showDefaultItems ? string.Empty : FighterManager.Instance.GetDefaultItem(_data.type, SlotType.Head);
        EquipableItem helmet = InstantiateFighterItem(defaultItem, _data.GetItem(SlotType.Head), _data.visualPrefab);

        EquipableItem leftWeapon = null;
        if (_data.type != FighterTypes.DUAL_WEAPON)
        {
            defaultItem = !_showDefaultItems ? string.Empty : FighterManager.Instance.GetDefaultItem(_data.type, SlotType.LeftWeapon);
            leftWeapon = InstantiateFighterItem(defaultItem, _data.GetItem(SlotType.LeftWeapon));
        }

        defaultItem = !_showDefaultItems ? string.Empty : FighterManager.Instance.GetDefaultItem(_data.type, SlotType.RightWeapon);
        EquipableItem rightWeapon = InstantiateFighterItem(defaultItem, _data.GetItem(SlotType.RightWeapon));

        FighterEquipment equipment = fighterModel.GetComponent<FighterEquipment>();
        // Dual-weapon fighters create no left item; the right weapon is cloned into the left slot
        // instead.
        if (_data.type == FighterTypes.DUAL_WEAPON)
        {
            equipment.EquipItems(_data.ArmorLevel, _combineMesh, false, helmet, rightWeapon);
            EquipableItem instanceLeftWeapon = GameObject.Instantiate(rightWeapon);
            equipment.EquipItem(instanceLeftWeapon, SlotType.LeftWeapon, false);
        }
        else
        {
            equipment.EquipItems(_data.ArmorLevel, _combineMesh, false, helmet, rightWeapon, leftWeapon);
        }
        return fighterModel;
    }

    /// <summary>
    /// Returns the stats wrapper GameObject configured on the class, which MergePrefabs copies from
    /// like any other prefab.
    /// </summary>
    public GameObject GetFighterStats(FighterTypes _type)
    {
        GladiatorClass gladiatorClass = FighterManager.Instance.GetFighterClass(_type);
        if (gladiatorClass != null)
        {
            return gladiatorClass.statsWrapper.gameObject;
        }
        return null;
    }

    /// <summary>
    /// Runs after all requested parts are merged or loaded. It configures each part in array order,
    /// then loads sounds and enables the animator.
    /// </summary>
    private void InitializeMergedFighter(GameObject _fighter, FighterData _data, Dictionary<StatType, float> _statBonus, params FIGHTER_PREFABS[] _prefabTypes)
    {
        bool visual = false;
        bool combat = false;

        for (int i = 0; i < _prefabTypes.Length; i++)
        {
            switch (_prefabTypes[i])
            {
                case FIGHTER_PREFABS.VISUAL:
                    visual = true;
                    FighterVisualAspectConfigurator visualConfig = _fighter.GetComponent<FighterVisualAspectConfigurator>();

                    // Creates or completes the skin when there is none, or when a partial colour
                    // override is waiting. The choice comes from the fighter's rarity config,
                    // falling back to the highest lower rarity: RANDOM, FIXED or PREMIUM. With no
                    // CharacterInfo or rarity config, a random skin is generated.
                    if (_data.savableSkinConfig == null || _data.savableSkinConfig.endConfigurationNeeded)
                    {
                        CharacterInfo info = GetFighterInfo(_data.type, _data.visualPrefab, _data.cityPrefab, _data.combatPrefab);
                        SkinManager.SkinConfig config = null;
                        if (info != null)
                        {
                            CharacterInfo.RarityVisualConfigs rarityConfigs = info.GetConfigForRarity(_data.rarity, true);
                            if (rarityConfigs != null)
                            {
                                if (rarityConfigs.raritySkinConfig == RaritySkinConfigs.RANDOM)
                                {
                                    config = visualConfig.GenerateRandomSkinConfig();
                                }
                                else if (rarityConfigs.raritySkinConfig == RaritySkinConfigs.FIXED)
                                {
                                    config = visualConfig.RandomFixedSkinConfig();
                                }
                                else if (rarityConfigs.raritySkinConfig == RaritySkinConfigs.PREMIUM)
                                {
                                    config = visualConfig.RandomPremiumSkinConfig();
                                }
                            }
                            else
                            {
                                config = visualConfig.GenerateRandomSkinConfig();
                            }
                        }
                        else
                        {
                            config = visualConfig.GenerateRandomSkinConfig();
                        }

                        if (_data.savableSkinConfig == null)
                        {
                            _data.savableSkinConfig = new SkinManager.SavableSkinConfig().GetSavableSkinConfig(config);
                        }
                        else if (_data.savableSkinConfig != null && _data.savableSkinConfig.endConfigurationNeeded)
                        {
                            _data.savableSkinConfig.EndConfiguration(config);
                        }
                    }

                    if (_data.savableSkinConfig != null)
                    {
                        FighterEquipment equipment = _fighter.GetComponent<FighterEquipment>();
                        EquipableItem helmet = equipment.GetItem(SlotType.Head);
                        // Equipment is hidden while the skin is applied and shown again
                        // afterwards; the helmet is passed so the skin can take it into account.
                        equipment.ToggleEquipableItems(false);
                        visualConfig.ApplySkinConfig(_data.savableSkinConfig.GetSkinConfig(), helmet);
                        equipment.ToggleEquipableItems(true);
                    }

                    SkinnedMeshRenderer[] skins = _fighter.GetComponentsInChildren<SkinnedMeshRenderer>();
                    for (int j = 0; j < skins.Length; j++)
                    {
                        if (skins[j].name.Contains("Skin"))
                        {
                            // The damage look on skin materials follows current health, clamped to
                            // at least 0.1.
                            skins[j].materials[0].SetFloat("_DamageRange", Mathf.Clamp(_data.normalizedHealth, 0.1f, 1f));
                        }
                    }

                    if (_data.HasUnlock(UnlockTypes.Aura))
                    {
                        FighterEquipment equipment = _fighter.GetComponent<FighterEquipment>();
                        equipment.InitParticles();
                    }
                    break;
                case FIGHTER_PREFABS.STATS:
                    InitializeFighterStats(_fighter.GetComponent<FighterStatsMonobehaviourWrapper>().fighterStats, _data, _data.GetMetaLevel(), _statBonus);
                    break;
                case FIGHTER_PREFABS.CITY:
                    _fighter.GetComponent<CityFighter>().Initialize(_data);
                    _fighter.GetComponent<FighterCityController>().Initialize();
                    // The sound choice below depends on whichever of CITY or COMBAT comes last in
                    // _prefabTypes, because each case overwrites this flag.
                    combat = false;
                    break;
                case FIGHTER_PREFABS.COMBAT:
                    _fighter.GetComponent<AbstractFighter>().Data = _data;
                    combat = true;
                    break;
                default:
                    break;
            }
        }

        if (visual)
        {
            FighterSoundsConfigurator soundConfig = _fighter.GetComponent<FighterSoundsConfigurator>();
            if (combat)
            {
                soundConfig.LoadCombatSounds(_fighter.GetComponent<AbstractFighterFXAndSound>());
            }
            else
            {
                soundConfig.LoadCitySounds(_fighter.GetComponent<FighterCityController>());
            }
        }

        Animator animator = _fighter.GetComponent<Animator>();
        if (animator != null)
        {
            FighterVisualAspectConfigurator visualAspectConfigurator = _fighter.GetComponent<FighterVisualAspectConfigurator>();
            if (visualAspectConfigurator != null)
            {
                // The animator gets the avatar held by the visual configurator and is then
                // enabled.
                animator.avatar = visualAspectConfigurator.avatar;
                animator.enabled = true;
            }
        }
    }

    /// <summary>
    /// Builds a fighter over several frames under _asyncId. When the build ends without being
    /// killed, the object is activated, initialized, named and passed to _callback, and the id is
    /// released. A request whose id is still pending returns without starting anything or calling
    /// back.
    /// </summary>
    public void InstantiateAsyncFighter(string _asyncId, FighterData _fighterData, bool _showDefaultItems, bool _mergeMeshes, Action<GameObject, FighterData> _callback, Dictionary<StatType, float> _statBonus, params FIGHTER_PREFABS[] _prefabTypes)
    {
        if (coroutineDict.ContainsKey(_asyncId))
        {
            return;
        }

        FighterCoroutine coroutine = new FighterCoroutine(InstantiateFighterCoroutine(_asyncId, _fighterData, _showDefaultItems, _mergeMeshes, _prefabTypes));
        // Must be registered before Start because InstantiateFighterCoroutine reads its own entry
        // from coroutineDict.
        coroutineDict.Add(_asyncId, coroutine);
        coroutine.Start();
        coroutine.onEnded += delegate(bool _isKilled)
        {
            // A killed build skips the callback; its removal from the dictionary is done by
            // RemoveAsyncRequest or RemoveAllAsyncRequest.
            if (_isKilled == false)
            {
                coroutine.fighter.SetActive(true);
                InitializeMergedFighter(coroutine.fighter, _fighterData, _statBonus, _prefabTypes);
                coroutine.fighter.name = _fighterData.visualPrefab + " " + _fighterData.name;
                _callback(coroutine.fighter, _fighterData);
                coroutineDict.Remove(_asyncId);
            }
        };
    }

    /// <summary>
    /// Queues the sub-coroutines and yields once. VISUAL is handled by its own loader, so the loop
    /// skips it. Without VISUAL, the other prefabs merge into a new empty GameObject.
    /// </summary>
    private IEnumerator InstantiateFighterCoroutine(string _asyncId, FighterData _fighterData, bool _showDefaultItems, bool _mergeMeshes, params FIGHTER_PREFABS[] _prefabTypes)
    {
        FighterCoroutine fighterCoroutine = coroutineDict[_asyncId];
        bool visualRequested = false;
        if (IsPrefabRequested(FIGHTER_PREFABS.VISUAL, _prefabTypes))
        {
            InstantiateVisualFighterCoroutine(_fighterData, _showDefaultItems, _mergeMeshes, fighterCoroutine);
            visualRequested = true;
        }
        else
        {
            fighterCoroutine.fighter = new GameObject();
        }

        for (int i = 0; i < _prefabTypes.Length; i++)
        {
            if (visualRequested && _prefabTypes[i] == FIGHTER_PREFABS.VISUAL)
            {
                continue;
            }

            fighterCoroutine.CreateAndAddSubCoroutine(InstantiateFighterPrefabCoroutine(fighterCoroutine, _fighterData, _prefabTypes[i]));
        }

        yield return null;
    }

    /// <summary>
    /// Queues the model load and three item loads; each item is hidden as it arrives.
    /// </summary>
    private void InstantiateVisualFighterCoroutine(FighterData _fighterData, bool _showDefaultItems, bool _mergeMeshes, FighterCoroutine _fighterCoroutine)
    {
        _fighterCoroutine.CreateAndAddSubCoroutine(InstantiateFighterModelCoroutine(_fighterData, _fighterCoroutine));

        string defaultItem = string.Empty;
        string defaultWeapon = string.Empty;
        string defaultWeapon2 = string.Empty;
        if (_showDefaultItems)
        {
            defaultItem = FighterManager.Instance.GetDefaultItem(_fighterData.type, SlotType.Head);
            defaultWeapon = FighterManager.Instance.GetDefaultItem(_fighterData.type, SlotType.LeftWeapon);
            defaultWeapon2 = FighterManager.Instance.GetDefaultItem(_fighterData.type, SlotType.RightWeapon);
        }

        _fighterCoroutine.AddSubCoroutine(InstantiateAsyncFighterItem(defaultItem, delegate (EquipableItem x)
        {
            _fighterCoroutine.helmet = x;
            if (x)
            {
                _fighterCoroutine.helmet.gameObject.SetActive(false);
            }
        }, _fighterData.GetItem(SlotType.Head), _fighterData.visualPrefab));

        if (_fighterData.type != FighterTypes.DUAL_WEAPON)
        {
            _fighterCoroutine.AddSubCoroutine(InstantiateAsyncFighterItem(defaultWeapon, delegate (EquipableItem x)
            {
                _fighterCoroutine.leftWeapon = x;
                if (x)
                {
                    _fighterCoroutine.leftWeapon.gameObject.SetActive(false);
                }
            }, _fighterData.GetItem(SlotType.LeftWeapon)));
        }

        SmartCoroutine weaponCoroutine = InstantiateAsyncFighterItem(defaultWeapon2, delegate (EquipableItem x)
        {
            _fighterCoroutine.rightWeapon = x;
            if (x)
            {
                _fighterCoroutine.rightWeapon.gameObject.SetActive(false);
            }
        }, _fighterData.GetItem(SlotType.RightWeapon));
        _fighterCoroutine.AddSubCoroutine(weaponCoroutine);
        // When the right-weapon load ends unkilled with a model present, the items are shown and
        // equipped using the helmet and left weapon stored on the FighterCoroutine at that moment.
        // The model is then hidden again until InstantiateAsyncFighter's end handler activates it.
        weaponCoroutine.onEnded += delegate (bool killed)
        {
            if (killed || _fighterCoroutine.fighter == null)
            {
                return;
            }

            if (_fighterCoroutine.helmet)
            {
                _fighterCoroutine.helmet.gameObject.SetActive(true);
            }
            if (_fighterCoroutine.leftWeapon)
            {
                _fighterCoroutine.leftWeapon.gameObject.SetActive(true);
            }
            if (_fighterCoroutine.rightWeapon)
            {
                _fighterCoroutine.rightWeapon.gameObject.SetActive(true);
            }

            GameObject fighterModel = _fighterCoroutine.fighter;
            fighterModel.SetActive(true);
            FighterEquipment equipment = fighterModel.GetComponent<FighterEquipment>();
            
            if (_fighterData.type == FighterTypes.DUAL_WEAPON)
            {
                equipment.EquipItems(_fighterData.ArmorLevel, _mergeMeshes, false, _fighterCoroutine.helmet, _fighterCoroutine.rightWeapon);
                EquipableItem instanceLeftWeapon = GameObject.Instantiate(_fighterCoroutine.rightWeapon);
                equipment.EquipItem(instanceLeftWeapon, SlotType.LeftWeapon, false);
            }
            else
            {
                equipment.EquipItems(_fighterData.ArmorLevel, _mergeMeshes, false, _fighterCoroutine.helmet, _fighterCoroutine.rightWeapon, _fighterCoroutine.leftWeapon);
            }
            fighterModel.SetActive(false);
        };
    }

    /// <summary>
    /// Loads the visual prefab asynchronously and keeps the instance inactive until the whole build
    /// finishes.
    /// </summary>
    private IEnumerator InstantiateFighterModelCoroutine(FighterData _fighterData, FighterCoroutine _fighterCoroutine)
    {
        ResourceRequest request = Resources.LoadAsync(GetVisualPrefabPath(_fighterData.visualPrefab));
        yield return request;
        _fighterCoroutine.fighter = Instantiate(request.asset) as GameObject;
        _fighterCoroutine.fighter.SetActive(false);
    }

    /// <summary>
    /// Loads one non-visual part (stats from the class, city and combat from Resources
    /// asynchronously) and merges it into the fighter under construction.
    /// </summary>
    private IEnumerator InstantiateFighterPrefabCoroutine(FighterCoroutine _fighterCoroutine, FighterData _fighterData, FIGHTER_PREFABS _prefabType)
    {
        GameObject prefab = null;

        switch (_prefabType)
        {
            case FIGHTER_PREFABS.STATS:
                prefab = GetFighterStats(_fighterData.type);
                break;
            case FIGHTER_PREFABS.CITY:
                ResourceRequest cityRequest = Resources.LoadAsync(GetCityPrefabPath(_fighterData.cityPrefab));
                yield return cityRequest;
                prefab = cityRequest.asset as GameObject;
                break;
            case FIGHTER_PREFABS.COMBAT:
                ResourceRequest combatRequest = Resources.LoadAsync(GetCombatPrefabPath(_fighterData.combatPrefab));
                yield return combatRequest;
                prefab = combatRequest.asset as GameObject;
                break;
            case FIGHTER_PREFABS.VISUAL:
                //we will never reach this
                yield break;
            default:
                yield break;
        }
        MergePrefabs(_fighterCoroutine.fighter, prefab, false);
    }

    /// <summary>
    /// Initializes stats from fighter data. Passing -1 for _training derives it from data.training
    /// / maxTraining. Player fighters then add item modifiers, the global bonus and city-applied
    /// passives; AI fighters add only their custom enemy modifiers.
    /// </summary>
    public void InitializeFighterStats(FighterStats _stats, FighterData _data, int _metaLevel, Dictionary<StatType, float> _bonus, float _training = -1f)
    {
        FighterStats stats = _stats;
        int metaLevel = _metaLevel;
        float training = _training != -1f ? _training : (float)_data.training / maxTraining;
        
        InitializeFighterStats(stats, metaLevel, _data.rarity, training, _data.isAI, _data.AImetalevelTweak);

        if (!_data.isAI)
        {
            List<EquipableItemData> items = _data.GetAllItems();
            for (int i = 0; i < items.Count; i++)
            {
                EquipableItemData item = items[i];
                EquipableItemDefinition info = FENLAREXEquipableItemManager.Instance.GetItemPrefabObjectData(item.objPath).equipmentInfo;

                stats.RegisterStatsModifiers(info.stats, item.level);
            }

            if (_bonus != null)
            {
                // Only stats present in baseStats are checked. A bonus of 0.1 becomes a ×1.1
                // multiplicative modifier, and zero or missing bonuses add nothing.
                foreach (FighterStatSO.SerializableFighterStat stat in _stats.baseStats)
                {
                    float val = 0;
                    if (_bonus.ContainsKey(stat.stat.statType))
                    {
                        val = _bonus[stat.stat.statType];
                    }

                    if (val != 0)
                    {
                        FighterStats.StatEntry entry = _stats.GetStat(stat.stat.statType);
                        entry.AddMultiplicativeModifier(1f + val);
                    }
                }
            }

            foreach (KeyValuePair<string, int> item in _data.passiveSkills)
            {
                PassiveSkillSO passiveSkill = LoadSkill(item.Key, true) as PassiveSkillSO;
                // Only passive skills that apply in the city, and whose controller accepts this
                // fighter there, contribute their modifiers at the skill's current level.
                if (passiveSkill == null || passiveSkill.applyEvent != PassiveSkillSO.APPLY_EVENT.OnCity)
                {
                    continue;
                }

                PassiveActionController controller = passiveSkill.GetAcion(item.Value).actionController as PassiveActionController;
                if (controller != null && controller.CanApplyActionForCity(_data))
                {
                    FighterStatModifierSO.SerializableFighterStatModifier[] modifiers = passiveSkill.GetStatsModifiers(item.Value);
                    if (modifiers != null && modifiers.Length > 0)
                    {
                        for (int j = 0; j < modifiers.Length; j++)
                        {
                            stats.RegisterStatModifier(modifiers[j]);
                        }
                    }
                }
            }
        }
        else if(_data.isAI)
        {
            if(_data.enemyCustomModifiers != null && _data.enemyCustomModifiers.Length> 0)
            {
                foreach (var modifier in _data.enemyCustomModifiers)
                {
                    stats.RegisterStatModifier(modifier);
                }
            }
        }
    }

    /// <summary>
    /// For AI, each base stat's definition is replaced by the matching statsForAI entry before
    /// initialization, so later steps read the AI values. Initialization uses 60 as the maximum
    /// meta level.
    /// </summary>
    public void InitializeFighterStats(FighterStats _stats, int _metalvl, Rarity _rarity, float _trainingProgress = 0, bool _isIA = false, float _metalvlTweak = 0)
    {
        if (_isIA)
        {
            foreach (FighterStatSO stat in statsForAI)
            {
                FighterStatSO.SerializableFighterStat baseStat = _stats.GetBaseStat(stat.statType);
                baseStat.stat = stat;
            }
        }

        _stats.Initialize(_metalvl, GetMaxMetalevel(), _trainingProgress, _metalvlTweak);

        if ((int)_rarity < modifiersByRarity.Length)
        {
            StatsModifiersByRarity mRarity = modifiersByRarity[(int)_rarity];
            for (int j = 0; j < mRarity.modifiers.Length; j++)
            {
                FighterStatModifierSO.SerializableFighterStatModifier modifier = mRarity.modifiers[j];
                FighterStatSO.SerializableFighterStat baseStat = _stats.GetBaseStat(modifier.GetStatType());
                FighterStats.StatEntry entry = _stats.GetStat(modifier.GetStatType());

                float classStatModifier = baseStat.modiferByClass;
                float rarityStatModifier = modifier.GetValue(0);

                // The rarity and class multipliers are combined by adding their offsets, not by
                // multiplying: rarity 1.2 and class 1.1 give 1.3, not 1.32. A base of 100 becomes
                // 130.
                float finalStatModifier = 1f + (rarityStatModifier - 1f) + (classStatModifier - 1f);

                float originalStatValue = entry.BaseValue;
                float resultStatValue = originalStatValue * (finalStatModifier);

                entry.HackBaseValue(resultStatValue);
            }
        }
    }

    /// <summary>
    /// Temporarily puts the new item in its slot on the fighter data and rebuilds a clone of the
    /// stats to read the new power. It then puts the old item back, so the fighter data and the
    /// passed stats end unchanged. Returns the new power minus the current power.
    /// </summary>
    public int GetPowerChangeIfEquipped(FighterData _fighterData, FighterStats _stats, EquipableItemDefinition _newItemDefinition, EquipableItemData _newItemData)
    {
        int power = _stats.GetPower();

        FighterStats clonedStats = _stats.Clone();

        EquipableItemData oldItemData = _fighterData.GetItem(_newItemDefinition.slotType);

        if (oldItemData != null)
        {
            _fighterData.RemoveItem(oldItemData);
        }
        _fighterData.AddItem(_newItemData, _newItemDefinition.slotType);

        Dictionary<StatType, float> totalBonus = GameFSM.gameData.GetGlobalAccumulatedStatsBonus(clonedStats);
        InitializeFighterStats(clonedStats, _fighterData, _fighterData.GetMetaLevel(), totalBonus);

        int secondPower = clonedStats.GetPower();

        _fighterData.RemoveItem(_newItemData);

        if (oldItemData != null)
        {
            _fighterData.AddItem(oldItemData);
        }

        return secondPower - power;
    }

    /// <summary>
    /// Holds the partial results of one async build. Kill destroys whatever model and items were
    /// already created, so an aborted build leaves no objects behind.
    /// </summary>
    private class FighterCoroutine : SmartCoroutine
    {
        public EquipableItem helmet;
        public EquipableItem leftWeapon;
        public EquipableItem rightWeapon;
        public GameObject fighter;

        public FighterCoroutine(IEnumerator _coroutine) : base(_coroutine, false)
        { }

        public override void Kill()
        {
            base.Kill();

            if (fighter != null)
            {
                UnityEngine.GameObject.Destroy(fighter.gameObject);
            }
            if (helmet != null)
            {
                UnityEngine.GameObject.Destroy(helmet.gameObject);
            }
            if (leftWeapon != null)
            {
                UnityEngine.GameObject.Destroy(leftWeapon.gameObject);
            }
            if (rightWeapon != null)
            {
                UnityEngine.GameObject.Destroy(rightWeapon.gameObject);
            }
        }
    }

    /// <summary>
    /// Kills the build and releases its id; empty ids and unknown ids are ignored.
    /// </summary>
    public void RemoveAsyncRequest(string _asyncId)
    {
        if (string.IsNullOrEmpty(_asyncId))
        {
            return;
        }

        if (coroutineDict.ContainsKey(_asyncId))
        {
            FighterCoroutine coroutine = coroutineDict[_asyncId];
            coroutine.Kill();
            coroutineDict.Remove(_asyncId);
        }
    }

    public void RemoveAllAsyncRequest()
    {
        foreach (KeyValuePair<string, FighterCoroutine> item in coroutineDict)
        {
            item.Value.Kill();
        }
        // Cleared after the loop because a Dictionary cannot be modified while it is enumerated.
        coroutineDict.Clear();
    }

    #region Aux
    /// <summary>
    /// Joins the fighter id and prefab types with dashes: fighter "f1" with VISUAL and COMBAT gives
    /// "f1-VISUAL-COMBAT".
    /// </summary>
    private string GetAsyncId(string _fighterId, FIGHTER_PREFABS[] _prefabTypes)
    {
        string asyncId = _fighterId;
        for (int i = 0; i < _prefabTypes.Length; i++)
        {
            asyncId += "-" + _prefabTypes[i].ToString();
        }

        return asyncId;
    }

    private bool IsPrefabRequested(FIGHTER_PREFABS _prefabType, FIGHTER_PREFABS[] _prefabTypes)
    {
        for (int i = 0; i < _prefabTypes.Length; i++)
        {
            if (_prefabTypes[i] == _prefabType)
            {
                return true;
            }
        }

        return false;
    }

    public bool IsRequesting(string _asyncId)
    {
        if (string.IsNullOrEmpty(_asyncId))
        {
            return false;
        }

        if (coroutineDict.ContainsKey(_asyncId))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Resources paths for the three prefab kinds, built from the names stored in FighterData.
    /// </summary>
    public string GetVisualPrefabPath(string _visualPrefab)
    {
        return "Fighters/Visual/" + _visualPrefab;
    }

    public string GetCombatPrefabPath(string _combatPrefab)
    {
        return "Fighters/Combat/" + _combatPrefab;
    }

    public string GetCityPrefabPath(string _cityPrefab)
    {
        return "Fighters/City/" + _cityPrefab;
    }

    /// <summary>
    /// Copies the behaviour of one prefab onto another object. A temporary instance of the sender
    /// is made and its behaviours are copied onto the receiver by reflection. Existing components
    /// of the same type are reused, missing ones added, and the enabled flag and public fields
    /// copied. The temporary instance is destroyed at the end.
    /// </summary>
    private void MergePrefabs(GameObject _receiver, GameObject _sender, bool _destroySender = true)
    {
        if (_receiver == null || _sender == null)
        {
            return;
        }

        _sender = GameObject.Instantiate(_sender);
        Behaviour[] scripts = _sender.GetComponents<Behaviour>();
        for (int i = 0; i < scripts.Length; i++)
        {
            Behaviour script = scripts[i];
            System.Type scriptType = script.GetType();
            // Animator and the stats wrapper are skipped here and handled separately below, since
            // they need specific properties or a cloned stats object.
            if (scriptType == typeof(Animator) || scriptType == typeof(FighterStatsMonobehaviourWrapper))
            {
                continue;
            }

            Behaviour newScript = _receiver.GetComponent(scriptType) as Behaviour;
            if (newScript == null)
            {
                newScript = _receiver.AddComponent(scriptType) as Behaviour;
            }

            newScript.enabled = script.enabled;
            // GetFields() returns public fields only, so private serialized fields and properties
            // are not copied by this loop.
            FieldInfo[] fields = scriptType.GetFields();
            for (int j = 0; j < fields.Length; j++)
            {
                fields[j].SetValue(newScript, fields[j].GetValue(script));
            }
        }

        Animator senderAnimator = _sender.GetComponent<Animator>();
        if (senderAnimator != null)
        {
            // A fresh Animator is added and given the sender's controller, avatar, root motion
            // setting and culling mode.
            Animator receiverAnimator = _receiver.AddComponent<Animator>();
            receiverAnimator.runtimeAnimatorController = senderAnimator.runtimeAnimatorController;
            receiverAnimator.avatar = senderAnimator.avatar;
            receiverAnimator.applyRootMotion = senderAnimator.applyRootMotion;
            receiverAnimator.cullingMode = senderAnimator.cullingMode;
        }

        Rigidbody senderRigidbody = _sender.GetComponent<Rigidbody>();
        if (senderRigidbody != null)
        {
            Rigidbody receiverRigidbody = _receiver.AddComponent<Rigidbody>();
            receiverRigidbody.useGravity = senderRigidbody.useGravity;
            receiverRigidbody.isKinematic = senderRigidbody.isKinematic;
        }

        AudioSource senderAudio = _sender.GetComponent<AudioSource>();
        AudioSource receiverAudio = _receiver.GetComponent<AudioSource>();
        // Audio settings are copied only when both objects already have an AudioSource.
        if (senderAudio != null && receiverAudio != null)
        {
            receiverAudio.spatialBlend = senderAudio.spatialBlend;
            receiverAudio.outputAudioMixerGroup = senderAudio.outputAudioMixerGroup;
        }

        FighterStatsMonobehaviourWrapper senderStatsWrapper = _sender.GetComponent<FighterStatsMonobehaviourWrapper>();
        if (senderStatsWrapper != null)
        {
            FighterStatsMonobehaviourWrapper receiverStatsWrapper = _receiver.AddComponent<FighterStatsMonobehaviourWrapper>();
            // Stats are cloned so each merged fighter gets its own stats object rather than
            // sharing the prefab's.
            receiverStatsWrapper.fighterStats = senderStatsWrapper.fighterStats.Clone();
        }

        GameObject.Destroy(_sender);
    }

    private bool IsMethodInIgnoreList(string _methodName)
    {
        for (int i = 0; i < MERGE_IGNORE_METHODS.Length; i++)
        {
            if (MERGE_IGNORE_METHODS[i] == _methodName)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Default item path of the class for the head or either weapon slot; other slots or an unknown
    /// class give an empty string.
    /// </summary>
    public string GetDefaultItem(FighterTypes _fighterType, SlotType _slotType)
    {
        GladiatorClass gladiatorClass = FighterManager.Instance.GetFighterClass(_fighterType);
        if (gladiatorClass != null)
        {
            switch (_slotType)
            {
                case SlotType.LeftWeapon:
                    return gladiatorClass.defaultLeftWeapon;
                case SlotType.RightWeapon:
                    return gladiatorClass.defaultRightWeapon;
                case SlotType.Head:
                    return gladiatorClass.defaultHelmet;
                default:
                    break;
            }
        }
        return string.Empty;
    }

    public WeaponCatchingTypes GetCatchingType(FighterTypes _fighterType)
    {
        GladiatorClass gladiatorClass = FighterManager.Instance.GetFighterClass(_fighterType);
        if (gladiatorClass != null)
        {
            return gladiatorClass.catchingType;
        }
        return WeaponCatchingTypes.NO_WEAPONS;
    }

    /// <summary>
    /// Unlocks granted at exactly this meta level: common-table entries first, then those from the
    /// initial-rank table. Returns an empty array when neither has any.
    /// </summary>
    public UnlockInfo.UnlockEntry[] GetUnlocks(int _initialRank, int _metaLevel)
    {
        List<UnlockInfo.UnlockEntry> entries = new List<UnlockInfo.UnlockEntry>();

        UnlockInfo.UnlockEntry[] commonEntries = UnlockInfo.SearchUnlockForMetaLevel(commonUnlocksTable.unlocks, _metaLevel);
        if (commonEntries != null)
        {
            entries.AddRange(commonEntries);
        }

        UnlocksTableSO rankTable = GetUnlocksTable(_initialRank);
        UnlockInfo.UnlockEntry[] rankEntries = UnlockInfo.SearchUnlockForMetaLevel(rankTable.unlocks, _metaLevel);
        if (rankEntries != null)
        {
            entries.AddRange(rankEntries);
        }

        return entries.ToArray();
    }

    public Sprite GetUnlockTypeIcon(UnlockTypes _unlockType)
    {
        Sprite icon = null;
        for (int i = 0; i < unlockIcons.Length; i++)
        {
            UnlockTypeIcon unlockIcon = unlockIcons[i];
            if (unlockIcon.unlockType == _unlockType)
            {
                icon = unlockIcon.icon;
                break;
            }
        }

        return icon;
    }

    /// <summary>
    /// Finds the meta level at which a given unlock type and value is granted, preferring the
    /// common table over the initial-rank table; -1 if neither has it.
    /// </summary>
    public int GetUnlockLevel(int _initialRank, UnlockTypes _type, int _value = 0)
    {
        int level = UnlockInfo.GetUnlockLevel(commonUnlocksTable.unlocks, _type, _value);
        if (level != -1)
        {
            return level;
        }

        UnlocksTableSO rankTable = GetUnlocksTable(_initialRank);
        level = UnlockInfo.GetUnlockLevel(rankTable.unlocks, _type, _value);
        if (level != -1)
        {
            return level;
        }

        return -1;
    }

    /// <summary>
    /// Returns null when the rank is past the end of unlocksTables.
    /// </summary>
    public UnlocksTableSO GetUnlocksTable(int _initialRank)
    {
        if (_initialRank >= unlocksTables.Length)
        {
            return null;
        }

        return unlocksTables[_initialRank];
    }

    /// <summary>
    /// Per-class configuration set in the inspector: available prefab sets, default items, stats
    /// wrapper and icon.
    /// </summary>
    [System.Serializable]
    public class GladiatorClass
    {
        public FighterTypes gladiatorType;
        public WeaponCatchingTypes catchingType;
        public Sprite classSp;
        public CharacterInfo[] prefabsCollection;
        public string defaultHelmet;
        public string defaultLeftWeapon;
        public string defaultRightWeapon;
        public FighterStatsMonobehaviourWrapper statsWrapper;
        public BuildingTaskProperty trainingTaskproperty;

        /// <summary>
        /// First prefabsCollection entry whose visual prefab matches, or null.
        /// </summary>
        public CharacterInfo GetCharacterInfo(string _visualPrefab)
        {
            CharacterInfo info = null;
            for (int i = 0; i < prefabsCollection.Length; i++)
            {
                CharacterInfo character = prefabsCollection[i];
                if (_visualPrefab == character.visualPrefab)
                {
                    info = character;
                    break;
                }
            }

            return info;
        }
    }

    [Serializable]
    public class CharacterInfo
    {
        public string visualPrefab;
        public string cityPrefab;
        public string combatPrefab;
        public string descriptionKey;
        public bool isFemale;
        public RarityVisualConfigs[] raritySkinConfigs;

        public List<StaticLootItem> availableActiveSkills = new List<StaticLootItem>();
        public List<StaticLootItem> availablePassiveSkills = new List<StaticLootItem>();

        /// <summary>
        /// An exact rarity match wins. With _fallback, the highest rarity below the requested one
        /// is used instead: configs R1 and R3 asked for R4 return R3. Without fallback and no exact
        /// match, the result is null.
        /// </summary>
        public RarityVisualConfigs GetConfigForRarity(Rarity _rarity, bool _fallback = false)
        {
            RarityVisualConfigs config = null;

            int maxFoundRarity = -1;
            foreach (var rConfig in raritySkinConfigs)
            {
                if(rConfig.rarity == _rarity)
                {
                    config = rConfig;
                    break;
                }
                else if(_fallback && rConfig.rarity < _rarity && (int)rConfig.rarity > maxFoundRarity)
                {
                    maxFoundRarity = (int)rConfig.rarity;
                    config = rConfig;
                }
            }

            return config;
        }
        
        [Serializable]
        public class RarityVisualConfigs
        {
            public Rarity rarity;
            public RaritySkinConfigs raritySkinConfig;
        }

        public override string ToString()
        {
            return visualPrefab;
        }
    }

    /// <summary>
    /// The unlock entries granted when a fighter reaches one meta level.
    /// </summary>
    [System.Serializable]
    public class UnlockInfo
    {
        public int metaLevel;
        public UnlockEntry[] unlockEntries;

        [System.Serializable]
        public class UnlockEntry
        {
            public UnlockTypes unlockType;
            public int value;
        }

        /// <summary>
        /// Entries of the first UnlockInfo for this meta level, or null if none.
        /// </summary>
        public static UnlockEntry[] SearchUnlockForMetaLevel(UnlockInfo[] _unlocks, int _metaLevel)
        {
            UnlockEntry[] result = null;
            for (int i = 0; i < _unlocks.Length; i++)
            {
                UnlockInfo uInfo = _unlocks[i];
                if (uInfo.metaLevel == _metaLevel)
                {
                    result = uInfo.unlockEntries;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// The break leaves only the inner loop, so when several meta levels contain the type and
        /// value, the last one in array order is returned.
        /// </summary>
        public static int GetUnlockLevel(UnlockInfo[] _unlocks, UnlockTypes _type, int _value)
        {
            int result = -1;
            for (int i = 0; i < _unlocks.Length; i++)
            {
                UnlockInfo uInfo = _unlocks[i];
                for (int j = 0; j < uInfo.unlockEntries.Length; j++)
                {
                    UnlockEntry entry = uInfo.unlockEntries[j];
                    if (entry.unlockType == _type && entry.value == _value)
                    {
                        result = uInfo.metaLevel;
                        break;
                    }
                }
            }

            return result;
        }
    }

    [System.Serializable]
    public class UnlockTypeIcon
    {
        public UnlockTypes unlockType;
        public Sprite icon;
    }

    [System.Serializable]
    public class FighterStatus
    {
        public string key;
        public TaskTypes taskType;
        public Sprite icon;

        /// <summary>
        /// First status entry for the task type, or null.
        /// </summary>
        public static FighterStatus GetStatusClass(FighterStatus[] _statusArray, TaskTypes _taskType)
        {
            FighterStatus res = null;
            for (int i = 0; i < _statusArray.Length; i++)
            {
                if (_statusArray[i].taskType == _taskType)
                {
                    res = _statusArray[i];
                    break;
                }
            }

            return res;
        }
    }

    [System.Serializable]
    public class StatsModifiersByRarity
    {
        public FighterStatModifierSO.SerializableFighterStatModifier[] modifiers;
    }

    [System.Serializable]
    private class FighterCostRarity
    {
        public int[] costPerMetalevel;
    }

    /// <summary>
    /// Per-position overrides taken from a combat level preset. Each Override* check is true only
    /// when its field holds usable data.
    /// </summary>
    public class FighterGenerationOverrideFields
    {
        public string fighterName;
        public ActiveSkillSO.ActiveSkillSOSerializable[] activeSkills;
        public PassiveSkillSO.PassiveSkillSOSerializable[] passiveSkills;
        public SkinConfigScriptableObject skinConfigColorOverride;

        public FighterGenerationOverrideFields(CombatLevelPreset.FighterPosition _fighterPosition)
        {
            fighterName = _fighterPosition.nameOverride;
            activeSkills = _fighterPosition.activeSkills;
            passiveSkills = _fighterPosition.passiveSkills;
            skinConfigColorOverride = _fighterPosition.skinColorConfigOverride;
        }

        public bool OverrideName()
        {
            return !string.IsNullOrEmpty(fighterName);
        }

        public bool OverrideActiveSkills()
        {
            return activeSkills != null && activeSkills.Length > 0;
        }

        public bool OverridePassvieSkills()
        {
            return passiveSkills != null && passiveSkills.Length > 0;
        }

        public bool OverrideSkinColorConfig()
        {
            return skinConfigColorOverride != null;
        }
    }

    /// <summary>
    /// Picks distinct random skills the fighter lacks. The tutorial returns firstTwoSkills for a slot
    /// of their type, whatever the quantity. Passive skills fall back to the whole table when the info lists none.
    /// </summary>
    public SkillScriptableObject[] GetRandomSkills(int _level, bool _passive, FighterData _fighter, int _quantityOfSkills, bool _reduceChance = true)
    {
        // Tutorial mode applies while the tutorial is active and the level-up tutorial is not yet
        // done.
        bool isTutorial = Tutorial.Instance != null && Tutorial.Instance.IsActive() && !Tutorial.Instance.isTutorialDone<LevelUpTutorial>();
        if (isTutorial && (firstTwoSkills[0] is PassiveSkillSO) == _passive)
            return firstTwoSkills;

        SkillScriptableObject[] chosedSkills = new SkillScriptableObject[_quantityOfSkills];

        AutoStaticLootTable lootTable = null;
        HashSet<string> availableSkills = new HashSet<string>();
        List<string> alreadyPopped = new List<string>();
        Predicate<GenericLootInfo> filter = null;

        // The exact prefab match is tried first, then a match ignoring the visual prefab. With
        // neither found, null is returned instead of an array.
        CharacterInfo fighterInfo = GetFighterInfo(_fighter.type, _fighter.visualPrefab, _fighter.cityPrefab, _fighter.combatPrefab);
        if (fighterInfo == null)
        {
            fighterInfo = GetFighterInfo(_fighter.type, _fighter.visualPrefab, _fighter.cityPrefab, _fighter.combatPrefab, true);
        }

        if (fighterInfo == null)
        {
            return null;
        }

        if (_passive)
        {
            lootTable = Resources.Load<AutoStaticLootTable>("LootTables/AutoLootTablePassiveSkills");
            if (fighterInfo.availablePassiveSkills.Count > 0)
            {
                // The candidate pool is the class's listed skills minus those the fighter already
                // has. Active skills use the listed pool even when it is empty.
                availableSkills.UnionWith(fighterInfo.availablePassiveSkills.ConvertAll(input => input.ID));
                availableSkills.ExceptWith(_fighter.passiveSkills.Keys);
                filter = delegate (GenericLootInfo x) { return availableSkills.Contains(x.name) && !alreadyPopped.Contains(x.name); };
            }
            else
            {
                filter = delegate (GenericLootInfo x) { return !alreadyPopped.Contains(x.name); };
            }
        }
        else
        {
            lootTable = Resources.Load<AutoStaticLootTable>("LootTables/AutoLootTableActiveSkills");
            availableSkills.UnionWith(fighterInfo.availableActiveSkills.ConvertAll(input => input.ID));
            availableSkills.ExceptWith(_fighter.activeSkills.Keys);
            filter = delegate (GenericLootInfo x) { return availableSkills.Contains(x.name) && !alreadyPopped.Contains(x.name); };
        }

        for (int i = 0; i < _quantityOfSkills; i++)
        {
            // Each draw excludes skills already drawn in this call, so the returned skills are
            // distinct.
            StaticLootItem item = lootTable.RandomItem(RandomItemOptions.DEFAULT, -1, filter, _reduceChance);

            chosedSkills[i] = LoadSkill(item.ID, _passive);

            alreadyPopped.Add(item.ID);
            availableSkills.ExceptWith(alreadyPopped);
        }

        return chosedSkills;
    }

    /// <summary>
    /// Loads from Skills/Passive/ or Skills/Active/; returns null when the asset is missing or is
    /// not a SkillScriptableObject.
    /// </summary>
    public SkillScriptableObject LoadSkill(string _skillScriptableObjectName, bool _passive = false)
    {
        string path = string.Empty;
        if (_passive)
        {
            path = PASSIVE_SKILLS_FOLDER + _skillScriptableObjectName;
        }
        else
        {
            path = ACTIVE_SKILLS_FOLDER + _skillScriptableObjectName;
        }

        SkillScriptableObject s = Resources.Load(path) as SkillScriptableObject;

        return s;
    }
    #endregion

    /// <summary>
    /// Loads each active skill the fighter owns, skipping IDs whose asset cannot be loaded.
    /// </summary>
    public List<SkillScriptableObject> GetActiveSkills(FighterData fighter)
    {
        List<SkillScriptableObject> skills = new List<SkillScriptableObject>();
        foreach (var item in fighter.activeSkills)
        {
            SkillScriptableObject skill = Instance.LoadSkill(item.Key,false);
            if (skill != null)
            {
                skills.Add(skill);
            }
        }
        return skills;
    }

    /// <summary>
    /// Decides whether the fighter should now choose a skill and returns the choices. The last
    /// skill unlock at the current meta level sets the level and whether the slot is active or
    /// passive, and it is needed when that slot is still empty. A stored pending set is reused when
    /// present; otherwise a fresh random set is generated and stored as pending.
    /// </summary>
    public bool GenerateRandomSetOfSkillsToSelect(FighterData _fighter, bool _pending, out SkillScriptableObject[] _skills, out int _skillLevel, out bool _active)
    {
        FighterManager.UnlockInfo.UnlockEntry[] unlocks = Instance.GetUnlocks(_fighter.initialRank, _fighter.GetMetaLevel());
        _active = false;

        bool newSkillGenerationNeeded = false;
        SkillScriptableObject[] skills = null;
        int skillLevel = 0;

        foreach (FighterManager.UnlockInfo.UnlockEntry u in unlocks)
        {
            if (u.unlockType == UnlockTypes.ActiveSkill1)
            {
                skillLevel = u.value;
                _active = true;
                // ActiveSkill2 is needed while the fighter has at most one active skill; the
                // passive slots follow the same count rule up to three.
                newSkillGenerationNeeded = _fighter.activeSkills.Count == 0;
            }
            else if (u.unlockType == UnlockTypes.ActiveSkill2)
            {
                skillLevel = u.value;
                _active = true;
                newSkillGenerationNeeded = _fighter.activeSkills.Count <= 1;
            }
            else if (u.unlockType == UnlockTypes.PassiveSkill1)
            {
                skillLevel = u.value;
                _active = false;
                newSkillGenerationNeeded = _fighter.passiveSkills.Count == 0;
            }
            else if (u.unlockType == UnlockTypes.PassiveSkill2)
            {
                skillLevel = u.value;
                _active = false;
                newSkillGenerationNeeded = _fighter.passiveSkills.Count <= 1;
            }
            else if (u.unlockType == UnlockTypes.PassiveSkill3)
            {
                skillLevel = u.value;
                _active = false;
                newSkillGenerationNeeded = _fighter.passiveSkills.Count <= 2;
            }
        }

        if (newSkillGenerationNeeded || _pending)
        {
            Dictionary<string, string[]> pending = GameFSM.gameData.GetAllPendingSkills();
            if (pending.ContainsKey(_fighter.id))
            {
                string[] pendingSkillIds = GameFSM.gameData.GetPendingSkills(_fighter.id);

                skills = new SkillScriptableObject[pendingSkillIds.Length];
                skillLevel = GameFSM.gameData.GetPendingSkillsLevel();
                for (int i = 0; i < pendingSkillIds.Length; i++)
                {
                    // Pending IDs are loaded from the expected folder first. If the ID is found
                    // only in the other folder, _active flips to match it.
                    if (_active)
                    {
                        skills[i] = Instance.LoadSkill(pendingSkillIds[i], false);
                        if (skills[i] == null)
                        {
                            skills[i] = Instance.LoadSkill(pendingSkillIds[i], true);
                            if(skills[i] == null)
                            {
                                continue;
                            }
                            else
                            {
                                _active = false;
                            }
                        }
                    }
                    else
                    {
                        skills[i] = Instance.LoadSkill(pendingSkillIds[i], true);
                        if (skills[i] == null)
                        {
                            skills[i] = Instance.LoadSkill(pendingSkillIds[i], false);
                            if (skills[i] == null)
                            {
                                continue;
                            }
                            else
                            {
                                _active = true;
                            }
                        }
                        else
                        {
                            continue;
                        }
                    }
                }
            }
            else
            {
                // A passive set is drawn when the unlock was not for an active slot.
                skills = Instance.GetRandomSkills(_fighter.GetMetaLevel(), !_active, _fighter, Instance.skillsToChoose);
            }

            if (skills != null)
            {
                //assign skill
                if (!pending.ContainsKey(_fighter.id))
                {
                    string[] skillIds = new string[skills.Length];
                    for (int j = 0; j < skills.Length; j++)
                    {
                        skillIds[j] = skills[j].ID();
                    }
                    GameFSM.gameData.AddPendingSkill(_fighter.id, skillIds, skillLevel);
                    SaveGameManager.Instance.SaveGameAndUpload("New skills generated");
                }
            }
        }

        _skills = skills;
        _skillLevel = skillLevel;
        return _skills != null;
    }

    /// <summary>
    /// Forwards the in-app unlock of a group to the fighter type unlock table.
    /// </summary>
    public void UnlockGladiatorTypeByInApp(FighterTypeUnlockSO.UnlockGroup _unlockGroup)
    {
        fighterTypeUnlockTable.UnlockByInApp(_unlockGroup);
    }
}
