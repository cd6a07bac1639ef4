using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The equipment catalogue and model spawner. An item's objPath is the Resources path of its
/// info prefab, which is also its model (a helmet may use another model per fighter visual).
/// </summary>
public class FENLAREXEquipableItemManager : MonoBehaviour
{
    public static FENLAREXEquipableItemManager Instance { get; private set; }

    // Resources folders holding every equipable item prefab.
    public string[] catalogueFolders;
    // Indexed by Rarity.
    public Color[] rarityColors;
    public AudioClip[] raritySounds;
    public ForgeWeaponSO forgeWeaponScriptable;
    // How many of the player's best fighters give the item rarities for bots.
    public int bestFightersCount = 3;

    private Dictionary<string, EquipableItemPrefab> prefabsCache = new Dictionary<string, EquipableItemPrefab>();
    private List<EquipableItemPrefab> catalogue;

    private void Awake()
    {
        Instance = this;
    }

    #region Types

    public static bool IsWeapon(EquipableType _type)
    {
        return _type == EquipableType.ONEHAND || _type == EquipableType.SHIELD || _type == EquipableType.TWOHANDS ||
               _type == EquipableType.DUAL || _type == EquipableType.SPEAR;
    }

    public static bool IsUtilOrHelmet(EquipableType _type)
    {
        return _type == EquipableType.HELMET || _type == EquipableType.UTIL1 || _type == EquipableType.UTIL2;
    }

    /// <summary>
    /// Whether a weapon type belongs to a fighter class.
    /// </summary>
    private static bool IsWeaponOfClass(EquipableType _type, FighterTypes _class)
    {
        switch (_class)
        {
            case FighterTypes.SWORD_SHIELD:
                return _type == EquipableType.ONEHAND || _type == EquipableType.SHIELD;
            case FighterTypes.DUAL_WEAPON:
                return _type == EquipableType.DUAL;
            case FighterTypes.SPEAR:
                return _type == EquipableType.SPEAR;
            case FighterTypes.TWO_HANDED:
                return _type == EquipableType.TWOHANDS;
            default:
                return IsWeapon(_type);
        }
    }

    #endregion

    #region Catalogue

    /// <summary>
    /// The info prefab at the path (cached), or null when there is none.
    /// </summary>
    public EquipableItemPrefab GetItemPrefabObjectData(string _objPath)
    {
        if (string.IsNullOrEmpty(_objPath))
        {
            return null;
        }

        EquipableItemPrefab prefab;
        if (!this.prefabsCache.TryGetValue(_objPath, out prefab))
        {
            GameObject obj = Resources.Load<GameObject>(_objPath);
            prefab = obj != null ? obj.GetComponent<EquipableItemPrefab>() : null;
            if (prefab != null && string.IsNullOrEmpty(prefab.infoPrefabPath))
            {
                prefab.infoPrefabPath = _objPath;
            }
            this.prefabsCache[_objPath] = prefab;
        }
        return prefab;
    }

    private List<EquipableItemPrefab> GetCatalogue()
    {
        if (this.catalogue == null)
        {
            this.catalogue = new List<EquipableItemPrefab>();
            if (this.catalogueFolders != null)
            {
                foreach (string folder in this.catalogueFolders)
                {
                    foreach (GameObject obj in Resources.LoadAll<GameObject>(folder))
                    {
                        EquipableItemPrefab prefab = obj.GetComponent<EquipableItemPrefab>();
                        if (prefab != null)
                        {
                            if (string.IsNullOrEmpty(prefab.infoPrefabPath))
                            {
                                prefab.infoPrefabPath = folder.TrimEnd('/') + "/" + obj.name;
                            }
                            this.catalogue.Add(prefab);
                        }
                    }
                }
            }
        }
        return this.catalogue;
    }

    /// <summary>
    /// The weapons of the class that go in the slot.
    /// </summary>
    public List<EquipableItemPrefab> GetWeapons(FighterTypes _class, SlotType _slot)
    {
        return this.GetCatalogue().FindAll(x => IsWeapon(x.equipmentInfo.type) && IsWeaponOfClass(x.equipmentInfo.type, _class) && x.equipmentInfo.slotType == _slot);
    }

    /// <summary>
    /// The utilities for the class that go in the slot.
    /// </summary>
    public List<EquipableItemPrefab> GetUtils(FighterTypes _class, SlotType _slot)
    {
        return this.GetCatalogue().FindAll(x => (x.equipmentInfo.type == EquipableType.UTIL1 || x.equipmentInfo.type == EquipableType.UTIL2) &&
                                                 x.equipmentInfo.canBeUsedBy == _class && x.equipmentInfo.slotType == _slot);
    }

