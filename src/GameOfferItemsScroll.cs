using System.Collections.Generic;
using UnityEngine;

#if UNITY_STORE
/// <summary>
/// A scroll with one row per item an offer guarantees (equipment, fixed items, consumables and
/// boosters), each with its quantity and rarity.
/// </summary>
public class GameOfferItemsScroll : MonoBehaviour
{
    [SerializeField] Transform scrollParent;
    [SerializeField] ShopOfferRewardsModule itemRow;

    List<GameObject> garbage = new List<GameObject>();

    public void Initialize(ChestReward.ChestRewardInfo _content)
    {
        gameObject.SetActive(true);
        AddRows(_content.guaranteeEquipable);
        AddRows(_content.fixedItems);
        AddRows(_content.guaranteeConsumables);
        AddRows(_content.guaranteeBoosters);
    }

    public void Close()
    {
        for (int i = 0; i < garbage.Count; i++)
        {
            DestroyImmediate(garbage[i]);
        }
        garbage.Clear();
        gameObject.SetActive(false);
    }

    void AddRows(List<ChestReward.ItemOrLootTable> _items)
    {
        for (int i = 0; i < _items.Count; i++)
        {
            ShopOfferRewardsModule _row = Instantiate(itemRow);
            _row.Initialize(_items[i].quantityOrRolls, _items[i].rarity, string.Empty);
            _row.transform.SetParent(scrollParent);
            _row.transform.localScale = Vector3.one;
            garbage.Add(_row.gameObject);
        }
    }
}
#endif
