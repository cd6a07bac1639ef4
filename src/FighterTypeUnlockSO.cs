/*
 * Answers which fighter visuals and types are available to a player. unlockContent lists each
 * visual prefab with its unlock group, fighter type and allowed rarities, while unlockGroups gives
 * each group its HQ level, preview stats and display data. Most queries map a content entry to its
 * group through SearchUnlockGroup, then admit it when the player's HQ level reaches the group's
 * level or GameFSM.gameData reports the group as unlocked. A group missing from unlockGroups
 * reports int.MaxValue as its level, so its content passes only through the in-app check, which is
 * false for it too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class FighterTypeUnlockSO : ScriptableObject {

    public enum UnlockGroup
    {
        #region Standard
        SS_MALE,
        SS_FEMALE,
        TH_MALE,
        TH_FEMALE,
        TH_DUMB,
        DW_MALE,
        DW_FEMALE,
        SP_MALE,
        SP_FEMALE,
        #endregion
        /// <summary>
        /// Used as a wildcard by the filtered GetUnlockedFighters: NONE matches every group.
        /// </summary>
        NONE = 99
    }

    [Serializable]
    public class SerializableContent
    {
        public string visualPrefab;
        public UnlockGroup unlockGroup;
        public FighterTypes fighterType;
        public Rarity[] rarities;
        
        /// <summary>
        /// Scans the whole array without stopping early; true when any entry equals the requested
        /// rarity.
        /// </summary>
        public bool ContainsRarity(Rarity _rarity) {
            bool exist = false;

            for (int i = 0; i < rarities.Length; i++) {
                if (_rarity == rarities[i]) {
                    exist = true;
                }
            }

            return exist;
        }
        public override string ToString ()
        {
            // Two rarities A and B produce "[A B ]", with a trailing space before the closing
            // bracket.
            string rar = "[";
            for (int i = 0; i < rarities.Length; i++) {
                rar += rarities [i].ToString () + " ";
            }
            rar += "]";
            return string.Format ("{0} Type: {1} Rarities: {2}",visualPrefab,fighterType,rar);
        }
    }

    [Serializable]
    public class UnlockGroupSerializableContent
    {
        public UnlockGroup unlockGroup;
        public int hqLevel;
        public Sprite sprite;
        public string pathFullBody;
        public FighterTypes fighterType;
        public bool comingSoon;
		[Range(0f, 1f)]
		public float previewLifeStat;
		[Range(0f, 1f)]
		public float previewAgility;
		[Range(0f, 1f)]
		public float previewOffensive;
		[Range(0f, 1f)]
		public float previewDefensive;
        public Sprite bestStatSprite;
        public string bestStatKey;
        public Sprite worstStatSprite;
        public string worstStatKey;
    }

	public UnlockGroupSerializableContent[] unlockGroups;
	public SerializableContent[]        	unlockContent;

    /// <summary>
    /// Exact string match on visualPrefab; returns the first match, or null when no entry matches.
    /// </summary>
    public SerializableContent SearchFighterUnlock(string _visualPrefab) {
        SerializableContent searchedSerial = null;

		for (int i = 0; i < unlockContent.Length; i++) {
			if (unlockContent[i].visualPrefab == _visualPrefab) {
                searchedSerial = unlockContent[i];
                break;
			}
		}

        return searchedSerial;
    }

    /// <summary>
    /// Collects each fighter type at most once, in order of first appearance; an entry passes if
    /// its group's HQ level is at or below _hqLevel or the group is unlocked in-app.
    /// </summary>
    public List<FighterTypes> GetFighterTypesAtHqLevel (int _hqLevel) {
        List<FighterTypes> f = new List<FighterTypes>();
        for (int i = 0; i < unlockContent.Length; i++) {
            int hq = RequiredHqLevel(unlockContent[i].unlockGroup);

            if (hq <= _hqLevel || IsUnlockByInApp(unlockContent[i].unlockGroup)) {
                if (!f.Contains(unlockContent[i].fighterType)) {
                    f.Add(unlockContent[i].fighterType);
                }
            }
        }
        return f;
    }

    /// <summary>
    /// Returns the lowest HQ level among all groups holding this type, or int.MaxValue when the
    /// type is absent or its groups are not in unlockGroups.
    /// </summary>
    public int GetFirstHqLevelForFighterType (FighterTypes _type) {
        int maxHq = int.MaxValue;

        for (int i = 0; i < unlockContent.Length; i++) {
            if (unlockContent[i].fighterType == _type) {
                int hq = RequiredHqLevel(unlockContent[i].unlockGroup);
                maxHq = Mathf.Min(hq, maxHq);
            }
        }

        return maxHq;
    }

    /// <summary>
    /// Filters by group alone, with no HQ-level or in-app check.
    /// </summary>
    public List<SerializableContent> GetUnlockedFighters(UnlockGroup _unlockGroup) {
        List<SerializableContent> unlockedFighters = new List<SerializableContent>();

        for (int i = 0; i < unlockContent.Length; i++) {
            bool unlockedGroup                = unlockContent[i].unlockGroup == _unlockGroup;

            if (unlockedGroup)                                  unlockedFighters.Add(unlockContent[i]);
        }
        return unlockedFighters;
    }

    /// <summary>
    /// Filters every content entry; NONE rarity, FighterTypes.ALL and UnlockGroup.NONE act as
    /// wildcards. For example, with _hqLevel 3, a rarity filter, ALL and NONE, an entry whose group
    /// needs HQ 5 is still listed if the player unlocked that group in-app and its rarities include
    /// the one asked for. _exist is true only when at least one entry is returned.
    /// </summary>
    public List<SerializableContent> GetUnlockedFighters (int _hqLevel, FighterTypes _fighterType, Rarity _rarity, UnlockGroup _unlockGroup, out bool _exist) {
        List<SerializableContent> unlockedFighters = new List<SerializableContent>();
        _exist = false;

        for (int i = 0; i < unlockContent.Length; i++) {
            int hq                              = RequiredHqLevel(unlockContent[i].unlockGroup);
            bool unlockedHqLevel                = hq <= _hqLevel;
            bool unlockedRarity                 = _rarity != Rarity.NONE ? unlockContent[i].ContainsRarity(_rarity) : true;
            bool unlockedGroup                  = _unlockGroup == unlockContent[i].unlockGroup || _unlockGroup == UnlockGroup.NONE;
            bool unlockedFighterType            = _fighterType != FighterTypes.ALL ? unlockContent[i].fighterType == _fighterType : true;

            if (unlockedHqLevel || IsUnlockByInApp(unlockContent[i].unlockGroup)) {
                if (unlockedRarity) {
                    if (unlockedFighterType) {
                        if (unlockedGroup)          unlockedFighters.Add(unlockContent[i]);
                    }
                }
            }
        }

        _exist = unlockedFighters.Count > 0;
        return unlockedFighters;
    }

    /// <summary>
    /// Loads the sprite at pathFullBody from Resources; returns null when nothing is found at that
    /// path.
    /// </summary>
    public Sprite GetSpriteFullBody(UnlockGroupSerializableContent _UnlockGroup)
	{
        Sprite spriteFullBody = Resources.Load<Sprite>(_UnlockGroup.pathFullBody);

        return spriteFullBody;
	}

    /// <summary>
    /// Returns the serialized array itself, so changes to its elements change this asset's data.
    /// </summary>
    public UnlockGroupSerializableContent[] GetUnlocksGroups() {
        return unlockGroups;
    }

    public UnlockGroupSerializableContent[] GetUnlocksGroups (int _hqLevel)
    {
        List<UnlockGroupSerializableContent> tmpUnlockGroups = new List<UnlockGroupSerializableContent>();

        for (int i = 0; i < unlockGroups.Length; i++)
        {
            UnlockGroupSerializableContent tmpUnlockContent = unlockGroups[i];

            // Inclusive comparison: a group with hqLevel 4 is included at HQ level 4, or at any
            // level once it is unlocked.
            if (_hqLevel >= tmpUnlockContent.hqLevel|| GameFSM.gameData.IsFighterUnlocked(tmpUnlockContent.unlockGroup))
            {
                tmpUnlockGroups.Add(tmpUnlockContent);
            }
        }

        return tmpUnlockGroups.ToArray();
    }
    
    public int RequiredHqLevel (UnlockGroup _unlockGroup) {
        // int.MaxValue is the "no such group" value, so comparisons like hq <= _hqLevel fail for
        // unknown groups.
        int hq = int.MaxValue;

        var unlockGrp = SearchUnlockGroup(_unlockGroup);
        if (unlockGrp != null) {
            hq = unlockGrp.hqLevel;
        }

        return hq;
    }

    public bool IsUnlockByInApp (UnlockGroup _unlockGroup) {
        bool unlockByInApp = false;

        // Unknown groups report false without querying the game data.
        var unlockGrp = SearchUnlockGroup(_unlockGroup);
        if (unlockGrp != null) {
            unlockByInApp = GameFSM.gameData.IsFighterUnlocked(unlockGrp.unlockGroup);
        }

        return unlockByInApp;
    }

    public bool IsComingSoon(UnlockGroup _unlockGroup) {
        // Unlike RequiredHqLevel, this has no null guard; an unknown group throws here.
        var unlockGrp = SearchUnlockGroup(_unlockGroup);
        return unlockGrp.comingSoon;
    }
    
    /// <summary>
    /// Linear search returning the first entry for the group, or null.
    /// </summary>
    public UnlockGroupSerializableContent SearchUnlockGroup (UnlockGroup _unlockGroup) {
        UnlockGroupSerializableContent unlockGrp = null;

        for (int i = 0; i < unlockGroups.Length; i++) {
            if (unlockGroups [i].unlockGroup == _unlockGroup) {
                unlockGrp = unlockGroups [i];
                break;
            }
        }

        return unlockGrp;
    }

    public void UnlockByInApp (UnlockGroup _unlockGroup) {
        var unlockGrp = SearchUnlockGroup(_unlockGroup);

        // Registers the group both as bought in-app and as unlocked; an unknown group throws on
        // the null lookup first.
        GameFSM.gameData.RegisterNewFighterUnlockedByInApp(unlockGrp.unlockGroup);
        GameFSM.gameData.RegisterNewFighterUnlocked(unlockGrp.unlockGroup);
    }
}
