using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks whether a booster should replace the running booster of its kind. It opens itself when a
/// storehouse slot raises OnBoosterConflictSelected; on closing it tells the slots whether the
/// booster was used (the selected slot then consumes its item).
/// </summary>
public class FENLAREXStorehouseConflictWindow : FENLAREXWindow
{
    public static event Action<bool> OnConflictWindowClosed;

    public Text descriptionTxt;
    public RebornButton useButton;
    public RebornButton cancelButton;

    private ConsumableBoosterPrefab booster;
    private bool boosterUsed;

    protected override void Awake()
    {
        base.Awake();
        FENLAREXConsumableStorehouseSlotBase.OnBoosterConflictSelected += this.OpenConflict;
        this.useButton.OnClickEvent += this.HandleUse;
        this.cancelButton.OnClickEvent += this.HandleCancel;
    }

    private void OnDestroy()
    {
        FENLAREXConsumableStorehouseSlotBase.OnBoosterConflictSelected -= this.OpenConflict;
    }

    private void OpenConflict(ConsumableBoosterPrefab _booster)
    {
        this.booster = _booster;
        this.boosterUsed = false;
        if (this.descriptionTxt != null)
        {
            this.descriptionTxt.text = RebornLocalization.Get("BOOSTER_CONFLICT_" + _booster.consumableDef.boosterType, _booster.GetBoosterItemDefinition().GetFormmatedDuration());
            this.descriptionTxt.ArabicFix();
        }
        base.Open();
    }

    /// <summary>
    /// Starts the new booster in place of the running one.
    /// </summary>
    private void HandleUse(GameObject _source)
    {
        if (this.booster != null)
        {
            this.booster.UseConsumable(null);
            this.boosterUsed = true;
        }
        this.Close();
    }

    private void HandleCancel(GameObject _source)
    {
        this.Close();
    }

    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);
        bool used = this.boosterUsed;
        this.boosterUsed = false;
        this.booster = null;
        if (OnConflictWindowClosed != null)
        {
            OnConflictWindowClosed(used);
        }
    }
}
