/*
 * Holds the whole save of one player as public fields, with methods that keep them consistent.
 * Serialize and Deserialize turn it into base64 of Json and back. Tutorial stages are saved by
 * type name and read back through a cache keyed by Type that is built on first use. Most
 * collections store ids or enum names as strings and stay free of duplicates through Contains
 * checks. Time-limited data (offers, donations, inactive events, the subscription) is measured
 * against GetNow, which uses server time when a TimeManager exists.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The player's saved game (the city and everything earned): fighters, buildings, resources,
/// inventories, tutorials, events, offers and bonuses. Plain data serialised with Newtonsoft; the
/// methods keep its collections consistent.
/// </summary>
[Serializable]
public class GameData
{
    /// <summary>
    /// Matched exactly against BuildingData.originalPrefab by GetHqLevel.
    /// </summary>
    private const string HQ_PREFAB_NAME = "Headquarters";
    /// <summary>
    /// Days an inactive event id stays remembered after the event ends.
    /// </summary>
    private const int INACTIVE_EVENT_MEMORY_DAYS = 30;

    public string gameVersion;
    public string clanName;
    public string bannerBase64;

    public List<FighterData> fighters = new List<FighterData>();
    public Dictionary<string, BuildingData> buildings = new Dictionary<string, BuildingData>();
    public List<string> removedObstacles = new List<string>();
    public Dictionary<string, int> resources = new Dictionary<string, int>();
    public Dictionary<string, int> orbs = new Dictionary<string, int>();
    public Dictionary<string, ScrambledInt> scrambledData = new Dictionary<string, ScrambledInt>();
    public List<string> unlockedResourcesList = new List<string>();

    public Inventory<EquipableItemData> armory = new Inventory<EquipableItemData>();
    public Inventory<ConsumableItemData> inventoryConsumable = new Inventory<ConsumableItemData>();
    public List<string> recoverableConsumableIds = new List<string>();
    public Dictionary<string, ConsumableItemData> removedConsumables = new Dictionary<string, ConsumableItemData>();

    public OnlineTaskManagerData taskSaveGame = new OnlineTaskManagerData();
    public GameProgress progress = new GameProgress();
    public string lastAvailableStoryMission;
    public string currentBossLevel;

    public Dictionary<string, string[]> pendingSkillsToSelect = new Dictionary<string, string[]>();
    public int pendingSkillsLevel;
    public FighterData pendingFighterToHire;
    public string fightersName;

    public Dictionary<string, uint> statues = new Dictionary<string, uint>();
    public List<BonusData> sculptorStatueBonuses = new List<BonusData>();
    public List<string> globalStatueBonusIds = new List<string>();
    public List<BonusData> clanDonationsBonuses = new List<BonusData>();

    public Dictionary<string, SinglePlayerEventData> singlePlayerEvents = new Dictionary<string, SinglePlayerEventData>();
    /// <summary>
    /// Values are the times at which an id may be forgotten (end plus INACTIVE_EVENT_MEMORY_DAYS),
    /// not the end times themselves.
    /// </summary>
    public Dictionary<string, DateTime> inactiveEvents = new Dictionary<string, DateTime>();
    public List<MultiplayerEventData> multiplayerEvents = new List<MultiplayerEventData>();
    /// <summary>
    /// Event id, then opponent player id, then the time of the last fight against that player.
    /// </summary>
    public Dictionary<string, Dictionary<string, DateTime>> lastFights = new Dictionary<string, Dictionary<string, DateTime>>();
    public List<string> onGoingMatchFighterIds = new List<string>();
    public int onGoingMatchFamePenalty;

    public List<string> unlockedFighterGroups = new List<string>();
    public List<string> fighterGroupsUnlockedByInApp = new List<string>();

    public int hardCoinsSavings;
    public bool isStarterPackConsumed;
    public bool isStarterPackSet;
    public GameOfferProperties starterPackProperties;
    public bool isSpecialOfferSet;
    public GameOfferProperties specialOfferProperties;
    public List<string> specialOffersCampaingsIdConsumed = new List<string>();
    public bool isClaimedAttributionGift;
    public List<RewardsRegistry> pendingRewards = new List<RewardsRegistry>();
    public Dictionary<string, Dictionary<string, int>> chosenItems = new Dictionary<string, Dictionary<string, int>>();
    /// <summary>
    /// MinValue means no subscription, so the first real date given to
    /// UpdateSubscriptionExpirationDate is always accepted.
    /// </summary>
    public DateTime subscriptionExpirationDate = DateTime.MinValue;
    public Dictionary<string, int> saveGameStats = new Dictionary<string, int>();

    public bool isOrbsRequestActive;
    public DateTime orbsRequestDate;

    /// <summary>
    /// The saved form of the tutorial stages, keyed by type full name; being private, it needs
    /// JsonProperty to be written at all.
    /// </summary>
    [JsonProperty]
    private Dictionary<string, Tutorial.TutorialSaveInfo> tutorialStagesByName = new Dictionary<string, Tutorial.TutorialSaveInfo>();
    /// <summary>
    /// Cache built from tutorialStagesByName, never saved, and reset after Deserialize.
    /// </summary>
    [NonSerialized, JsonIgnore]
    private Dictionary<Type, Tutorial.TutorialSaveInfo> tutorialStagesByType;

    public GameData()
    {
    }

    #region Serialization
    /// <summary>
    /// The game data as base64 of its Json (the form the recovery tools pass around).
    /// </summary>
    public string Serialize()
    {
        string json = FENLAREXSerializator<GameData>.Serialize(this);
        // Json goes to UTF-8 bytes and then to base64; Deserialize reverses the same steps.
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
    }

    /// <summary>
    /// Replaces this object's contents with the game data in a Serialize string.
    /// </summary>
    public bool Deserialize(string _base64)
    {
        try
        {
            string json = Encoding.UTF8.GetString(Convert.FromBase64String(_base64));
            // Replace makes Newtonsoft build new lists and dictionaries instead of appending to
            // the ones already here, so loading twice does not duplicate entries; fields missing
            // from the Json keep their current values.
            JsonConvert.PopulateObject(json, this, new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
            // Dropping the cache makes the next tutorialStages read rebuild it from the newly
            // loaded names.
            this.tutorialStagesByType = null;
            return true;
        }
        catch (Exception e)
        {
            // Bad base64 or bad Json ends up here and returns false; fields that PopulateObject
            // had already written before the failure keep their new values.
            Debug.LogError("[GameData] Deserialize failed: " + e.Message);
            return false;
        }
    }

    public void UpdateGameVersion()
    {
        // Without a GameFSM the stored version stays as it was.
        if (GameFSM.Instance != null)
        {
            this.gameVersion = GameFSM.Instance.gameVersion;
        }
    }
    #endregion

    #region Tutorials
    /// <summary>
    /// Saved tutorial stages by stage type (stored by type name).
    /// </summary>
    [JsonIgnore]
    public Dictionary<Type, Tutorial.TutorialSaveInfo> tutorialStages
    {
        get
        {
            // Names whose type cannot be found are left out of the cache but stay in
            // tutorialStagesByName, so they are still written back on save.
            if (this.tutorialStagesByType == null)
            {
                this.tutorialStagesByType = new Dictionary<Type, Tutorial.TutorialSaveInfo>();
                foreach (KeyValuePair<string, Tutorial.TutorialSaveInfo> kp in this.tutorialStagesByName)
                {
                    Type type = FindType(kp.Key);
                    if (type != null)
                    {
                        this.tutorialStagesByType[type] = kp.Value;
                    }
                }
            }
            return this.tutorialStagesByType;
        }
    }

    private static Type FindType(string _fullName)
    {
        // Type.GetType with a bare full name only looks in the calling assembly and mscorlib, so
        // the loaded assemblies are searched next and the first match is used.
        Type type = Type.GetType(_fullName);
        if (type == null)
        {
            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(_fullName);
                if (type != null)
                {
                    break;
                }
            }
        }
        return type;
    }

    public void AddTutorialStage(Type _stage, Tutorial.TutorialSaveInfo _info)
    {
        // Reading tutorialStages builds the cache if needed, and then both maps get the same info
        // object, so the cache and the saved form agree.
        this.tutorialStages[_stage] = _info;
        this.tutorialStagesByName[_stage.FullName] = _info;
    }

    public void MarkTutorialStageConsumed(Type _stage)
    {
        // GetOrAddTutorialStage returns the instance stored in both maps, so setting the flag
        // changes the saved entry directly.
        this.GetOrAddTutorialStage(_stage).consumed = true;
    }

    public void MarkTutorialStageAddedResources(Type _stage)
    {
        this.GetOrAddTutorialStage(_stage).hasAddedResources = true;
    }

    private Tutorial.TutorialSaveInfo GetOrAddTutorialStage(Type _stage)
    {
        // A stage not seen before gets a fresh default entry in both maps before the flag is set.
        if (!this.tutorialStages.ContainsKey(_stage))
        {
            this.AddTutorialStage(_stage, new Tutorial.TutorialSaveInfo());
        }
        return this.tutorialStages[_stage];
    }
    #endregion

    #region Resources
    /// <summary>
    /// Resources the player has ever had (used to show them once unlocked).
    /// </summary>
    [JsonIgnore]
    public Dictionary<string, bool> unlockedResources
    {
        get
        {
            // A new dictionary is built on every read, so writing into it changes nothing;
            // UnlockResource is the way to add one.
            Dictionary<string, bool> result = new Dictionary<string, bool>();
            foreach (string resource in this.unlockedResourcesList)
            {
                result[resource] = true;
            }
            return result;
        }
    }

    public void UnlockResource(string _resource)
    {
        // Keeps the list free of duplicates.
        if (!this.unlockedResourcesList.Contains(_resource))
        {
            this.unlockedResourcesList.Add(_resource);
        }
    }

    public void AddHardCoinsToSavings(int _amount)
    {
        // No cap or check, so a negative amount lowers the savings.
        this.hardCoinsSavings += _amount;
    }

    public void ConsumeHardCoinsSavings()
    {
        this.hardCoinsSavings = 0;
    }

    public int GetHardCoinsSavings()
    {
        return this.hardCoinsSavings;
    }
    #endregion

    #region Buildings and obstacles
    public void AddBuilding(string _id, BuildingData _data)
    {
        // The same id overwrites the building stored before.
        this.buildings[_id] = _data;
    }

    public void RemoveBuilding(string _id)
    {
        this.buildings.Remove(_id);
    }

    public Dictionary<string, BuildingData> GetAllBuildings()
    {
        // Returns the live dictionary, so callers that change it change the save.
        return this.buildings;
    }

    public BuildingData[] GetBuildingsByName(string _originalPrefab)
    {
        List<BuildingData> result = new List<BuildingData>();
        foreach (BuildingData data in this.buildings.Values)
        {
            // Exact, case-sensitive match on the prefab name.
            if (data.originalPrefab == _originalPrefab)
            {
                result.Add(data);
            }
        }
        return result.ToArray();
    }

    public int[] GetBuildingLevels(string _originalPrefab)
    {
        BuildingData[] found = this.GetBuildingsByName(_originalPrefab);
        int[] levels = new int[found.Length];
        for (int i = 0; i < found.Length; i++)
        {
            levels[i] = found[i].level;
        }
        return levels;
    }

    /// <summary>
    /// Level of the headquarters in this save (0 without one).
    /// </summary>
    public int GetHqLevel()
    {
        int[] levels = this.GetBuildingLevels(HQ_PREFAB_NAME);
        // With several headquarters, the first one the dictionary enumerates decides the level.
        return levels.Length > 0 ? levels[0] : 0;
    }

    public bool IsObstacleRemoved(string _id)
    {
        return this.removedObstacles.Contains(_id);
    }

    public void RemoveObstacle(string _id)
    {
        if (!this.removedObstacles.Contains(_id))
        {
            this.removedObstacles.Add(_id);
        }
    }
    #endregion

    #region Fighters
    public void AddFighter(FighterData _fighter)
    {
        // A fighter already in the list is not added again, but the cached names are refreshed
        // either way.
        if (!this.fighters.Contains(_fighter))
        {
            this.fighters.Add(_fighter);
        }
        this.SetFightersName();
    }

    public void RemoveFighter(FighterData _fighter)
    {
        // Removes by reference or by id, so a different instance with the same id goes too, along
        // with its pending skill choice.
        this.fighters.RemoveAll(x => x == _fighter || x.id == _fighter.id);
        this.pendingSkillsToSelect.Remove(_fighter.id);
        this.SetFightersName();
    }

    /// <summary>
    /// Caches the gladiators' names, comma separated, for the server's user info.
    /// </summary>
    public void SetFightersName()
    {
        List<string> names = new List<string>();
        foreach (FighterData fighter in this.fighters)
        {
            names.Add(fighter.name);
        }
        // Fighters named A and B give "A,B", and no fighters give an empty string.
        this.fightersName = string.Join(",", names.ToArray());
    }

    public string GetFightersName()
    {
        // A null cache is rebuilt on the first request.
        if (this.fightersName == null)
        {
            this.SetFightersName();
        }
        return this.fightersName;
    }

    /// <summary>
    /// The average meta level of the gladiators (at least 1), the level rewards are made for.
    /// </summary>
    public int GetFightersTweakedMetalevel()
    {
        if (this.fighters.Count == 0)
        {
            return 1;
        }
        float total = 0;
        foreach (FighterData fighter in this.fighters)
        {
            total += fighter.GetMetaLevel();
        }
        // Metalevels 2, 3 and 3 give 8 / 3 = 2.67, which rounds to 3; RoundToInt sends halves to
        // the even number, so 2 and 3 give 2.5 and then 2.
        return Mathf.Max(1, Mathf.RoundToInt(total / this.fighters.Count));
    }

    /// <summary>
    /// The type of the running task on this gladiator (NONE when idle).
    /// </summary>
    public TaskTypes GetFighterCurrentTask(FighterData _fighter)
    {
        // The live task manager is used when it exists; otherwise the saved task list is read, and
        // in both the first task aimed at this fighter decides.
        Reborn.TaskManaging.TaskManager<TaskTypes> manager = Reborn.TaskManaging.TaskManager<TaskTypes>.Instance;
        if (manager != null)
        {
            foreach (Reborn.TaskManaging.Task<TaskTypes> task in manager.GetAllActiveTasks().Values)
            {
                if (task.targetId == _fighter.id)
                {
                    return task.type;
                }
            }
        }
        else if (this.taskSaveGame != null && this.taskSaveGame.activeTasks != null)
        {
            foreach (Reborn.TaskManaging.Task<TaskTypes> task in this.taskSaveGame.activeTasks)
            {
                if (task.targetId == _fighter.id)
                {
                    return task.type;
                }
            }
        }
        return TaskTypes.NONE;
    }

    public bool ThereIsAPendingFighterToHire()
    {
        return this.pendingFighterToHire != null;
    }

    public FighterData GetPendingFighterToHire()
    {
        return this.pendingFighterToHire;
    }

    public void SetPendingFighterToHire(FighterData _fighter)
    {
        this.pendingFighterToHire = _fighter;
    }

    public void RemovePendingFighterToHire()
    {
        this.pendingFighterToHire = null;
    }

    public void AddPendingSkill(string _fighterId, string[] _skillIds, int _level)
    {
        this.pendingSkillsToSelect[_fighterId] = _skillIds;
        // One level is shared by all pending skills, so adding skills for one fighter overwrites
        // the level kept for another.
        this.pendingSkillsLevel = _level;
    }

    public bool FighterHasPendingSkills(string _fighterId)
    {
        return this.pendingSkillsToSelect.ContainsKey(_fighterId);
    }

    public string[] GetPendingSkills(string _fighterId)
    {
        string[] skills;
        return this.pendingSkillsToSelect.TryGetValue(_fighterId, out skills) ? skills : null;
    }

    public int GetPendingSkillsLevel()
    {
        return this.pendingSkillsLevel;
    }

    public Dictionary<string, string[]> GetAllPendingSkills()
    {
        return this.pendingSkillsToSelect;
    }

    public void RemovePendingSkills(string _fighterId)
    {
        this.pendingSkillsToSelect.Remove(_fighterId);
    }

    public bool IsFighterUnlocked(FighterTypeUnlockSO.UnlockGroup _group)
    {
        // Groups are stored by enum name, so they only match while the member keeps that name.
        return this.unlockedFighterGroups.Contains(_group.ToString());
    }

    public void RegisterNewFighterUnlocked(FighterTypeUnlockSO.UnlockGroup _group)
    {
        if (!this.IsFighterUnlocked(_group))
        {
            this.unlockedFighterGroups.Add(_group.ToString());
        }
    }

    public void RegisterNewFighterUnlockedByInApp(FighterTypeUnlockSO.UnlockGroup _group)
    {
        if (!this.fighterGroupsUnlockedByInApp.Contains(_group.ToString()))
        {
            this.fighterGroupsUnlockedByInApp.Add(_group.ToString());
        }
    }

    public bool ThereIsNewFighterTypeUnlockByInApp()
    {
        return this.fighterGroupsUnlockedByInApp.Count > 0;
    }

    public bool IsThisFigtherUnlockByInApp(FighterTypeUnlockSO.UnlockGroup _group)
    {
        return this.fighterGroupsUnlockedByInApp.Contains(_group.ToString());
    }

    public void RemoveFigtherUnlockedByInApp(FighterTypeUnlockSO.UnlockGroup _group)
    {
        this.fighterGroupsUnlockedByInApp.Remove(_group.ToString());
    }
    #endregion

    #region Statues and bonuses
    public uint GetOwnedStatues(StatueSO _statue)
    {
        uint count;
        // Counts are keyed by the statue asset's name; a statue never stored counts as 0.
        return this.statues.TryGetValue(_statue.name, out count) ? count : 0;
    }

    public void AddStatue(StatueSO _statue, uint _count)
    {
        this.statues[_statue.name] = this.GetOwnedStatues(_statue) + _count;
    }

    public void UseStatue(StatueSO _statue, uint _count)
    {
        uint owned = this.GetOwnedStatues(_statue);
        // Counts are unsigned, so using more than owned gives 0 instead of wrapping: 3 owned, 5
        // used leaves 0.
        this.statues[_statue.name] = owned > _count ? owned - _count : 0;
    }

    public void SetStatues(StatueSO _statue, int _count)
    {
        // Negative counts are stored as 0.
        this.statues[_statue.name] = (uint)Mathf.Max(0, _count);
    }

    public void AddSculptorStatueBonus(BonusData _bonus)
    {
        // One bonus per bonusId; the newest replaces the older.
        this.sculptorStatueBonuses.RemoveAll(x => x.bonusId == _bonus.bonusId);
        this.sculptorStatueBonuses.Add(_bonus);
    }

    public void RegisterGlobalStatueBonus(BonusData _bonus)
    {
        // A statue bonus counts as global only while its id is both here and in
        // sculptorStatueBonuses.
        if (!this.globalStatueBonusIds.Contains(_bonus.bonusId))
        {
            this.globalStatueBonusIds.Add(_bonus.bonusId);
        }
    }

    public BonusData GetStatueBonusData(string _statueId)
    {
        return this.sculptorStatueBonuses.Find(x => x.bonusId == _statueId);
    }

    /// <summary>
    /// Drops a claimed statue's bonus, global or not.
    /// </summary>
    public void RemoveSculptorStatueBonus(string _statueId)
    {
        this.sculptorStatueBonuses.RemoveAll(x => x.bonusId == _statueId);
        this.globalStatueBonusIds.Remove(_statueId);
    }

    public void AddDonationsBonus(BonusData _bonus, string _id, float _value, ResourceTypes _resource, DateTime _expirationDate)
    {
        // The object passed in is changed and stored itself; an existing donation with the same id
        // is not replaced, so both count, and RemoveDonation drops both.
        _bonus.bonusId = _id;
        _bonus.value = _value;
        _bonus.expirationDate = _expirationDate;
        this.clanDonationsBonuses.Add(_bonus);
    }

    public BonusData GetDonationBonusData(string _id)
    {
        return this.clanDonationsBonuses.Find(x => x.bonusId == _id);
    }

    public void RemoveDonation(string _id)
    {
        this.clanDonationsBonuses.RemoveAll(x => x.bonusId == _id);
    }

    public bool HasSomeDonationActive()
    {
        // Counts every stored donation, expired or not; only GetActiveGlobalBonuses checks
        // expirationDate.
        return this.clanDonationsBonuses.Count > 0;
    }

    /// <summary>
    /// Sum of the global statue bonuses and the running clan donations of that type.
    /// </summary>
    public float GetGlobalAccumulatedBonus(BonusTypes _type)
    {
        float total = 0;
        foreach (BonusData bonus in this.GetActiveGlobalBonuses())
        {
            if (bonus.bonusType == _type)
            {
                total += bonus.value;
            }
        }
        return total;
    }

    /// <summary>
    /// The fighter-stat bonuses (global statues and donations) added up by stat; the stat is the
    /// bonus' rolled property (statues) or fighter id (donations).
    /// </summary>
    public Dictionary<StatType, float> GetGlobalAccumulatedStatsBonus(FighterStats _stats)
    {
        Dictionary<StatType, float> result = new Dictionary<StatType, float>();
        foreach (BonusData bonus in this.GetActiveGlobalBonuses())
        {
            if (bonus.bonusType != BonusTypes.FIGHTER_STATS)
            {
                continue;
            }
            StatType stat;
            // A statue bonus names its stat in randomProperty, and a donation falls back to
            // fighterId; the name is parsed ignoring case, and a name that is not a StatType is
            // skipped.
            string statName = !string.IsNullOrEmpty(bonus.randomProperty) ? bonus.randomProperty : bonus.fighterId;
            if (statName != null && Enum.TryParse(statName, true, out stat))
            {
                float current;
                // TryGetValue leaves current at 0 for a stat not seen yet, so the first bonus
                // starts the sum.
                result.TryGetValue(stat, out current);
                result[stat] = current + bonus.value;
            }
        }
        return result;
    }

    private List<BonusData> GetActiveGlobalBonuses()
    {
        List<BonusData> result = new List<BonusData>();
        foreach (BonusData bonus in this.sculptorStatueBonuses)
        {
            // Statue bonuses only count once registered as global.
            if (this.globalStatueBonusIds.Contains(bonus.bonusId))
            {
                result.Add(bonus);
            }
        }
        DateTime now = GetNow();
        foreach (BonusData bonus in this.clanDonationsBonuses)
        {
            // Donations count while their expiration is strictly later than now.
            if (bonus.expirationDate > now)
            {
                result.Add(bonus);
            }
        }
        return result;
    }
    #endregion

    #region Inventories
    public void InitArmory(int _capacity, bool _keepItems)
    {
        // Capacity never drops below the items already held: asking for 20 with 25 items gives 25,
        // and with no standard inventory the requested capacity is used.
        this.armory.Init(Mathf.Max(_capacity, this.armory.standardInventory != null ? this.armory.standardInventory.Count : 0), _keepItems);
    }

    public void InitInventoryConsumable(int _capacity, bool _keepItems)
    {
        this.inventoryConsumable.Init(Mathf.Max(_capacity, this.inventoryConsumable.standardInventory != null ? this.inventoryConsumable.standardInventory.Count : 0), _keepItems);
    }

    /// <summary>
    /// Grows the armory to the slots a storage level allows.
    /// </summary>
    public void AddArmorySlots(int _slots)
    {
        this.armory.EnsureCapacity(_slots);
    }

    public void AddConsumableSlots(int _slots)
    {
        this.inventoryConsumable.EnsureCapacity(_slots);
    }

    /// <summary>
    /// _register: also count it in the save stats (items won, not items moved back from a fighter).
    /// </summary>
    public void AddArmoryItem(EquipableItemData _item, bool _register)
    {
        this.armory.AddItem(_item);
        if (_register)
        {
            // Only registered additions raise the ArmoryItemsAdded stat.
            this.AddStat("ArmoryItemsAdded", 1);
        }
    }

    public void RemoveArmoryItem(EquipableItemData _item, bool _register)
    {
        // The stat rises only when the item was really removed.
        if (this.armory.RemoveItem(_item) && _register)
        {
            this.AddStat("ArmoryItemsRemoved", 1);
        }
    }

    public void RemoveArmoryItem(string _itemId)
    {
        // Removing by id never touches the save stats.
        EquipableItemData item = this.armory.FindItem(x => x.id == _itemId);
        if (item != null)
        {
            this.armory.RemoveItem(item);
        }
    }

    public void AddConsumableItem(ConsumableItemData _item)
    {
        this.inventoryConsumable.AddItem(_item);
    }

    /// <summary>
    /// Removes a consumable; _recoverable keeps it so RecoverConsumableItem can give it back.
    /// </summary>
    public void RemoveConsumableItem(ConsumableItemData _item, bool _recoverable)
    {
        if (this.inventoryConsumable.RemoveItem(_item) && _recoverable)
        {
            // Only removed items are kept, keyed by id; removing another item with the same id
            // overwrites the one kept before.
            this.removedConsumables[_item.id] = _item;
        }
    }

    public void RecoverConsumableItem(string _itemId)
    {
        ConsumableItemData item;
        if (this.removedConsumables.TryGetValue(_itemId, out item))
        {
            // The stash entry goes before the item returns, so recovering the same id twice adds
            // it once, and an unknown id does nothing.
            this.removedConsumables.Remove(_itemId);
            this.inventoryConsumable.AddItem(item);
        }
    }
    #endregion

    #region Campaign
    public void SetCampaignProgress(string _campaignId, GameProgress.CampaignProgress _campaignProgress)
    {
        this.progress.SetCampaignProgress(_campaignId, _campaignProgress);
    }

    public void UnlockCampaignPathIfNeeded(string _campaignId, string _pathId)
    {
        GameProgress.CampaignProgress campaign = this.progress.GetCampaignProgress(_campaignId);
        // A campaign with no progress yet gets an empty one stored first, so the unlocked path is
        // kept in the save.
        if (campaign == null)
        {
            campaign = new GameProgress.CampaignProgress();
            this.SetCampaignProgress(_campaignId, campaign);
        }
        campaign.UnlockPathIfNeeded(_pathId);
    }

    public void RemoveCampaignProgressRandomMatch(string _campaignId, string _matchId)
    {
        GameProgress.CampaignProgress campaign = this.progress.GetCampaignProgress(_campaignId);
        if (campaign != null)
        {
            campaign.RemoveRandomMatch(_matchId);
        }
    }
    #endregion

    #region Single player events
    public SinglePlayerEventData GetSinglePlayerEventData(string _eventId)
    {
        SinglePlayerEventData data;
        // A null id returns null instead of reaching the dictionary, which would throw on a null
        // key.
        return _eventId != null && this.singlePlayerEvents.TryGetValue(_eventId, out data) ? data : null;
    }

    public bool IsEventAlreadyAdded(string _eventId)
    {
        return this.singlePlayerEvents.ContainsKey(_eventId);
    }

    public void AddNewEvent(SerializableSinglePlayerEvent _event)
    {
        // Only a newly added event is marked new; calling this again keeps the existing data.
        if (!this.singlePlayerEvents.ContainsKey(_event.GetId()))
        {
            SinglePlayerEventData data = new SinglePlayerEventData();
            data.isNew = true;
            this.singlePlayerEvents[_event.GetId()] = data;
        }
    }

    public bool IsEventCompleted(string _eventId)
    {
        SinglePlayerEventData data = this.GetSinglePlayerEventData(_eventId);
        return data != null && data.isCompleted;
    }

    public int GetCurrentStageByEventId(string _eventId)
    {
        SinglePlayerEventData data = this.GetSinglePlayerEventData(_eventId);
        return data != null ? data.stageIndex : 0;
    }

    public bool IsJoinedToSinglePlayerEvent(string _eventId)
    {
        SinglePlayerEventData data = this.GetSinglePlayerEventData(_eventId);
        return data != null && data.joined;
    }

    public void JoinToSinglePlayerEvent(SerializableSinglePlayerEvent _event)
    {
        this.AddNewEvent(_event);
        // AddNewEvent has made sure an entry exists, so the lookup finds one; joining also clears
        // isNew.
        SinglePlayerEventData data = this.GetSinglePlayerEventData(_event.GetId());
        data.joined = true;
        data.isNew = false;
    }

    /// <summary>
    /// True for a finished event that still has data here or is already recorded as inactive.
    /// </summary>
    public bool IsEventInactive(SerializableSinglePlayerEvent _event)
    {
        // Already remembered as inactive, or finished but not yet passed through
        // ProcessInactiveEvent.
        return this.inactiveEvents.ContainsKey(_event.GetId()) ||
               (_event.HasFinished() && this.singlePlayerEvents.ContainsKey(_event.GetId()));
    }

    /// <summary>
    /// Drops a finished event's data and remembers its id for a while, so it is not listed again.
    /// </summary>
    public void ProcessInactiveEvent(SerializableSinglePlayerEvent _event)
    {
        string id = _event.GetId();
        this.singlePlayerEvents.Remove(id);
        DateTime end = _event.EndDateTime;
        // An unset end date counts as now, so the id is still remembered for the full 30 days.
        if (end == DateTime.MinValue)
        {
            end = GetNow();
        }
        this.inactiveEvents[id] = end.AddDays(INACTIVE_EVENT_MEMORY_DAYS);
    }

    public void CleanTimeOutsEventsFromInactiveEvents()
    {
        DateTime now = GetNow();
        // Expired ids are collected first, because removing from a dictionary while enumerating it
        // throws.
        List<string> expired = new List<string>();
        foreach (KeyValuePair<string, DateTime> kp in this.inactiveEvents)
        {
            if (kp.Value < now)
            {
                expired.Add(kp.Key);
            }
        }
        foreach (string id in expired)
        {
            this.inactiveEvents.Remove(id);
        }
    }

    /// <summary>
    /// Events the server need not send again: the completed ones and the inactive ones.
    /// </summary>
    public string[] GetArrayOfCompletedEventsIds()
    {
        // Starts from the inactive ids and adds completed events not already listed, so no id
        // appears twice.
        List<string> ids = new List<string>(this.inactiveEvents.Keys);
        foreach (KeyValuePair<string, SinglePlayerEventData> kp in this.singlePlayerEvents)
        {
            if (kp.Value.isCompleted && !ids.Contains(kp.Key))
            {
                ids.Add(kp.Key);
            }
        }
        return ids.ToArray();
    }
    #endregion

    #region Multiplayer events
    public MultiplayerEventData SearchMultiplayerEvent(string _eventId)
    {
        return this.multiplayerEvents.Find(x => x.eventId == _eventId);
    }

    public void UpdateOrCreateMultiplayerEvent(MultiplayerEventData _data)
    {
        // Any earlier data for the event id is replaced, so the list holds one entry per event.
        this.multiplayerEvents.RemoveAll(x => x.eventId == _data.eventId);
        this.multiplayerEvents.Add(_data);
    }

    /// <summary>
    /// The multiplayer events whose defence team holds this gladiator.
    /// </summary>
    public List<MultiplayerEventData> SearchFighterFromMultiplayerEvents(FighterData _fighter)
    {
        // Events without a defence setup are skipped.
        return this.multiplayerEvents.FindAll(x => x.fightersConfig != null && x.fightersConfig.Exists(c => c.fighterId == _fighter.id));
    }

    /// <summary>
    /// Time since the last fight against that player in that event (TimeSpan.MaxValue if none).
    /// </summary>
    public TimeSpan CheckLastFight(string _eventId, string _playerId, DateTime _now)
    {
        Dictionary<string, DateTime> fights;
        DateTime last;
        if (this.lastFights.TryGetValue(_eventId, out fights) && fights.TryGetValue(_playerId, out last))
        {
            // A fight at 10:00 checked at 10:45 gives 45 minutes.
            return _now - last;
        }
        return TimeSpan.MaxValue;
    }

    /// <summary>
    /// Forgets the fights of an event older than the time that must pass between two attacks.
    /// </summary>
    public void ClearLastFights(string _eventId, double _secondsToAttackSamePlayer, DateTime _now)
    {
        Dictionary<string, DateTime> fights;
        if (!this.lastFights.TryGetValue(_eventId, out fights))
        {
            return;
        }
        List<string> old = new List<string>();
        foreach (KeyValuePair<string, DateTime> kp in fights)
        {
            // Only fights strictly older than the window go: with 3600 seconds, a fight 2 hours
            // old is dropped and one 30 minutes old stays.
            if ((_now - kp.Value).TotalSeconds > _secondsToAttackSamePlayer)
            {
                old.Add(kp.Key);
            }
        }
        foreach (string id in old)
        {
            fights.Remove(id);
        }
    }

    public bool ThereIsAnOnGoingMatch()
    {
        // A null list counts as no match.
        return this.onGoingMatchFighterIds != null && this.onGoingMatchFighterIds.Count > 0;
    }

    public List<string> GetFighterIdsForPenalty()
    {
        return this.onGoingMatchFighterIds;
    }

    public int GetFamePenalty()
    {
        return this.onGoingMatchFamePenalty;
    }
    #endregion

    #region Shop and offers
    public void SetStarterPackInfo(GameOfferProperties _properties)
    {
        this.starterPackProperties = _properties;
        this.isStarterPackSet = true;
    }

    public bool ThereIsAStaterPack()
    {
        // The offer only counts before its expiry on server time; isStarterPackSet stays true
        // after it expires.
        return this.starterPackProperties != null && this.starterPackProperties.expireDate > GetNow();
    }

    public GameOfferProperties GetStarterPackProperties()
    {
        return this.starterPackProperties;
    }

    public void SetSpecialOfferInfo(GameOfferProperties _properties)
    {
        this.specialOfferProperties = _properties;
        this.isSpecialOfferSet = true;
    }

    public bool ThereIsASpecialOffer()
    {
        return this.specialOfferProperties != null && this.specialOfferProperties.expireDate > GetNow();
    }

    public GameOfferProperties GetSpecialOfferProperties()
    {
        return this.specialOfferProperties;
    }

    public void AddOfferToConsumedOffer(string _consumeId)
    {
        if (!this.specialOffersCampaingsIdConsumed.Contains(_consumeId))
        {
            this.specialOffersCampaingsIdConsumed.Add(_consumeId);
        }
    }

    public void StorePendingReward(RewardsRegistry _reward)
    {
        // A registry already in the list is not added twice.
        if (!this.pendingRewards.Contains(_reward))
        {
            this.pendingRewards.Add(_reward);
        }
    }

    public void RemoveRewardsReigstry(RewardsRegistry _reward)
    {
        this.pendingRewards.Remove(_reward);
    }

    /// <summary>
    /// Takes back _quantity of an item chosen for a reward (removing it once none is left).
    /// </summary>
    public void RemoveItemChosen(string _rewardKey, string _itemKey, int _quantity)
    {
        Dictionary<string, int> items;
        if (!this.chosenItems.TryGetValue(_rewardKey, out items) || !items.ContainsKey(_itemKey))
        {
            return;
        }
        // With 3 chosen, taking 2 leaves 1; taking 5 gives -2, so the item is removed, and a
        // reward with no items left is removed too.
        items[_itemKey] -= _quantity;
        if (items[_itemKey] <= 0)
        {
            items.Remove(_itemKey);
        }
        if (items.Count == 0)
        {
            this.chosenItems.Remove(_rewardKey);
        }
    }

    public void RegisterPurchase(string _itemName)
    {
        // Each item name gets its own counter, such as Purchase_ followed by the name.
        this.AddStat("Purchase_" + _itemName, 1);
    }

    /// <summary>
    /// Keeps the latest subscription end; false when the date is not later than the one kept.
    /// </summary>
    public bool UpdateSubscriptionExpirationDate(DateTime _expirationDate)
    {
        // An equal or earlier date is rejected, so the stored end never moves back.
        if (_expirationDate <= this.subscriptionExpirationDate)
        {
            return false;
        }
        this.subscriptionExpirationDate = _expirationDate;
        return true;
    }

    /// <summary>
    /// True while the subscription runs, on server time (or the device clock with false).
    /// </summary>
    public bool GetImVIP(bool _useServerTime = true)
    {
        // GetNow itself falls back to the device clock when there is no TimeManager.
        DateTime now = _useServerTime ? GetNow() : DateTime.UtcNow;
        return this.subscriptionExpirationDate > now;
    }
    #endregion

    private void AddStat(string _key, int _amount)
    {
        int current;
        // A missing key leaves current at 0, so the first call stores _amount.
        this.saveGameStats.TryGetValue(_key, out current);
        this.saveGameStats[_key] = current + _amount;
    }

    private static DateTime GetNow()
    {
        // Every time check in this class uses this clock: server time when a TimeManager exists,
        // otherwise device UTC.
        return TimeManager.Instance != null ? TimeManager.Instance.GetServerTime() : DateTime.UtcNow;
    }
}
