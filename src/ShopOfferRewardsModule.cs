/*
 * Shows one reward line: the quantity as x followed by the number, an image tinted by rarity when
 * tintByRarirty is set, and a localization key built from the given description plus a rarity
 * suffix.
 */
using UnityEngine;
using UnityEngine.UI;


public class ShopOfferRewardsModule : MonoBehaviour
{
       #region Inspector Variables

       public Text numberOfItems;

       public CustomLocalization description;

       public Image rewardImage;

       public string r5Key;
       public string r4Key;
       public string r3Key;
       public string r2Key;
       public string r1Key;

       public bool tintByRarirty = true;

       #endregion

       #region Public Methods

       public virtual void Initialize(int _itemQuantity, Rarity _rarity, string _description)
       {
              numberOfItems.text = string.Format("x {0}", _itemQuantity);
              if (tintByRarirty)
              {
                     rewardImage.color = FENLAREXEquipableItemManager.Instance.GetColorForRarity(_rarity);
              }
              // Each rarity R1 to R5 appends its own key field, e.g. description Chest_ with R3
              // and r3Key Rare gives Chest_Rare; any other rarity leaves the description
              // unchanged.
              switch (_rarity)
              {
                     case Rarity.R1:
                            _description = string.Format("{0}{1}", _description, r1Key);
                            break;
                     case Rarity.R2:
                            _description = string.Format("{0}{1}", _description, r2Key);
                            break;
                     case Rarity.R3:
                            _description = string.Format("{0}{1}", _description, r3Key);
                            break;
                     case Rarity.R4:
                            _description = string.Format("{0}{1}", _description, r4Key);
                            break;
                     case Rarity.R5:
                            _description = string.Format("{0}{1}", _description, r5Key);
                            break;
              }
              // With no localization component assigned, the key is built but not shown.
              if (description != null)
              {
                     description.SetKey(_description);
              }
       }
       #endregion
}
