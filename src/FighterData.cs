using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The saved record of one gladiator: identity, class, rarity, level and experience, health,
/// training, unlocks, skills with their levels and the equipped items (one per slot).
/// Levels and ranks are stored 0-based; the getters with _readable set return them 1-based.
/// </summary>
[Serializable]
public class FighterData
{
    public string id;
    public string name;
    public FighterTypes type;
    public Rarity rarity;
    public int initialRank;
    public LevelData lvlData;
    public int totalExperience;
    public float normalizedHealth = 1f;
    public int training;
    public DateTime trainingLostDate;
    public int power;
    public bool isAI;
    public float AImetalevelTweak;
    public int metalevelReference;

    public string visualPrefab;
    public string cityPrefab;
    public string combatPrefab;
    public SkinManager.SavableSkinConfig savableSkinConfig;

    public Inventory<EquipableItemData> inventory;
    // The slot of each equipped item, by item id.
    public Dictionary<string, SlotType> itemSlots = new Dictionary<string, SlotType>();

    public Dictionary<UnlockTypes, int> unlocks = new Dictionary<UnlockTypes, int>();
    public Dictionary<string, int> activeSkills = new Dictionary<string, int>();
    public Dictionary<string, int> passiveSkills = new Dictionary<string, int>();

    public FighterStatModifierSO.SerializableFighterStatModifier[] enemyCustomModifiers;

    // Unlock types added for the first time since the last ClearNewUnlocksList.
    private List<UnlockTypes> newUnlocks = new List<UnlockTypes>();

    public FighterData()
    {
        this.id = Guid.NewGuid().ToString();
        this.lvlData = new LevelData();
    }

    public FighterData(LevelData _lvlData) : this()
    {
        this.lvlData = _lvlData;
    }

    [Serializable]
    public class LevelData
    {
        public int lvl;
        public int rank;
        public int metaLvl;

        public LevelData()
        {
        }
    }

    #region Levels and experience

    /// <summary>
    /// The armor stage of the model, from the ArmorPart unlock (0 when not unlocked).
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public int ArmorLevel
    {
        get { return Mathf.Max(0, this.GetUnlockLevel(UnlockTypes.ArmorPart)); }
    }

    public int GetMetaLevel(bool _readable = false)
    {
        return this.lvlData.metaLvl + (_readable ? 1 : 0);
    }

    public int GetCurrentRank(bool _readable = false)
    {
        return this.lvlData.rank + (_readable ? 1 : 0);
    }

    public int GetRelativeLevel(bool _readable = false)
    {
        return this.lvlData.lvl + (_readable ? 1 : 0);
    }

    /// <summary>
    /// Total experience at which the next metalevel starts.
    /// </summary>
    public int GetTotalExpToNextLevel()
    {
        return Mathf.FloorToInt(FighterManager.ExpModule.GetLevelTotalExp(this.lvlData.metaLvl + 1));
    }

    /// <summary>
    /// Experience gathered inside the current metalevel. _clamp keeps it within the level span.
    /// </summary>
    public int GetNeededExpToNextLevel(bool _clamp = true)
    {
        int levelStart = Mathf.FloorToInt(FighterManager.ExpModule.GetLevelTotalExp(this.lvlData.metaLvl));
        int exp = this.totalExperience - levelStart;
        if (_clamp)
        {
            exp = Mathf.Clamp(exp, 0, this.GetRelativeExpToNextLevel(false));
        }
        return exp;
    }

    /// <summary>
    /// Experience span of the current metalevel (from its start to the next one). _clamp keeps
    /// it at 0 or more.
    /// </summary>
    public int GetRelativeExpToNextLevel(bool _clamp = true)
    {
        int levelStart = Mathf.FloorToInt(FighterManager.ExpModule.GetLevelTotalExp(this.lvlData.metaLvl));
        int span = this.GetTotalExpToNextLevel() - levelStart;
        return _clamp ? Mathf.Max(0, span) : span;
    }

    /// <summary>
    /// Progress inside the current metalevel, 0..1. At max level it reads 1 when _fullAtMax.
    /// </summary>
    public float GetExpProgress(bool _clamp = true, bool _fullAtMax = true)
    {
        if (_fullAtMax && this.IsMaxLevelReached())
        {
            return 1f;
        }

        int span = this.GetRelativeExpToNextLevel(false);
        if (span <= 0)
        {
            return 1f;
        }

        float progress = (float)this.GetNeededExpToNextLevel(false) / (float)span;
        return _clamp ? Mathf.Clamp01(progress) : progress;
    }

    public void ModifyXp(int _totalExp)
    {
        this.totalExperience = Mathf.Max(0, _totalExp);
    }

    /// <summary>
    /// Sets the experience to a fraction (0..1) of the current metalevel's span.
    /// </summary>
    public void SetCurrentMetalevelXPToLevelPercentaje(float _percentage)
    {
        int levelStart = Mathf.FloorToInt(FighterManager.ExpModule.GetLevelTotalExp(this.lvlData.metaLvl));
        int span = this.GetRelativeExpToNextLevel();
        this.totalExperience = levelStart + Mathf.FloorToInt(span * Mathf.Clamp01(_percentage));
    }

