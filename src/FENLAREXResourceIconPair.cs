using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A resource icon with its quantity; a cost the player cannot pay is shown in the lacking colour.
/// </summary>
public class FENLAREXResourceIconPair : MonoBehaviour
{
    public Image icon;
    public Text quantityText;
    public Color normalColor = Color.white;
    public Color lackingColor = Color.red;

    /// <summary>
    /// Shows the pair and its parts (a copy made from a hidden template).
    /// </summary>
    public void Initialize()
    {
        this.gameObject.SetActive(true);
        if (this.icon != null)
        {
            this.icon.gameObject.SetActive(true);
        }
        if (this.quantityText != null)
        {
            this.quantityText.gameObject.SetActive(true);
            this.quantityText.color = this.normalColor;
        }
    }

    public void Set(int _quantity, Sprite _sprite)
    {
        if (this.icon != null)
        {
            this.icon.sprite = _sprite;
        }
        if (this.quantityText != null)
        {
            this.quantityText.text = _quantity.ToString();
            this.quantityText.color = this.normalColor;
        }
    }

    public void SetWithQuantityCheck(FENLAREXResourcesCollection _cost, Sprite _sprite)
    {
        this.Set(_cost.quantity, _sprite);
        if (this.quantityText != null && FENLAREXResourcesManager.Instance.GetResource(_cost.type) < _cost.quantity)
        {
            this.quantityText.color = this.lackingColor;
        }
    }

    public void SetReward(RewardCollection _reward)
    {
        this.Set(_reward.quantity, _reward.rewardType != null ? _reward.rewardType.GetSprite() : null);
    }
}
