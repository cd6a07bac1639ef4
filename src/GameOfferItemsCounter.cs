using UnityEngine;
using UnityEngine.UI;

#if UNITY_STORE
/// <summary>
/// The counts of what an offer guarantees: equipment, statues, consumables and boosters, each
/// line hidden when there is none.
/// </summary>
public class GameOfferItemsCounter : MonoBehaviour
{
    [SerializeField] Text equipablesText;
    [SerializeField] Text statuesText;
    [SerializeField] Text consumablesText;
    [SerializeField] Text boostersText;

    public void Initialize(ChestReward.ChestRewardInfo _content)
    {
        gameObject.SetActive(true);
        SetCount(equipablesText, CountItems(_content.guaranteeEquipable) + CountItems(_content.fixedItems));
        SetCount(statuesText, CountItems(_content.guaranteeStatues));
        SetCount(consumablesText, CountItems(_content.guaranteeConsumables));
        SetCount(boostersText, CountItems(_content.guaranteeBoosters));
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    int CountItems(System.Collections.Generic.List<ChestReward.ItemOrLootTable> _items)
    {
        int _count = 0;
        for (int i = 0; i < _items.Count; i++)
        {
            _count += Mathf.Max(1, _items[i].quantityOrRolls);
        }
        return _count;
    }

    void SetCount(Text _text, int _count)
    {
        if (_text == null)
            return;
        _text.gameObject.SetActive(_count > 0);
        _text.text = string.Format("x{0}", _count.ToString());
    }
}
#endif
