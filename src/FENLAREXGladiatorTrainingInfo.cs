/*
 * Shows one gladiator's row in a training building. UpdateStatus refreshes the training slider,
 * recomputes gold and time from the TrainingBuilding, then asks it with the same context string
 * whether training is possible. The answer toggles the button and cost panel or shows the refusal.
 * DoAction hands the gladiator to the building with that context.
 */
using UnityEngine.UI;

/// <summary>
/// A gladiator's entry in a training building: its training, and the gold and time to train it.
/// </summary>
public class FENLAREXGladiatorTrainingInfo : FENLAREXGladiatorActionInfo
{
    public TrainingProgressSlider trainingSlider;
    public Text costText;
    public Text timeText;

    /// <summary>
    /// Public copy of the last gold quantity shown; it is refreshed on every UpdateStatus.
    /// </summary>
    public int goldCost;

    private const string CONTEXT = "TRAINING_WINDOW";

    private TrainingBuilding Training
    {
        // Null when the building held by the base class is not a TrainingBuilding.
        get { return this.myBuilding as TrainingBuilding; }
    }

    protected override void InitializeData()
    {
        FENLAREXResourcesCollection cost = this.Training.GetTrainingCost(this.gladiator);
        this.goldCost = cost.quantity;
        this.costText.text = cost.quantity.ToString();
        this.timeText.text = Reborn.TaskManaging.Task<TaskTypes>.GetFormatedDate(this.Training.GetTrainingTime(this.gladiator));
    }

    protected override void DoAction()
    {
        this.Training.DoAction(this.gladiator, CONTEXT);
    }

    public override void UpdateStatus()
    {
        base.UpdateStatus();
        this.trainingSlider.Initialize(this.gladiator);
        this.InitializeData();
        ActionBuilding.ActionError check = this.Training.CanDoAction(this.gladiator, CONTEXT, false);
        this.actionButton.interactable = check.canDoAction;
        this.timeAndMoneyBackground.SetActive(check.canDoAction);
        this.disabledTxt.gameObject.SetActive(!check.canDoAction);
        // The refusal message is localized with the building's localized name as its argument, so
        // the text can name the building.
        this.disabledTxt.text = check.canDoAction ? string.Empty : RebornLocalization.Get(check.errorMsg, RebornLocalization.Get(this.Training.nameKey));
        this.ToggleImagesToDisable(check.canDoAction);
    }
}
