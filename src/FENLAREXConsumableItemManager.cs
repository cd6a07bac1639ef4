using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The consumable catalogue: info prefabs by Resources path, rarity colours, prices, and the
/// instances made for icons.
/// </summary>
public class FENLAREXConsumableItemManager : MonoBehaviour
{
    public static FENLAREXConsumableItemManager Instance { get; private set; }

    // Indexed by Rarity.
    public Color[] rarityColors;
    // Hard-coin price of a consumable, indexed by its Rarity.
    public int[] pricesByRarity;

    private Dictionary<string, ConsumableItemPrefab> prefabsCache = new Dictionary<string, ConsumableItemPrefab>();

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// The info prefab at the path (cached), or null when there is none.
    /// </summary>
    public ConsumableItemPrefab GetItemPrefabObjectData(string _objPath)
    {
        if (string.IsNullOrEmpty(_objPath))
        {
            return null;
        }

        ConsumableItemPrefab prefab;
        if (!this.prefabsCache.TryGetValue(_objPath, out prefab))
        {
            GameObject obj = Resources.Load<GameObject>(_objPath);
            prefab = obj != null ? obj.GetComponent<ConsumableItemPrefab>() : null;
            if (prefab != null && string.IsNullOrEmpty(prefab.infoPrefabPath))
            {
                prefab.infoPrefabPath = _objPath;
            }
            this.prefabsCache[_objPath] = prefab;
        }
        return prefab;
    }

    public T GetConsumablePrefab<T>(string _objPath) where T : ConsumableItemPrefab
    {
        return this.GetItemPrefabObjectData(_objPath) as T;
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

    /// <summary>
    /// The hard-coin price of the consumable, by its rarity (0 when unknown).
    /// </summary>
    public int GetCosumablePrice(ConsumableItemData _item)
    {
        ConsumableItemPrefab prefab = _item != null ? this.GetItemPrefabObjectData(_item.objPath) : null;
        if (prefab == null || this.pricesByRarity == null)
        {
            return 0;
        }
        int index = (int)prefab.GetRarity();
        return index >= 0 && index < this.pricesByRarity.Length ? this.pricesByRarity[index] : 0;
    }

    /// <summary>
    /// Creates an instance of the consumable in a coroutine and hands it (or null) to the
    /// callback. _async loads with Resources.LoadAsync; _modelPath, when set, replaces the
    /// consumable's own prefab as the model.
    /// </summary>
    public SmartCoroutine CreateItemAsync(ConsumableItemData _data, Action<ConsumableItem> _callback, bool _async, string _modelPath)
    {
        return new SmartCoroutine(this.CreateItemCoroutine(_data, _callback, _async, _modelPath));
    }

    private IEnumerator CreateItemCoroutine(ConsumableItemData _data, Action<ConsumableItem> _callback, bool _async, string _modelPath)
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

        ConsumableItem item = null;
        if (model != null && this.GetItemPrefabObjectData(_data.objPath) != null)
        {
            GameObject obj = Instantiate(model);
            obj.name = model.name;
            item = obj.GetComponent<ConsumableItem>();
            if (item == null)
            {
                item = obj.AddComponent<ConsumableItem>();
            }
            item.Initialize(_data);
        }

        if (_callback != null)
        {
            _callback(item);
        }
    }
}
