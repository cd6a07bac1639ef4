using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A class limit of the match in the lineup panel: the class icon and how many more fighters
/// of it may be placed; a banned class is crossed out.
/// </summary>
public class FighterQuantityCounter : MonoBehaviour
{
    public Image classIcon;
    public Text quantityText;
    public GameObject bannedMark;

    private FighterClassRestrictionsSV restriction;

    public void Initialize(FighterClassRestrictionsSV _restriction)
    {
        if (this.restriction != null)
        {
            this.restriction.OnRefresh -= this.Refresh;
        }
        this.restriction = _restriction;
        this.restriction.OnRefresh += this.Refresh;
        if (this.classIcon != null && _restriction.fighterType != FighterTypes.ALL)
        {
            this.classIcon.sprite = FighterManager.Instance.GetClassSprite(_restriction.fighterType);
        }
        this.Refresh();
    }

    public void Refresh()
    {
        if (this.restriction == null)
        {
            return;
        }
        int quantity = this.restriction.quantity;
        bool unlimited = quantity < 0;
        this.quantityText.text = unlimited ? string.Empty : Mathf.Max(0, quantity - this.restriction.GetPlacedFighters()).ToString();
        if (this.bannedMark != null)
        {
            this.bannedMark.SetActive(quantity == 0);
        }
    }

    private void OnDestroy()
    {
        if (this.restriction != null)
        {
            this.restriction.OnRefresh -= this.Refresh;
        }
    }
}
