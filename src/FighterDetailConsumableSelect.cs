using System;
using UnityEngine;

/// <summary>
/// A consumable offered in the fighter detail view: its button uses it on the fighter (or shows
/// why it cannot be used); its info button asks for its details (onItemInfo).
/// </summary>
public class FighterDetailConsumableSelect : FENLAREXConsumableSlotBase
{
    public static event Action<ConsumableItemData> onItemInfo;

    public RebornButton btn;

    private CityFighter fighter;
    private Action<FighterDetailConsumableSelect> usedCallback;

    private void Awake()
    {
        this.btn.OnClickEvent += this.OnUse;
        this.infoButton.OnClickEvent += this.HandleInfoButtonClicked;
    }

    public void Initialize(ConsumableItemData _item, CityFighter _fighter, Action<FighterDetailConsumableSelect> _usedCallback)
    {
        this.fighter = _fighter;
        this.usedCallback = _usedCallback;
        base.Initialize(_item);
    }

    /// <summary>
    /// Uses the consumable on the fighter and takes it from the player's consumables.
    /// </summary>
    private void OnUse(GameObject _source)
    {
        if (this.itemInfoPrefab == null || this.fighter == null)
        {
            return;
        }
        string error = this.itemInfoPrefab.CanBeUsed(this.fighter);
        if (!string.IsNullOrEmpty(error))
        {
            ErrorMessageManager.Instance.ShowError(RebornLocalization.Get(error));
            return;
        }

        this.itemInfoPrefab.UseConsumable(this.fighter);
        GameFSM.gameData.RemoveConsumableItem(this.Item, false);
        SaveGameManager.Instance.SaveGame();
        if (this.usedCallback != null)
        {
            this.usedCallback(this);
        }
    }

    public override void HandleInfoButtonClicked(GameObject _source)
    {
        if (onItemInfo != null)
        {
            onItemInfo(this.Item);
        }
    }
}
