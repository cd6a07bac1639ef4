using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A bar of the season merchant showing how much of one resource (a key type) the player has,
/// with its icon.
/// </summary>
public class MerchantResourcesBarUpdate : MonoBehaviour
{
    public ResourceTypes type;
    public Text quantityTxt;
    public Image icon;

    public void UpdateResourceValues()
    {
        this.quantityTxt.text = FENLAREXResourcesManager.Instance.GetResource(this.type).ToString();
        FENLAREXResourcesIcons resourceIcon = FENLAREXResourcesManager.Instance.GetResourceIcon(this.type);
        if (this.icon != null && resourceIcon != null)
        {
            this.icon.sprite = resourceIcon.sprite;
        }
    }
}
