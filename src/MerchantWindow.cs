/*
 * Merchant window built from serialized columns of chest buttons. Enabling subscribes one shared
 * click handler to every button, and disabling unsubscribes it. The handler finds the clicked
 * button by comparing its game object with the click source. It then opens the preview window for
 * that button's chest.
 */
using System;
using UnityEngine;

/// <summary>
/// The merchant: columns of chests bought with tokens. Choosing a chest opens its preview, where
/// it is bought.
/// </summary>
public class MerchantWindow : FENLAREXWindow
{
    /// <summary>
    /// A chest on sale: its price, content and look.
    /// </summary>
    [Serializable]
    public class MerchantChest
    {
        public string chestKind;
        public string chestPath;
        public FENLAREXResourcesCollection[] cost;
        public ChestReward.ChestRewardInfo content;

        public FENLAREXResourcesCollection[] GetChestCost()
        {
            return this.cost;
        }
    }

    [Serializable]
    public class ChestButton
    {
        public RebornButton chestButton;
        /// <summary>
        /// The MerchantChest passed to the preview window when this button is clicked.
        /// </summary>
        public MerchantChest chestRewardGenerator;
    }

    [Serializable]
    public class ChestColumn
    {
        public ChestButton[] chestButtons;
    }

    public ChestColumn[] chestColumns;

    protected override void OnEnable()
    {
        base.OnEnable();
        foreach (ChestColumn column in this.chestColumns)
        {
            foreach (ChestButton chest in column.chestButtons)
            {
                // The same handler goes on every button; the click source tells the buttons apart.
                chest.chestButton.OnClickEvent += this.OnChestClicked;
            }
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        foreach (ChestColumn column in this.chestColumns)
        {
            foreach (ChestButton chest in column.chestButtons)
            {
                // Mirrors OnEnable, so handlers are not added twice when the window is enabled
                // again.
                chest.chestButton.OnClickEvent -= this.OnChestClicked;
            }
        }
    }

    public override void Open()
    {
        base.Open();
        EventTracker.Instance.UIInteraction("View", this.name, "Window");
    }

    private void OnChestClicked(GameObject _source)
    {
        foreach (ChestColumn column in this.chestColumns)
        {
            foreach (ChestButton chest in column.chestButtons)
            {
                // The first match opens the preview and ends the search; a source matching no
                // button opens nothing.
                if (chest.chestButton.gameObject == _source)
                {
                    CityHud.Instance.merchantPreviewWindow.Open(chest.chestRewardGenerator);
                    return;
                }
            }
        }
    }
}
