/*
 * Drives a single power-up card. Initialize stores the manager, round index, definition and
 * purchase callback, then fills the colour, label, icons and tooltip. ConfigureBuyButtons asks the
 * manager whether the power-up can be applied and whether it is free this round. From that it
 * shows the free button, or a paid button priced by the manager, or greys the card out with a
 * localized error. Either button ends in BuyCallback, which calls the owner's callback, marks the
 * card bought and logs the use. Refresh reruns the button check until the card is bought.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PowerUpInfo : MonoBehaviour
{
    public Text titleWithValueLabel;
    public Text errorMsg;
    public Image background;
    public Image icon;
    public Image statIcon;
    public RebornButton freeButton;
    public FENLAREXBuyHardButton buyHardButton;

    public Material blackAndWhiteMaterial;

    private CombatPowerUpManager powerUpManager;
    private int roundIndex;
    private CombatPowerUpManager.PowerUpDefinition powerUpDefinition;
    private Action<CombatPowerUpManager.PowerUpDefinition> buyCallback;
    /// <summary>
    /// Once this is true, ConfigureBuyButtons returns at once, so the greyed state survives later
    /// Refresh calls.
    /// </summary>
    private bool isBought;
    /// <summary>
    /// isFree and price are cached by ConfigureBuyButtons so that BuyCallback logs the same cost
    /// the buttons were set up with.
    /// </summary>
    private bool isFree;
    private FENLAREXResourcesCollection price;


    public void Initialize(int _roundIndex, CombatPowerUpManager _manager, CombatPowerUpManager.PowerUpDefinition _powerUpDefinition, Action<CombatPowerUpManager.PowerUpDefinition> _buyCallback)
    {
        background.color = _powerUpDefinition.backgroundColor;
        
        powerUpManager = _manager;
        roundIndex = _roundIndex;
        powerUpDefinition = _powerUpDefinition;
        buyCallback = _buyCallback;
        
        var statName = _powerUpDefinition.GetFormattedValue();
        var titleValue =  $"{statName}";
        titleWithValueLabel.text = titleValue;
        
        icon.sprite = _powerUpDefinition.sprite;
        statIcon.sprite = _powerUpDefinition.statIcon;

        var tooltip = background.GetComponent<GeneralTitleAndDescriptionTooltipButton>();
        tooltip.titleKey = _powerUpDefinition.titleKey;
        tooltip.descriptionKey = _powerUpDefinition.GetLocalizedDescription();
        
        ConfigureBuyButtons();
    }
    
    public void Refresh()
    {
        ConfigureBuyButtons();
    }
    
    /// <summary>
    /// Greys out the icon and background and hides both buttons. It is also used when the power-up
    /// cannot be applied, not only after a purchase.
    /// </summary>
    private void SetAsBought()
    {
        isBought = true;
        icon.material = blackAndWhiteMaterial;
        background.material = blackAndWhiteMaterial;
        
        freeButton.gameObject.SetActive(false);
        buyHardButton.gameObject.SetActive(false);
    }
    
    private void ConfigureBuyButtons()
    {
        if (isBought)
        {
            return;
        }
        
        string errorCode;
        var canBuy = powerUpManager.CanApplyPowerUp(powerUpDefinition,out errorCode);
        if (canBuy)
        {
            errorMsg.gameObject.SetActive(false);
            isFree = powerUpManager.IsPowerUpFree(roundIndex, powerUpDefinition.powerUpType);

            if (isFree)
            {
                // Removing the handler before adding it keeps exactly one subscription when
                // Refresh runs this branch again.
                freeButton.OnClickEvent -= FreeButton_OnClickEvent;
                freeButton.OnClickEvent += FreeButton_OnClickEvent;
                freeButton.gameObject.SetActive(true);
                buyHardButton.gameObject.SetActive(false);
            }
            else
            {
                freeButton.gameObject.SetActive(false);
                buyHardButton.gameObject.SetActive(true);

                price = powerUpManager.GetPowerUpPrice(roundIndex, powerUpDefinition.powerUpType);
                // The paid button gets BuyCallback as its result handler, and only the quantity of
                // the price is passed to it.
                buyHardButton.Initialize(string.Empty, string.Empty, BuyCallback, price.quantity);
            }
        }
        else
        {
            SetAsBought();
            errorMsg.gameObject.SetActive(true);
            // The errorCode returned by CanApplyPowerUp is used directly as the localization key.
            errorMsg.text = RebornLocalization.Get(errorCode);
            errorMsg.ArabicFix();
        }
    }

    private void FreeButton_OnClickEvent(GameObject _source)
    {
        BuyCallback(true);
    }

    private void BuyCallback(bool _buy)
    {
        if (_buy)
        {
            // The owner's callback runs before SetAsBought. In SelectPowerUpWindow it applies the
            // power-up and refreshes every card, including this one, while isBought is still
            // false.
            buyCallback(powerUpDefinition);
            SetAsBought();

            if (isFree)
            {
                // Free uses are logged with a cost of 0. Paid ones log the cached price and also a
                // hard-coin removal.
                EventTracker.Instance.PowerUpUsed(CombatManager.Instance.MatchSnapshot, powerUpDefinition, 0, CombatManager.Instance.RoundIndex);
            }
            else
            {
                EventTracker.Instance.PowerUpUsed(CombatManager.Instance.MatchSnapshot, powerUpDefinition, price.quantity, CombatManager.Instance.RoundIndex);
                EventTracker.Instance.RemoveResource(ResourceTypes.HARD_COIN, price.quantity, EventTracker.ResourcesEventsTypes.Combat, powerUpDefinition.titleKey);
            }
        }
    }
}