    public bool HasEnoughExpForNextLevel()
    {
        return this.GetNeededExpToNextLevel(false) >= this.GetRelativeExpToNextLevel(false);
    }

    /// <summary>
    /// The last level of the last rank a player can reach.
    /// </summary>
    public bool IsFinalLevelReached()
    {
        return this.lvlData.rank >= FighterManager.MAX_RANKS_PLAYER - 1 && this.lvlData.lvl >= FighterManager.LEVELS_PER_RANK - 1;
    }

    /// <summary>
    /// The final level with its experience complete: nothing more to gain.
    /// </summary>
    public bool IsMaxLevelReached()
    {
        return this.IsFinalLevelReached() && this.HasEnoughExpForNextLevel();
    }

    /// <summary>
    /// Enough experience for the next level inside the same rank.
    /// </summary>
    public bool CanLevelUp()
    {
        return this.lvlData.lvl < FighterManager.LEVELS_PER_RANK - 1 && this.HasEnoughExpForNextLevel();
    }

    /// <summary>
    /// Enough experience at the last level of a rank that is not the last one.
    /// </summary>
    public bool CanPromote()
    {
        return FighterManager.Instance.CanPromote(this);
    }

    public bool IsDead()
    {
        return this.normalizedHealth <= 0f;
    }

    #endregion

    #region Training

    public void SetTrainingLostDate(DateTime _date)
    {
        this.trainingLostDate = _date;
    }

    /// <summary>
    /// True while a training loss is scheduled (some training left and a loss date set).
    /// </summary>
    public bool HasTrainingLost()
    {
        return this.training > 0 && this.trainingLostDate != default(DateTime);
    }

    #endregion

    #region Unlocks

    public void ClearNewUnlocksList()
    {
        this.newUnlocks.Clear();
    }

    /// <summary>
    /// Adds the unlock with its value, or raises the value of one already there.
    /// </summary>
    public void AddOrUpgradeUnlock(UnlockTypes _type, int _value)
    {
        if (this.unlocks.ContainsKey(_type))
        {
            this.unlocks[_type] = Mathf.Max(this.unlocks[_type], _value);
        }
        else
        {
            this.unlocks.Add(_type, _value);
            this.newUnlocks.Add(_type);
        }
    }

    public bool IsNewUnlock(UnlockTypes _type)
    {
        return this.newUnlocks.Contains(_type);
    }

    public bool HasUnlock(UnlockTypes _type)
    {
        return this.unlocks.ContainsKey(_type);
    }

    /// <summary>
    /// The unlock is there with at least the given value.
    /// </summary>
    public bool HasUnlock(UnlockTypes _type, int _value)
    {
        return this.unlocks.ContainsKey(_type) && this.unlocks[_type] >= _value;
    }

    /// <summary>
    /// The value of the unlock, or -1 when the fighter lacks it.
    /// </summary>
    public int GetUnlockLevel(UnlockTypes _type)
    {
        int value;
        return this.unlocks.TryGetValue(_type, out value) ? value : -1;
    }

    #endregion

    #region Skills

    public Dictionary<string, int> GetSkillList(bool _passive = false)
    {
        return _passive ? this.passiveSkills : this.activeSkills;
    }

    public bool SkillExist(string _id, bool _passive)
    {
        return !string.IsNullOrEmpty(_id) && this.GetSkillList(_passive).ContainsKey(_id);
    }

    /// <summary>
    /// Adds a skill with its level. A skill already held keeps its entry.
    /// </summary>
    public void AddNewSkill(string _id, bool _passive, int _level)
    {
        if (string.IsNullOrEmpty(_id) || this.SkillExist(_id, _passive))
        {
            return;
        }
        this.GetSkillList(_passive).Add(_id, _level);
    }

    public void RemoveSkill(string _id, bool _passive)
    {
        if (this.SkillExist(_id, _passive))
        {
            this.GetSkillList(_passive).Remove(_id);
        }
    }

    /// <summary>
    /// Sets the level of a skill held.
    /// </summary>
    public void LevelUpSkill(string _id, bool _passive, int _level)
    {
        if (this.SkillExist(_id, _passive))
        {
            this.GetSkillList(_passive)[_id] = _level;
        }
    }

    /// <summary>
    /// Raises by one the level of the skill in the given slot, if any.
    /// </summary>
    public void LevelUpSkillByIndex(int _index, bool _passive)
    {
        string id = this.GetSkillAtIndex(_index, _passive);
        if (!string.IsNullOrEmpty(id))
        {
            this.GetSkillList(_passive)[id] += 1;
        }
    }

    /// <summary>
    /// The id of the skill in the given slot (order of acquisition), or null.
    /// </summary>
    public string GetSkillAtIndex(int _index, bool _passive)
    {
        int i = 0;
        foreach (string key in this.GetSkillList(_passive).Keys)
        {
            if (i == _index)
            {
                return key;
            }
            i++;
        }
        return null;
    }

