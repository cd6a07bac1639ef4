using UnityEngine;
using UnityEngine.UI;

#if UNITY_STORE
public class GameOfferWindowHighlightedStatueCentralStatue : MonoBehaviour
{
    [SerializeField] Color[] bottomColorForGradientByRarity;
    [SerializeField] Color[] topColorForGradientByRarity;
    [SerializeField] GradientV2[] coloredStatueGradient;
    [SerializeField] Sprite[] statuesSprites;
    [SerializeField] Color[] statueBorderTintColors;
    [SerializeField] Image highlightedStatueImage;
    [SerializeField] Text highlightedStatueText;
    [SerializeField] Text highlightedStatueDesc;
    [SerializeField] Text highlightedStatueQuantity;

    public void Initialize(ChestReward.ItemOrLootTable _statue)
    {
        StatueSO _archetypeStats = Resources.Load<StatueSO>(_statue.itemOrPath);
        string _titleKey = _archetypeStats.key;
        if (highlightedStatueText != null)
        {
            highlightedStatueText.text = string.Format("x{0} {1}", _statue.quantityOrRolls.ToString(), RebornLocalization.Get(_titleKey));
            RebornLocalizationExt.ArabicFix(highlightedStatueText);
        }

        if (highlightedStatueQuantity != null)
            highlightedStatueQuantity.text = string.Format("x{0}", _statue.quantityOrRolls.ToString());

        switch (_statue.itemOrPath)
        {
            case "Statues/Fighter_Statue_Equiped":
                highlightedStatueImage.sprite = statuesSprites[4];
                if (highlightedStatueDesc != null)
                    highlightedStatueDesc.gameObject.SetActive(true);
                for (int i = 0; i < coloredStatueGradient.Length; i++)
                {
                    SetGradientColors(coloredStatueGradient[i], Rarity.R2, true);
                }
                break;
            case "Statues/Fighter_Statue_Gold":
                highlightedStatueImage.sprite = statuesSprites[3];
                if (highlightedStatueDesc != null)
                    highlightedStatueDesc.gameObject.SetActive(false);
                for (int i = 0; i < coloredStatueGradient.Length; i++)
                {
                    SetGradientColors(coloredStatueGradient[i], Rarity.R5);
                }
                break;
            case "Statues/Fighter_Statue_Silver":
                highlightedStatueImage.sprite = statuesSprites[2];
                if (highlightedStatueDesc != null)
                    highlightedStatueDesc.gameObject.SetActive(false);
                for (int i = 0; i < coloredStatueGradient.Length; i++)
                {
                    SetGradientColors(coloredStatueGradient[i], Rarity.R4);
                }
                break;
            case "Statues/Fighter_Statue_Marble":
                highlightedStatueImage.sprite = statuesSprites[1];
                if (highlightedStatueDesc != null)
                    highlightedStatueDesc.gameObject.SetActive(false);
                for (int i = 0; i < coloredStatueGradient.Length; i++)
                {
                    SetGradientColors(coloredStatueGradient[i], Rarity.R3);
                }
                break;
            case "Statues/Fighter_Statue_Wood":
                highlightedStatueImage.sprite = statuesSprites[0];
                if (highlightedStatueDesc != null)
                    highlightedStatueDesc.gameObject.SetActive(false);
                for (int i = 0; i < coloredStatueGradient.Length; i++)
                {
                    SetGradientColors(coloredStatueGradient[i], Rarity.R2);
                }
                break;
        }
    }

    void SetGradientColors(GradientV2 _gradient, Rarity _rarity, bool _isEquipped = false)
    {
        if (!_isEquipped)
        {
            _gradient.vertex1 = bottomColorForGradientByRarity[(int)_rarity];
            _gradient.vertex2 = topColorForGradientByRarity[(int)_rarity];
        }
        else
        {
            _gradient.vertex1 = bottomColorForGradientByRarity[6 - 1];
            _gradient.vertex2 = topColorForGradientByRarity[6 - 1];
        }
        _gradient.enabled = true;
    }

}
#endif
