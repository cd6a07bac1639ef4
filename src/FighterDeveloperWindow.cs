/*
 * Provides a developer editor for a single fighter. Open spawns a rotating 3D model under
 * fighterAnchor, fills the labels, dropdowns, sliders, slot thumbnails and skill panels from the
 * FighterData, and attaches listeners that write edits straight back into that data. Close
 * destroys the model, strips those listeners and hides the window. Edits that change structure
 * (level, skills, items) call the static Reset, which closes and reopens on the same data through
 * the instance stored in Awake, so everything is redrawn from the updated values. The remove and
 * close buttons hand control back to DeveloperMenu to refresh its list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class FighterDeveloperWindow : MonoBehaviour
{    
    public Thumbnail thumbnail;
    public Text levelRankLabel;
    public Text powerLabel;
    public Text rarity;
    public Text pendingSkills;
    public InputField fighterName;
    public Thumbnail slot1Th;
    public Thumbnail slot2Th;
    public Thumbnail slot3Th;
    public Thumbnail slot4Th;
    public Thumbnail slot5Th;
    public Button rightSlotButton;    
    public Button leftSlotButton;
    public Button helmetSlotButton;
    public Button util1SlotButton;
    public Button util2SlotButton;
    public Button fillSkills;
    public Button clearSkills;
    public Button fillItems;
    public GameObject leftSlotLocked;
    public GameObject helmetSlotLocked;
    public GameObject util1SlotLocked;
    public GameObject util2SlotLocked;
    public Dropdown rankDropdown;
    public Dropdown levelDropdown;
    public Dropdown initialRankDropDown;
    public Dropdown rarityDropdown;
    public Button changeLevelButton;
    public Button removeFighterButton;
    public Slider healthBar;
    public Slider trainingBar;
    public Slider xpBar;
    public Transform fighterAnchor;
    public SkillDevelopmentInfo activeSkill1;
    public SkillDevelopmentInfo activeSkill2;
    public SkillDevelopmentInfo passiveSkill1;
    public SkillDevelopmentInfo passiveSkill2;
    public SkillDevelopmentInfo passiveSkill3;
    public ItemsDeveloperWindow itemsWindow;
    public SkillSelectionDevelopmentWindow skillsWindow;
    public Button closeButton;
    /// <summary>
    /// Holds the model spawned by Open; Close destroys it and sets this back to null.
    /// </summary>
    private CityFighter myCityFighter;

    public FighterData MyFighterData { get; private set; } 
    public DeveloperMenu MyDeveloperMenu { get; private set; }
    /// <summary>
    /// Set in Awake; Reset works only after Awake has run and Open has set MyFighterData.
    /// </summary>
    private static FighterDeveloperWindow instance;    

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Rebuilds the window from scratch, passing DeveloperMenu.instance rather than the menu given
    /// to the last Open.
    /// </summary>
    public static void Reset()
    {
        FighterData data = instance.MyFighterData;
        instance.Close();
        instance.Open(data, DeveloperMenu.instance);
    }

    public void Open(FighterData _fighter, DeveloperMenu _developerMenu)
    {   
        MyDeveloperMenu = _developerMenu;
        gameObject.SetActive(true);
        MyFighterData = _fighter;
        GameObject fighterObject = FighterManager.Instance.InstantiateFighter(MyFighterData, true, null, FIGHTER_PREFABS.STATS, FIGHTER_PREFABS.CITY, FIGHTER_PREFABS.VISUAL);
        myCityFighter = fighterObject.GetComponent<CityFighter>();
        myCityFighter.transform.SetParent(fighterAnchor, true);
        // Places the model 15 units back along the anchor's forward axis with no local rotation;
        // the OrbitalObject added next spins it.
        myCityFighter.transform.localPosition = Vector3.forward * -15;
        myCityFighter.transform.localRotation = Quaternion.identity;
        OrbitalObject orbitalObject = myCityFighter.gameObject.AddComponent<OrbitalObject>();
        orbitalObject.ToggleRotateArroundCenterOfMass();
        orbitalObject.autoRotation = true;
        // Listeners added in Open are removed in Close; without that, each reopen would stack
        // another copy and one click would run the handler several times.
        closeButton.onClick.AddListener(() =>
        {
            Close();
            _developerMenu.RefreshFightersInfos();
        });
        fighterName.text = MyFighterData.name;
        levelRankLabel.text = FighterManager.Instance.GetReadableRankAndMetaLevel(MyFighterData.GetMetaLevel(false));    
        // The enum value is zero-based but shown one-based, so a rarity with value 0 displays as
        // Rarity 1.
        int rarityNumber = (int)MyFighterData.rarity + 1;
        rarity.text = "Rarity " + rarityNumber;
        powerLabel.text = myCityFighter.GladiatorStats.GetPower(false).ToString();

        string[] skillPending = GameFSM.gameData.GetPendingSkills(MyFighterData.id);
        int skillLevel = GameFSM.gameData.GetPendingSkillsLevel();
        // Builds one entry per pending skill, each followed by the shared pending level: skills A
        // and B at level 2 give "Pending:  A 2 B 2", with a double space after the colon.
        if(skillPending != null && skillPending.Length > 0)
        {
          
            string st = "Pending: ";
            foreach(string ss in skillPending)
            {
                st = st + " " + ss + " " + skillLevel;
            }
            pendingSkills.text = st;
        }
        else
        {
            pendingSkills.text = "Pending: NO";
        }
        // The dropdowns are filled before their listeners are attached below, so this initial fill
        // does not write back into the fighter data.
        rankDropdown.value = _fighter.GetCurrentRank(false);
        levelDropdown.value = _fighter.GetRelativeLevel(false);
        initialRankDropDown.value = _fighter.initialRank;
        rarityDropdown.value = (int)_fighter.rarity;
        // The rank and level dropdowns take effect only when this button is pressed, which reads
        // both at that moment; the initial rank and rarity dropdowns write through immediately.
        changeLevelButton.onClick.AddListener(() =>
        {
            ChangeFighterLevel(rankDropdown.value, levelDropdown.value);
        });
        initialRankDropDown.onValueChanged.AddListener((int _arg0) => { ChangeInitialFighterRank(_arg0); });
        rarityDropdown.onValueChanged.AddListener((int _rarityIndex) =>
        {
            MyFighterData.rarity = (Rarity)_rarityIndex;
        });
        fillSkills.onClick.AddListener(() => { FillSkills(); });
        clearSkills.onClick.AddListener(() => { ClearSkills(); });
        // Replaces the inventory with a fresh one, initializes it, applies the random
        // customization call to fill it, then rebuilds the window to show the new slots.
        fillItems.onClick.AddListener(() =>
        {
            FighterData localFighterData = MyFighterData;
            MyFighterData.inventory = new Inventory<EquipableItemData>();
            MyFighterData.InitializeInventory();
            FighterManager.Instance.RandomCustomizationForFighterData(ref localFighterData, false, true, false, Rarity.NONE);
            Reset();
        });
        healthBar.value = _fighter.normalizedHealth;
        trainingBar.value = _fighter.training;
        xpBar.value = _fighter.GetExpProgress(false, false);
        bool weapon2Unlocked = false;
        bool helmetUnlocked = false;
        bool util1Unlocked = false;
        bool util2Unlocked = false;

        // Sword-and-shield fighters always get the second weapon slot (the shield), whatever they have unlocked.
        if(MyFighterData.type == FighterTypes.SWORD_SHIELD)
        {
            weapon2Unlocked = true;
        }
        // Unlock values decide the utility slots: Utility with value 0 opens slot 1 only, value 1
        // opens slots 1 and 2, and any other value opens neither. A Helmet entry opens the helmet
        // slot whatever its value.
        foreach (KeyValuePair<UnlockTypes, int> kp in _fighter.unlocks)
        {
            if (kp.Key == UnlockTypes.Helmet)
            {
                helmetUnlocked = true;
            }
            else if (kp.Key == UnlockTypes.Utility && kp.Value == 0)
            {
                util1Unlocked = true;
            }
            else if (kp.Key == UnlockTypes.Utility && kp.Value == 1)
            {
                util1Unlocked = true;
                util2Unlocked = true;
            }
        }

        // The right weapon slot is always shown; each other slot is either configured as unlocked
        // or has its button hidden behind its lock overlay.
        ConfigureSlotButton(slot1Th, rightSlotButton, SlotType.RightWeapon);
        if (weapon2Unlocked)
        {
            ConfigureSlotButton(slot2Th, leftSlotButton, SlotType.LeftWeapon);
            leftSlotLocked.SetActive(false);
        }
        else
        {
            leftSlotLocked.SetActive(true);
            leftSlotButton.gameObject.SetActive(false);
        }
        if (helmetUnlocked)
        {
            ConfigureSlotButton(slot3Th, helmetSlotButton, SlotType.Head);
            helmetSlotLocked.SetActive(false);
        }
        else
        {
            helmetSlotLocked.SetActive(true);
            helmetSlotButton.gameObject.SetActive(false);
        }
        if (util1Unlocked)
        {
            ConfigureSlotButton(slot4Th, util1SlotButton, SlotType.Utility1);
            util1SlotLocked.SetActive(false);
        }
        else
        {
            util1SlotLocked.SetActive(true);
            util1SlotButton.gameObject.SetActive(false);
        }
        if (util2Unlocked)
        {
            ConfigureSlotButton(slot5Th, util2SlotButton, SlotType.Utility2);
            util2SlotLocked.SetActive(false);
        }
        else
        {
            util2SlotLocked.SetActive(true);
            util2SlotButton.gameObject.SetActive(false);
        }
        activeSkill1.Initialize(MyFighterData, this);
        activeSkill2.Initialize(MyFighterData, this);
        passiveSkill1.Initialize(MyFighterData, this);
        passiveSkill2.Initialize(MyFighterData, this);
        passiveSkill3.Initialize(MyFighterData, this);
        // Slider edits write straight into the data. Training is truncated to an int, so 3.7
        // stores 3, and ResetTrainingLost is then called for the fighter.
        healthBar.onValueChanged.AddListener((float arg0) => { MyFighterData.normalizedHealth = healthBar.value; });
        trainingBar.onValueChanged.AddListener((float arg0) =>
        {
            MyFighterData.training = (int)trainingBar.value;
            FighterManager.Instance.ResetTrainingLost(MyFighterData);
        });
        xpBar.onValueChanged.AddListener((float arg0) =>
        {
            MyFighterData.SetCurrentMetalevelXPToLevelPercentaje(arg0);
        });
        // Removes the fighter from the game data, closes this window, then asks the menu to
        // rebuild its list.
        removeFighterButton.onClick.AddListener(() =>
        {
            GameFSM.gameData.RemoveFighter(MyFighterData);
            Close();
            DeveloperMenu.instance.RefreshFightersInfos();
        });
        fighterName.onEndEdit.AddListener(ChangeFighterName);
    }

    /// <summary>
    /// Unhooks every listener Open added (the name field by its specific handler, the rest
    /// wholesale) and closes the skill panels. This lets the window be reopened on any fighter
    /// without handlers captured for the previous one.
    /// </summary>
    public void Close()
    {
        if (myCityFighter != null)
        {
            Destroy(myCityFighter.gameObject);
            myCityFighter = null;
        }
        closeButton.onClick.RemoveAllListeners();
        changeLevelButton.onClick.RemoveAllListeners();
        leftSlotButton.onClick.RemoveAllListeners();
        rightSlotButton.onClick.RemoveAllListeners();
        helmetSlotButton.onClick.RemoveAllListeners();
        util1SlotButton.onClick.RemoveAllListeners();
        util2SlotButton.onClick.RemoveAllListeners();
        fillSkills.onClick.RemoveAllListeners();
        clearSkills.onClick.RemoveAllListeners();
        fillItems.onClick.RemoveAllListeners();
        activeSkill1.Close();
        activeSkill2.Close();
        passiveSkill1.Close();
        passiveSkill2.Close();
        passiveSkill3.Close();
        healthBar.onValueChanged.RemoveAllListeners();
        trainingBar.onValueChanged.RemoveAllListeners();
        xpBar.onValueChanged.RemoveAllListeners();
        removeFighterButton.onClick.RemoveAllListeners();
        fighterName.onEndEdit.RemoveListener( ChangeFighterName);
        rankDropdown.onValueChanged.RemoveAllListeners();
        initialRankDropDown.onValueChanged.RemoveAllListeners();        
        rarityDropdown.onValueChanged.RemoveAllListeners();
        levelDropdown.onValueChanged.RemoveAllListeners();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows a slot button, snapshots the item already equipped in that slot into its thumbnail,
    /// and makes a click open the item picker for that slot.
    /// </summary>
    private void ConfigureSlotButton(Thumbnail _slotTh, Button _slotButton, SlotType _slotType)
    {
        _slotButton.gameObject.SetActive(true);
        EquipableItemData equippedShield = MyFighterData.GetItem(_slotType);
        if (equippedShield != null)
        {
            // The item is built asynchronously, so the thumbnail updates later, and a null result
            // leaves it unchanged. 2D items are snapshotted from their sprite texture and the
            // built object is destroyed; 3D items are snapshotted from the object itself under a
            // key made from the item path plus "_Inventory".
            FENLAREXEquipableItemManager.Instance.CreateItemAsync(equippedShield, (obj) => 
            {
                if(obj == null)
                {
                   return;
                }

                if (obj.itemPrefab.equipmentInfo.is2D)
                {
                    _slotTh.TakeSnapshot(obj.GetComponent<SpriteRenderer>().sprite.texture, 1f);
                    Destroy(obj.gameObject);
                }
                else
                {
                    _slotTh.TakeSnapshot(equippedShield.objPath + "_Inventory", obj.gameObject, "DEFAULT", false, default(Vector2), false);
                }
            }, true, string.Empty);
        }
        // On click, gathers candidates for the slot's category: weapons for either weapon slot,
        // utilities for either utility slot, helmets for the head slot.
        _slotButton.onClick.AddListener(() =>
        {
            List<EquipableItemPrefab> inventayory = null;
            if (_slotType == SlotType.LeftWeapon || _slotType == SlotType.RightWeapon)
            {
                inventayory = FENLAREXEquipableItemManager.Instance.GetWeapons(MyFighterData.type, _slotType);
            }
            else if (_slotType == SlotType.Utility1 || _slotType == SlotType.Utility2)
            {
                inventayory = FENLAREXEquipableItemManager.Instance.GetUtils(MyFighterData.type, _slotType);
            }
            else if (_slotType == SlotType.Head)
            {
                inventayory = FENLAREXEquipableItemManager.Instance.GetHelmets(MyFighterData.type);
            }
            // Sorts ascending by loot metalevel, then by rarity within a metalevel. Items written
            // as (metalevel, rarity) (2, 1), (1, 3) and (1, 0) end up as (1, 0), (1, 3), (2, 1).
            inventayory.Sort((x, y) =>
            {
                if (x.equipmentInfo.lootMetalevel == y.equipmentInfo.lootMetalevel)
                {
                    return (int)x.equipmentInfo.rarity - (int)y.equipmentInfo.rarity;
                }
                return x.equipmentInfo.lootMetalevel - y.equipmentInfo.lootMetalevel;
            });
            itemsWindow.Open(MyFighterData, _slotType, inventayory);
        });
    }

    /// <summary>
    /// Sets the fighter to the chosen rank and level and recomputes the derived state. The
    /// metalevel is rank times LEVELS_PER_RANK plus level, so with N levels per rank, rank 2 level
    /// 3 is metalevel 2N + 3. Total experience becomes the total required for that metalevel.
    /// </summary>
    private void ChangeFighterLevel(int _rank, int _level)
    {
        int fighterMetalevel = _rank * FighterManager.LEVELS_PER_RANK + _level;
        MyFighterData.lvlData = new FighterData.LevelData();
        MyFighterData.lvlData.lvl = _level;
        MyFighterData.lvlData.rank = _rank;
        MyFighterData.lvlData.metaLvl = fighterMetalevel;
        MyFighterData.totalExperience = (int)GameFSM.Instance.prefabs.fighterExperienceModule.GetLevelTotalExp(fighterMetalevel);

        // Unlocks are rebuilt by replaying every unlock entry for the fighter's initial rank, from
        // metalevel 0 up to and including the target. A later change to the initial rank is
        // therefore not reflected until the level is changed again.
        MyFighterData.unlocks.Clear();
        for (int metaLevel = 0; metaLevel <= fighterMetalevel; metaLevel++)
        {
            FighterManager.UnlockInfo.UnlockEntry[] unlocksForLevel = FighterManager.Instance.GetUnlocks(MyFighterData.initialRank, metaLevel);
            if (unlocksForLevel != null && unlocksForLevel.Length > 0)
            {
                foreach (FighterManager.UnlockInfo.UnlockEntry entry in unlocksForLevel)
                {
                    MyFighterData.AddOrUpgradeUnlock(entry.unlockType, entry.value);
                }
            }
        }
        // Reopens the window so slot locks, labels and skill panels match the new unlocks.
        Reset();
    }    

    private void ChangeInitialFighterRank(int _rank)
    {
        MyFighterData.initialRank = _rank;
    }

    private void ChangeFighterName(string _newName)
    {
        MyFighterData.name = _newName;
    }

    /// <summary>
    /// Empties both skill lists, then reopens the window so the skill panels show them empty.
    /// </summary>
    private void ClearSkills()
    {
        MyFighterData.activeSkills.Clear();
        MyFighterData.passiveSkills.Clear();
        Reset();
    }

    /// <summary>
    /// Maps each skill unlock to its slot (active slots 0 and 1, passive slots 0 to 2) and fills or
    /// upgrades that slot to the unlock's level; unlocks of other types are ignored.
    /// </summary>
    private void FillSkills()
    {
        foreach (KeyValuePair<UnlockTypes, int> keyValue in MyFighterData.unlocks)
        {
            if (keyValue.Key == UnlockTypes.ActiveSkill1)
            {
                FixSkill(UnlockTypes.ActiveSkill1, keyValue.Value, 0, false);
            }
            else if (keyValue.Key == UnlockTypes.ActiveSkill2)
            {
                FixSkill(UnlockTypes.ActiveSkill2, keyValue.Value, 1, false);
            }
            else if (keyValue.Key == UnlockTypes.PassiveSkill1)
            {
                FixSkill(UnlockTypes.PassiveSkill1, keyValue.Value, 0, true);
            }
            else if (keyValue.Key == UnlockTypes.PassiveSkill2)
            {
                FixSkill(UnlockTypes.PassiveSkill2, keyValue.Value, 1, true);
            }
            else if (keyValue.Key == UnlockTypes.PassiveSkill3)
            {
                FixSkill(UnlockTypes.PassiveSkill3, keyValue.Value, 2, true);
            }
        }
        Reset();
    }

    /// <summary>
    /// An empty slot gets a skill picked at random from those GetRandomSkills returns, added at the
    /// unlock level. An existing skill is levelled up to the unlock level only when it is below it,
    /// so skills are never lowered.
    /// </summary>
    private void FixSkill(UnlockTypes _type, int _unlockLevel, int _skillIndex, bool _passive)
    {
        FighterData fighterData = MyFighterData;
        string skillID = fighterData.GetSkillAtIndex(_skillIndex, _passive);
        if (string.IsNullOrEmpty(skillID))
        {
            SkillScriptableObject[] randomSkills = FighterManager.Instance.GetRandomSkills(_unlockLevel, _passive, fighterData, 2, false);
            string[] ids = new string[randomSkills.Length];
            for (int i = 0; i < randomSkills.Length; i++)
            {
                ids[i] = randomSkills[i].name;
            }
            // Random.Range with int bounds excludes the maximum, so any index from 0 to Length-1
            // can be chosen.
            string randomID = ids[Random.Range(0, ids.Length)];
            MyFighterData.AddNewSkill(randomID, _passive, _unlockLevel);
        }
        else
        {
            int level = fighterData.GetSkillLevel(skillID, _passive, false);
            if (level < _unlockLevel)
            {
                fighterData.LevelUpSkill(skillID, _passive, _unlockLevel);
            }
        }
    }
}
