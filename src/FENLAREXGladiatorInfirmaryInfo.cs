/*
 * Shows one gladiator's healing row in the infirmary. UpdateStatus refreshes the health bar,
 * recomputes gold and time from the Infirmary, then asks it with the same context string whether
 * healing is possible. The answer toggles the button, the cost panel and a localized refusal text.
 * DoAction hands the gladiator to the Infirmary with that context.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A gladiator's entry in the infirmary: its health, and the gold and time to heal it.
/// </summary>
public class FENLAREXGladiatorInfirmaryInfo : FENLAREXGladiatorActionInfo
{
    public Slider healthSlider;
    public Text costText;
    public Text timeText;

    /// <summary>
    /// Public copy of the last gold quantity shown; it is refreshed on every UpdateStatus.
    /// </summary>
    public int goldCost;

    private const string CONTEXT = "INFIRMARY_WINDOW";

    private Infirmary Infirmary
    {
        // Null when the building held by the base class is not an Infirmary.
        get { return this.myBuilding as Infirmary; }
    }

    protected override void InitializeData()
    {
        FENLAREXResourcesCollection cost = this.Infirmary.GetHealingCost(this.gladiator);
        this.goldCost = cost.quantity;
        this.costText.text = cost.quantity.ToString();
        this.timeText.text = Reborn.TaskManaging.Task<TaskTypes>.GetFormatedDate(this.Infirmary.GetHealingTime(this.gladiator));
    }

    protected override void DoAction()
    {
        this.Infirmary.DoAction(this.gladiator, CONTEXT);
    }

    public override void UpdateStatus()
    {
        base.UpdateStatus();
        this.healthSlider.value = this.gladiator.GetHealthProgress();
        this.InitializeData();
        ActionBuilding.ActionError check = this.Infirmary.CanDoAction(this.gladiator, CONTEXT);
        this.actionButton.interactable = check.canDoAction;
        this.timeAndMoneyBackground.SetActive(check.canDoAction);
        this.disabledTxt.gameObject.SetActive(!check.canDoAction);
        // A refusal shows its localized reason; an allowed action clears the text.
        this.disabledTxt.text = check.canDoAction ? string.Empty : RebornLocalization.Get(check.errorMsg);
        this.ToggleImagesToDisable(check.canDoAction);
    }
}
