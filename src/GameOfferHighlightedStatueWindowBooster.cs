using UnityEngine;
using UnityEngine.UI;

#if UNITY_STORE
/// <summary>
/// The highlighted booster of an offer window: the hard coins of the offer and its first booster
/// (name, duration and quantity).
/// </summary>
public class GameOfferHighlightedStatueWindowBooster : MonoBehaviour
{
    [SerializeField] GameObject hardCoinsGroup;
    [SerializeField] Text hardCoinsText;
    [SerializeField] GameObject boosterGroup;
    [SerializeField] Text boosterNameText;
    [SerializeField] Text boosterDurationText;
    [SerializeField] Text boosterQuantityText;

    public void Initialize(ChestReward.ChestRewardInfo _content)
    {
        if (hardCoinsGroup != null)
            hardCoinsGroup.SetActive(_content.hardCoinsContent > 0);
        if (hardCoinsText != null)
            hardCoinsText.text = string.Format("+{0}", _content.hardCoinsContent.ToString());

        ConsumableBoosterPrefab _booster = null;
        if (_content.guaranteeBoosters.Count > 0)
            _booster = FENLAREXConsumableItemManager.Instance.GetConsumablePrefab<ConsumableBoosterPrefab>(_content.guaranteeBoosters[0].itemOrPath);

        boosterGroup.SetActive(_booster != null);
        if (_booster == null)
            return;

        boosterNameText.text = RebornLocalization.Get(_booster.consumableDef.itemKey);
        RebornLocalizationExt.ArabicFix(boosterNameText);
        if (boosterDurationText != null)
            boosterDurationText.text = _booster.consumableDef.GetFormmatedDuration();
        if (boosterQuantityText != null)
            boosterQuantityText.text = string.Format("x{0}", _content.guaranteeBoosters[0].quantityOrRolls.ToString());
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
#endif
