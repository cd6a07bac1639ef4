/*
 * Stores an editor-authored fighter preset as a flat set of serialized fields. Each group pairs a
 * bool flag such as setName, setRarity or setPrefabs with the value, range or item list that goes
 * with it. Nothing in this class reads the flags or acts on the values; it only holds them as
 * asset data.
 */
using GameSparks;
using System;
using UnityEngine;
using UnityEngine.UI;

public class FighterPresetSO : ScriptableObject
{
    #region Name

    public bool setName;

    public String fighterName;

    #endregion

    #region Rarity

    public bool setRarity;

    /// <summary>
    /// minRarity and maxRarity give a lower and upper bound rather than one fixed rarity.
    /// </summary>
    public Rarity minRarity;

    public Rarity maxRarity;

    #endregion Rarity

    #region Type

    public bool setType;

    public FighterTypes type;

    #endregion Type

    #region Visual Prefabs

    public bool setPrefabs;

    public String visualPrefab;

    public String combatPrefab;

    public String cityPrefab;

    #endregion

    #region right Slot

    public bool setRightSlot;

    public EquipableItemPrefab rightSlotItem;

    /// <summary>
    /// Candidate items for this slot, kept next to the single fixed item above; the left and helmet
    /// slots use the same pairing.
    /// </summary>
    public EquipableItemPrefab[] rightSlotRandomItems;

    #endregion

    #region left Slot

    public bool setLeftSlot;

    public EquipableItemPrefab leftSlotItem;

    public EquipableItemPrefab[] leftSlotRandomItems;

    #endregion

    #region Helmet Slot

    public bool setHelmetSlot;

    public EquipableItemPrefab helmetSlot;

    public EquipableItemPrefab[] helmetSlotRandomItems;

    #endregion

    #region Utillity 1 Slot

    public bool setUtility1Slot;

    public EquipableItemPrefab utility1Slot;

    #endregion

    #region Utillity 2 Slot

    public bool setUtility2Slot;

    public EquipableItemPrefab utility2Slot;

    #endregion

    #region Skills

    /// <summary>
    /// A flag kept separate from setActiveSkills and setPassiveSkills, each with its own data.
    /// </summary>
    public bool setSkillsAutomatically;

    public bool setActiveSkills;

    public ActiveSkillSO.ActiveSkillSOSerializable[] activeSkills;

    public bool setPassiveSkills;

    public PassiveSkillSO.PassiveSkillSOSerializable[] passiveSkills;
    public FighterStatModifierSO.SerializableFighterStatModifier[] customEnemyModifiers;
    #endregion

    #region Unlocks

    public bool setUnlocks;

    public UnlockTypes[] unlockTypes;

    public Int32[] unlockLevels;
    public Int32[] unlockLevelsMax;

    #endregion

    #region Customization

    #region Premium SkinConfig

    public bool setPremiumSkinConfig;

    public SkinConfigsPackSO premiumSkinConfigsPack;

    #endregion

    #region SkinConfig

    public bool setSkinConfig;

    public SkinConfigScriptableObject skinConfig;

    #endregion

    #endregion

    #region MTLvl

    public bool setMtlvl;

    public int rank;

    public int level;

    #endregion

    #region Power

    public bool setPower;
    /// <summary>
    /// A second power flag next to setPower, both sharing the one power value below.
    /// </summary>
    public bool setRealPowerForDevelopment;

    public int power;

    #endregion

    #region Training

    public bool setTraining;

    /// <summary>
    /// minTraining and maxTraining give a range of integer training values.
    /// </summary>
    public int minTraining;

    public int maxTraining;

    #endregion
}