    public List<EquipableItemPrefab> GetHelmets(FighterTypes _class)
    {
        return this.GetCatalogue().FindAll(x => x.equipmentInfo.type == EquipableType.HELMET && x.equipmentInfo.canBeUsedBy == _class);
    }

    public ForgeWeaponSO GetWeaponScriptable()
    {
        return this.forgeWeaponScriptable;
    }

    public Color GetColorForRarity(Rarity _rarity)
    {
        int index = (int)_rarity;
        if (this.rarityColors == null || index < 0 || index >= this.rarityColors.Length)
        {
            return Color.white;
        }
        return this.rarityColors[index];
    }

    public AudioClip GetSoundForRarity(Rarity _rarity)
    {
        int index = (int)_rarity;
        if (this.raritySounds == null || index < 0 || index >= this.raritySounds.Length)
        {
            return null;
        }
        return this.raritySounds[index];
    }

    /// <summary>
    /// The average rarity, per slot, of the items of the player's best fighters (by metalevel),
    /// in the order right weapon, left weapon, utility 1, head, utility 2. A slot no fighter uses
    /// reads R1.
    /// </summary>
    public Rarity[] GetAverageItemRarityOfBestPlayerFighters()
    {
        SlotType[] slots = { SlotType.RightWeapon, SlotType.LeftWeapon, SlotType.Utility1, SlotType.Head, SlotType.Utility2 };
        Rarity[] result = new Rarity[slots.Length];

        List<FighterData> fighters = new List<FighterData>();
        if (GameFSM.gameData != null && GameFSM.gameData.fighters != null)
        {
            fighters.AddRange(GameFSM.gameData.fighters);
        }
        fighters.Sort((a, b) => b.GetMetaLevel().CompareTo(a.GetMetaLevel()));
        if (fighters.Count > this.bestFightersCount)
        {
            fighters.RemoveRange(this.bestFightersCount, fighters.Count - this.bestFightersCount);
        }

        for (int i = 0; i < slots.Length; i++)
        {
            int sum = 0;
            int count = 0;
            foreach (FighterData fighter in fighters)
            {
                EquipableItemData item = fighter.GetItem(slots[i]);
                EquipableItemPrefab prefab = item != null ? this.GetItemPrefabObjectData(item.objPath) : null;
                if (prefab != null)
                {
                    sum += (int)prefab.equipmentInfo.rarity;
                    count++;
                }
            }
            result[i] = count > 0 ? (Rarity)Mathf.RoundToInt((float)sum / count) : Rarity.R1;
        }
        return result;
    }

    #endregion

    #region Instances

    /// <summary>
    /// Instantiates the item's model (or the given model path) with its EquipableItem joined to
    /// the data; null when the model cannot be loaded.
    /// </summary>
    public EquipableItem CreateItem(EquipableItemData _data, string _modelPath)
    {
        GameObject model = Resources.Load<GameObject>(string.IsNullOrEmpty(_modelPath) ? _data.objPath : _modelPath);
        return this.Spawn(model, _data);
    }

    private EquipableItem Spawn(GameObject _model, EquipableItemData _data)
    {
        if (_model == null || this.GetItemPrefabObjectData(_data.objPath) == null)
        {
            return null;
        }
        GameObject obj = Instantiate(_model);
        obj.name = _model.name;
        EquipableItem item = obj.GetComponent<EquipableItem>();
        if (item == null)
        {
            item = obj.AddComponent<EquipableItem>();
        }
        item.Initialize(_data);
        return item;
    }

    public SmartCoroutine CreateItemAsync(EquipableItemData _data, Action<EquipableItem> _callback)
    {
        return this.CreateItemAsync(_data, _callback, true, string.Empty);
    }

    /// <summary>
    /// Creates the item in a coroutine and hands it (or null) to the callback. _async loads the
    /// model with Resources.LoadAsync; otherwise it loads at once, so items asked in a row are
    /// ready in that order. A killed coroutine calls nothing back.
    /// </summary>
    public SmartCoroutine CreateItemAsync(EquipableItemData _data, Action<EquipableItem> _callback, bool _async, string _modelPath)
    {
        return new SmartCoroutine(this.CreateItemCoroutine(_data, _callback, _async, _modelPath));
    }

    private IEnumerator CreateItemCoroutine(EquipableItemData _data, Action<EquipableItem> _callback, bool _async, string _modelPath)
    {
        string path = string.IsNullOrEmpty(_modelPath) ? _data.objPath : _modelPath;
        GameObject model = null;
        if (_async)
        {
            ResourceRequest request = Resources.LoadAsync<GameObject>(path);
            yield return request;
            model = request.asset as GameObject;
        }
        else
        {
            model = Resources.Load<GameObject>(path);
        }

        if (_callback != null)
        {
            _callback(this.Spawn(model, _data));
        }
    }

    #endregion
}