    /// <summary>
    /// Level of a skill held (0 when not held); _readable adds one.
    /// </summary>
    public int GetSkillLevel(string _id, bool _passive = false, bool _readable = false)
    {
        int level;
        if (_id == null || !this.GetSkillList(_passive).TryGetValue(_id, out level))
        {
            level = 0;
        }
        return level + (_readable ? 1 : 0);
    }

    #endregion

    #region Items

    public void InitializeInventory()
    {
        if (this.inventory == null)
        {
            this.inventory = new Inventory<EquipableItemData>();
        }
        // Slots of items no longer in the inventory are forgotten.
        List<string> ids = new List<string>();
        foreach (EquipableItemData item in this.inventory.GetAllItems())
        {
            ids.Add(item.id);
        }
        List<string> stale = new List<string>();
        foreach (string itemId in this.itemSlots.Keys)
        {
            if (!ids.Contains(itemId))
            {
                stale.Add(itemId);
            }
        }
        foreach (string itemId in stale)
        {
            this.itemSlots.Remove(itemId);
        }
    }

    public List<EquipableItemData> GetAllItems()
    {
        this.InitializeInventory();
        return this.inventory.GetAllItems();
    }

    public EquipableItemData GetItem(SlotType _slot)
    {
        foreach (EquipableItemData item in this.GetAllItems())
        {
            SlotType slot;
            if (item != null && this.itemSlots.TryGetValue(item.id, out slot) && slot == _slot)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Equips the item in the slot of its definition.
    /// </summary>
    public void AddItem(EquipableItemData _item)
    {
        if (_item == null || string.IsNullOrEmpty(_item.objPath))
        {
            return;
        }
        EquipableItemPrefab prefab = FENLAREXEquipableItemManager.Instance.GetItemPrefabObjectData(_item.objPath);
        if (prefab != null)
        {
            this.AddItem(_item, prefab.equipmentInfo.slotType);
        }
    }

    /// <summary>
    /// Equips the item in the slot, replacing the item that was there.
    /// </summary>
    public void AddItem(EquipableItemData _item, SlotType _slot)
    {
        if (_item == null || string.IsNullOrEmpty(_item.objPath))
        {
            return;
        }
        EquipableItemData old = this.GetItem(_slot);
        if (old != null)
        {
            this.RemoveItem(old);
        }
        this.inventory.AddItem(_item);
        this.itemSlots[_item.id] = _slot;
    }

    public void RemoveItem(EquipableItemData _item)
    {
        if (_item == null)
        {
            return;
        }
        this.InitializeInventory();
        // The stored instance with the same id is removed (the caller may hold a copy).
        EquipableItemData stored = this.inventory.FindItem(x => x.id == _item.id);
        this.inventory.RemoveItem(stored != null ? stored : _item);
        this.itemSlots.Remove(_item.id);
    }

    /// <summary>
    /// The item is for this class (or for every class) and the fighter's rank is high enough.
    /// </summary>
    public bool CanEquip(EquipableItemPrefab _item)
    {
        if (_item == null)
        {
            return false;
        }
        EquipableItemDefinition info = _item.equipmentInfo;
        bool classOk = info.canBeUsedBy == FighterTypes.ALL || info.canBeUsedBy == this.type;
        return classOk && this.GetCurrentRank() >= info.minimumRankForEquip;
    }

    #endregion

    public void SetFighterName(string _name)
    {
        if (string.IsNullOrEmpty(_name))
        {
            return;
        }
        this.name = _name.Length > FighterManager.FIGHTER_NAME_MAX_LENGH ? _name.Substring(0, FighterManager.FIGHTER_NAME_MAX_LENGH) : _name;
    }

    /// <summary>
    /// A deep copy with the same id: own level, unlocks, skills and item copies.
    /// </summary>
    public FighterData CreateCopy()
    {
        FighterData copy = (FighterData)this.MemberwiseClone();
        copy.lvlData = new LevelData();
        copy.lvlData.lvl = this.lvlData.lvl;
        copy.lvlData.rank = this.lvlData.rank;
        copy.lvlData.metaLvl = this.lvlData.metaLvl;
        copy.unlocks = new Dictionary<UnlockTypes, int>(this.unlocks);
        copy.activeSkills = new Dictionary<string, int>(this.activeSkills);
        copy.passiveSkills = new Dictionary<string, int>(this.passiveSkills);
        copy.newUnlocks = new List<UnlockTypes>(this.newUnlocks);
        copy.itemSlots = new Dictionary<string, SlotType>();
        copy.inventory = new Inventory<EquipableItemData>();
        foreach (EquipableItemData item in this.GetAllItems())
        {
            EquipableItemData itemCopy = new EquipableItemData(item.objPath);
            itemCopy.id = item.id;
            itemCopy.level = item.level;
            itemCopy.xp = item.xp;
            itemCopy.locked = item.locked;
            SlotType slot;
            if (this.itemSlots.TryGetValue(item.id, out slot))
            {
                copy.AddItem(itemCopy, slot);
            }
            else
            {
                copy.AddItem(itemCopy);
            }
        }
        return copy;
    }
}
