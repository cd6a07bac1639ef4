using UnityEngine;
using UnityEngine.UI;

#if UNITY_STORE
/// <summary>
/// The summary beside the statue of the statue offer window: the offer's hard coins and how many
/// items of each kind it holds.
/// </summary>
public class GameOfferHighlightedStatueWindowItems : MonoBehaviour
{
    [SerializeField] Text hardCoinsText;
    [SerializeField] GameOfferItemsCounter itemsCounter;

    public void Initialize(ChestReward.ChestRewardInfo _content)
    {
        gameObject.SetActive(true);
        if (hardCoinsText != null)
        {
            hardCoinsText.gameObject.SetActive(_content.hardCoinsContent > 0);
            hardCoinsText.text = string.Format("+{0}", _content.hardCoinsContent.ToString());
        }
        itemsCounter.Initialize(_content);
    }

    public void Close()
    {
        itemsCounter.Close();
        gameObject.SetActive(false);
    }
}
#endif
