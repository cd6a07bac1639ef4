/*
 * Shows a locked gladiator class and lets the player unlock it by in-app purchase. Open stores the
 * unlock table and group, picks the matching shop item for the purchase button, and fills in the
 * image and localized name. While enabled, the window listens to the button's success event; a
 * successful purchase unlocks the group through FighterManager and closes the window.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class UnlockGladiatorClassWindow : FENLAREXWindow
{
    public FighterTypeUnlockSO.UnlockGroupSerializableContent UnlockGroup { get; private set; }
    public Text gladiatorClass;
    public Image gladiatorImage;
    public List<NorrizaShopItem> listOfShopItems = new List<NorrizaShopItem>();
    public UnlockNewClassByInAppButton unlockByInAppButton;
    private FighterTypeUnlockSO fighterUnlockTable;

    public void Open(FighterTypeUnlockSO _fighterUnlockTable, FighterTypeUnlockSO.UnlockGroupSerializableContent _unlockGroupContent)
    {
        base.Open();

        fighterUnlockTable = _fighterUnlockTable;
        UnlockGroup = _unlockGroupContent;

        // The shop item must be assigned before Init, which receives the table and group.
        unlockByInAppButton.shopItem = SearchShopItemByUnlockGroup();
        unlockByInAppButton.Init(fighterUnlockTable, UnlockGroup);

        gladiatorImage.sprite = UnlockGroup.sprite;
        gladiatorClass.text = RebornLocalization.Get(_unlockGroupContent.unlockGroup.ToString());
        gladiatorClass.ArabicFix();
    }

    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);
    }

    private NorrizaShopItem SearchShopItemByUnlockGroup()
    {
        NorrizaShopItem res = null;

        // Matches on a substring of the group name and keeps scanning, so the last matching item
        // wins; returns null when nothing matches.
        for (int i = 0; i < listOfShopItems.Count; i++)
        {
            if (listOfShopItems[i].inGameItemName.Contains(UnlockGroup.unlockGroup.ToString()))
                res = listOfShopItems[i];
        }

        return res;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        unlockByInAppButton.OnPurchaseSuccesfull += OnPurchaseSuccesfull;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        unlockByInAppButton.OnPurchaseSuccesfull -= OnPurchaseSuccesfull;
    }

    void OnPurchaseSuccesfull()
    {
        FighterManager.Instance.UnlockGladiatorTypeByInApp(UnlockGroup.unlockGroup);
        Close();
    }
}
